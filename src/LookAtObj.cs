/*
 * Turns this object each frame to face followObj, with Vector3.back as up.
 */
using UnityEngine;

public class LookAtObj : MonoBehaviour
{
    public InputSplineController followObj;
    public float rotSpeed = 1;
    private void Update()
    {
        transform.LookAt(followObj.transform, Vector3.back);
    }
}
