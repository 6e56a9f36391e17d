/*
 * Drives the menu side of the game through the test host. Each fact launches with chosen
 * PlayerPrefs, calls window methods the way buttons would and advances simulated time with
 * Host.Run. It then checks UI text, saved preferences and what the ads, share, notification and
 * games-service classes recorded. Relaunch proves that a value was saved and is read back on
 * start. Balance and Hidden read the UI through UIManager, and PlayToGameOver plays one round
 * through to the game-over window. A window must be open before its methods are called, and time
 * must pass before timed animations or delayed rewards are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALNERO.Core;
using ALNERO.Entity;
using ALNERO.Other;
using ALNERO.UI;
using ALNERO.UI.Animated;
using ALNERO.Utilities;
using Assets.SimpleAndroidNotifications;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Example.Build;

namespace Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Returns the balance as the on-screen text, a string, so callers compare it with text or
        /// parse it. Comparing it with the saved balance preference, as after each restart, shows
        /// that the display matches the save.
        /// </summary>
        internal static string Balance() => Get<Text>(Find<UIManager>(), "_balanceValue").text;

        /// <summary>
        /// Passing true to GetComponentsInChildren includes inactive objects, so this reaches
        /// windows that are closed, which Find does not return (the back-button fact expects null
        /// from Find for a closed window); index 0 throws if the UI has no such component.
        /// </summary>
        internal static T Hidden<T>() where T : Component => Find<UIManager>().GetComponentsInChildren<T>(true)[0];

        /// <summary>
        /// Starts a round, kills the player and waits 2.5 seconds, past the roughly two-second
        /// second-chance wait measured in RoundRuleTests, so the game-over window is open on
        /// return. The callback runs after the death but before that wait, in time to change what
        /// the game-over screenshot captures.
        /// </summary>
        static void PlayToGameOver(Action beforeScreenshot = null)
        {
            StartRound();
            KillPlayer();
            beforeScreenshot?.Invoke();
            Host.Run(2.5f);
        }

        [Fact]
        public void GameOverRendersAScreenshotAtBestEnemyDetailAndSavesSubmitsAndShowsTheBestScore()
        {
            // A best score of 1 is stored so the round's score is expected to beat it and become
            // the best that is shown, submitted to the leaderboard and saved.
            PlayerPrefs.SetInt("highScore", 1);
            LaunchWithoutGift();
            LODSwitcher lod = null;
            // The LOD switcher is asked for its best level inside the callback, so this happens
            // before the 2.5-second wait during which the game-over screenshot is rendered.
            PlayToGameOver(() => (lod = Find<LODSwitcher>()).SetBestLodFor(0.02f));

            var over = Find<GameOverSubWindow>();
            var score = Get<ScoreManager>(CurrentGame(), "_scoreManager").Score;
            // Two renders are expected: a 256-pixel-wide sprite in the window and a separate
            // 1024-pixel-wide texture.
            Assert.Equal(256, Get<Image>(over, "_screenShot").sprite.texture.width);
            Assert.Equal(1024, Get<Texture2D>(over, "_highResScreenshot").width);
            // With the best LOD requested, level 0 is expected active and level 2 hidden.
            Assert.True(Get<GameObject[]>(lod, "_levels")[0].activeSelf);
            Assert.False(Get<GameObject[]>(lod, "_levels")[2].activeSelf);
            Assert.Equal(score.ToString(), Get<Text>(over, "_highScore").text);
            Assert.Equal(score, PlayGamesPlatform.HostBestScores["YOUR_LEADERBOARD_ID"]);
            // The screenshot camera must drop its render texture once done, because a Unity camera
            // with a targetTexture keeps drawing into that texture.
            Assert.True(Get<Camera>(Get<GameOverScreenshotRenderer>(CurrentGame(), "_gameOverScreenshotRenderer"), "_cam").targetTexture == null);
            // The saved best must survive a restart, so it is read back after Relaunch.
            Relaunch();
            Assert.Equal(score, PlayerPrefs.GetInt("highScore", 0));
        }

        [Fact]
        public void GameOverButtonsPayAVideoShareRateAndRestartWithAnInterstitialEveryFourthTime()
        {
            LaunchWithoutGift();
            PlayToGameOver();
            var over = Find<GameOverSubWindow>();

            var balance = int.Parse(Balance());
            // The reward is checked as a delta of 50 on the balance after the round, and the
            // add-coins button is expected to hide once the video pays.
            over.WatchVidForCoins(50);
            Assert.Equal((balance + 50).ToString(), Balance());
            Assert.False(Get<GameObject>(over, "_addCoinsButton").activeSelf);
            over.Share();
            // Exactly one share is expected. Path.GetDirectoryName must equal DataPath exactly, so
            // the file has to sit directly in that folder, not in a subfolder, and it must exist
            // on disk.
            var share = Assert.Single(NativeShare.HostShares);
            Assert.Equal(DataPath, Path.GetDirectoryName(share.HostFiles[0]));
            Assert.True(File.Exists(share.HostFiles[0]));
            Assert.Contains("https://play.google.com/store/apps/details?id=com.example.football", share.HostText);
            over.GoToGoogleStore();
            Assert.Equal("market://details?id=com.example.football", Assert.Single(Host.OpenedURLs));

            // No interstitial is allowed before any of the four restarts, and exactly one after
            // the fourth. The first three restarts each play another round so the next restart has
            // a game-over window, while the fourth leaves the game in the menu.
            for (int restart = 1; restart <= 4; restart++)
            {
                Assert.Empty(MobileAds.HostShownInterstitials);
                Find<GameOverSubWindow>().Restart();
                Host.Run(0.5f);
                Assert.True(Find<MainMenuWindow>().gameObject.activeSelf);
                Assert.Equal(PlayerPrefs.GetInt("balance", 0).ToString(), Balance());
                if (restart < 4) PlayToGameOver();
            }
            Assert.Single(MobileAds.HostShownInterstitials);
            // The floor of 90 is the 50 from the video plus ten for each of the four rounds
            // started, the amount a round start pays in RoundTests.
            Assert.True(PlayerPrefs.GetInt("balance", 0) >= 90);
        }

        [Fact]
        public void AChallengeProgressesCompletesPaysAtTheNextMenuAndCanBeSkippedWithAVideo()
        {
            PlayerPrefs.SetString("_challengeInfo", "2,0,3,10,0,0");
            LaunchWithoutGift();
            var menu = Find<MainMenuWindow>();
            Assert.Equal("Reach 3 score in one run", Get<Text>(menu, "_challengeDescr").text);

            StartRound();
            Host.Run(2.5f);
            // The completion message is expected at x 0 after 2.5 seconds of play, its shown
            // position.
            Assert.Equal(0f, Get<RectTransform>(Find<GameWindow>(), "_challengeCompleteMessage").anchoredPosition.x);
            // The regex pins the first four fields, lets the fifth be any number and expects the
            // last field to become 1 once the challenge completes in the round.
            Assert.Matches("^2,0,3,10,[0-9]+,1$", PlayerPrefs.GetString("_challengeInfo", ""));

            Relaunch();
            // Payment comes at the next launch, not during the round: the balance of 20 is checked
            // only after Relaunch, with the coin animation running.
            Assert.Equal("20", Balance());
            Assert.True(Get<Transform>(Find<CoinsAnimation>(), "_container").gameObject.activeSelf);
            Host.Run(1.5f);
            // The menu is looked up again because Relaunch created a new window; the old reference
            // belongs to the previous launch.
            menu = Find<MainMenuWindow>();
            Assert.Equal("challenge #2", Get<Text>(menu, "_challengeNum").text);
            Assert.False(PlayerPrefs.GetString("_challengeInfo", "").StartsWith("2,"));
            Assert.Equal(0f, Get<Image>(menu, "_challengeFill").fillAmount);

            // Skipping with a video pays ten more (20 to 30), and the next challenge number shows
            // after 1.6 seconds.
            menu.SkipChallenge();
            Host.Run(1.6f);
            Assert.Equal("30", Balance());
            Assert.Equal("challenge #3", Get<Text>(menu, "_challengeNum").text);
        }

        [Fact]
        public void TheDailyGiftIsPaidShownAndRemindedThenLetsAPendingChallengeRewardFollow()
        {
            // The seeded record already ends in 1, a completed challenge still waiting to pay, so
            // the gift and that reward are both due at launch.
            PlayerPrefs.SetString("_challengeInfo", "2,0,3,10,3,1");
            // Unlike LaunchWithoutGift, this launch lets the daily gift window open.
            Launch(1.5f);
            var gift = Find<DailyGiftWindow>();
            // Only the first-day gift has paid while the window is open: 25 coins, the first
            // received mark set and a reminder scheduled just under 24 hours ahead, matching the
            // saved next-reward time.
            Assert.Equal("25", Balance());
            Assert.True(Get<GameObject[]>(gift, "_receivedMarks")[0].activeSelf);
            Assert.False(Get<GameObject[]>(gift, "_receivedMarks")[1].activeSelf);
            Assert.StartsWith("NEXT GIFT IN 23:59:", Get<Text>(gift, "_timeLeftText").text);
            Assert.True(Get<Transform>(Find<CoinsAnimation>(), "_container").gameObject.activeSelf);
            Assert.InRange(Assert.Single(NotificationManager.HostSent).Delay.TotalHours, 23.9, 24);
            Assert.Equal(1, PlayerPrefs.GetInt("_daysInRow", 0));
            Assert.InRange(new DateTime(long.Parse(PlayerPrefs.GetString("_nextRewardDate", "0"))) - DateTime.Now, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
            // The challenge still shows #1 while the gift window is open, so the pending reward is
            // held back until the gift closes.
            Assert.Equal("challenge #1", Get<Text>(Find<MainMenuWindow>(), "_challengeNum").text);

            gift.Hide();
            Assert.False(gift.gameObject.activeSelf);
            // Closing the gift releases the held reward at once (25 to 35), and the next challenge
            // appears 1.6 seconds later.
            Assert.Equal("35", Balance());
            Host.Run(1.6f);
            Assert.Equal("challenge #2", Get<Text>(Find<MainMenuWindow>(), "_challengeNum").text);
        }

        [Fact]
        public void TheShopBrowsesBuysChoosesSkinsPaysVideosAndSwitchesTabs()
        {
            // 250 coins cover the 200-coin skin with 50 left, and the 30-coin video then brings
            // the balance to 80.
            PlayerPrefs.SetInt("balance", 250);
            LaunchWithoutGift();
            Find<MainMenuWindow>().ToShop();
            var shop = Find<ShopWindow>();
            // Next scrolls to the second model, which must be centred at x 0 to three decimal
            // places after 0.6 seconds.
            shop.Next();
            Host.Run(0.6f);
            Assert.Equal(0f, Example.Scenes.ShopView.Models[1].transform.localPosition.x, 3);
            Assert.Equal("De Gea", Get<Text>(shop, "_skinName").text);
            Assert.Equal("200", Get<Text>(shop, "_price").text);

            shop.BuySkin();
            Assert.Equal("50", Balance());
            // Buying only reveals the choose controls; the skin is not worn until
            // AcceptChosenSkin.
            Assert.True(Get<GameObject>(shop, "_chooseContainer").activeSelf);
            shop.WatchVideoForReward(30);
            Assert.Equal("80", Balance());
            // ToggleView(false) shows the upgrade objects and hides the skin objects; true
            // switches back to skins before accepting.
            shop.ToggleView(false);
            Assert.True(Get<GameObject[]>(shop, "_updateObjects")[0].activeSelf);
            Assert.False(Get<GameObject[]>(shop, "_skinObjects")[0].activeSelf);
            shop.ToggleView(true);

            shop.AcceptChosenSkin();
            Host.Run(0.5f);
            // The accepted skin shows as the material named player2 on the player, and the owned
            // list is saved as "1,2".
            Assert.Equal("player2", Get<Material[]>(Find<Player>(), "_playerMaterials")[0].name);
            Assert.Equal("1,2", PlayerPrefs.GetString("openedSkins", ""));
        }

        [Fact]
        public void AnUpgradeIsChargedSavedAppliedToTheRoundAndShowsItsTopLevel()
        {
            // The three upgrades together must cost 1000 of the 1150 coins, leaving 150. The card
            // starts at level 4, so one upgrade takes it to its top, 5, where the max icon shows
            // and the button is disabled.
            PlayerPrefs.SetInt("balance", 1150);
            PlayerPrefs.SetInt("_cardSpawnLevel", 4);
            PlayerPrefs.SetInt("_bootsValue", 2);
            PlayerPrefs.SetInt("_invulnSpawnLevel", 2);
            LaunchWithoutGift();
            Find<MainMenuWindow>().ToShop();
            var shop = Find<ShopWindow>();
            shop.ToggleView(false);

            shop.UpgradeShield(true);
            shop.UpgradeCard();
            shop.UpgradeSpeed(false);
            Assert.Equal("150", Balance());
            // Upgrading clears the notification icons on the tab and on the main menu; the menu is
            // hidden while the shop is open, hence Hidden.
            Assert.False(Get<GameObject>(shop, "_upgradesNotificationIcon").activeSelf);
            Assert.False(Get<GameObject>(Hidden<MainMenuWindow>(), "_shopNotificationIcon").activeSelf);
            Assert.Equal("2 / 5", Get<Text>(shop, "_speedSpawnRate").text);
            Assert.Equal("200", Get<Text>(shop, "_speedSpawnUpgradePrice").text);
            Assert.Equal("5 / 5", Get<Text>(shop, "_cardSpawnRate").text);
            Assert.True(Get<GameObject>(shop, "_cardSpawnUpgradeMaxIcon").activeSelf);
            Assert.False(Get<Button>(shop, "_cardSpawnUpgradeButton").interactable);
            // The upgrades are checked where a round uses them: pickup spawn rates indexed by
            // PickableType, and the invulnerability time.
            var game = CurrentGame();
            var rates = Get<float[]>(Get<PickablesManager>(game, "_pickablesManager"), "_spawnRates");
            Assert.Equal(9f, rates[(int)Pickable.PickableType.Boots]);
            Assert.Equal(17f, rates[(int)Pickable.PickableType.Card]);
            Assert.Equal(4f, Get<float>(game, "_invulnTime"));

            // After a restart the levels are read back from PlayerPrefs and shown in the hidden
            // shop.
            Relaunch();
            Assert.Equal(2, PlayerPrefs.GetInt("_bootsSpawnLevel", 0));
            Assert.Equal("2 / 5", Get<Text>(Hidden<ShopWindow>(), "_shieldDuration").text);
        }

        [Fact]
        public void SoundAndMusicSwitchesAreSavedAndApplied()
        {
            // Both switches start on, as the playing crowd loop shows, and each is flipped once.
            LaunchWithoutGift();
            Find<MainMenuWindow>().ToSettings();
            var settings = Find<SettingsWindow>();
            // The crowd source is taken before switching so that the same source can be seen to
            // stop.
            var crowd = Get<AudioSource>(Find<SurroundingSoundsController>(), "_source");
            Assert.True(crowd.isPlaying);

            settings.ControlSound();
            settings.ControlMusic();
            Assert.Equal("sound_off", Get<Image>(settings, "_soundIcon").sprite.name);
            Assert.Equal("music_off", Get<Image>(settings, "_musicIcon").sprite.name);
            Assert.False(crowd.isPlaying);
            Assert.False(Find<Player>().SoundOn);
            Assert.False(Camera.main.GetComponent<AudioSource>().enabled);

            // Objects created by Relaunch must read the saved switches: crowd silent, player
            // muted, camera music disabled and icon still off. Starting a round must not start the
            // music either.
            Relaunch();
            Assert.False(Get<AudioSource>(Find<SurroundingSoundsController>(), "_source").isPlaying);
            Assert.False(Find<Player>().SoundOn);
            Assert.False(Camera.main.GetComponent<AudioSource>().enabled);
            Assert.Equal("sound_off", Get<Image>(Hidden<SettingsWindow>(), "_soundIcon").sprite.name);
            StartRound();
            Assert.False(Camera.main.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void TheLeaderboardIsShownWhenSignedInAndAMessageOtherwise()
        {
            // Log lines are read from Console.Out. The original writer is kept so the finally
            // block restores it even when an assert fails.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Sign-in fails on the first launch only; after Relaunch the leaderboard is
                // expected to open, so this flag must not carry over.
                PlayGamesPlatform.HostSignInFails = true;
                LaunchWithoutGift();
                Find<MainMenuWindow>().ShowLeaderboard();
                Assert.Contains("Cannot show leaderboard: not authenticated", output.ToString());
                Assert.DoesNotContain("[PlayGames] leaderboards", output.ToString());

                Relaunch();
                Find<MainMenuWindow>().ShowLeaderboard();
                Assert.Contains("[PlayGames] leaderboards", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void BackReturnsToTheMainMenuAndQuitsFromIt()
        {
            // Back from settings or the shop must close that window, so Find then gives null, and
            // must reactivate the menu without quitting; only Back on the menu itself requests
            // quit.
            LaunchWithoutGift();
            var menu = Find<MainMenuWindow>();
            menu.ToSettings();
            Find<SettingsWindow>().OnBackPressed();
            Assert.True(menu.gameObject.activeSelf);
            Assert.Null(Find<SettingsWindow>());
            menu.ToShop();
            Find<ShopWindow>().OnBackPressed();
            Assert.True(menu.gameObject.activeSelf);
            Assert.Null(Find<ShopWindow>());
            Assert.False(Host.QuitRequested);

            menu.OnBackPressed();
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void TheAdsProviderPreloadsShowsEveryFourthInterstitialPlaysVideosAndMakesBanners()
        {
            LaunchWithoutGift();
            // Launching initializes MobileAds with the app id and preloads an interstitial.
            Assert.Equal("example-app-id", MobileAds.HostAppId);
            Assert.True(AdsProvider.IsInterLoaded());
            var shown = new List<bool>();
            // Eight requests each report whether an ad was shown: only the 4th and 8th show.
            // Because InterstitialAd.Show unloads the ad it shows, the provider must reload after
            // each one to be loaded again at the end.
            for (int i = 0; i < 8; i++) AdsProvider.ShowInter(shown.Add);
            Assert.Equal(new[] { false, false, false, true, false, false, false, true }, shown);
            Assert.Equal(2, MobileAds.HostShownInterstitials.Count);
            Assert.True(AdsProvider.IsInterLoaded());

            // With no video ready the provider reports none loaded. With one ready, a Skipped
            // result reaches the callback, and the initial Finished value shows the callback
            // really ran.
            Advertisement.HostVideoReady = false;
            Assert.False(AdsProvider.IsVideoLoaded());
            Advertisement.HostVideoReady = true;
            Advertisement.HostResult = ShowResult.Skipped;
            ShowResult result = ShowResult.Finished;
            AdsProvider.ShowVideo(r => result = r);
            Assert.Equal(ShowResult.Skipped, result);
            Assert.Equal("rewardedVideo", Assert.Single(Advertisement.HostShownPlacements));

            // Two ShowBanner calls must leave one banner recorded. BannerView records one per
            // LoadAd, so the provider must not load a second.
            AdsProvider.ShowBanner();
            AdsProvider.ShowBanner();
            Assert.Equal("example-banner-id", Assert.Single(MobileAds.HostBanners));
        }
    }
}
