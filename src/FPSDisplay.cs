/*
 * Shows a smoothed frame time and frame rate in the top-left corner; Update keeps the average and
 * OnGUI draws it.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
  private float deltaTime;

  private void Update() {
    // Moves 10% toward each frame's time: a stored 0.02 s and a 0.03 s frame give 0.021 s.
    deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
  }

  private void OnGUI() {
    int w = Screen.width, h = Screen.height;

    GUIStyle style = new GUIStyle();

    var rect = new Rect(0, 0, w, h * 2 / 100);
    style.alignment = TextAnchor.UpperLeft;
    style.fontSize = h * 2 / 100;
    style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
    float ms = deltaTime * 1000.0f;
    float fps = 1.0f / deltaTime;
    var text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
    GUI.Label(rect, text, style);
  }
}
