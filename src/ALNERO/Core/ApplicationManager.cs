/*
 * Sets up and runs one play session from saved data. Start loads persisted state through
 * AppDataManager and builds the challenge, upgrade, game and daily-gift managers from it. It then
 * wires their events to the UI and to each other, so that UI actions, game events and upgrades end
 * up in AppDataManager and back on screen. The order matters: the game gets its upgrade values and
 * challenge subscriptions before the UI is initialised and the main menu shown. The gift and
 * challenge rewards are checked a quarter second later.
 */
using System;
using ALNERO.Core.Upgrades;
using ALNERO.Entity;
using static ALNERO.Entity.Pickable;
using ALNERO.Other;
using ALNERO.UI;
using ALNERO.Utilities;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace ALNERO.Core
{
    public class ApplicationManager : MonoBehaviour
    {
        [SerializeField] private UIManager _uiManager;
        [SerializeField] private MobileControlRig _mobileControlRig;
        /// <summary>
        /// Prefabs that Start instantiates only on the first run, guarded by
        /// _instantiatedSingletons.
        /// </summary>
        [SerializeField] private GameObject[] _objsToInstantiate;

        private Game _currentGame;
        private AppDataManager _appDataManager;
        private ChallengeManager _challengeManager;
        private DailyGiftManager _dailyGiftManager;
        private UpgradesManager _upgradeManager;

        /// <summary>
        /// Static, so it outlives this component: when the scene reloads and Start runs again, the
        /// prefabs are not instantiated a second time.
        /// </summary>
        private static bool _instantiatedSingletons;

        /// <summary>
        /// Static and set inside the sign-in callback, whatever the result. A later Start skips
        /// sign-in only once a callback has actually run.
        /// </summary>
        private static bool _requestedGPS;

        private void Start()
        {
            if (!_instantiatedSingletons)
            {
                foreach (var obj in _objsToInstantiate)
                {
                    Instantiate(obj);
                }

                _instantiatedSingletons = true;
            }

            _appDataManager = new AppDataManager();

            // The on-screen control rig is shown only for joystick input, here and in every later
            // handler that enables it.
            _mobileControlRig.EnableControlRig(_appDataManager.ChosenInputType == InputManager.InputType.Joystick);

            _challengeManager = new ChallengeManager(_appDataManager.ChallengeInfo);

            _upgradeManager = new UpgradesManager(_appDataManager.GetUpgradeLevels());
            // Subscribed before any upgrade can happen, so each upgrade is saved and pushed to the
            // game and the UI.
            _upgradeManager.Upgraded += UpgradeManager_Upgraded;

            // One snapshot of saved state feeds both the Game and the UI, so both start from the
            // same balance, skins, settings, high score and upgrades.
            var gameData = new SavedGameData
            {
                InputType = _appDataManager.ChosenInputType,
                Balance = _appDataManager.Balance,
                Skins = _appDataManager.Skins,
                CurrentSkin = _appDataManager.CurrentSkin,
                WatchedVideosForSkins = _appDataManager.WatchedVideos,
                SoundOn = _appDataManager.SoundOn,
                MusicOn = _appDataManager.MusicOn,
                HighScore = _appDataManager.HighScore,
                Upgrades = _upgradeManager.GetAllUpgrades()
            };
            _currentGame = new Game(gameData);
            _currentGame.InputType = _appDataManager.ChosenInputType;
            _currentGame.SetSound = gameData.SoundOn;
            _currentGame.SetMusic = gameData.MusicOn;
            _currentGame.ScoreChanged += _uiManager.OnScoreChanged;
            _currentGame.GameStateChanged += _uiManager.OnGameStateChanged;
            _currentGame.GameStateChanged += GameStateChanged;
            _currentGame.PlayerHPChanged += _uiManager.OnPlayerHPChanged;
            _currentGame.ScoringModeChanged += Game_ScoringModeChanged;
            _currentGame.ScoreComboMultiplierChanged += _uiManager.OnScoringComboMultiplierChanged;
            _currentGame.CurrencyAdded += CurrencyAdded;
            _currentGame.ScreenshotTaken += _uiManager.OnScreenshotTaken;
            _currentGame.GameOverScoreTranslate += Game_GameOverScoreTranslate;
            _currentGame.CardPickedUp += Game_CardPickedUp;
            
            // Applied after the game is built and its events are subscribed, so the first session
            // already uses the saved upgrade levels.
            _currentGame.ApplyUpgrades(_upgradeManager.GetValues());
            SubscribeChallengeManager();

            _uiManager.InputTypeChanged += _appDataManager.OnInputChanged;
            _uiManager.InputTypeChanged += OnInputTypeChanged;
            _uiManager.SkinBought += UiManager_SkinBought;
            _uiManager.SkinChosen += UiManager_SkinChosen;
            _uiManager.VideoWatchedForCurrency += UiManager_VideoWatchedForCurrency;
            _uiManager.SkinUnlocked += UiManager_SkinUnlocked;
            _uiManager.VideoWatchedForSkin += UiManager_VideoWatchedForSkin;
            _uiManager.SoundConfigChanged += UiManager_SoundConfigChanged;
            _uiManager.MusicConfigChanged += UiManager_MusicConfigChanged;
            // Second-chance requests go straight from the UI to the game without passing through
            // this class.
            _uiManager.SecondChanceGiven += _currentGame.OnSecondChanceGiven;
            _uiManager.SkipChallengeRequested += UiManager_SkipChallengeRequested;
            _uiManager.MainScreenShown += UiManager_MainScreenShown;
            _uiManager.MainScreenHidden += UiManager_MainScreenHidden;
            _uiManager.UpgradeRequested += UiManager_UpgradeRequested;
            
            // The UI is initialised with the saved data before the main menu is shown and the
            // current challenge is filled in.
            _uiManager.Init(gameData);
            _uiManager.ShowWindow(Window.WindowType.MainMenuWindow, true);
            _uiManager.InitChallenge(_appDataManager.ChallengeNumber, _challengeManager.GetChallengeDescription(), _challengeManager.GetChallengeCompleteRatio());

            _dailyGiftManager = new DailyGiftManager(_appDataManager.NextGiftDate, _appDataManager.DaysInRow);
            _dailyGiftManager.GiftReceived += DailyGiftManager_GiftReceived;

            // Runs after 0.25 seconds. The challenge reward is handled here only when CheckGift
            // returns false. DailyGiftManager_GiftReceived runs the same challenge check in the
            // callback it gives to ShowDailyReward.
            CommonUtils.InvokeInTime(() =>
            {
                if(!_dailyGiftManager.CheckGift())
                {
                    if (_challengeManager.ChallengeComplete())
                    {
                        ProcessChallengeReward();
                    }
                }
            }, this, 0.25f);

            SocialManager.Init();
            if (!_requestedGPS)
            {
                SocialManager.SignIn(result =>
                {
                    _requestedGPS = true;
                });
            }
        }

        /// <summary>
        /// The price is read before IncreaseIfPossible, so the amount debited is the price of the
        /// level being bought. The new balance is then sent to the UI.
        /// </summary>
        private void UiManager_UpgradeRequested(PickableType pickableType, bool isValue)
        {
            var upgradePrice = _upgradeManager.GetNextUpgradePriceByPickable(pickableType, isValue);
            _appDataManager.ChangeBalance(-upgradePrice);
            _upgradeManager.IncreaseIfPossible(pickableType, isValue);
            _uiManager.OnBalanceChanged(_appDataManager.Balance);
        }

        /// <summary>
        /// Saves the new level, reapplies the full set of upgrade values to the running game, and
        /// then updates the upgrade UI.
        /// </summary>
        private void UpgradeManager_Upgraded(PickableType pickableType, bool isValue, int newValue, int maxValue, int newPrice)
        {
            _appDataManager.ApplyUpgrade(pickableType, isValue, newValue);
            _currentGame.ApplyUpgrades(_upgradeManager.GetValues());
            _uiManager.OnUpgraded(pickableType, isValue, newValue, maxValue, newPrice);
        }

        private void Game_CardPickedUp()
        {
            _uiManager.HighlightScreen();
        }

        private void UiManager_MainScreenHidden()
        {
            _currentGame.StopListeningForInput();
            _mobileControlRig.EnableControlRig(false);
        }

        private void UiManager_MainScreenShown()
        {
            _mobileControlRig.EnableControlRig(
                _appDataManager.ChosenInputType == InputManager.InputType.Joystick);
            _currentGame.StartListeningForInput();
        }

        private void UiManager_SkipChallengeRequested()
        {
            ProcessChallengeReward();
        }

        /// <summary>
        /// The reward is credited and the challenge number advanced at once. Creating, showing and
        /// saving the next challenge waits for the animation callback, so the old challenge stays
        /// on screen while it animates.
        /// </summary>
        private void ProcessChallengeReward()
        {
            CurrencyAdded(_challengeManager.GetReward());
            _appDataManager.ChallengeNumber++;
            _uiManager.AnimateChallengeChange(() =>
            {
                _challengeManager.CreateNewChallenge();
                _uiManager.InitChallenge(_appDataManager.ChallengeNumber, _challengeManager.GetChallengeDescription(), _challengeManager.GetChallengeCompleteRatio());
                // Save follows CreateNewChallenge, so the state written through SaveRequest is the
                // new challenge.
                _challengeManager.Save();
            });
        }

        /// <summary>
        /// The save and goal handlers are attached before Save is called, so that first save
        /// reaches AppDataManager.ChallengeInfo. Game events then drive challenge progress.
        /// </summary>
        private void SubscribeChallengeManager()
        {
            _challengeManager.SaveRequest += ChallengeManager_SaveRequest;
            _challengeManager.GoalReached += ChallengeManager_GoalReached;
            _challengeManager.Save();

            _currentGame.ScoreChangedDelta += _challengeManager.OnScoreAdded;
            _currentGame.SecondSurvived += _challengeManager.OnSecondSurvived;
            _currentGame.BonusPickedUp += _challengeManager.OnCoinPickedUp;
            _currentGame.EnemyDied += _challengeManager.OnEnemyKilled;
        }

        /// <summary>
        /// Credits rewards[current], increments the streak count and stores the next gift time as
        /// ticks of local time now plus timeBeforeNextReward. For example, with a 24-hour span it
        /// stores the same clock time tomorrow.
        /// </summary>
        private void DailyGiftManager_GiftReceived(int[] rewards, int current, TimeSpan timeBeforeNextReward)
        {
            _appDataManager.ChangeBalance(rewards[current]);
            _appDataManager.DaysInRow++;
            _uiManager.OnBalanceChanged(_appDataManager.Balance);
            _appDataManager.NextGiftDate = DateTime.Now.Add(timeBeforeNextReward).Ticks;
            _uiManager.ShowDailyReward(rewards, current, timeBeforeNextReward, _appDataManager.Balance, () =>
            {
                if (_challengeManager.ChallengeComplete())
                {
                    ProcessChallengeReward();
                }
            });
        }
        
        private void Game_GameOverScoreTranslate(int value)
        {
            // AppDataManager decides whether the score raises the high score. The UI receives the
            // stored result, not the raw score.
            _appDataManager.OnScoreReceived(value);
            _uiManager.OnHighScoreTranslated(_appDataManager.HighScore);
        }

        private void ChallengeManager_GoalReached()
        {
            _uiManager.OnChallengeComplete();
        }

        private void ChallengeManager_SaveRequest(string value)
        {
            _appDataManager.ChallengeInfo = value;
        }

        private void UiManager_MusicConfigChanged(bool value)
        {
            _appDataManager.MusicOn = value;
            _currentGame.SetMusic = value;
        }

        private void UiManager_SoundConfigChanged(bool value)
        {
            _appDataManager.SoundOn = value;
            _currentGame.SetSound = value;
        }

        private void UiManager_VideoWatchedForCurrency(int value)
        {
            CurrencyAdded(value);
        }

        /// <summary>
        /// Counts watched videos per skin id. An id seen for the first time gets a count of 1, and
        /// the next video for it makes 2.
        /// </summary>
        private void UiManager_VideoWatchedForSkin(int value)
        {
            var videos = _appDataManager.WatchedVideos;

            if (videos.ContainsKey(value))
            {
                videos[value]++;
            }
            else
            {
                videos.Add(value, 1);
            }

            // The dictionary is assigned back through the property once the count has changed.
            _appDataManager.WatchedVideos = videos;
        }

        private void UiManager_SkinChosen(int value)
        {
            _appDataManager.CurrentSkin = value;
        }

        private void UiManager_SkinUnlocked(int value)
        {
            _appDataManager.AddSkin(value);
        }

        /// <summary>
        /// The skin is added first and then its price is debited as a negative balance change.
        /// </summary>
        private void UiManager_SkinBought(int id, int price)
        {
            _appDataManager.AddSkin(id);
            _appDataManager.ChangeBalance(-price);
            _uiManager.OnBalanceChanged(_appDataManager.Balance);
        }

        /// <summary>
        /// Accepts only zero or positive amounts, and a negative amount throws. Spending goes
        /// through ChangeBalance directly, as in the upgrade and skin-purchase handlers.
        /// </summary>
        private void CurrencyAdded(int addedValue)
        {
            if (addedValue >= 0)
            {
                _appDataManager.ChangeBalance(addedValue);
                _uiManager.OnBalanceChanged(_appDataManager.Balance);
            }
            else
            {
                throw new Exception("Cannot spend balance from game.");
            }
        }

        /// <summary>
        /// The rig is visible in Ready and Playing for joystick input and hidden in GameOver and
        /// SecondChance. Only GameOver tells the challenge manager. Any other state leaves the rig
        /// as it is.
        /// </summary>
        private void GameStateChanged(Game.GameState newState)
        {
            switch (newState)
            {
                case Game.GameState.Ready:
                    _mobileControlRig.EnableControlRig(
                        _appDataManager.ChosenInputType == InputManager.InputType.Joystick);
                    break;
                case Game.GameState.Playing:
                    _mobileControlRig.EnableControlRig(
                        _appDataManager.ChosenInputType == InputManager.InputType.Joystick);
                    break;
                case Game.GameState.GameOver:
                    _mobileControlRig.EnableControlRig(false);
                    _challengeManager.OnGameOver();
                    break;
                case Game.GameState.SecondChance:
                    _mobileControlRig.EnableControlRig(false);
                    break;
            }
        }

        private void Game_ScoringModeChanged(ScoreManager.ScoringModeState newState)
        {
            _uiManager.OnScoringModeChanged(newState);
            // Entering combo mode counts toward challenges as well as updating the UI.
            if (newState == ScoreManager.ScoringModeState.Combo)
            {
                _challengeManager.OnComboActivated();
            }
        }

        /// <summary>
        /// AppDataManager persists the new type through its own subscription. This handler only
        /// updates the game and the rig.
        /// </summary>
        private void OnInputTypeChanged(InputManager.InputType newInputType)
        {
            _currentGame.InputType = newInputType;
            _mobileControlRig.EnableControlRig(newInputType == InputManager.InputType.Joystick);
        }
    }
}
