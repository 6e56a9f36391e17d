/*
 * Drives the daily gift popup. Init fills the gift amounts, marks days already received, flashes
 * the current day and stores the countdown, balance and close callback. Show then plays a slide-in
 * animation and starts a once-per-second countdown. The parameterless Hide passes on the callback
 * given to Init. The manager reads GetCurrentDayPos and GetBalancePos after showing the popup, to
 * fly coins from the current day to the balance.
 */
using ALNERO.Other;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ALNERO.UI
{
  public class DailyGiftWindow : Window
  {
    [SerializeField]
    private Text[] _giftValues;
    [SerializeField]
    private GameObject[] _receivedMarks;
    [SerializeField]
    private Image[] _dayBackgrounds;
    [SerializeField]
    private Text _timeLeftText;
    [SerializeField]
    private Text _balance;

    [SerializeField]
    private Sprite _dayHighlightBackground;
    [SerializeField]
    private Sprite _dayHighlightReceivedMark;

    [SerializeField]
    private GameObject _popup;

    /// <summary>
    /// Time left until the next gift; Timer reduces it by one second on each tick.
    /// </summary>
    private TimeSpan _nextGift;
    private Action _onComplete;

    /// <summary>
    /// World position of the current day's slot, read by GetCurrentDayPos.
    /// </summary>
    private Vector3 _currentPos;

    public void Init (int[] gifts, int current, TimeSpan nextGift, int balance, Action onComplete)
    {
      // gifts must hold at least as many entries as there are value labels.
      for (int i = 0; i < _giftValues.Length; i++)
      {
        _giftValues[i].text = gifts[i].ToString();
      }
      for (int i = 0; i < _receivedMarks.Length; i++)
      {
        // Every day up to and including current counts as received, so with current = 2 the marks
        // for days 0, 1 and 2 are shown.
        var isReceived = i <= current;
        _receivedMarks[i].SetActive(isReceived);
        if (isReceived)
        {
          // Overwritten on each received day, so it ends at the parent of mark current; if current
          // is negative it keeps its previous value.
          _currentPos = _receivedMarks[i].transform.parent.position;
        }
        if (i == current)
        {
          _dayBackgrounds[i].sprite = _dayHighlightBackground;
          _receivedMarks[i].GetComponent<Image>().sprite = _dayHighlightReceivedMark;
          // Captured in a local so the tween callbacks keep updating this background and not
          // whatever the loop variable points to later.
          var processedBackground = _dayBackgrounds[i];
          // Color.white - Color.black is transparent white, so the highlighted day blinks between
          // transparent and opaque, then runs one final fade-in when the ping-pong completes.
          LeanTween.value(gameObject, (Color newCol) =>
          {
            processedBackground.color = newCol;
          }, Color.white - Color.black, Color.white, 0.25f).setLoopPingPong(3).setEaseInOutSine().setOnComplete(() =>
          {
            LeanTween.value(gameObject, (Color newCol) =>
            {
              processedBackground.color = newCol;
            }, Color.white - Color.black, Color.white, 0.25f).setEaseInOutSine();
          });
        }
      }

      _nextGift = nextGift;
      _balance.text = balance.ToString();
      _onComplete = onComplete;
    }

    public override void Show(Action onComplete = null)
    {
      base.Show(onComplete);
      StartCoroutine(Timer());
    }

    protected override IEnumerator ShowAnimation(Action onComplete = null)
    {
      // Needs a SurroundingSoundsController in the scene; FindObjectOfType returns null otherwise.
      FindObjectOfType<SurroundingSoundsController>().PlayNotification();
      Debug.Log("played");
      bool animationComplete = false;
      var initPopupPos = _popup.transform.position;
      // Drops the popup 500 units below its resting position so the tween can slide it back up
      // over one second.
      _popup.transform.Translate(0, -500, 0);
      LeanTween.move(_popup, initPopupPos, 1).setEaseOutCubic().setOnComplete(() =>
      {
        animationComplete = true;
      });
      // Polls each frame until the tween's completion callback sets the flag, so State becomes
      // Shown only after the slide finishes.
      while (!animationComplete)
      {
        yield return new WaitForEndOfFrame();
      }
      State = WindowState.Shown;
      if (onComplete != null)
      {
        onComplete();
      }
    }

    /// <summary>
    /// For buttons with no arguments: hides the window and runs the callback stored by Init.
    /// </summary>
    public void Hide()
    {
      Hide(_onComplete);
    }

    private IEnumerator Timer()
    {
      while (true)
      {
        // Hours is only the hours part of the span, so 1 h 5 min 3 s reads "1:05:03" and whole
        // days are not shown.
        _timeLeftText.text = "NEXT GIFT IN " + _nextGift.Hours + ":" + _nextGift.Minutes.ToString("00") + ":" + _nextGift.Seconds.ToString("00");
        _nextGift = _nextGift.Subtract(new TimeSpan(0, 0, 1));
        yield return new WaitForSeconds(1);
      }
    }

    public Vector3 GetCurrentDayPos ()
    {
      return _currentPos;
    }

    public Vector3 GetBalancePos ()
    {
      return _balance.transform.position;
    }
  }
}
