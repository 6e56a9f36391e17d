/*
 * Controls the main menu. It runs looping joystick and tap hint animations while the menu is
 * enabled, and stops them when it hides. It fills in the challenge box, highlights it, and reports
 * its world position. Picking a control scheme greys out the other one and raises
 * InputTypeChanged. A challenge can be skipped by watching a rewarded video ad. Other buttons open
 * settings, the shop or the leaderboards, and Back quits the application.
 */
using System;
using ALNERO.Core;
using ALNERO.Other;
using ALNERO.Utilities;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ALNERO.UI {
    using UI = UnityEngine.UI;

    public class MainMenuWindow : Window {
        [SerializeField]
        private UI.Image[] _joystickImages, _tapImages;
        [SerializeField]
        private Color _disabledControlColor;
        [SerializeField]
        private UI.Text _challengeNum, _challengeDescr;
        [SerializeField]
        private UI.Image _challengeFill;
        [SerializeField]
        private GameObject _joystickAnimatedHandle;
        [SerializeField]
        private GameObject[] _tapAnimatedHands;
        [SerializeField]
        private UI.Image _challengeHighLight;
        [SerializeField]
        private GameObject _shopNotificationIcon;

        public event UIManager.OnInputTypeChanged InputTypeChanged;
        public event CommonDelegates.EventHandler SkipChallengeRequested;

        private void OnEnable() {
            // The rotation is reset first, so each time the menu is enabled the loop starts from
            // rest and not from wherever the last one was cancelled.
            _joystickAnimatedHandle.transform.rotation = Quaternion.identity;
            // Turns 720 degrees over 1.5 s, then back, forever. These tweens end only through
            // Hide.
            LeanTween.rotateZ(_joystickAnimatedHandle, 720, 1.5f).setLoopPingPong().setEaseInOutCubic();
            for (int i = 0; i < _tapAnimatedHands.Length; i++) {
                _tapAnimatedHands[i].transform.localScale = Vector3.one;
                // The delays are staggered by 0.5 s per hand: hand 0 starts at once, hand 1 after
                // 0.5 s, and so on. This keeps the hands pulsing out of step.
                LeanTween.scale(_tapAnimatedHands[i], Vector3.one * 0.9f, 1f).setEaseInOutCubic().setLoopPingPong().setDelay(0.5f * i);
            }
        }

        public override void Hide(Action onComplete = null, bool deactivate = false) {
            base.Hide(onComplete, deactivate);
            // Cancels the endless loops started in OnEnable, so they do not keep running on the
            // hidden menu.
            LeanTween.cancel(_joystickAnimatedHandle);
            foreach (var item in _tapAnimatedHands) {
                LeanTween.cancel(item);
            }
        }

        /// <summary>
        /// challengeCompleteRatio goes straight into fillAmount, so it is expected to be between 0
        /// and 1.
        /// </summary>
        public void InitChallenge(int challengeNumber, string challengeDescr, float challengeCompleteRatio) {
            _challengeNum.text = "challenge #" + challengeNumber;
            _challengeDescr.text = challengeDescr;
            _challengeFill.fillAmount = challengeCompleteRatio;
        }

        public void InitShopButton(bool showNotification) {
            _shopNotificationIcon.SetActive(showNotification);
        }

        /// <summary>
        /// The attempt is logged even when no ad is loaded. SkipChallengeRequested is raised only
        /// when the video plays to Finished, so a skipped or failed ad changes nothing.
        /// </summary>
        public void SkipChallenge() {
            GoogleAnalyticsV4.instance.LogEvent("Ads event", "Watch Video Ad Attempt", "To skip challenge", 1);
            if (AdsProvider.IsVideoLoaded()) {
                AdsProvider.ShowVideo((result) => {
                    if (result == ShowResult.Finished) {
                        if (SkipChallengeRequested != null) {
                            SkipChallengeRequested();
                        }
                    }
                });
            }
            else {
                // With no video loaded, the player gets only a short Android toast, and the
                // challenge stays as it was.
                AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.Short);
            }
        }

        public Vector3 GetChallengeUIWorldPos() {
            // Returns the position of the challenge number's parent, the whole box, and not of the
            // text itself.
            return _challengeNum.transform.parent.position;
        }

        public void HighlightChallengeBox() {
            // White minus black is (1,1,1,0), which is transparent white. The highlight fades to
            // opaque white and back over 0.25 s, repeating three times.
            LeanTween.value(
                _challengeHighLight.gameObject,
                (newCol) => {
                    _challengeHighLight.color = newCol;
                },
                Color.white - Color.black, Color.white, 0.25f
            ).setLoopPingPong(3);
        }

        /// <summary>
        /// SetJoystickInput and SetTapInput mirror each other: the chosen scheme's images turn
        /// white, the other's take _disabledControlColor, and the choice is then raised.
        /// </summary>
        public void SetJoystickInput() {
            foreach (var item in _joystickImages) {
                item.color = Color.white;
            }
            foreach (var item in _tapImages) {
                item.color = _disabledControlColor;
            }
            if (InputTypeChanged != null) {
                InputTypeChanged(InputManager.InputType.Joystick);
            }
        }

        public void SetTapInput() {
            foreach (var item in _joystickImages) {
                item.color = _disabledControlColor;
            }
            foreach (var item in _tapImages) {
                item.color = Color.white;
            }
            if (InputTypeChanged != null) {
                InputTypeChanged(InputManager.InputType.Tap);
            }
        }

        public void ToSettings() {
            WindowChangeRequest(WindowType.SettingsWindow, true);
        }

        public void ShowLeaderboard() {
            GoogleAnalyticsV4.instance.LogScreen("Leaderboards request");
            SocialManager.ShowLeaderboards();
        }

        public void ToShop() {
            WindowChangeRequest(WindowType.ShopWindow, true);
        }

        /// <summary>
        /// Pressing Back on the main menu exits the whole application.
        /// </summary>
        public override void OnBackPressed() {
            Application.Quit();
        }
    }
}
