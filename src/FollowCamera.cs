/*
 * Eases the camera toward the target's x and y during the Game state, keeping its own depth.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {
  public Transform target;
  public float followSpeed;

  private void Update() {
    if (target && GameManager.instance.currentGameState == GameManager.GameState.Game) {
      Vector3 targetPos = target.position;
      targetPos.z = transform.position.z;
      transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * followSpeed);
    }
  }
}
