using UnityEngine;

//our state for avoiding every player
public class AvoidingState : IAiState
{
    //our AI instance
    private AiController ai;

    //our avoiding start time before move the AI to opposite area
    public float startTime;

    //we set our instance
    public AvoidingState(AiController aiController)
    {
        ai = aiController;
    }

    //avoiding function
    private void Avoiding()
    {
        //if our start time 0 we can continue
        if (startTime == 0)
        {
            //we get our screenConstraints
            int[] xConstraints = new int[2];
            // The bounds are copied into local arrays so shrinking them leaves GameManager's
            // ranges unchanged.
            xConstraints[0] = GameManager.instance.areaRangeX[0];
            xConstraints[1] = GameManager.instance.areaRangeX[1];
            int[] yConstraints = new int[2];
            yConstraints[0] = GameManager.instance.areaRangeY[0];
            yConstraints[1] = GameManager.instance.areaRangeY[1];

            //we need to sum max distance area size for fix corner space index out
            int totalAreaSize = (int)(ai.playerController.GetCellSize() * 4.65f);

            //we add or subtract total to constraints
            xConstraints[0] += totalAreaSize;
            // Each side is pulled in by cell size × 4.65, truncated to an int. A cell size of 2
            // gives 9 units, and a further 6-unit band then marks the edges.
            xConstraints[1] -= totalAreaSize;
            yConstraints[0] += totalAreaSize;
            yConstraints[1] -= totalAreaSize;

            //our current position
            Vector2 currentPosition = ai.transform.position;
            
            //we get direction to our playerstate
            Vector3 direction = (ai.followGO.transform.position - ai.transform.position);

            // The direction points toward followGO and is negated when moving. Near the top or
            // bottom, a corner is handed to ChangeCornerState. Otherwise the vertical part is
            // dropped, so the AI flees along the edge.
            if(currentPosition.y < yConstraints[0] + 6 || currentPosition.y > yConstraints[1] - 6) { //Top or Bottom
                if(currentPosition.x < xConstraints[0] + 6 || currentPosition.x > xConstraints[1] - 6) { //Left or Right
                    ai.ChangeCornerState();
                }
                else {
                    direction.y = 0;
                }
            }
            else if(currentPosition.x < xConstraints[0] + 6 || currentPosition.x > xConstraints[1] - 6) { //Left or Right
                if(currentPosition.y < yConstraints[0] + 6 || currentPosition.y > yConstraints[1] - 6) { //Top or Bottom
                    ai.ChangeCornerState();
                }
                else {
                    // Near a side edge, the horizontal part is dropped so the AI flees vertically.
                    direction.x = 0;
                }
            }

            //we normalize our player direction
            direction = direction.normalized;

            //because we using isometric grid we need to make our y to z
            direction.z = direction.y;

            //we make our y zero
            direction.y = 0;

            //we set our move vector to our direction
            ai.moveVector = direction;

            //we move our ai controller to opposite position player
            ai.playerController.Move(ai.moveVector * -1);
        }
    }

    //we need to check timer and calculate avoiding area quickly
    private void CheckTimer()
    {
        // This counts down and holds at exactly zero. Until then Avoiding makes no move call, so
        // the AI keeps still during the entry delay.
        if(startTime > 0)
        {
            startTime -= Time.deltaTime;
        }
        else
        {
            startTime = 0;
        }
    }

    //we call our avoiding function to update our state
    public void UpdateState()
    {
        // The timer is updated first so movement begins in the same frame it reaches zero.
        CheckTimer();

        Avoiding();
    }

    public void ToAttackState()
    {
        // Entering attack clears all boost and bomb timers.
        ai.currentState = ai.attackState;

        ai.checkAttackBoostTimer = false;
        ai.attackBoostTimer = 0;
        ai.checkAvoidBoostTimer = false;
        ai.avoidBoostTimer = 0;
        ai.checkAvoidBombTimer = false;
        ai.avoidBombTimer = 0;
    }


    /// <summary>
    /// Already avoiding, so nothing changes.
    /// </summary>
    public void ToAvoidingState()
    {
        
    }

    public void ToPatrolState()
    {
        //we need to update position random direction and time before switching patrolState
        ai.patrolState.ChangePosition();

        ai.currentState = ai.patrolState;
    }
}
