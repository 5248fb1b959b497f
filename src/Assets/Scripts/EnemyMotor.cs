/*
 * Drives a 2D rigidbody in a straight line toward the last set target position at the current
 * speed and halts it inside stoppingDistance, while turning the object to face that point. Until
 * SetTargetPosition is called, the target is the world origin.
 */
using UnityEngine;

public class EnemyMotor : MonoBehaviour
{
    public float speed;
    public float stoppingDistance;
    private Rigidbody2D rbComponent;
    private Vector3 targetPosition;
    private void Start()
    {
        rbComponent = GetComponent<Rigidbody2D>();
        
    }
    public void SetTargetPosition(Vector3 newPos)
    {
        targetPosition = newPos;
    }
    private void Update()
    {
        if (Vector3.Distance(transform.position, targetPosition) > stoppingDistance)
        {
            rbComponent.velocity = ((targetPosition - transform.position).normalized * speed);
        }
        else
        {
            rbComponent.velocity = Vector2.zero;
        }
        Vector3 dir = (targetPosition - transform.position);
        // Atan2 gives the heading in degrees about z, so a direction of (0,1) gives 90; Slerp
        // closes 10 times deltaTime of the remaining turn each frame.
        transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.AngleAxis(Mathf.Atan2(dir.normalized.y, dir.normalized.x) * Mathf.Rad2Deg, Vector3.forward),10*Time.deltaTime);
    }
}
