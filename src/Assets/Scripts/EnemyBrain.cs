/*
 * Runs an enemy as a three-state machine that steers an EnemyMotor. In wander, a coroutine picks a
 * random point near the player every newWanderPointDelay seconds and switches to attack as soon as
 * the TreeFinder reports a target. In attack, a coroutine heads for that target and strikes it
 * every attackDelay seconds while in range, returning to wander once it is dead. Flee is entered
 * only through GoToFlee and steers away from the player every frame until far enough to wander
 * again. Each state change is a plain field write that a running coroutine notices at its next
 * loop check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class EnemyBrain : MonoBehaviour
{
    public enemyState state;
    public float wanderDistance;
    public float newWanderPointDelay;
    public float wanderSpeed;
    public float attackMoveSpeed;
    public float fleeSpeed;
    public float attackDistance;
    public float attackDelay;
    public float damage;
    public EnemyMotor motor;
    public TreeFinder treeFinder;
    private GameObject attackTarget;
    public float fleeEscapeDistance;
    public UnityEvent OnAttack;
    private bool wandering = false;
    private bool attacking = false;

    /// <summary>
    /// The wandering and attacking flags stop Update from starting a second copy of a coroutine
    /// each frame while one is still running.
    /// </summary>
    private void Update()
    {
        switch (state)
        {
            case enemyState.wander:
                if (!wandering)
                {
                    StartCoroutine(Wander());
                }
                break;
            case enemyState.flee:
                motor.speed = fleeSpeed;
                // Aims ten units past the enemy, straight away from the player; for example, an
                // enemy at (2,0) and a player at (0,0) give the target (12,0).
                motor.SetTargetPosition(((transform.position - PlayerManager.instance.player.transform.position).normalized  * 10  )  + transform.position);
                if (Vector3.Distance(transform.position,PlayerManager.instance.player.transform.position) > fleeEscapeDistance)
                {
                    GoToWander();
                }
                break;
            case enemyState.attack:
                if (!attacking)
                {
                    StartCoroutine(Attack());
                }
                break;
            default:
                break;
        }
    }
    private void GoToWander()
    {
        // Clearing the finder's target means the next CheckTreeTarget sees no target until one is
        // assigned again.
        treeFinder.target = null;
        state = enemyState.wander;
    }
    private void GoToAttack()
    {
        motor.speed = attackMoveSpeed;
        state = enemyState.attack;
    }
    public void GoToFlee()
    {
        state = enemyState.flee;
    }
    private void CheckTreeTarget()
    {
        if(treeFinder.target != null)
        {
            attackTarget = treeFinder.target;
            GoToAttack();
        }
    }
    IEnumerator Attack()
    {
        attacking = true;
        // The target position is set only once, so the enemy heads for where the tree stood when
        // the attack began.
        motor.SetTargetPosition(attackTarget.transform.position);
        while (state == enemyState.attack)
        {
            if(Vector3.Distance(attackTarget.transform.position,transform.position) < attackDistance)
            {
                if (attackTarget.GetComponent<HealthComponent>().isDead)
                {
                    GoToWander();
                }
                // damage goes to ChangeHP unchanged, and only a negative amount hurts there.
                attackTarget.GetComponent<HealthComponent>().ChangeHP(damage);
                OnAttack.Invoke();
                yield return new WaitForSeconds(attackDelay);
            }
            yield return null;
        }
        attacking = false;
    }
    IEnumerator Wander()
    {
        wandering = true;
        motor.speed = wanderSpeed;
        while (state == enemyState.wander)
        {
            CheckTreeTarget();
            // Wander points are offsets around the player's position, not the enemy's.
            motor.SetTargetPosition(PlayerManager.instance.player.transform.position + GetNearbyPosition());
            yield return new WaitForSeconds(newWanderPointDelay);      
        }
        wandering = false;
        yield return null;
    }
    private Vector3 GetNearbyPosition()
    {
        return Random.insideUnitCircle * wanderDistance;
    }
    public enum enemyState
    {
        wander,
        flee,
        attack
    }
    
}
