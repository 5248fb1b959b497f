/*
 * Tank-style movement: input x turns the body and input y drives it forward or back along its up
 * direction at walking or sprinting speed. Sprint toggles the flag from a 1D input and fires
 * OnStartSprinting when sprinting begins. While sprinting and moving, OnSprintingEvent reports
 * sprintHPPerSec scaled by frame time; for example, 5 per second over a 0.02 s frame gives 0.1.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerMotor : MonoBehaviour
{
    public float movementSpeed = 10;
    public float turnSpeedDeg = 10;
    private Rigidbody2D rbComponent;
    private float currentRotationDeg;
    private bool isSprinting;
    public float sprintHPPerSec;
    public float sprintSpeed;
    public FloatUnityEvent OnSprintingEvent;
    public UnityEvent OnStartSprinting;
    private void Start()
    {
        // The rigidbody is looked up on this object first, then its parents.
        rbComponent = GetComponentInParent<Rigidbody2D>();
    }
    public void Sprint(float input)
    {
        // Positive input starts sprinting once; only an exact 0 stops it, so a negative value
        // leaves the state unchanged.
        if (input > 0 && !isSprinting)
        {
            isSprinting = true;
            OnStartSprinting.Invoke();
        }
        else if (input == 0 && isSprinting)
        {
            isSprinting = false;
        }
    }

    public void ReceiveInput(Vector2 input)
    {
        if(!isActiveAndEnabled)
        {
            rbComponent.velocity = Vector2.zero;
            return;
        }
        float actualSpeed = isSprinting ? sprintSpeed : movementSpeed;
        if (input.y != 0 && isSprinting)
        {
            OnSprintingEvent.Invoke(sprintHPPerSec * Time.deltaTime);
        }
        // Rotation builds up in its own field; for example, input 1 at turnSpeedDeg 90 over a 0.02
        // s frame adds 1.8 degrees.
        currentRotationDeg += input.x * turnSpeedDeg * Time.deltaTime;
        rbComponent.MoveRotation(currentRotationDeg);
        Vector2 velocity = transform.up * (input.y * actualSpeed);
        // Velocity is replaced on each call, so input y of 0 stops the body at once.
        rbComponent.velocity = velocity;
        
    }
    [System.Serializable]
    public class FloatUnityEvent:UnityEvent<float>
    {

    }
}
