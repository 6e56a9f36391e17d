/*
 * Builds a demo row of spheres, one for each LeanTween ease type index from 0 to 37, with each
 * sphere 5 units further along X. Each sphere loops its movement to Z = 10 over AnimSpeed seconds
 * with its ease, under a text label showing the type's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class LTtest : MonoBehaviour
{
    public float AnimSpeed = 1;
    private LeanTweenType[] _curves;
    private List<GameObject> _animatedObjs;

    private void Start()
    {
        _animatedObjs = new List<GameObject>();
        _curves = new LeanTweenType[38];
        for (var index = 0; index < _curves.Length; index++)
        {
            _curves[index] = (LeanTweenType) index;
        }
        
        foreach (var anim in _curves)
        {
            var movedObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            _animatedObjs.Add(movedObj);
            // Count is read after Add, so it starts at 1 and the first sphere sits at x = 5.
            movedObj.transform.position = new Vector3(5*_animatedObjs.Count, 0, 0);
            LeanTween.moveZ(movedObj, 10, AnimSpeed).setEase(anim).setLoopClamp();
            var nameObj = new GameObject("curve name");
            nameObj.AddComponent<TextMesh>();
            nameObj.transform.SetParent(movedObj.transform);
            nameObj.transform.localPosition = new Vector3(0, 2, 0);
            nameObj.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            nameObj.GetComponent<TextMesh>().text = anim.ToString();
        }
    }   
}
