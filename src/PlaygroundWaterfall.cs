/*
 * Gives the child animator a random speed and runs it only while x stays within 2000 of zero.
 */
using UnityEngine;

public class PlaygroundWaterfall : MonoBehaviour
{
    private FateAnimator animator;

    private void Awake()
    {
        animator = GetComponentInChildren<FateAnimator>();
        animator.timeScale = UnityEngine.Random.Range(0.25f, 0.75f);
    }

    private void Update()
    {
        animator.enabled = Mathf.Abs(transform.position.x) < 2000f;
    }
}
