/*
 * A coroutine yield that keeps waiting until the animator raises AnimationCompleted, and then
 * unsubscribes.
 */
using UnityEngine;

public class WaitForFateAnimationComplete : CustomYieldInstruction {
  private FateAnimator animator;
  private bool animatorComplete;
  /// <summary>
  /// Subscribes at construction, so a completion raised earlier is not seen.
  /// </summary>
  public WaitForFateAnimationComplete (FateAnimator fateAnimator) {
    animator = fateAnimator;
    animator.AnimationCompleted += HandleComplete;
    animatorComplete = false;
  }

  public override bool keepWaiting {
    get {
      return !animatorComplete;
    }
  }

  private void HandleComplete (FateAnimator animator, FateSequenceData sequence) {
    animatorComplete = true;
    animator.AnimationCompleted -= HandleComplete;
  }
}
