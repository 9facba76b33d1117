/*
 * Rotates the object clockwise around z at speed degrees per second.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
    public float speed;

    void Update()
    {
        transform.Rotate(0, 0, -speed * Time.deltaTime);
    }
}
