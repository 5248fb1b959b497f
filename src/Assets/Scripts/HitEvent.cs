/*
 * Gives other scripts a Hit call that fires the OnHit event listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class HitEvent : MonoBehaviour
{
    public UnityEvent OnHit;
    public void Hit()
    {
        OnHit.Invoke();
    }
}
