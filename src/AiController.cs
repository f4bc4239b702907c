using UnityEngine;

//our AI brain, it picks a state and handles boost and bomb timers
public class AiController : MonoBehaviour
{
    public enum SkillLevel
    {
        Easy = 0,
        Medium = 1,
        Hard = 2
    }

    //how far our AI looks for other players
    private const float lookRadius = 50f;

    //look around interval and boost or bomb delay for Easy, Medium and Hard
    private readonly float[] lookIntervals = { 1f, 0.5f, 0.2f };
    private readonly float[] boostDelays = { 2f, 1f, 0.5f };

    private float lookTimer;

    public PlayerController playerController;
    public SkillLevel skillLevel;

    //the player we attack or avoid
    public GameObject followGO;

    public Vector3 moveVector;

    public IAiState currentState;
    public PatrolState patrolState;
    public AttackState attackState;
    public AvoidingState avoidingState;

    public bool checkAttackBoostTimer;
    public float attackBoostTimer;
    public bool checkAvoidBoostTimer;
    public float avoidBoostTimer;
    public bool checkAvoidBombTimer;
    public float avoidBombTimer;

    //we call it every spawn
    public void Initialize()
    {
        //we make our states only once
        if (patrolState == null)
        {
            patrolState = new PatrolState(this);
            attackState = new AttackState(this);
            avoidingState = new AvoidingState(this);
        }

        followGO = null;

        checkAttackBoostTimer = false;
        attackBoostTimer = 0;
        checkAvoidBoostTimer = false;
        avoidBoostTimer = 0;
        checkAvoidBombTimer = false;
        avoidBombTimer = 0;

        //we start with patrolling
        patrolState.ChangePosition();
        currentState = patrolState;
    }

    public void OnDeath()
    {
        currentState = null;
        followGO = null;
    }

    //we check our target, look around and use our timers, PlayerController calls it every frame
    public void CheckTimer()
    {
        if (currentState == null)
            return;

        //our target is dead so we patrol
        if (followGO != null && !followGO.activeInHierarchy)
        {
            followGO = null;
            currentState.ToPatrolState();
        }

        if (lookTimer > 0)
        {
            lookTimer -= Time.deltaTime;
        }
        else
        {
            lookTimer = lookIntervals[(int)skillLevel];
            LookAround();
        }

        CheckBoostAndBomb();
    }

    //we find the nearest threat or else the nearest prey
    private void LookAround()
    {
        PlayerController threat = null;
        PlayerController prey = null;
        float threatDistance = float.MaxValue;
        float preyDistance = float.MaxValue;

        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, lookRadius, GameManager.instance.playerLayerMask.value);
        for (int i = 0; i < colliders.Length; i++)
        {
            // Colliders sit on the Character child, the PlayerController on the rigidbody's root.
            PlayerController other = colliders[i].attachedRigidbody.gameObject.GetComponent<PlayerController>();

            if (other == playerController || !IsEnemy(other))
                continue;

            float distance = Vector2.Distance(transform.position, other.transform.position);

            if (IsThreat(other))
            {
                if (distance < threatDistance)
                {
                    threat = other;
                    threatDistance = distance;
                }
            }
            else if (IsPrey(other))
            {
                if (distance < preyDistance)
                {
                    prey = other;
                    preyDistance = distance;
                }
            }
        }

        //a threat wins over a prey
        if (threat != null)
        {
            followGO = threat.gameObject;
            currentState.ToAvoidingState();
        }
        else if (prey != null)
        {
            followGO = prey.gameObject;
            currentState.ToAttackState();
        }
        else
        {
            followGO = null;
            currentState.ToPatrolState();
        }
    }

    private bool IsEnemy(PlayerController other)
    {
        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.Teams:
                return other.currentTeamModeColor != playerController.currentTeamModeColor;

            case GameManager.GameMode.Tag:
                return other.currentTagModeColor != playerController.currentTagModeColor;
        }

        return true;
    }

    //a ghost never fears anyone; a circle fears any ghost and anyone heavy enough to eat it
    private bool IsThreat(PlayerController other)
    {
        if (playerController.currentCharacterType == PlayerController.CharacterType.Ghost)
            return false;

        if (other.currentCharacterType == PlayerController.CharacterType.Ghost)
            return true;

        return other.currentMass * GameManager.instance.eatingTolerance > playerController.currentMass;
    }

    private bool IsPrey(PlayerController other)
    {
        if (other.currentCharacterType == PlayerController.CharacterType.Ghost)
            return false;

        if (playerController.currentCharacterType == PlayerController.CharacterType.Ghost)
            return true;

        return playerController.currentMass * GameManager.instance.eatingTolerance > other.currentMass;
    }

    //we boost while attacking or avoiding and throw a bomb while a circle avoids a ghost
    private void CheckBoostAndBomb()
    {
        float delay = boostDelays[(int)skillLevel];

        if (currentState == attackState)
        {
            if (TimerRunsOut(ref checkAttackBoostTimer, ref attackBoostTimer, delay))
                playerController.Boost();
        }
        else if (currentState == avoidingState)
        {
            if (TimerRunsOut(ref checkAvoidBoostTimer, ref avoidBoostTimer, delay))
                playerController.Boost();

            if (playerController.currentCharacterType == PlayerController.CharacterType.Circle &&
                followGO.GetComponent<PlayerController>().currentCharacterType == PlayerController.CharacterType.Ghost &&
                TimerRunsOut(ref checkAvoidBombTimer, ref avoidBombTimer, delay) && playerController.bombCount > 0)
            {
                playerController.ThrowBomb();
            }
        }
    }

    //we arm a timer once, count it down and tell when it runs out
    private bool TimerRunsOut(ref bool check, ref float timer, float delay)
    {
        if (!check)
        {
            check = true;
            timer = delay;
        }
        else if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            check = false;
            return true;
        }

        return false;
    }

    //we patrol towards the arena centre to get out of a corner
    public void ChangeCornerState()
    {
        Vector2 centre = new Vector2((GameManager.instance.areaRangeX[0] + GameManager.instance.areaRangeX[1]) / 2f,
            (GameManager.instance.areaRangeY[0] + GameManager.instance.areaRangeY[1]) / 2f);

        // Patrol maps y onto z itself, so we keep x and y here.
        patrolState.randomMovementVector = (centre - (Vector2)transform.position).normalized;
        patrolState.timer = 2f;

        currentState = patrolState;
    }
}
