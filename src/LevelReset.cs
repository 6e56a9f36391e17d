/*
 * Reloads, by name, the first currently loaded scene whenever this UI object receives a pointer
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class LevelReset : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData data) 
    {
        SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
    }

    void Update()
    {}
}
