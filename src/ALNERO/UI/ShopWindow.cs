/*
 * Drives a shop screen with two views: a skin carousel, where skins are browsed, bought with
 * currency, unlocked by finishing video ads or chosen for play, and an upgrades panel for three
 * pickable types. Init must run before anything else. It builds the skin table, copies the owned
 * skin IDs, keeps the caller's watched-video dictionary and stores the three upgrade records that
 * the buttons and availability checks read. Purchases and ad rewards change local state and then
 * raise events, leaving persistence to subscribers. Upgrade clicks only check affordability and
 * raise UpgradeRequested. ConfigureInfo redraws the skin panel from _chosenSkin after every move,
 * purchase or unlock.
 */
using ALNERO.Core.Upgrades;
using ALNERO.Entity;
using ALNERO.Other;
using System;
using System.Collections.Generic;
using System.Linq;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

namespace ALNERO.UI
{
    public class ShopWindow : Window
    {
        /// <summary>
        /// Every skin event carries skin IDs from SkinInfo.ID, not carousel indexes. SkinBought
        /// also passes the price paid. SkinChosen, SkinBought and UpgradeRequested are called
        /// directly, so a handler must be attached before the matching click succeeds.
        /// </summary>
        public event Utilities.CommonDelegates.IntArgEventHandler SkinChosen;
        public event Utilities.CommonDelegates.TwoIntArgsEventHandler SkinBought;
        public event Utilities.CommonDelegates.IntArgEventHandler VideoWatchedForSkin;
        public event Utilities.CommonDelegates.IntArgEventHandler SkinUnlocked;
        public event Utilities.CommonDelegates.IntArgEventHandler VideoWatchedForCurrency;
        /// <summary>
        /// Raised with the pickable type and a flag. The flag is true when the duration (value)
        /// level should rise and false for the spawn-rate level.
        /// </summary>
        public event UpgradesManager.OnUpgradeRequested UpgradeRequested;

        /// <summary>
        /// True when at least one upgrade row has a positive price that the balance covers. It
        /// drives the notification icon.
        /// </summary>
        public bool HasAvailableUpgrades { get; private set; }

        /// <summary>
        /// Local copy of the currency balance. Every affordability check reads it. It changes here
        /// only through UpdateBalance, BuySkin or a finished reward ad.
        /// </summary>
        private int _balance;
        [SerializeField] private ShopViewController _shopViewController;

        /// <summary>
        /// Owned skin IDs, copied from Init's array, so additions made here do not touch the
        /// caller's array.
        /// </summary>
        private List<int> _unlockedSkins;
        /// <summary>
        /// Finished-ad counts per skin ID. This is the caller's own dictionary object, so
        /// increments made here are visible to the caller.
        /// </summary>
        private Dictionary<int, int> _watchedVideosForSkins;

        /// <summary>
        /// Both skin fields are indexes into _allSkins, not IDs. The first is the skin in use when
        /// Init ran; the second is the current carousel position.
        /// </summary>
        private int _currentlyUsedSkin;
        private int _chosenSkin;

        /// <summary>
        /// Ordered as the carousel shows skins. A skin's ID is independent of its position.
        /// </summary>
        private SkinInfo[] _allSkins;

        [SerializeField] private Text _skinName;
        [SerializeField] private GameObject _chooseContainer;
        [SerializeField] private GameObject _buyContainer;
        [SerializeField] private Text _price;
        [SerializeField] private GameObject _watchVideoContainer;
        [SerializeField] private Text _remainingVideos;
        [SerializeField] private Button _prevButton;
        [SerializeField] private Button _nextButton;
        [SerializeField] private Text _counter;

        [SerializeField] private GameObject[] _skinObjects;
        [SerializeField] private GameObject[] _updateObjects;

        [SerializeField] private Button _toSkinsButton;
        [SerializeField] private Image _toSkinsButtonIcon;
        [SerializeField] private Button _toUpdatesButton;
        [SerializeField] private Image _toUpdatesButtonIcon;
        [SerializeField] private GameObject _upgradesNotificationIcon;

        #region UpgradeFields
        [SerializeField] private Text _speedSpawnRate;
        [SerializeField] private Text _speedSpawnUpgradePrice;
        [SerializeField] private GameObject _speedSpawnUpgradeCoin;
        [SerializeField] private GameObject _speedSpawnUpgradeMaxIcon;
        [SerializeField] private Button _speedSpawnUpgradeButton;

        [SerializeField] private Text _speedDuration;
        [SerializeField] private Text _speedDurationUpgradePrice;
        [SerializeField] private GameObject _speedDurationUpgradeCoin;
        [SerializeField] private GameObject _speedDurationUpgradeMaxIcon;
        [SerializeField] private Button _speedDurationUpgradeButton;
        /// <summary>
        /// The stored Upgrade records supply current levels and next prices to the click handlers
        /// and to the balance refresh.
        /// </summary>
        private Upgrade _currentSpeedUpgrade;

        [SerializeField] private Text _shieldSpawnRate;
        [SerializeField] private Text _shieldSpawnUpgradePrice;
        [SerializeField] private GameObject _shieldSpawnUpgradeCoin;
        [SerializeField] private GameObject _shieldSpawnUpgradeMaxIcon;
        [SerializeField] private Button _shieldSpawnUpgradeButton;

        [SerializeField] private Text _shieldDuration;
        [SerializeField] private Text _shieldDurationUpgradePrice;
        [SerializeField] private GameObject _shieldDurationUpgradeCoin;
        [SerializeField] private GameObject _shieldDurationUpgradeMaxIcon;
        [SerializeField] private Button _shieldDuratioinUpgradeButton;
        private Upgrade _currentShieldUpgrade;

        [SerializeField] private Text _cardSpawnRate;
        [SerializeField] private Text _cardSpawnUpgradePrice;
        [SerializeField] private GameObject _cardSpawnUpgradeCoin;
        [SerializeField] private GameObject _cardSpawnUpgradeMaxIcon;
        [SerializeField] private Button _cardSpawnUpgradeButton;
        private Upgrade _currentCardUpgrade;
        #endregion

        /// <summary>
        /// Found in the scene by Init. It plays the notification sound after a successful purchase
        /// or upgrade request.
        /// </summary>
        private SurroundingSoundsController _soundController;

        public void Init(int[] unlockedSkins,
          int currentSkin,
          int balance,
          Dictionary<int, int> watchedVidsForSkins,
          Upgrade[] upgrades)
        {
            _soundController = FindObjectOfType<SurroundingSoundsController>();
            // Reset before the rows are configured, because the per-row availability check can
            // only set it to true.
            HasAvailableUpgrades = false;

            _balance = balance;
            _unlockedSkins = new List<int>(unlockedSkins);
            _watchedVideosForSkins = watchedVidsForSkins;

            _allSkins = new SkinInfo[10];
            _allSkins[0] = new SkinInfo { Name = "Standard", Price = 0, ID = 1, ForVideo = false };
            _allSkins[1] = new SkinInfo { Name = "De Gea", Price = 200, ID = 2 };
            _allSkins[2] = new SkinInfo { Name = "Neuer", Price = 250, ID = 5 };
            _allSkins[3] = new SkinInfo { Name = "Kagawa", Price = 350, ID = 4 };
            _allSkins[4] = new SkinInfo { Name = "Suarez", Price = 200, ID = 9, ForVideo = true, VideoPrice = 4 };
            _allSkins[5] = new SkinInfo { Name = "Ibrahimovic", Price = 650, ID = 3 };
            _allSkins[6] = new SkinInfo { Name = "Salah", Price = 900, ID = 10 };
            _allSkins[7] = new SkinInfo { Name = "Neymar", Price = 200, ID = 7, ForVideo = true, VideoPrice = 7 };
            _allSkins[8] = new SkinInfo { Name = "Ronaldo", Price = 200, ID = 8, ForVideo = true, VideoPrice = 10 };
            _allSkins[9] = new SkinInfo { Name = "Messi", Price = 1500, ID = 6 };

            // Converts the saved skin ID to its carousel index. For example, ID 5 gives index 2,
            // and an unknown ID falls back to index 0.
            _chosenSkin = _currentlyUsedSkin = GetSkinIndexByID(currentSkin);

            // Only Boots, Invulnerability and Card are handled, and Card has only a spawn-rate
            // row. UpdateUpgradeButtonsAvailability() and the Upgrade* handlers read all three
            // _current*Upgrade fields, so the array must contain each of these types.
            for (int i = 0; i < upgrades.Length; i++)
            {
                switch (upgrades[i].PickableType)
                {
                    case Pickable.PickableType.Boots:
                        ConfigUpgradeField(Pickable.PickableType.Boots, false, upgrades[i].SpawnRateLevel, upgrades[i].MaxRateLevel, upgrades[i].NextSpawnPrice);
                        ConfigUpgradeField(Pickable.PickableType.Boots, true, upgrades[i].ValueLevel, upgrades[i].MaxValueLevel, upgrades[i].NextValuePrice);
                        _currentSpeedUpgrade = upgrades[i];
                        break;
                    case Pickable.PickableType.Invulnerability:
                        ConfigUpgradeField(Pickable.PickableType.Invulnerability, false, upgrades[i].SpawnRateLevel, upgrades[i].MaxRateLevel, upgrades[i].NextSpawnPrice);
                        ConfigUpgradeField(Pickable.PickableType.Invulnerability, true, upgrades[i].ValueLevel, upgrades[i].MaxValueLevel, upgrades[i].NextValuePrice);
                        _currentShieldUpgrade = upgrades[i];
                        break;
                    case Pickable.PickableType.Card:
                        ConfigUpgradeField(Pickable.PickableType.Card, false, upgrades[i].SpawnRateLevel, upgrades[i].MaxRateLevel, upgrades[i].NextSpawnPrice);
                        _currentCardUpgrade = upgrades[i];
                        break;
                }
            }

            // Shows the notification icon if any row configured above was affordable.
            _upgradesNotificationIcon.SetActive(HasAvailableUpgrades);
        }

        #region OnClicks
        /// <summary>
        /// duration selects the value row; false selects the spawn-rate row. Only affordability is
        /// checked here. Balance and levels stay unchanged until the owner calls UpdateBalance and
        /// ConfigUpgradeField.
        /// </summary>
        public void UpgradeSpeed(bool duration)
        {
            int price = duration ? _currentSpeedUpgrade.NextValuePrice : _currentSpeedUpgrade.NextSpawnPrice;
            if (_balance >= price)
            {
                GoogleAnalyticsV4.instance.LogEvent("Currency transaction", "Spend",
                    "Upgraded speed " + (duration ? "duration" : "spawn rate") + " to level " + (duration ? _currentSpeedUpgrade.ValueLevel + 1 : _currentSpeedUpgrade.SpawnRateLevel + 1), 1);
                UpgradeRequested(Pickable.PickableType.Boots, duration);
                _soundController.PlayNotification();
            }
        }

        /// <summary>
        /// Same flow as UpgradeSpeed, applied to the Invulnerability rows.
        /// </summary>
        public void UpgradeShield(bool duration)
        {
            int price = duration ? _currentShieldUpgrade.NextValuePrice : _currentShieldUpgrade.NextSpawnPrice;
            if (_balance >= price)
            {
                GoogleAnalyticsV4.instance.LogEvent("Currency transaction", "Spend",
                    "Upgraded shield " + (duration ? "duration" : "spawn rate") + " to level " + (duration ? _currentShieldUpgrade.ValueLevel + 1 : _currentShieldUpgrade.SpawnRateLevel + 1), 1);
                UpgradeRequested(Pickable.PickableType.Invulnerability, duration);
                _soundController.PlayNotification();
            }
        }

        /// <summary>
        /// Card has only a spawn-rate row, so the request always passes false.
        /// </summary>
        public void UpgradeCard()
        {
            if (_balance >= _currentCardUpgrade.NextSpawnPrice)
            {
                GoogleAnalyticsV4.instance.LogEvent("Currency transaction", "Spend",
                    "Upgraded card spawn rate to level " + (_currentCardUpgrade.SpawnRateLevel + 1), 1);
                UpgradeRequested(Pickable.PickableType.Card, false);
                _soundController.PlayNotification();
            }
        }
        #endregion

        /// <summary>
        /// Redraws one upgrade row as level over max, for example 2 / 5, then tints it by
        /// affordability. At max level the price text and coin are hidden, the max icon is shown
        /// and the button is disabled. Card ignores isValue, and any other type throws.
        /// </summary>
        public void ConfigUpgradeField(Pickable.PickableType pickableType, bool isValue, int newValue, int maxValue, int newPrice)
        {
            Text statusField, upgradePriceField;
            GameObject upgradeCoin, maxIcon;
            Button upgradeButton;
            switch (pickableType)
            {
                case Pickable.PickableType.Boots:
                    statusField = isValue ? _speedDuration : _speedSpawnRate;
                    upgradePriceField = isValue ? _speedDurationUpgradePrice : _speedSpawnUpgradePrice;
                    upgradeCoin = isValue ? _speedDurationUpgradeCoin : _speedSpawnUpgradeCoin;
                    upgradeButton = isValue ? _speedDurationUpgradeButton : _speedSpawnUpgradeButton;
                    maxIcon = isValue ? _speedDurationUpgradeMaxIcon : _speedSpawnUpgradeMaxIcon;
                    break;
                case Pickable.PickableType.Invulnerability:
                    statusField = isValue ? _shieldDuration : _shieldSpawnRate;
                    upgradePriceField = isValue ? _shieldDurationUpgradePrice : _shieldSpawnUpgradePrice;
                    upgradeCoin = isValue ? _shieldDurationUpgradeCoin : _shieldSpawnUpgradeCoin;
                    upgradeButton = isValue ? _shieldDuratioinUpgradeButton : _shieldSpawnUpgradeButton;
                    maxIcon = isValue ? _shieldDurationUpgradeMaxIcon : _shieldSpawnUpgradeMaxIcon;
                    break;
                case Pickable.PickableType.Card:
                    statusField = _cardSpawnRate;
                    upgradePriceField = _cardSpawnUpgradePrice;
                    upgradeCoin = _cardSpawnUpgradeCoin;
                    upgradeButton = _cardSpawnUpgradeButton;
                    maxIcon = _cardSpawnUpgradeMaxIcon;
                    break;
                default:
                    throw new NotImplementedException(pickableType + " does not have UI representation in upgrades menu.");
            }

            statusField.text = newValue + " / " + maxValue;

            // Called before the max check, so the tint and HasAvailableUpgrades are also updated
            // for rows already at max.
            UpdateUpgradeButtonsAvailability(pickableType, isValue, newPrice);

            if (newValue < maxValue)
            {
                upgradePriceField.text = newPrice.ToString();
            }
            else
            {
                upgradePriceField.gameObject.SetActive(false);
                maxIcon.SetActive(true);
                upgradeButton.interactable = false;
                upgradeCoin.SetActive(false);
            }
        }

        /// <summary>
        /// Per-row version used while configuring. It tints the button and its coin to 0.6 alpha
        /// when newPrice exceeds the balance. It can only set HasAvailableUpgrades to true, so
        /// callers reset the flag first, as Init does.
        /// </summary>
        private void UpdateUpgradeButtonsAvailability(Pickable.PickableType pickableType, bool isValue, int newPrice)
        {
            Button upgradeButton;
            Image upgradeCoin;
            switch (pickableType)
            {
                case Pickable.PickableType.Boots:
                    upgradeButton = isValue ? _speedDurationUpgradeButton : _speedSpawnUpgradeButton;
                    upgradeCoin = isValue ?
                        _speedDurationUpgradeCoin.GetComponent<Image>() :
                        _speedSpawnUpgradeCoin.GetComponent<Image>();
                    break;
                case Pickable.PickableType.Invulnerability:
                    upgradeButton = isValue ? _shieldDuratioinUpgradeButton : _shieldSpawnUpgradeButton;
                    upgradeCoin = isValue ?
                        _shieldDurationUpgradeCoin.GetComponent<Image>() :
                        _shieldSpawnUpgradeCoin.GetComponent<Image>();
                    break;
                case Pickable.PickableType.Card:
                    upgradeButton = _cardSpawnUpgradeButton;
                    upgradeCoin = _cardSpawnUpgradeCoin.GetComponent<Image>();
                    break;
                default:
                    throw new NotImplementedException(pickableType + " does not have UI representation in upgrades menu.");
            }

            upgradeButton.GetComponent<Image>().color = _balance >= newPrice ? Color.white : new Color(1f, 1f, 1f, .6f);
            upgradeCoin.color = _balance >= newPrice ? Color.white : new Color(1f, 1f, 1f, .6f);

            // A zero price is drawn at full alpha but does not count as an available upgrade.
            if (_balance >= newPrice && newPrice > 0)
            {
                HasAvailableUpgrades = true;
            }
        }

        /// <summary>
        /// Full refresh after a balance change. It tints all five buttons, but not their coins,
        /// from the stored records, then recomputes HasAvailableUpgrades from scratch. For example,
        /// a balance of 300 against prices 250 and 400 leaves the 250 button opaque and sets the
        /// flag.
        /// </summary>
        private void UpdateUpgradeButtonsAvailability()
        {
            _speedDurationUpgradeButton.GetComponent<Image>().color = _balance >= _currentSpeedUpgrade.NextValuePrice ? Color.white : new Color(1f, 1f, 1f, .6f);
            _speedSpawnUpgradeButton.GetComponent<Image>().color = _balance >= _currentSpeedUpgrade.NextSpawnPrice ? Color.white : new Color(1f, 1f, 1f, .6f);
            _shieldDuratioinUpgradeButton.GetComponent<Image>().color = _balance >= _currentShieldUpgrade.NextValuePrice ? Color.white : new Color(1f, 1f, 1f, .6f);
            _shieldSpawnUpgradeButton.GetComponent<Image>().color = _balance >= _currentShieldUpgrade.NextSpawnPrice ? Color.white : new Color(1f, 1f, 1f, .6f);
            _cardSpawnUpgradeButton.GetComponent<Image>().color = _balance >= _currentCardUpgrade.NextSpawnPrice ? Color.white : new Color(1f, 1f, 1f, .6f);

            HasAvailableUpgrades = false;

            if ((_currentSpeedUpgrade.NextValuePrice > 0 && _balance >= _currentSpeedUpgrade.NextValuePrice)
                || (_currentSpeedUpgrade.NextSpawnPrice > 0 && _balance >= _currentSpeedUpgrade.NextSpawnPrice)
                || (_currentShieldUpgrade.NextValuePrice > 0 && _balance >= _currentShieldUpgrade.NextValuePrice)
                || (_currentShieldUpgrade.NextSpawnPrice > 0 && _balance >= _currentShieldUpgrade.NextSpawnPrice)
                || (_currentCardUpgrade.NextSpawnPrice > 0 && _balance >= _currentCardUpgrade.NextSpawnPrice))
            {
                HasAvailableUpgrades = true;
            }

            _upgradesNotificationIcon.SetActive(HasAvailableUpgrades);
        }

        /// <summary>
        /// Stores the new balance and re-evaluates every upgrade button. It does not redraw the
        /// skin panel.
        /// </summary>
        public void UpdateBalance(int newValue)
        {
            _balance = newValue;
            UpdateUpgradeButtonsAvailability();
        }

        #region ActionHandlers
        /// <summary>
        /// Each opening restarts the carousel at the skin in use, dropping any browsing that was
        /// not accepted, and always opens on the skins view.
        /// </summary>
        public override void Show(Action onComplete = null)
        {
            _chosenSkin = _currentlyUsedSkin;

            _shopViewController.gameObject.SetActive(true);
            // The carousel receives the same index, so it and _chosenSkin start at the same
            // position.
            _shopViewController.Init(_chosenSkin);
            ConfigureInfo();

            base.Show(onComplete);
            ToggleView(true);
        }

        public override void Hide(Action onComplete = null, bool deactivate = false)
        {
            // The carousel object is deactivated before the base hide runs.
            _shopViewController.gameObject.SetActive(false);
            base.Hide(onComplete, deactivate);
        }

        /// <summary>
        /// true shows the skin objects and hides the upgrade objects; false does the reverse. The
        /// tab for the view already shown becomes non-interactable and its icon is dimmed to 0.4
        /// alpha.
        /// </summary>
        public void ToggleView(bool skins)
        {
            GoogleAnalyticsV4.instance.LogScreen("Shop window " + (skins ? " skins" : " upgrades"));

            foreach (var item in _updateObjects)
            {
                item.SetActive(!skins);
            }

            foreach (var item in _skinObjects)
            {
                item.SetActive(skins);
            }

            _toUpdatesButton.interactable = skins;
            _toUpdatesButtonIcon.color = skins ? Color.white : new Color(1f, 1f, 1f, .4f);

            _toSkinsButton.interactable = !skins;
            _toSkinsButtonIcon.color = !skins ? Color.white : new Color(1f, 1f, 1f, .4f);
        }

        /// <summary>
        /// The index moves only when the carousel reports a move, which keeps _chosenSkin in step
        /// with what is displayed.
        /// </summary>
        public void Next()
        {
            if (_shopViewController.MoveRightIfPossible())
            {
                _chosenSkin++;
                ConfigureInfo();
            }
        }

        public void Previous()
        {
            if (_shopViewController.MoveLeftIfPossible())
            {
                _chosenSkin--;
                ConfigureInfo();
            }
        }

        /// <summary>
        /// Requires enough balance and a skin not yet owned. The price is deducted locally before
        /// SkinBought fires; for example, a balance of 500 buying a 250 skin leaves 250.
        /// </summary>
        public void BuySkin()
        {
            if (_balance >= _allSkins[_chosenSkin].Price && !_unlockedSkins.Contains(_allSkins[_chosenSkin].ID))
            {
                GoogleAnalyticsV4.instance.LogEvent("Currency transaction", "Spend", "Bought skin " + _allSkins[_chosenSkin].Name, 1);
                _unlockedSkins.Add(_allSkins[_chosenSkin].ID);
                _balance -= _allSkins[_chosenSkin].Price;
                SkinBought(_allSkins[_chosenSkin].ID, _allSkins[_chosenSkin].Price);

                ConfigureInfo();
                _soundController.PlayNotification();
            }
        }

        /// <summary>
        /// Only owned skins can be chosen. SkinChosen is raised before the main scene is loaded, so
        /// its handlers run while this window still exists.
        /// </summary>
        public void AcceptChosenSkin()
        {
            if (_unlockedSkins.Contains(_allSkins[_chosenSkin].ID))
            {
                SkinChosen(_allSkins[_chosenSkin].ID);
                UnityEngine.SceneManagement.SceneManager.LoadScene("main");
            }
        }

        /// <summary>
        /// Adds reward to the local balance only when the ad reports Finished; a skipped or failed
        /// ad gives nothing. With no ad loaded, a short toast is shown and nothing else happens.
        /// </summary>
        public void WatchVideoForReward(int reward)
        {
            GoogleAnalyticsV4.instance.LogEvent("Ads event", "Watch Video Ad Attempt", "To get reward in shop", 1);
            if (!AdsProvider.IsVideoLoaded())
            {
                AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.Short);
            }
            else
            {
                AdsProvider.ShowVideo(result =>
                {
                    if (result == UnityEngine.Advertisements.ShowResult.Finished)
                    {
                        _balance += reward;
                        if (VideoWatchedForCurrency != null)
                        {
                            VideoWatchedForCurrency(reward);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Each finished ad adds one to the skin's count, creating the entry at 1 on the first
        /// view. The skin unlocks once the count reaches VideoPrice. For example, with VideoPrice 4
        /// the fourth finished ad adds the ID to _unlockedSkins and raises SkinUnlocked.
        /// </summary>
        public void WatchVideoToUnlockSkin()
        {
            GoogleAnalyticsV4.instance.LogEvent("Ads event", "Watch Video Ad Attempt", "To unlock skin " + _allSkins[_chosenSkin].Name, 1);
            if (!AdsProvider.IsVideoLoaded())
            {
                AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.Short);
            }
            else
            {
                // The callback reads _chosenSkin when the ad ends, not when the ad was requested.
                AdsProvider.ShowVideo(result =>
                {
                    if (result == UnityEngine.Advertisements.ShowResult.Finished)
                    {
                        if (VideoWatchedForSkin != null)
                        {
                            // Raised for every finished ad, before the count changes.
                            VideoWatchedForSkin(_allSkins[_chosenSkin].ID);
                        }

                        if (_watchedVideosForSkins.ContainsKey(_allSkins[_chosenSkin].ID))
                        {
                            ++_watchedVideosForSkins[_allSkins[_chosenSkin].ID];
                        }
                        else
                        {
                            _watchedVideosForSkins.Add(_allSkins[_chosenSkin].ID, 1);
                        }

                        if (_watchedVideosForSkins[_allSkins[_chosenSkin].ID] >= _allSkins[_chosenSkin].VideoPrice)
                        { // unlock skin
                            _unlockedSkins.Add(_allSkins[_chosenSkin].ID);
                            if (SkinUnlocked != null)
                            {
                                SkinUnlocked(_allSkins[_chosenSkin].ID);
                            }
                        }

                        ConfigureInfo();
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Linear search from ID to carousel index. It returns 0, the first skin, when no ID
        /// matches.
        /// </summary>
        private int GetSkinIndexByID(int id)
        {
            for (int i = 0; i < _allSkins.Length; i++)
            {
                if (_allSkins[i].ID == id)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Redraws the skin panel for _chosenSkin. The counter is one-based, so index 0 shows 1/10.
        /// Exactly one of the choose, buy and watch-video containers is left active.
        /// </summary>
        private void ConfigureInfo()
        {
            _counter.text = (_chosenSkin + 1) + "/" + _allSkins.Length;
            _skinName.text = _allSkins[_chosenSkin].Name;
            if (_unlockedSkins.Contains(_allSkins[_chosenSkin].ID))
            {
                _chooseContainer.SetActive(true);
                _buyContainer.SetActive(false);
                _watchVideoContainer.SetActive(false);
            }
            else
            {
                _chooseContainer.SetActive(false);
                if (_allSkins[_chosenSkin].ForVideo)
                {
                    _buyContainer.SetActive(false);
                    _watchVideoContainer.SetActive(true);
                    // Remaining ads are VideoPrice minus finished views; for example, 7 minus 3
                    // shows 4 ADS LEFT.
                    int remaining = _allSkins[_chosenSkin].VideoPrice;
                    if (_watchedVideosForSkins.ContainsKey(_allSkins[_chosenSkin].ID))
                    {
                        remaining -= _watchedVideosForSkins[_allSkins[_chosenSkin].ID];
                    }
                    _remainingVideos.text = remaining.ToString() + " ADS LEFT";
                }
                else
                {
                    _buyContainer.SetActive(true);
                    _watchVideoContainer.SetActive(false);
                    _price.text = _allSkins[_chosenSkin].Price.ToString();
                }
            }

            // The arrows hide at the ends of the carousel: index 0 and the last index.
            _prevButton.gameObject.SetActive(_chosenSkin != 0);
            _nextButton.gameObject.SetActive(_chosenSkin != _allSkins.Length - 1);
        }

        /// <summary>
        /// ForVideo marks skins unlocked by finished ads, and VideoPrice is how many finished ads
        /// that takes. Price is the currency cost used by BuySkin.
        /// </summary>
        private class SkinInfo
        {
            public int ID;
            public int Price;
            public string Name;
            public bool ForVideo;
            public int VideoPrice;
        }
    }
}
