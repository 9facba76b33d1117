/*
 * Draws an on-screen control panel for every FateAnimator in the scene and steps between scenes in
 * build order. Start collects the animators, sorts them left to right by world x, and subscribes
 * to their completion and trigger events, which are only logged. RefreshFateList can be called
 * again to rebuild the list; it detaches the handlers from the old set first, so no animator ends
 * up subscribed twice. OnGUI runs on each GUI pass, lays out in a space 768 units high, and drives
 * each animator directly through its visibility, play state, loop type, time scale and named
 * sequences.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class FateExampleGUI : MonoBehaviour {
  private FateAnimator[] fateAnimators;

	/// <summary>
	/// Goes one scene back in build order and wraps from index 0 to the last scene; with 5 scenes
	/// in the build, index 0 loads index 4.
	/// </summary>
	void LoadPrevExample () {
    int sceneIndex = SceneManager.GetActiveScene().buildIndex;
    sceneIndex = sceneIndex - 1;
    if (sceneIndex < 0) {
      sceneIndex = SceneManager.sceneCountInBuildSettings - 1;
    }
    SceneManager.LoadScene(sceneIndex);
	}

	/// <summary>
	/// Goes one scene forward and wraps the last scene to index 0; with 5 scenes, index 4 loads
	/// index 0.
	/// </summary>
	void LoadNextExample () {
    int sceneIndex = SceneManager.GetActiveScene().buildIndex;
    sceneIndex = sceneIndex + 1;
    if (sceneIndex > (SceneManager.sceneCountInBuildSettings - 1)) {
      sceneIndex = 0;
    }
    SceneManager.LoadScene(sceneIndex);
	}

  void Start () {
    RefreshFateList();
  }

  public void RefreshFateList () {
    // de sub previous animators instances
    if (fateAnimators != null) {
      foreach (FateAnimator animator in fateAnimators) {
        if (animator != null) {
          animator.AnimationCompleted -= HandleComplete;
          animator.AnimationEventTriggered -= HandleTrigger;
        }
      }
    }
    fateAnimators = GameObject.FindObjectsOfType<FateAnimator>();
    // Sorting by world x makes the panel columns run in the same left-to-right order as the
    // animators on screen.
    System.Array.Sort(fateAnimators, new FateExampleGUISorter());
    foreach (FateAnimator animator in fateAnimators) {
      if (animator != null) {
        animator.AnimationCompleted += HandleComplete;
        animator.AnimationEventTriggered += HandleTrigger;
      }
    }
  }
  
  void OnGUI () {
    // Every GUI coordinate below is in a space 768 units high. On a 1080-pixel-tall screen the
    // scale is 1.40625, so the Prev/Next area at y 738 lands near y 1038, at the bottom edge.
    float scale = Screen.height / 768f;
    GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, scale));
    GUILayout.BeginArea(new Rect(814, 738, 200, 50));
    GUILayout.BeginHorizontal();
    if (GUILayout.Button("<< Prev")) {
      LoadPrevExample();
    }
    if (GUILayout.Button("Next >>")) {
      LoadNextExample();
    }
    GUILayout.EndHorizontal();
    GUILayout.EndArea();
    // Columns start at x 10 and are 210 units apart, so the third animator (i = 2) starts at x
    // 430; each area is 300 wide, so neighbouring areas overlap by 90.
    for (int i = 0, l = fateAnimators.Length; i < l; i++) {
      FateAnimator fateAnimator = fateAnimators[i];
      if (fateAnimator != null) {
        GUILayout.BeginArea(new Rect(10 + (i * 210), 10, 300, 750));
        GUIStyle labelAlignmentStyle = GUI.skin.GetStyle ("Label");
        labelAlignmentStyle.alignment = TextAnchor.UpperCenter;
        GUILayout.Label(fateAnimator.name, labelAlignmentStyle);
        // Each button is labelled with the action opposite to the current state, so one button
        // toggles visibility and the next toggles between playing and paused.
        if (fateAnimator.visible) {
          if (GUILayout.Button("Hide")) {
            fateAnimator.visible = false;
          }
        } else {
          if (GUILayout.Button("Show")) {
            fateAnimator.visible = true;
          }
        }
        GUILayout.Space(10f);
        if (fateAnimator.IsPlaying()) {
          if (GUILayout.Button("Pause")) {
            fateAnimator.Pause();
          }
        } else {
          if (GUILayout.Button("Resume")) {
            fateAnimator.Resume();
          }
        }
        GUILayout.Space(10f);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Loop")) {
          fateAnimator.currentLoopType = FateLoopType.Loop;
        }
        if (GUILayout.Button("Once")) {
          fateAnimator.currentLoopType = FateLoopType.Once;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10f);
        // The slider value is written back into timeScale on every pass and is limited to 0
        // through 1.
        fateAnimator.timeScale = GUILayout.HorizontalSlider(fateAnimator.timeScale, 0f, 1f);
        GUILayout.Space(10f);
        // One row for each named sequence: Set calls SetSequence, Once calls Play with the name
        // only, and Loop calls Play with FateLoopType.Loop.
        foreach (string sequenceName in fateAnimator.sequencesByName.Keys) {
          GUILayout.BeginHorizontal();
          GUILayout.Label(sequenceName);
          if (GUILayout.Button("Set", GUILayout.Width(30f))) {
            fateAnimator.SetSequence(sequenceName);
          }
          if (GUILayout.Button("Once", GUILayout.Width(45f))) {
            fateAnimator.Play(sequenceName);
          }
          if (GUILayout.Button("Loop", GUILayout.Width(40f))) {
            fateAnimator.Play(sequenceName, FateLoopType.Loop);
          }
          GUILayout.EndHorizontal();
        }
        GUILayout.EndArea();
      }
    }
	}

	/// <summary>
	/// Both handlers only print to the console.
	/// </summary>
	void HandleComplete (FateAnimator animator, FateSequenceData sequence) {
		print("HandleComplete: " + animator.name + " : " + sequence.name);
	}

	void HandleTrigger (FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger) {
		print("HandleTrigger: " + animator.name + " : " + sequence.name + " : " + trigger.name);
	}
}

/// <summary>
/// Orders animators by ascending world x. The casts expect every element to be a FateAnimator, as
/// produced by FindObjectsOfType in RefreshFateList.
/// </summary>
public class FateExampleGUISorter : IComparer {
	int IComparer.Compare(object x, object y ) {
    FateAnimator a = (FateAnimator) x;
    FateAnimator b = (FateAnimator) y;
    return a.transform.position.x.CompareTo(b.transform.position.x);
	}
}
