/*
 * Hub for the UI. Start subscribes to the child windows, and most of their events are raised again
 * as this class's own events. Calls from the game side are passed down to the game, shop and menu
 * windows. ShowWindow moves between windows by hiding the current one and showing the next from
 * the hide callback. It also keeps the shared balance counter and its floating gain text in step
 * with the balance. Init must run before balance updates, because it fills the balance text and
 * creates the text pool.
 */
using ALNERO.Utilities;
using UnityEngine;
using UnityEngine.UI;
using ALNERO.Core;
using static ALNERO.Entity.Pickable;
using ALNERO.UI.Animated;
using ALNERO.Core.Upgrades;
using ALNERO.Other;
using System.Linq;
using System;

namespace ALNERO.UI
{
  public class UIManager : MonoBehaviour
  {
    public delegate void OnInputTypeChanged(InputManager.InputType newInputType);

    [SerializeField]
    private MainMenuWindow _menuWindow;
    [SerializeField]
    private GameWindow _gameWindow;
    [SerializeField]
    private SettingsWindow _settingsWindow;
    [SerializeField]
    private ShopWindow _shopWindow;
    [SerializeField]
    private DailyGiftWindow _giftWindow;
    [Header("Common objects")]
    [SerializeField]
    private GameObject _balance;
    [SerializeField]
    private Text _balanceValue;
    [SerializeField]
    private CoinsAnimation _coinsAnimation;
    [SerializeField]
    private Image _highlightImg;
    
    /// <summary>
    /// Window last shown through ShowWindow; null until the first call, which then shows without
    /// hiding anything.
    /// </summary>
    private Window _currentWindow;
    /// <summary>
    /// Reuses floating "+coins" labels parented under the balance object; created in Init.
    /// </summary>
    private Pool _floatingTextPool;

    public event OnInputTypeChanged InputTypeChanged;
    public event CommonDelegates.IntArgEventHandler SkinUnlocked;
    public event CommonDelegates.TwoIntArgsEventHandler SkinBought;
    public event CommonDelegates.IntArgEventHandler SkinChosen;
    public event CommonDelegates.IntArgEventHandler VideoWatchedForSkin;
    public event CommonDelegates.BoolArgEventHandler SoundConfigChanged;
    public event CommonDelegates.BoolArgEventHandler MusicConfigChanged;
    public event CommonDelegates.BoolArgEventHandler SecondChanceGiven;
    public event CommonDelegates.IntArgEventHandler VideoWatchedForCurrency;
    public event CommonDelegates.EventHandler SkipChallengeRequested;
    public event CommonDelegates.EventHandler MainScreenShown;
    public event CommonDelegates.EventHandler MainScreenHidden;
    public event UpgradesManager.OnUpgradeRequested UpgradeRequested;

    /// <summary>
    /// Links each child window's requests and results to this class's handlers.
    /// </summary>
    private void Start ()
    {
      _menuWindow.InputTypeChanged += ChangeInputType;
      _menuWindow.SkipChallengeRequested += MenuWindow_SkipChallengeRequested;
      _menuWindow.WindowChangeRequested += WindowChangeRequested;

      _gameWindow.WindowChangeRequested += WindowChangeRequested;

      _settingsWindow.WindowChangeRequested += WindowChangeRequested;

      _shopWindow.WindowChangeRequested += WindowChangeRequested;

      _gameWindow.SecondChanceGiven += GameWindow_SecondChanceGiven;

      _shopWindow.SkinChosen += ShopWindow_SkinChosen;
      _shopWindow.SkinBought += ShopWindow_SkinBought;
      _shopWindow.VideoWatchedForSkin += ShopWindow_VideoWatchedForSkin;
      _shopWindow.SkinUnlocked += ShopWindow_SkinUnlocked;
      _shopWindow.VideoWatchedForCurrency += OnVideoWatchedForCurrency;
      _shopWindow.UpgradeRequested += ShopWindow_UpgradeRequested;

      // Game and shop rewards share one handler, so listeners see both through
      // VideoWatchedForCurrency.
      _gameWindow.VideoWatchedForReward += OnVideoWatchedForCurrency;

      _settingsWindow.SoundConfigChanged += SettingsWindow_SoundConfigChanged;
      _settingsWindow.MusicConfigChanged += SettingsWindow_MusicConfigChanged;
    }

    public void Init(Other.SavedGameData gameData)
    {
      // Input types other than Joystick and Tap leave the menu toggle unchanged.
      switch (gameData.InputType)
      {
        case InputManager.InputType.Joystick:
          _menuWindow.SetJoystickInput();
          break;
        case InputManager.InputType.Tap:
          _menuWindow.SetTapInput();
          break;
      }

      _balanceValue.text = gameData.Balance.ToString();

      _shopWindow.Init(gameData.Skins, gameData.CurrentSkin, gameData.Balance, gameData.WatchedVideosForSkins, gameData.Upgrades);
      // The shop button state depends on the shop already being initialised with balance and
      // upgrades.
      _menuWindow.InitShopButton(_shopWindow.HasAvailableUpgrades);
      _settingsWindow.Init(gameData.SoundOn, gameData.MusicOn);
      // Balance text set above is the starting value that OnBalanceChanged parses.
      _floatingTextPool = new Pool(Resources.Load("Prefabs/UI/floatingText") as GameObject, 5, _balance.transform, true, 5);
    }

    public void AnimateChallengeChange(Action onComplete)
    {
      _menuWindow.HighlightChallengeBox();
      // Highlights the challenge box and flies coins from it to the balance; onComplete runs when
      // the coin animation finishes.
      AnimateCoins(_menuWindow.GetChallengeUIWorldPos(), _balance.transform.position, onComplete);
    }

    public void InitChallenge(int number, string description, float completeRatio)
    {
      _menuWindow.InitChallenge(number, description, completeRatio);
    }

    public void OnChallengeComplete()
    {
      _gameWindow.OnChallengeComplete();
    }

    public void ChangeInputType (InputManager.InputType choice)
    {
      if (InputTypeChanged != null)
      {
        InputTypeChanged(choice);
      }
    }

    public void ShowWindow(Window.WindowType windowType, bool deactivatePrevious = true)
    {
      GoogleAnalyticsV4.instance.LogScreen(windowType.ToString());
      var showingWindow = GetWindowOfType(windowType);

      // MainScreenShown is raised before the previous window starts hiding.
      if (windowType == Window.WindowType.MainMenuWindow)
      {
        if (MainScreenShown != null)
        {
          MainScreenShown();
        }
      }

      // Run only after the previous window finishes hiding, so the next window never overlaps an
      // exit animation; the balance object follows the new window's HasBalance flag.
      Action action = () =>
      {
        showingWindow.Show();
        _currentWindow = showingWindow;
        ControlCommonObjects(_currentWindow);
      };

      if (_currentWindow != null)
      {
        // Leaving the main menu for the game does not count as hiding the main screen; leaving it
        // for any other window does.
        if (_currentWindow is MainMenuWindow && windowType != Window.WindowType.GameWindow)
        {
          if (MainScreenHidden != null)
          {
            MainScreenHidden();
          }
        }
        _currentWindow.Hide(action, deactivatePrevious);
      }
      else
      {
        action();
      }
    }

    public void ShowDailyReward (int[] gifts, int current, TimeSpan nextReward, int balance, Action onComplete = null)
    {
      _giftWindow.Init(gifts, current, nextReward, balance, onComplete);
      // Once the gift window is shown, coins fly from the current day slot to the gift window's
      // balance; the onComplete given here is kept for the window's own Hide.
      _giftWindow.Show(
        () =>
        {
          AnimateCoins(_giftWindow.GetCurrentDayPos(), _giftWindow.GetBalancePos());
        });
    }
    
    public void OnUpgraded(PickableType pickableType, bool isValue, int newValue, int maxValue, int newPrice)
    {
      _shopWindow.ConfigUpgradeField(pickableType, isValue, newValue, maxValue, newPrice);
      // Refreshed after each upgrade because the shop button reflects whether upgrades are still
      // available.
      _menuWindow.InitShopButton(_shopWindow.HasAvailableUpgrades);
    }

    public void HighlightScreen ()
    {
      // Fades the overlay from opaque white to transparent over 0.6 s, giving a quick white flash.
      LeanTween.value(gameObject, (Color newCol) =>
      {
        _highlightImg.color = newCol;
      }, Color.white, Color.white - Color.black, 0.6f).setEaseInQuad();
    }

    private Window GetWindowOfType (Window.WindowType windowType)
    {
      switch (windowType)
      {
        case Window.WindowType.MainMenuWindow:
          return _menuWindow;
        case Window.WindowType.GameWindow:
          return _gameWindow;
        case Window.WindowType.SettingsWindow:
          return _settingsWindow;
        case Window.WindowType.ShopWindow:
          return _shopWindow;
        case Window.WindowType.DailyGiftWindow:
          return _giftWindow;
        default:
          // Any window type without a serialized reference here fails loudly instead of returning
          // null.
          throw new NotImplementedException("No case for " + windowType.ToString());
      }
    }

    private void ControlCommonObjects(Window window)
    {
      _balance.SetActive(window.HasBalance);
    }
    
    private void AnimateCoins(Vector3 from, Vector3 to, Action onComplete = null)
    {
      _coinsAnimation.Animate(from, to, onComplete);
    }

    #region Events

    private void ShopWindow_UpgradeRequested(PickableType pickableType, bool isValue)
    {
      if (UpgradeRequested != null)
      {
        UpgradeRequested(pickableType, isValue);
      }
    }

    private void MenuWindow_SkipChallengeRequested()
    {
      if (SkipChallengeRequested != null)
      {
        SkipChallengeRequested();
      }
    }

    public void OnHighScoreTranslated(int score)
    {
      _gameWindow.OnHighScoreTranslated(score);
    }

    public void OnScreenshotTaken(Texture2D result, Texture2D lowResResult)
    {
      _gameWindow.OnScreenshotTaken(result, lowResResult);
    }

    private void GameWindow_SecondChanceGiven(bool success)
    {
      if (SecondChanceGiven != null)
      {
        SecondChanceGiven(success);
      }
    }

    private void SettingsWindow_MusicConfigChanged(bool value)
    {
      if (MusicConfigChanged != null)
      {
        MusicConfigChanged(value);
      }
    }

    private void SettingsWindow_SoundConfigChanged (bool value)
    {
      if (SoundConfigChanged != null)
      {
        SoundConfigChanged(value);
      }
    }

    private void ShopWindow_SkinUnlocked(int value)
    {
      if (SkinUnlocked != null)
      {
        SkinUnlocked(value);
      }
    }

    private void OnVideoWatchedForCurrency (int value)
    {
      if (VideoWatchedForCurrency != null)
      {
        VideoWatchedForCurrency(value);
      }
    }

    private void ShopWindow_VideoWatchedForSkin(int value)
    {
      if (VideoWatchedForSkin != null)
      {
        VideoWatchedForSkin(value);
      }
    }

    private void ShopWindow_SkinBought(int id, int price)
    {
      if (SkinBought != null)
      {
        SkinBought(id, price);
      }
    }

    private void ShopWindow_SkinChosen(int value)
    {
      if (SkinChosen != null)
      {
        SkinChosen(value);
      }
    }

    private void WindowChangeRequested (Window.WindowType requestedWindow, bool deactivatePrevious)
    {
      ShowWindow(requestedWindow, deactivatePrevious);
    }

    public void OnScoreChanged (int newScore, bool animate)
    {
      _gameWindow.OnScoreChanged(newScore, animate);
    }

    public void OnScoringModeChanged (ScoreManager.ScoringModeState scoringMode)
    {
      _gameWindow.OnScoringModeChanged(scoringMode);
    }

    public void OnScoringComboMultiplierChanged (int newValue)
    {
      _gameWindow.OnScoringComboMultiplierChanged(newValue);
    }

    public void OnGameStateChanged(Game.GameState newState)
    {
      _gameWindow.OnGameStateChanged(newState);
      switch (newState)
      {
        // Only Playing and Ready switch windows; other states are just passed to the game window.
        case Game.GameState.Playing:
          ShowWindow(Window.WindowType.GameWindow);
          break;
        case Game.GameState.Ready:
          ShowWindow(Window.WindowType.MainMenuWindow);
          break;
      }
    }

    public void OnPlayerHPChanged(int newValue)
    {
      _gameWindow.OnHPChanged(newValue);
    }

    public void OnBalanceChanged(int newValue)
    {
      // The previous balance is read back from the label, so the label must always hold a plain
      // integer.
      var oldValue = int.Parse(_balanceValue.text);
      var diff = newValue - oldValue;

      // Only gains get a floating label; from 120 to 150 it shows 30, and losses only update the
      // numbers.
      if (diff > 0)
      {
        var textObject = _floatingTextPool.Get();
        var floatingText = textObject.GetComponent<FloatingText>();
        // The handler unsubscribes before returning the object, so a label reused from the pool
        // never carries more than one subscription.
        floatingText.AnimationCompleted += FloatingText_AnimationCompleted;
        floatingText.Show(diff, 0);
      }

      _balanceValue.text = newValue.ToString();
      _shopWindow.UpdateBalance(newValue);

      _menuWindow.InitShopButton(_shopWindow.HasAvailableUpgrades);
    }

    private void FloatingText_AnimationCompleted(FloatingText sender)
    {
      sender.AnimationCompleted -= FloatingText_AnimationCompleted;
      _floatingTextPool.Return(sender.gameObject);
    }

    #endregion
  }
}
