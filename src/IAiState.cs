//our interface for every AI state
public interface IAiState
{
    //we update our state every frame
    void UpdateState();

    //we switch to attacking
    void ToAttackState();

    //we switch to avoiding
    void ToAvoidingState();

    //we switch to patrolling
    void ToPatrolState();
}
