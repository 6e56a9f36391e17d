// Stand-in for Unity Standard Assets' PauseMenu: MenuOff hides the menu (this object's children)
// and lets game time run again.
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public void MenuOff()
    {
        for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(false);
        Time.timeScale = 1f;
    }
}
