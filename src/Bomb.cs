using UnityEngine;

public class Bomb : MonoBehaviour {
  public PlayerController player;

  private void OnEnable() {
    // After three seconds the bomb goes back under its player, hidden.
    Invoke("ReturnToPlayer", 3f);
  }

  private void ReturnToPlayer() {
    transform.SetParent(player.transform);
    transform.localPosition = Vector3.zero;
    gameObject.SetActive(false);
  }
}
