using System;
using System.Collections.Generic;
using ALNERO.Core;
using ALNERO.Core.Upgrades;
using ALNERO.Other;
using ALNERO.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static ALNERO.Entity.Pickable;
using static Tests.MenuTests;

namespace Tests
{
    public class ProgressRuleTests : GameTest
    {
        /// <summary>
        /// Seeds the saved balance before launch, so the shop opens with exactly that many coins.
        /// </summary>
        static ShopWindow OpenShop(int balance)
        {
            PlayerPrefs.SetInt("balance", balance);
            LaunchWithoutGift();
            Find<MainMenuWindow>().ToShop();
            return Find<ShopWindow>();
        }

        [Fact]
        public void ASavedChallengeRoundTripsAndGameOverKeepsOnlyTotalOrCompletedProgress()
        {
            // Fields as used here: the second flag marks a total challenge, the third is the
            // target, the fifth is progress and the last marks completion.
            var total = new ChallengeManager("1,1,10,10,4,0");
            Assert.Equal("1,1,10,10,4,0", total.GetChallengeInfo());
            Assert.Equal("Disqualify 10 competitors in total", total.GetChallengeDescription());
            // A total challenge keeps its progress over a game over, so 4 of 10 gives a ratio of
            // 0.4.
            total.OnGameOver();
            Assert.Equal(0.4f, total.GetChallengeCompleteRatio(), 4);

            // With the flag at 0 the target must be met in one run, so a game over resets progress
            // from 4 to 0.
            var oneRun = new ChallengeManager("1,0,10,10,4,0");
            oneRun.OnGameOver();
            Assert.Equal("1,0,10,10,0,0", oneRun.GetChallengeInfo());

            // A completed challenge stays complete through a game over.
            var done = new ChallengeManager("1,0,10,10,10,1");
            done.OnGameOver();
            Assert.True(done.ChallengeComplete());
        }

        [Fact]
        public void AChallengeCountsOnlyItsKindCompletesOnceAndSavesEachTotalStep()
        {
            var challenge = new ChallengeManager("1,1,2,10,0,0");
            int goals = 0;
            var saved = new List<string>();
            challenge.GoalReached += () => goals++;
            challenge.SaveRequest += saved.Add;

            // Coins and score do not count towards a kill challenge and request no save.
            challenge.OnCoinPickedUp();
            challenge.OnScoreAdded(50);
            Assert.Empty(saved);
            // Three kills against a target of 2. The first saves progress 1 and the second reaches
            // 2 and completes. The third still saves, but it neither passes the target nor raises
            // the goal again.
            for (int i = 0; i < 3; i++) challenge.OnEnemyKilled();
            Assert.Equal(1, goals);
            Assert.Equal("1,1,2,10,2,1", challenge.GetChallengeInfo());
            Assert.Equal(new[] { "1,1,2,10,1,0", "1,1,2,10,2,1", "1,1,2,10,2,1" }, saved);
        }

        [Fact]
        public void TheNextChallengeIsADifferentKind()
        {
            // With null saved info the manager creates a challenge itself. Forty rounds check that
            // each replacement changes kind.
            var challenge = new ChallengeManager(null);
            for (int i = 0; i < 40; i++)
            {
                var kind = challenge.GetChallengeInfo().Split(',')[0];
                challenge.CreateNewChallenge();
                Assert.NotEqual(kind, challenge.GetChallengeInfo().Split(',')[0]);
            }
        }

        [Fact]
        public void SavedSkinsVideosAndStreakReadBackAndALockedSkinIsRefused()
        {
            var data = new AppDataManager();
            // A fresh store owns only skin 1.
            Assert.Equal(new[] { 1 }, data.Skins);
            data.AddSkin(4);
            // Adding an owned skin again leaves a single entry, as the read-back below shows.
            data.AddSkin(4);
            // Choosing a skin that is not owned throws.
            Assert.Throws<Exception>(() => data.CurrentSkin = 9);
            data.CurrentSkin = 4;
            data.DaysInRow = 4;

            // A second instance reads everything back from the saved prefs.
            var again = new AppDataManager();
            Assert.Equal(new[] { 1, 4 }, again.Skins);
            Assert.Equal(4, again.CurrentSkin);
            Assert.Equal(4, again.DaysInRow);
            // A streak of 5 reads back as 0.
            again.DaysInRow = 5;
            Assert.Equal(0, again.DaysInRow);
        }

        [Fact]
        public void SpendingMoreThanTheBalanceThrowsAndLeavesItUnchanged()
        {
            PlayerPrefs.SetInt("balance", 100);
            var data = new AppDataManager();
            data.ChangeBalance(-70);
            // 100 − 70 leaves 30, so spending 31 throws and the balance stays 30.
            var error = Assert.Throws<Exception>(() => data.ChangeBalance(-31));
            Assert.Equal("Not enough balance.", error.Message);
            Assert.Equal(30, data.Balance);
        }

        [Fact]
        public void ADailyGiftIsGivenOncePer24HoursWithTheStreakDaysReward()
        {
            var rewards = new List<int>();
            var waits = new List<TimeSpan>();
            // Ticks 0 lies long in the past, so the gift is due at once. The same manager then
            // refuses a second claim.
            var first = new DailyGiftManager(0, 2);
            first.GiftReceived += (gifts, day, wait) => { rewards.Add(gifts[day]); waits.Add(wait); };
            Assert.True(first.CheckGift());
            Assert.False(first.CheckGift());
            // A last-gift time in the future means the gift is not due.
            Assert.False(new DailyGiftManager(DateTime.Now.AddMinutes(1).Ticks, 0).CheckGift());
            var due = new DailyGiftManager(DateTime.Now.AddMinutes(-1).Ticks, 4);
            due.GiftReceived += (gifts, day, wait) => rewards.Add(gifts[day]);
            Assert.True(due.CheckGift());

            // Streak day 2 paid 100 and day 4 paid 200.
            Assert.Equal(new[] { 100, 200 }, rewards);
            // After a claim, the next wait is almost exactly 24 hours.
            Assert.InRange(waits[0].TotalHours, 23.99, 24);
        }

        [Fact]
        public void UpgradesRaiseLevelsAtTheirPricesAndDoNothingAtTheTop()
        {
            // Each pickable holds two levels, the first for the false flag and the second for the
            // true flag. The top level is 5.
            var upgrades = new UpgradesManager(new Dictionary<PickableType, int[]>
            {
                { PickableType.Boots, new[] { 1, 4 } },
                { PickableType.Invulnerability, new[] { 5, 3 } },
                { PickableType.Card, new[] { 2, 1 } }
            });
            var raised = new List<string>();
            upgrades.Upgraded += (type, isValue, level, max, price) => raised.Add(type + " " + isValue + " " + level + "/" + max + " " + price);

            // Prices seen: level 1 costs 100, level 3 costs 400 and level 4 costs 800. A level at
            // the top costs 0.
            Assert.Equal(100, upgrades.GetNextUpgradePriceByPickable(PickableType.Boots, false));
            Assert.Equal(800, upgrades.GetNextUpgradePriceByPickable(PickableType.Boots, true));
            Assert.Equal(0, upgrades.GetNextUpgradePriceByPickable(PickableType.Invulnerability, false));
            Assert.True(upgrades.IncreaseIfPossible(PickableType.Boots, true));
            // Boots reached 5, so a second raise is refused and raises no event.
            Assert.False(upgrades.IncreaseIfPossible(PickableType.Boots, true));
            Assert.False(upgrades.IncreaseIfPossible(PickableType.Invulnerability, false));
            // Card refuses a true-flag raise although its level is 1.
            Assert.False(upgrades.IncreaseIfPossible(PickableType.Card, true));
            Assert.True(upgrades.IncreaseIfPossible(PickableType.Card, false));
            // Each event carries the new level, the top and the next price.
            Assert.Equal(new[] { "Boots True 5/5 0", "Card False 3/5 400" }, raised);

        }

        [Fact]
        public void ComboMultiplierRisesAModeChangeResetsItAndTheSameModeRaisesNothing()
        {
            var score = new ScoreManager();
            var modes = new List<ScoreManager.ScoringModeState>();
            var multipliers = new List<int>();
            score.ScoringModeChanged += modes.Add;
            score.ComboMultiplierChanged += multipliers.Add;

            // Setting the mode it already has raises no event and changes no multiplier.
            score.ScoringMode = ScoreManager.ScoringModeState.Combo;
            score.ScoringMode = ScoreManager.ScoringModeState.Combo;
            // 10 × 1 + 10 × 2 + 1 = 31. Each flagged score raises the multiplier, and the
            // unflagged 1 counts as is.
            score.AddScore(10, true, true);
            score.AddScore(10, true, true);
            score.AddScore(1, false, false);
            Assert.Equal(31, score.Score);
            // Leaving combo resets the multiplier, so back in combo the next 10 counts once: 41 +
            // 10 = 51. The reset itself raises no multiplier event, hence 2, 3, 2.
            score.ScoringMode = ScoreManager.ScoringModeState.Regular;
            score.AddScore(10, true, true);
            score.ScoringMode = ScoreManager.ScoringModeState.Combo;
            score.AddScore(10, true, true);
            Assert.Equal(51, score.Score);
            Assert.Equal(new[] { ScoreManager.ScoringModeState.Combo, ScoreManager.ScoringModeState.Regular, ScoreManager.ScoringModeState.Combo }, modes);
            Assert.Equal(new[] { 2, 3, 2 }, multipliers);
        }

        [Fact]
        public void UnaffordableUpgradeRowsAreDimmedAndTheNotificationIconsFollowTheBalance()
        {
            // With 50 coins the speed upgrade cannot be paid for. Its row is at 0.6 alpha and both
            // notification icons stay off.
            var shop = OpenShop(50);
            shop.ToggleView(false);
            var button = Get<Button>(shop, "_speedSpawnUpgradeButton").GetComponent<Image>();
            var icon = Get<GameObject>(shop, "_upgradesNotificationIcon");
            var menuIcon = Get<GameObject>(Hidden<MainMenuWindow>(), "_shopNotificationIcon");
            Assert.Equal(0.6f, button.color.a);
            Assert.False(icon.activeSelf);
            Assert.False(menuIcon.activeSelf);
            // The purchase is refused and the balance is unchanged.
            shop.UpgradeSpeed(false);
            Assert.Equal(50, PlayerPrefs.GetInt("balance", 0));

            // 50 + 60 = 110 makes the upgrade affordable, and buying it leaves 10 and dims the row
            // again.
            shop.WatchVideoForReward(60);
            Assert.Equal(1f, button.color.a);
            Assert.True(icon.activeSelf);
            Assert.True(menuIcon.activeSelf);
            shop.UpgradeSpeed(false);
            Assert.Equal(10, PlayerPrefs.GetInt("balance", 0));
            Assert.Equal(0.6f, button.color.a);
            Assert.False(icon.activeSelf);
        }

        [Fact]
        public void AVideoSkinUnlocksAtItsVideoCountAndASkippedVideoCountsNothing()
        {
            // "9-2" records two watched videos for skin 9, which needs four.
            PlayerPrefs.SetString("watchedVideos", "9-2");
            var shop = OpenShop(0);
            // Steps the carousel four times, waiting 0.6 s after each step.
            for (int i = 0; i < 4; i++)
            {
                shop.Next();
                Host.Run(0.6f);
            }
            var left = Get<Text>(shop, "_remainingVideos");
            Assert.Equal("2 ADS LEFT", left.text);
            // A skipped video does not count.
            Advertisement.HostResult = ShowResult.Skipped;
            shop.WatchVideoToUnlockSkin();
            Assert.Equal("2 ADS LEFT", left.text);
            Advertisement.HostResult = ShowResult.Finished;
            shop.WatchVideoToUnlockSkin();
            Assert.Equal("1 ADS LEFT", left.text);
            // The skin is still locked with one video left.
            Assert.Equal("1", PlayerPrefs.GetString("openedSkins", "1"));
            // The fourth video unlocks the skin and shows the choose container.
            shop.WatchVideoToUnlockSkin();
            Assert.True(Get<GameObject>(shop, "_chooseContainer").activeSelf);

            // Both the unlock and the video count must survive a relaunch.
            Relaunch();
            Assert.Equal("1,9", PlayerPrefs.GetString("openedSkins", ""));
            Assert.Equal("9-4", PlayerPrefs.GetString("watchedVideos", ""));
        }

        [Fact]
        public void AfterBuyingA200SkinWith500CoinsTheShopStillBuysA250One()
        {
            var shop = OpenShop(500);
            // 500 − 200 − 250 = 50, so the first purchase must not block the second.
            for (int i = 0; i < 2; i++)
            {
                shop.Next();
                Host.Run(0.6f);
                shop.BuySkin();
            }
            Assert.Equal(50, PlayerPrefs.GetInt("balance", 0));
            Assert.Equal("1,2,5", PlayerPrefs.GetString("openedSkins", ""));
        }

        [Fact]
        public void EachChallengeSaveAndReachedGoalReachesItsHandlerOnce()
        {
            LaunchWithoutGift();
            var challenge = Get<ChallengeManager>(Find<ApplicationManager>(), "_challengeManager");
            // A second subscription would double every save and every goal handling.
            Assert.Single(Get<Delegate>(challenge, "GoalReached").GetInvocationList());
            Assert.Single(Get<Delegate>(challenge, "SaveRequest").GetInvocationList());
        }
    }
}
