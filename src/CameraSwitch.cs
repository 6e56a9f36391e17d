using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour
{
    public GameObject[] objects; //Create array for gameobjects
    
    public Text text; //Create the text variable
    
    int m_CurrentActiveObject; // Reference for which index we are in

    /// <summary>
    /// Shows the name of the object at the stored index, which keeps its value while the component
    /// is disabled.
    /// </summary>
    void OnEnable()
    {
        text.text = objects[m_CurrentActiveObject].name; //Set the text to the current active object
    }

    public void NextCamera()
    {
        // Wraps to the start after the last entry; with three objects, index 2 goes to 0.
        int nextActiveObject = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1; //Ternary Operator to cycle through - does the same as if (a) { a = b } else { a = c }

        for (int i = 0; i < objects.Length; i++) //Cycle through objects array
        {
            // Exactly one object stays active at a time.
            objects[i].SetActive(i == nextActiveObject); //Set objects to active depending on which index we are in
        }

        m_CurrentActiveObject = nextActiveObject; //Update our current active object

        text.text = objects[m_CurrentActiveObject].name; //Set text
    }
}
