/*
 * Makes an XP pickup uncollidable for 0.9 seconds after each enable, then pulls it back inside
 * GameManager's area bounds.
 */
using UnityEngine;

public class XpFood : MonoBehaviour
{
    public Rigidbody2D rb;
    public int xpValue;

    public Collider2D thisCollider;

    private void OnEnable()
    {
        thisCollider.enabled = false;
        Invoke("EnableCollider", 0.9f);
    }

    private void OnDisable()
    {
        // Drops a pending EnableCollider so a call from an earlier enable cannot fire after the
        // object is re-enabled.
        CancelInvoke("EnableCollider");
    }

    private void EnableCollider()
    {
        thisCollider.enabled = true;

        // Each axis is clamped 2 units inside its range: with areaRangeX of -10 and 10, x -12
        // becomes -8 and x 11 becomes 8, while x -9 stays.
        if(transform.position.x < GameManager.instance.areaRangeX[0])
        {
            transform.position = new Vector2(GameManager.instance.areaRangeX[0] + 2, transform.position.y);
        }
        else if(transform.position.x > GameManager.instance.areaRangeX[1])
        {
            transform.position = new Vector2(GameManager.instance.areaRangeX[1] - 2, transform.position.y);
        }

        if (transform.position.y < GameManager.instance.areaRangeY[0])
        {
            transform.position = new Vector2(transform.position.x, GameManager.instance.areaRangeY[0] + 2);
        }
        if (transform.position.y > GameManager.instance.areaRangeY[1])
        {
            transform.position = new Vector2(transform.position.x, GameManager.instance.areaRangeY[1] - 2);
        }
    }
}
