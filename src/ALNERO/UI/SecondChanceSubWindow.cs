/*
 * Offer window for continuing a run after a rewarded video. Show starts a radial countdown that
 * only drives the timer image. SecondChanceGiven reports true only for a finished video; Cancel
 * and every other video result report false.
 */
using ALNERO.Utilities;
using ALNERO.Other;
using System.Collections;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace ALNERO.UI
{
  public class SecondChanceSubWindow : Window
  {
    public event CommonDelegates.BoolArgEventHandler SecondChanceGiven;

    [SerializeField]
    private Image _timerImage;

    public override void Show(System.Action onComplete = null)
    {
      base.Show(onComplete);

      StartCoroutine(Timer());
    }

    private IEnumerator Timer()
    {
      float timer = 0;

      // Time.deltaTime follows timeScale, so the countdown freezes while RequestSecondChance has
      // time paused for the video.
      while (timer < Globals.SecondChanceWaitTime)
      {
        timer += Time.deltaTime;
        // Fill runs from 1 down to 0 across the wait time; halfway through it reads 0.5.
        _timerImage.fillAmount = 1 - timer / Globals.SecondChanceWaitTime;
        yield return new WaitForEndOfFrame();
      }
    }

    public void RequestSecondChance()
    {
      GoogleAnalyticsV4.instance.LogEvent("Ads event", "Watch Video Ad Attempt", "To continue game(second chance)", 1);
      if (AdsProvider.IsVideoLoaded())
      {
        // Pauses game time while the ad plays; it is restored in the result callback before
        // listeners are told.
        Time.timeScale = 0;
        AdsProvider.ShowVideo((ShowResult result) =>
        {
          Time.timeScale = 1;
          if (SecondChanceGiven != null)
          {
            SecondChanceGiven(result == ShowResult.Finished);
          }
        });
      }
      else
      {
        AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.Short);
      }
    }

    public void Cancel()
    {
      GoogleAnalyticsV4.instance.LogEvent("Ads event", "Watch Video Ad Attempt", "To continue game(second chance) - cancelled", 1);
      if (SecondChanceGiven != null)
      {
        SecondChanceGiven(false);
      }
    }
  }
}
