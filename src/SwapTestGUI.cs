/*
 * Buttons that swap the sprite on the FateSprite child "0-Face" of the first FateAnimator found,
 * by setting or clearing its override name. The layout is scaled to a space 1024 units wide and
 * pushed down 300 units.
 */
using UnityEngine;

public class SwapTestGUI : MonoBehaviour {
  private FateAnimator fateAnimator;

  void Awake () {
    fateAnimator = GameObject.FindObjectOfType<FateAnimator>();
  }

  void OnGUI () {
    float scale = Screen.width / 1024f;
    GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, scale));
    GUILayout.Space(300f);
    if (GUILayout.Button("DEFAULT")) {
      // Each press looks up the child and its component again.
      FateSprite sprite = fateAnimator.transform.Find("0-Face").GetComponent<FateSprite>();
      // Null clears the override; the setter draws the current frame again, so the default
      // frame shows at once.
      sprite.overrideSpriteName = null;
    }
    if (GUILayout.Button("1")) {
      FateSprite sprite = fateAnimator.transform.Find("0-Face").GetComponent<FateSprite>();
      sprite.overrideSpriteName = "swaptest-head-0001";
    }
    if (GUILayout.Button("2")) {
      FateSprite sprite = fateAnimator.transform.Find("0-Face").GetComponent<FateSprite>();
      sprite.overrideSpriteName = "swaptest-head-0002";
    }
    if (GUILayout.Button("3")) {
      FateSprite sprite = fateAnimator.transform.Find("0-Face").GetComponent<FateSprite>();
      sprite.overrideSpriteName = "swaptest-head-0003";
    }
  }
}
