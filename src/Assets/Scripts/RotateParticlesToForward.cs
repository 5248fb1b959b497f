/*
 * Sets the particle system's start rotation each frame so new particles line up with the object's
 * facing.
 */
using UnityEngine;

public class RotateParticlesToForward : MonoBehaviour
{
    public ParticleSystem particleSystem;
    public ParticleSystem.MainModule mainModule;
    private void Start()
    {
        mainModule = particleSystem.main;
    }
    private void Update()
    {
        Debug.Log(Mathf.Atan2(transform.up.y, transform.up.x) - Mathf.PI / 2);
        // Subtracting π/2 from the up vector's angle makes straight up 0; for example, up (0,1)
        // gives 0.
        mainModule.startRotationZ = Mathf.Atan2(transform.up.y, transform.up.x) - Mathf.PI/2;
    }
}
