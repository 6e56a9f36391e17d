/*
 * In-game HUD. It shows remaining hearts, flashes the frame on damage, and shows the combo
 * multiplier with a looping frame colour while a combo is active. The frame is the shared
 * resource: while the endless combo loop runs, it keeps the frame tweening, so OnHPChanged skips
 * the damage flash.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALNERO.UI
{
  public class GameSubWindow : Window
  {
    [SerializeField]
    private Image[] _hearts;
    [SerializeField]
    private Image _frame;

    [SerializeField]
    private GameObject _comboUIContainer;
    [SerializeField]
    private Text _comboMultiplierText;

    [SerializeField]
    private Color _damagedColor;
    [SerializeField]
    private Color[] _comboFrameColors;
    [SerializeField]
    private Color _comboMultiplierTextColor;

    /// <summary>
    /// newValue is the number of hearts to keep; with three visible hearts and newValue = 1, hearts
    /// 1 and 2 shrink and fade out while heart 0 is reset.
    /// </summary>
    public void OnHPChanged(int newValue)
    {
      for (int i = 0; i < _hearts.Length; i++)
      {
        // Only hearts still visible when HP drops get the exit animation; deactivation waits until
        // the fade completes.
        if (_hearts[i].gameObject.activeInHierarchy && i >= newValue)
        {
          var processedHeart = _hearts[i];
          LeanTween.scale(processedHeart.gameObject, Vector3.one * 0.5f, 0.25f).setEaseInBack();
          LeanTween.value(processedHeart.gameObject, (float value) =>
          {
            var origColor = processedHeart.color;
            origColor.a = value;
            processedHeart.color = origColor;
          }, 1, 0, 0.25f).setOnComplete(() =>
          {
            processedHeart.gameObject.SetActive(false);
          });
        }
        else
        {
          // Cancels any exit tween that is still running, then restores visibility, scale and full
          // opacity, so raising HP brings hearts back cleanly.
          LeanTween.cancel(_hearts[i].gameObject);
          _hearts[i].gameObject.SetActive(i < newValue);
          _hearts[i].transform.localScale = Vector3.one;
          var origCol = _hearts[i].color;
          origCol.a = 1;
          _hearts[i].color = origCol;
        }
      }
      if (!LeanTween.isTweening(_frame.gameObject))
      {
        // Flashes from a transparent to an opaque damage colour and back, 0.125 s each way.
        var col = _damagedColor;
        col.a = 1;
        _frame.color = new Color(col.r, col.g, col.b, 0);
        LeanTween.value(_frame.gameObject, (Color newCol) =>
        {
          _frame.color = newCol;
        }, _frame.color, col, 0.125f).setLoopPingPong(1);
      }
    }

    public void ShowCombo(bool show)
    {
      _comboUIContainer.SetActive(show);
      // Clears any damage flash and leaves the frame transparent before the combo loop takes over
      // or the combo ends.
      if (LeanTween.isTweening(_frame.gameObject))
      {
        LeanTween.cancel(_frame.gameObject);
        _frame.color = new Color(_damagedColor.r, _damagedColor.g, _damagedColor.b, 0);
      }
      // Each combo start or end resets the label to x1.
      ModifyComboMultiplier(1);
      if (show)
      {
        LeanTween.value(_frame.gameObject, (Color newColor) =>
        {
          _frame.color = newColor;
        }, _comboFrameColors[0], _comboFrameColors[1], 1).setLoopPingPong().setEaseInOutCubic();
      }
    }

    public void ModifyComboMultiplier(int newValue)
    {
      _comboMultiplierText.text = "x" + newValue.ToString();
      // Pops the label to 1.25 scale, then shakes it back to normal over half a second while its
      // colour fades to white.
      _comboMultiplierText.transform.localScale = Vector3.one * 1.25f;
      LeanTween.scale(_comboMultiplierText.gameObject, Vector3.one, 0.5f).setEaseShake();
      LeanTween.value(_comboMultiplierText.gameObject, (Color newColor) =>
      {
        _comboMultiplierText.color = newColor;
      }, _comboMultiplierTextColor, Color.white, 0.5f).setEaseOutCubic();
    }
  }
}
