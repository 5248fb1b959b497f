/*
 * When its trigger touches a collider with one of the listed tags, calls Hit on the HitEvent found
 * under that collider's rigidbody and fires its own OnHit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ProjectileTrigger : MonoBehaviour
{
    public UnityEvent OnHit;
    public List<string> validTags;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A tag listed twice makes a single touch hit twice.
        foreach(string tag in validTags)
        {
            if (collision.CompareTag(tag))
            {
                collision.attachedRigidbody.GetComponentInChildren<HitEvent>().Hit();
                OnHit.Invoke();
            }
        }
    }
}
