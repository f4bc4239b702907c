using UnityEngine;

//our state for attacking player
public class AttackState : IAiState
{
    //our AI instance
    private AiController ai;

    //we set our instance
    public AttackState(AiController aiController)
    {
        ai = aiController;
    }

    //attack function
    private void Attack()
    {
        //we get direction to our playerstate
        Vector3 direction = ai.followGO.transform.position - ai.transform.position;

        //we normalize our player direction
        direction = direction.normalized;

        //because we using isometric grid we need to make our y to z
        direction.z = direction.y;

        //we make our y zero
        direction.y = 0;

        //we set our move vector to our direction
        ai.moveVector = direction;

        //we move our ai controller to player
        ai.playerController.Move(ai.moveVector);
    }

    //we call our attack function to update our state
    public void UpdateState()
    {
        // Each frame moves toward followGO with a unit-length direction mapped onto the x–z plane,
        // so speed does not depend on distance.
        Attack();
    }

    /// <summary>
    /// Already attacking, so nothing changes.
    /// </summary>
    public void ToAttackState()
    {
        
    }


    /// <summary>
    /// Avoidance starts after a random 0–0.25 s delay, because Avoiding moves only once startTime
    /// reaches zero. All boost and bomb timers are cleared.
    /// </summary>
    public void ToAvoidingState()
    {
        //we set our avoidingState our current state
        ai.currentState = ai.avoidingState;

        //we reset our timers
        ai.avoidingState.startTime = Random.Range(0.0f, 0.25f);
        ai.checkAttackBoostTimer = false;
        ai.attackBoostTimer = 0;
        ai.checkAvoidBoostTimer = false;
        ai.avoidBoostTimer = 0;
        ai.checkAvoidBombTimer = false;
        ai.avoidBombTimer = 0;
    }

    public void ToPatrolState()
    {
        //we need to update position random direction and time before switching patrolState
        ai.patrolState.ChangePosition();

        // This is set after ChangePosition so patrol starts with a fresh direction and timer
        // instead of the old ones.
        ai.currentState = ai.patrolState;
    }
}
