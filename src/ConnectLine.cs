/*
 * Draws a connecting line as a sliced sprite that runs from its start to an eased end point.
 * Update moves endPos toward tweenPos, and LateUpdate pins the start to the previous line's end so
 * that chained segments stay joined, then sets the sprite's length and rotation.
 */
using DG.Tweening;
using UnityEngine;

using TouchScript.Gestures;
using TouchScript;


public class ConnectLine : MonoBehaviour
{
    tk2dSlicedSprite sprite;

    public Vector3 tweenPos;
    public Vector3 startPos;
    public Vector3 endPos;

    public ConnectLine prevLine;
    float tweenSpeed = 20;

    void Awake ()
    {
        sprite = transform.Find("Sprite").GetComponent<tk2dSlicedSprite>();
    }

    void Update ()
    {
        // Closes a fixed fraction of the gap each frame, about 20 times deltaTime, so the end
        // point slows as it nears its target.
        endPos = Vector3.Lerp(endPos, tweenPos, Time.deltaTime * tweenSpeed);
    }

    void LateUpdate ()
    {
        // Running after every Update lets this read the previous line's end point for the current
        // frame.
        if (prevLine)
        {
            startPos = prevLine.endPos;
            transform.SetXY(startPos);
        }
        else
            startPos = transform.position;

        float length = Vector3.Distance(startPos, endPos) + 128;
        float angle = ZB_Utilities.AngleFromPoints(startPos, endPos);

        sprite.dimensions = new Vector2(length, sprite.dimensions.y);
        transform.rotation = Quaternion.Euler(0, 0, (angle + 180));
    }

    public void Hide ()
    {
        float duration = 1;
        sprite.DOFade(0,duration);
    }
}
