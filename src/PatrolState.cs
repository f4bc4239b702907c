using UnityEngine;

//our state for patrolling
public class PatrolState : IAiState
{
    //our AI instance
    private AiController ai;

    //our random movement vector value
    public Vector3 randomMovementVector;

    //our timer for change ma random movement vector
    public float timer;

    //we set our instance
    public PatrolState(AiController aiController)
    {
        ai = aiController;
    }
    
    //patrol function
    private void Patrol()
    {
        //we set our move vector to our randomDirection
        ai.moveVector = randomMovementVector;

        //because we using isometric grid we need to make our y to z
        ai.moveVector.z = ai.moveVector.y;

        //we make our y zero
        ai.moveVector.y = 0;

        //we move our ai controller to randomDirection
        ai.playerController.Move(ai.moveVector);
    }

    //we call our patrol function to update our state
    public void UpdateState()
    {
        // This frame moves with the current vector. A vector picked when the timer runs out is
        // used from the next frame.
        Patrol();

        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            ChangePosition();
        }
    }

    /// <summary>
    /// Entering attack clears all boost and bomb timers.
    /// </summary>
    public void ToAttackState()
    {
        ai.currentState = ai.attackState;

        ai.checkAttackBoostTimer = false; //We don't need to use attack boost with circle therer no other target
        ai.attackBoostTimer = 0;
        ai.checkAvoidBoostTimer = false;
        ai.avoidBoostTimer = 0;
        ai.checkAvoidBombTimer = false;
        ai.avoidBombTimer = 0;
    }

    /// <summary>
    /// Avoidance begins after a random 0–0.25 s delay.
    /// </summary>
    public void ToAvoidingState()
    {
        ai.currentState = ai.avoidingState;

        ai.avoidingState.startTime = Random.Range(0.0f, 0.25f);
        ai.checkAttackBoostTimer = false; //We don't need to use attack boost with circle therer no other target
        ai.attackBoostTimer = 0;
        ai.checkAvoidBoostTimer = false;
        ai.avoidBoostTimer = 0;
        ai.checkAvoidBombTimer = false;
        ai.avoidBombTimer = 0;
    }

    /// <summary>
    /// Already patrolling, so nothing changes.
    /// </summary>
    public void ToPatrolState()
    {
        
    }

    //we need to change our random direction at everytime 2-6 secs
    public void ChangePosition()
    {
        // Components range over -1 to 1 and are not normalized, so Move gets inputs of different
        // length. For example, (0.2, 0.1) is much shorter than (1, 1).
        randomMovementVector = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));

        // The int overload excludes the upper bound, so the timer is a whole 2 to 6 seconds.
        timer = Random.Range(2, 7);
    }
}
