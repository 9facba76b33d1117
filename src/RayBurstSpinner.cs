using UnityEngine;

public class RayBurstSpinner : MonoBehaviour
{
    // ajdust this to change speed
    private float speed = 10f;
    
    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime makes speed degrees per second: 10 turns once per 36s.
        transform.localEulerAngles += new Vector3(0f, 0f, Time.deltaTime * speed);
    }
}
