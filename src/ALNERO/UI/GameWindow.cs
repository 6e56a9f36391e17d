/*
 * Drives the in-game UI: it keeps the score label up to date, shows pooled floating text for each
 * score gain, and swaps between the game, second-chance and game-over sub-windows as the game
 * state changes. Most public methods forward their value to the matching sub-window. The
 * second-chance result and the game-over video reward come back from those sub-windows as events
 * and are raised again through this window's own events. Awake must run before any score change,
 * because it builds the floating-text pool.
 */
using System;
using ALNERO.Core;
using static ALNERO.Core.Game;
using ALNERO.UI.Animated;
using ALNERO.Utilities;
using UnityEngine;

namespace ALNERO.UI {
    using UI = UnityEngine.UI;

    /// <summary>
    /// Only one sub-window is current at a time, and a new one is shown only after the old one has
    /// finished hiding.
    /// </summary>
    public class GameWindow : Window {
        [SerializeField]
        private UI.Text _scoreText;
        [SerializeField]
        private RectTransform _challengeCompleteMessage;

        [SerializeField]
        private GameSubWindow _gameSubWindow;
        [SerializeField]
        private SecondChanceSubWindow _secondChanceSubWindow;
        [SerializeField]
        private GameOverSubWindow _gameOverSubWindow;
        
        public enum SubWindowType { Game, SecondChance, GameOver }

        /// <summary>
        /// Null until the first state change. It is set inside the show callback, so it keeps
        /// pointing at the old sub-window while that one is hiding.
        /// </summary>
        private Window _currentSubWindow;
        private Pool _floatingTextPool;

        /// <summary>
        /// Raised again, unchanged, from the second-chance sub-window's event.
        /// </summary>
        public event CommonDelegates.BoolArgEventHandler SecondChanceGiven;
        public event CommonDelegates.IntArgEventHandler VideoWatchedForReward;

        protected override void Awake() {
            base.Awake();
            // The subscriptions are made once here, so every later event from these sub-windows is
            // passed on.
            _secondChanceSubWindow.SecondChanceGiven += SecondChanceSubWindow_SecondChanceGiven;
            _gameOverSubWindow.VideoWatched += GameOverSubWindow_VideoWatched;
            // The pool is built from the floatingText prefab loaded from Resources, together with
            // the score label's transform. If the prefab cannot be loaded as a GameObject, null is
            // passed to the pool.
            _floatingTextPool = new Pool(
                    Resources.Load("Prefabs/UI/floatingText") as GameObject,
                    5, _scoreText.transform, true, 5);
        }

        private void GameOverSubWindow_VideoWatched(int value) {
            if (VideoWatchedForReward != null) {
                VideoWatchedForReward.Invoke(value);
            }
        }

        public void OnHighScoreTranslated(int score) {
            _gameOverSubWindow.OnHighScoreTranslated(score);
        }

        /// <summary>
        /// Time.time of the most recent floating text. It is compared against 0.5 s to decide
        /// whether the next one waits.
        /// </summary>
        private float _lastShownTime;
        public void OnScoreChanged(int newScore, bool animate) {
            if (animate) {
                // The label must already hold an integer, because the old score is read back from
                // its text. Only a rise makes floating text: going from 120 to 150 shows 30, while
                // a drop or no change just updates the label.
                int oldScore = int.Parse(_scoreText.text);
                int scoreIncr = newScore - oldScore;
                if (scoreIncr > 0) {
                    GameObject floatingTextGO = _floatingTextPool.Get();
                    floatingTextGO.GetComponent<FloatingText>().AnimationCompleted += FloatingText_AnimationCompleted;
                    float delay = 0f;
                    // A gain that comes more than 0.5 s after the previous one waits 0.25 s before
                    // showing. Gains that come quicker show at once. For example, with the last
                    // one at t=10.0, a call at 10.7 gets a 0.25 s delay, but a call at 10.3 gets
                    // none.
                    if (Time.time - _lastShownTime > .5f) {
                        delay = .25f;
                    }
                    floatingTextGO.GetComponent<FloatingText>().Show(scoreIncr, delay);
                    _lastShownTime = Time.time;
                }
            }
            _scoreText.text = newScore.ToString();
        }

        private void FloatingText_AnimationCompleted(FloatingText sender) {
            // Pooled objects come back through Get, and each Get subscribes again. Unsubscribing
            // here keeps a reused object from returning itself to the pool more than once.
            sender.AnimationCompleted -= FloatingText_AnimationCompleted;
            _floatingTextPool.Return(sender.gameObject);
        }

        public void OnHPChanged(int newValue) {
            _gameSubWindow.OnHPChanged(newValue);
        }

        /// <summary>
        /// Any state other than these three leaves the current sub-window as it is.
        /// </summary>
        public void OnGameStateChanged(GameState newGameState) {
            switch (newGameState) {
                case GameState.Playing:
                    ShowSubWindow(SubWindowType.Game);
                    break;
                case GameState.SecondChance:
                    ShowSubWindow(SubWindowType.SecondChance);
                    break;
                case GameState.GameOver:
                    ShowSubWindow(SubWindowType.GameOver);
                    break;
            }
        }

        public void OnChallengeComplete() {
            // The resting x is saved so the message slides back to where it started. It slides in
            // to x=0 over 0.5 s, stays for 2 s, then slides out over 0.5 s.
            float startX = _challengeCompleteMessage.anchoredPosition.x;
            LTSeq challengeSeq = LeanTween.sequence(true);
            challengeSeq.append(
                LeanTween.value(
                    _challengeCompleteMessage.gameObject,
                    (value) => {
                        _challengeCompleteMessage.anchoredPosition = new Vector2(value, _challengeCompleteMessage.anchoredPosition.y);
                    },
                    _challengeCompleteMessage.anchoredPosition.x, 0f, .5f
                ).setEaseInOutCubic()
            );
            challengeSeq.append(2f);
            challengeSeq.append(
                LeanTween.value(
                    _challengeCompleteMessage.gameObject,
                    (value) => {
                        _challengeCompleteMessage.anchoredPosition = new Vector2(value, _challengeCompleteMessage.anchoredPosition.y);
                    },
                    0, startX, .5f
                ).setEaseInOutCubic() 
            );
        }

        private void SecondChanceSubWindow_SecondChanceGiven(bool success) {
            if (SecondChanceGiven != null) {
                SecondChanceGiven(success);
            }
        }

        public void OnScoringModeChanged(ScoreManager.ScoringModeState scoringMode) {
            _gameSubWindow.ShowCombo(scoringMode == ScoreManager.ScoringModeState.Combo);
        }

        public void OnScoringComboMultiplierChanged(int newValue) {
            _gameSubWindow.ModifyComboMultiplier(newValue);
        }

        public void OnScreenshotTaken(Texture2D result, Texture2D lowResResult) {
            _gameOverSubWindow.SetScreenshot(result, lowResResult);
        }

        /// <summary>
        /// Logs a screen view named "GameWindow_" plus the type, for example "GameWindow_GameOver".
        /// The current sub-window is hidden and deactivated first, and the new one is shown in the
        /// hide callback. On the first call there is nothing to hide, so the new one is shown
        /// straight away.
        /// </summary>
        private void ShowSubWindow(SubWindowType subWindowType) {
            GoogleAnalyticsV4.instance.LogScreen("GameWindow_" + subWindowType.ToString());
            Window showingSubWindow = GetSubWindowOfType(subWindowType);
            Action showCallback = () => {
                showingSubWindow.Show();
                _currentSubWindow = showingSubWindow;
            };
            if (_currentSubWindow != null) {
                _currentSubWindow.Hide(showCallback, true);
            }
            else {
                showCallback();
            }
        }

        private Window GetSubWindowOfType(SubWindowType subWindowType) {
            switch (subWindowType) {
                case SubWindowType.Game:
                    return _gameSubWindow;
                case SubWindowType.SecondChance:
                    return _secondChanceSubWindow;
                case SubWindowType.GameOver:
                    return _gameOverSubWindow;
                default:
                    // Reached only by an enum value that has no case above.
                    throw new NotImplementedException("No case for subwindow " + subWindowType);
            }
        }
    }
}
