using UnityEngine;
using UnityEngine.SceneManagement;

//This script is to be placed in the game scene (higher level), it will take the UI prefab for the menu and instantiate it in the scene
public class MenuSceneLoader : MonoBehaviour
{
    public GameObject menuUI; //The UI prefab that gets instantiated

    GameObject m_Go; //Keep track of all the instantiated UI in the scene

    /// <summary>
    /// Creates one copy of the menu prefab when this loader wakes and keeps a reference to it.
    /// </summary>
    void Awake()
    {
        if (m_Go == null) //If the instantiated UI is null, make a new one
        {
            m_Go = GameObject.Instantiate(menuUI);
        }
    }
}
