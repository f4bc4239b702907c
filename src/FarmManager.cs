/*
 * Spawns pickups, mega pickups, ghost bonuses and portals as children of this object, at random
 * points inside GameManager's area ranges, and later moves deactivated ones to new spots and shows
 * them again. Initialize spawns everything on its first call only, then restarts three repeating
 * checks on their timers. Ghost bonuses and portals are placed by drawing random points and
 * rejecting those too close to others, so they keep a minimum spacing. Foods are re-placed only
 * when other code adds them to inActiveFoods.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmManager : MonoBehaviour {
  /// <summary>
  /// Holds the first FarmManager constructed; later instances leave it unchanged.
  /// </summary>
  public static FarmManager instance;

  /// <summary>
  /// Guards Initialize so the spawn methods run only on its first call; later calls only restart
  /// the timers.
  /// </summary>
  private bool isFoodsSpawned;

  [SerializeField] private GameObject foodPrefab;
  [SerializeField] private GameObject megaFoodPrefab;
  [SerializeField] private GameObject ghostBonusPrefab;
  [SerializeField] private GameObject portalPrefab;

  [SerializeField] private int ghostBonusRange;

  public int foodCount;
  public int megaFoodCount;
  public int ghostBonusCount;
  public int portalCount;
  
  public List<GameObject> foods = new List<GameObject>();
  /// <summary>
  /// Foods queued for re-placement by other code; CheckFoods empties it on every run, whether or
  /// not an entry was moved.
  /// </summary>
  public List<GameObject> inActiveFoods = new List<GameObject>();
  public List<GameObject> megaFoods = new List<GameObject>();
  public List<GameObject> ghostBonuses = new List<GameObject>();
  public List<GameObject> portals = new List<GameObject>();

  public FarmManager()  {
    if (instance == null) {
      instance = this;
    }
  }

  private void SpawnFoods() {
    for (int i = 0; i < foodCount; ++i) {
      Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0], GameManager.instance.areaRangeX[1]),
                                     Random.Range(GameManager.instance.areaRangeY[0], GameManager.instance.areaRangeY[1]));

      GameObject food = Instantiate(foodPrefab, spawnPos, Quaternion.identity, transform);
      SpriteRenderer spriteRenderer = food.GetComponentInChildren<SpriteRenderer>();
      food.name = "Food";
      spriteRenderer.color = GameManager.instance.inGameObjectColors[Random.Range(0, GameManager.instance.inGameObjectColors.Length)];
      foods.Add(food);
    }
  }

  private void SpawnMegaFoods() {
    for (int i = 0; i < megaFoodCount; ++i) {
      // The 12-unit margin keeps these pickups 12 units inside each edge: an X range of 0 to 500
      // gives points from 12 to 488.
      Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 12, GameManager.instance.areaRangeX[1] - 12),
                                     Random.Range(GameManager.instance.areaRangeY[0] + 12, GameManager.instance.areaRangeY[1] - 12));

      GameObject megaFood = Instantiate(megaFoodPrefab, spawnPos, Quaternion.identity, transform);
      SpriteRenderer spriteRenderer = megaFood.GetComponentInChildren<SpriteRenderer>();
      megaFood.name = "MegaFood";
      spriteRenderer.color = GameManager.instance.inGameObjectColors[Random.Range(0, GameManager.instance.inGameObjectColors.Length)];
      megaFoods.Add(megaFood);
    }
  }

  private void SpawnGhostBonus() {
    // i only advances after a successful placement, so drawing repeats until ghostBonusCount
    // bonuses sit at least ghostBonusRange apart, counting bonuses already in the list.
    for (int i = 0; i < ghostBonusCount;) {
      Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 12, GameManager.instance.areaRangeX[1] - 12),
                                     Random.Range(GameManager.instance.areaRangeY[0] + 12, GameManager.instance.areaRangeY[1] - 12));

      bool isTooClose = false;
      for (int j = 0; j < ghostBonuses.Count; ++j) {
        Vector2 targetPos = ghostBonuses[j].transform.localPosition;
        if (Vector2.Distance(spawnPos, targetPos) < ghostBonusRange) {
          isTooClose = true;
          break;
        }
      }

      if (isTooClose) {
        continue;
      }

      GameObject ghostBonus = Instantiate(ghostBonusPrefab, spawnPos, Quaternion.identity, transform);
      ghostBonus.name = "GhostBonus";
      ghostBonuses.Add(ghostBonus);
      i++;
    }
  }

  private void SpawnPortals() {
    for (int i = 0; i < portalCount;) {
      Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 12, GameManager.instance.areaRangeX[1] - 12),
                                     Random.Range(GameManager.instance.areaRangeY[0] + 12, GameManager.instance.areaRangeY[1] - 12));

      bool isTooClose = false;
      // Only portals placed earlier in this call (indices below i) are checked, and each must be
      // 80 units from them.
      for (int j = 0; j < i; ++j) {
        Vector2 targetPos = portals[j].transform.localPosition;
        if (Vector2.Distance(spawnPos, targetPos) < 80) {
          isTooClose = true;
          break;
        }
      }

      if (isTooClose) {
        continue;
      }

      GameObject portal = Instantiate(portalPrefab, spawnPos, Quaternion.identity, transform);
      portal.name = "Portal";
      portals.Add(portal);
      i++;
    }
  }

  private void CheckFoods() {
    // Entries that are still active are skipped here but are dropped anyway by the Clear below.
    for (int i = 0; i < inActiveFoods.Count; ++i) {
      if (!inActiveFoods[i].activeInHierarchy) {
        Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0], GameManager.instance.areaRangeX[1]),
                                       Random.Range(GameManager.instance.areaRangeY[0], GameManager.instance.areaRangeY[1]));
  
        inActiveFoods[i].transform.position = spawnPos;
        inActiveFoods[i].SetActive(true);
      }
    }

    inActiveFoods.Clear();
  }

  private void CheckMegaFoods() {
    for (int i = 0; i < megaFoods.Count; ++i) {
      // Mega foods are scanned from their own list, so any deactivated one is moved and shown on
      // the next check.
      if (!megaFoods[i].activeInHierarchy) {
        Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 12, GameManager.instance.areaRangeX[1] - 12),
                                       Random.Range(GameManager.instance.areaRangeY[0] + 12, GameManager.instance.areaRangeY[1] - 12));
        megaFoods[i].transform.position = spawnPos;
        megaFoods[i].SetActive(true);
      }
    }
  }

  private void CheckGhostBonuses() {
    for (int i = 0; i < ghostBonuses.Count; ++i) {
      if (!ghostBonuses[i].activeInHierarchy) {
        // Counts draws rejected because a player was nearby, so a crowded spot cannot keep this
        // bonus waiting forever.
        int playerHitCount = 0;

        while (true) {
          Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 12, GameManager.instance.areaRangeX[1] - 12),
                                         Random.Range(GameManager.instance.areaRangeY[0] + 12, GameManager.instance.areaRangeY[1] - 12));

          bool isTooClose = false;
          // The candidate is tested against every bonus, including this inactive one and others
          // still at their old positions.
          for (int j = 0; j < ghostBonuses.Count; ++j) {
            Vector2 targetPos = ghostBonuses[j].transform.localPosition;
            if (Vector2.Distance(spawnPos, targetPos) < ghostBonusRange) {
              isTooClose = true;
              break;
            }
          }

          if (isTooClose) {
            continue;
          }

          Collider2D[] playerHits = Physics2D.OverlapCircleAll(spawnPos, 20, GameManager.instance.playerLayerMask.value);

          // With a player within 20 units the draw is retried; hit counts go 0, 1, 2, 3, and on
          // the fourth hit the code falls through to break, leaving the bonus hidden until the
          // next check.
          if (playerHits.Length > 0) {
            if (playerHitCount < 3) {
              playerHitCount++;
              continue;
            }
          } else {
            ghostBonuses[i].transform.position = spawnPos;
            ghostBonuses[i].SetActive(true);
          }

          break;
        }
      }
    }
  }

  public void Initialize() {
    if (!isFoodsSpawned) {
      SpawnFoods();
      SpawnPortals();
      SpawnMegaFoods();
      SpawnGhostBonus();
      isFoodsSpawned = true;
    }

    // Cancelling first keeps repeated Initialize calls from stacking extra schedules of the same
    // check.
    CancelInvoke("CheckFoods");
    CancelInvoke("CheckGhostBonuses");
    CancelInvoke("CheckMegaFoods");

    InvokeRepeating("CheckFoods", 4.0F, 4.0F);
    // The integer overload of Random.Range excludes its maximum, so the delay and the period are
    // drawn separately from 10 to 19 seconds; for mega foods the range is 20 to 39.
    InvokeRepeating("CheckGhostBonuses", Random.Range(10, 20), Random.Range(10, 20));
    InvokeRepeating("CheckMegaFoods", Random.Range(20, 40), Random.Range(20, 40));
  }

  public void ChangePortalPositions() {
    for (int i = 0; i < portals.Count;) {
      Vector2 spawnPos = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 12, GameManager.instance.areaRangeX[1] - 12),
                                     Random.Range(GameManager.instance.areaRangeY[0] + 12, GameManager.instance.areaRangeY[1] - 12));

      bool isTooClose = false;
      // Portals below index i have already been moved in this pass, so spacing is checked against
      // their new positions.
      for (int j = 0; j < i; ++j) {
        Vector2 targetPos = portals[j].transform.localPosition;
        if (Vector2.Distance(spawnPos, targetPos) < 80) {
          isTooClose = true;
          break;
        }
      }

      if (isTooClose) {
        continue;
      }

      portals[i].transform.position = spawnPos;
      i++;
    }
  }
}
