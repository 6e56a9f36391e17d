/*
 * Game-over panel. It pulses the coin button and sways the screenshot, offers a rewarded video for
 * coins and a store link, and shares the high-resolution screenshot as a saved PNG. Restart can
 * show an interstitial and then reloads the main scene. SetScreenshot must run before Share,
 * because Share reads the texture it stores.
 */
using ALNERO.Utilities;
using ALNERO.Other;
using System.IO;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ALNERO.UI
{
  public class GameOverSubWindow : Window
  {
    /// <summary>
    /// Raised with the coin reward, only when a rewarded video plays to the end.
    /// </summary>
    public event CommonDelegates.IntArgEventHandler VideoWatched;

    [SerializeField]
    private Image _screenShot;
    [SerializeField]
    private Text _highScore;
    [SerializeField]
    private GameObject _addCoinsButton;

    /// <summary>
    /// Full-size capture kept only for sharing; the panel displays the low-resolution copy.
    /// </summary>
    private Texture2D _highResScreenshot;

    private void OnEnable()
    {
      // Runs on each enable, scaling the button to 1.1 and back once.
      LeanTween.scale(_addCoinsButton, Vector3.one * 1.1f, 0.5f).setLoopPingPong(1).setEaseInOutCubic();
    }

    public override void Show(System.Action onComplete = null)
    {
      base.Show(onComplete);

      // Rotates the screenshot to 10 degrees and back in an endless ping-pong loop while the panel
      // is up.
      LeanTween.rotateZ(_screenShot.gameObject, 10f, 0.5f).setLoopPingPong().setEaseInOutCubic();
    }

    public void WatchVidForCoins(int reward)
    {
      GoogleAnalyticsV4.instance.LogEvent("Ads event", "Watch Video Ad Attempt", "To get coins in game over", 1);
      if (AdsProvider.IsVideoLoaded())
      {
        AdsProvider.ShowVideo((ShowResult result) =>
        {
          // The button is hidden whatever the result, so one offer is made per game-over.
          _addCoinsButton.SetActive(false);
          switch (result)
          {
            case ShowResult.Finished:
              if (VideoWatched != null)
              {
                VideoWatched(reward);
              }
              break;
            default:
              break;
          }
        });
      }
      else
      {
        AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.Short);
      }
    }

    public void SetScreenshot (Texture2D screenShot, Texture2D lowResResult)
    {
      _highResScreenshot = screenShot;
      // Builds a sprite over the whole low-res texture with a centred pivot.
      _screenShot.sprite = Sprite.Create(lowResResult, new Rect(0, 0, lowResResult.width, lowResResult.height), Vector2.one * 0.5f);
    }

    public void OnHighScoreTranslated (int bestScore)
    {
      _highScore.text = bestScore.ToString();
    }

    public void GoToGoogleStore()
    {
      GoogleAnalyticsV4.instance.LogEvent("Social", "Redirect to google store", "Rate", 1);
      Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void Share()
    {
      GoogleAnalyticsV4.instance.LogEvent("Social", "Share", "Screenshot", 1);
      // Uploads pending pixel changes before the texture is encoded.
      _highResScreenshot.Apply();
      byte[] dataToSave = _highResScreenshot.EncodeToPNG();
      // A timestamped file name in the persistent data folder keeps each share from overwriting
      // earlier ones.
      string destination = Path.Combine(Application.persistentDataPath,
        System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");

      File.WriteAllBytes(destination, dataToSave);

      NativeShare share = new NativeShare();
      share.AddFile(destination);
      share.SetText("I bet you can't beat my score in "+Application.productName+"! https://play.google.com/store/apps/details?id="+Application.identifier);
      share.Share();
    }

    public void Restart()
    {
      if (AdsProvider.IsInterLoaded())
      {
        // Shows the interstitial only if one is loaded; the scene reload runs either way.
        AdsProvider.ShowInter();
      }
      SceneManager.LoadScene("main");
    }
  }
}
