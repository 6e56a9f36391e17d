/*
 * Base for UI windows. It keeps a Showing/Shown/Hiding/Hidden state, reports each change through
 * StateChanged, and runs optional show/hide coroutines that subclasses override. Callers pass a
 * completion callback that runs once the window reaches Shown or Hidden, which the manager uses to
 * chain windows. Subclasses request navigation through WindowChangeRequest.
 */
using System;
using System.Collections;
using ALNERO.Utilities;
using UnityEngine;

namespace ALNERO.UI
{
  public abstract class Window : MonoBehaviour
  {
    public enum WindowState { Showing, Shown, Hiding, Hidden }
    public enum WindowType { MainMenuWindow, SettingsWindow, ShopWindow, GameWindow, DailyGiftWindow }

    public delegate void OnStateChanged (WindowState newState);
    public delegate void OnWindowChangeRequested(WindowType requestedWindow, bool deactivatePrevious);

    /// <summary>
    /// Set per window in the inspector; each chooses between the coroutine path and instant
    /// switching.
    /// </summary>
    public bool HasShowAnimation;
    public bool HasHideAnimation;
    public bool HasBalance;
    
    private WindowState _state;

    public event OnStateChanged StateChanged;
    public event OnWindowChangeRequested WindowChangeRequested;
    
    public WindowState State
    {
      get
      {
        return _state;
      }
      protected set
      {
        _state = value;
        if (StateChanged != null)
        {
          StateChanged(_state);
        }
      }
    }

    protected virtual void Awake ()
    {
      // Sets the field directly so no StateChanged event fires during startup.
      _state = WindowState.Hidden;
    }
    
    public virtual void Show(Action onComplete = null)
    {
      if (HasShowAnimation)
      {
        State = WindowState.Showing;
        // The object must be active before StartCoroutine, because coroutines cannot start on an
        // inactive object.
        gameObject.SetActive(true);
        StartCoroutine(ShowAnimation(onComplete));
      }
      else
      {
        gameObject.SetActive(true);
        State = WindowState.Shown;
        if (onComplete != null)
        {
          onComplete();
        }
      }
    }

    protected virtual IEnumerator ShowAnimation(Action onComplete = null)
    {
      // The default animation waits one frame and completes; subclasses replace it with real
      // motion and must set Shown and call onComplete themselves.
      yield return null;
      State = WindowState.Shown;
      if (onComplete != null)
      {
        onComplete();
      }
    }

    public virtual void Hide(Action onComplete = null, bool deactivate = true)
    {
      if (HasHideAnimation)
      {
        State = WindowState.Hiding;
        // On the animated path the deactivate flag is not passed on; the default HideAnimation
        // always deactivates.
        StartCoroutine(HideAnimation(onComplete));
      }
      else
      {
        // With deactivate false the window stays visible underneath the next one while its state
        // still becomes Hidden.
        if (deactivate)
        {
          gameObject.SetActive(false);
        }
        
        State = WindowState.Hidden;
        if (onComplete != null)
        {
          onComplete();
        }
      }
    }

    protected virtual IEnumerator HideAnimation (Action onComplete = null)
    {
      yield return null;
      gameObject.SetActive(false);
      State = WindowState.Hidden;
      if (onComplete != null)
      {
        onComplete();
      }
    }

    protected virtual void WindowChangeRequest (WindowType requestedWindow, bool deactivatePrevious)
    {
      WindowChangeRequested(requestedWindow, deactivatePrevious);
    }

    public virtual void OnBackPressed()
    {
      // Back always goes to the main menu and deactivates this window; subclasses may override
      // this.
      WindowChangeRequest(WindowType.MainMenuWindow, true);
    }
  }
}
