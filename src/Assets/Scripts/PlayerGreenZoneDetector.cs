/*
 * Heals the player at intervals while it is inside at least one tagged green-zone trigger and
 * damages it at intervals while it is inside none. The zones are tracked in a list: Start seeds it
 * with overlapping colliders, and trigger enter and exit add or remove entries. Only one of the
 * two coroutines runs at a time, because each Start method stops all coroutines and clears the
 * other flag before starting its own. Both pass their amount straight to ChangeHP, so damageAmount
 * must be negative to hurt and healAmount positive to heal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerGreenZoneDetector : MonoBehaviour
{
    public string GreenZoneTag;
    [HideInInspector]
    public List<Collider2D> greenZones;
    public float healAmount;
    public float damageAmount;
    public float damageIntervalInSeconds;
    public float healIntervalInSeconds;
    public HealthComponent playerHealth;
    private bool isDamaging;
    private bool isHealing;
    public UnityEvent OnHealing;
    public UnityEvent OnDamaging;
    private void Start()
    {
        // Seeds the list with tagged colliders within 0.1 units of the start position; extra
        // StartHealing calls for further matches do nothing because isHealing is already set.
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 0.1f);
        foreach(Collider2D col in cols)
        {
            if (col.CompareTag(GreenZoneTag))
            {
                greenZones.Add(col);
                StartHealing();
            }
        }
        if(greenZones.Count <= 0)
        {
            StartDamaging();
        }
    }
    IEnumerator Damaging()
    {
        isDamaging = true;
        OnDamaging.Invoke();
        while (greenZones.Count == 0 && isDamaging)
        {
            // The first tick comes one full interval after entry; for example, an interval of 2
            // damages at 2, 4 and 6 seconds.
            yield return new WaitForSeconds(damageIntervalInSeconds);
            if (isDamaging)
                playerHealth.ChangeHP(damageAmount);
        }
        isDamaging = false;
        yield return null;
    }
    IEnumerator Healing()
    {
        isHealing = true;
        OnHealing.Invoke();
        while(greenZones.Count > 0 && isHealing)
        {
            yield return new WaitForSeconds(healIntervalInSeconds);
            if (isHealing)
                playerHealth.ChangeHP(healAmount);
        }
        isHealing = false;
        yield return null;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(GreenZoneTag))
        {
            // The Contains check stops a zone already found in Start, or entered again, from being
            // counted twice.
            if (!greenZones.Contains(collision))
            {
                greenZones.Add(collision);
                StartHealing();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving one of two overlapping zones keeps healing, because StartDamaging acts only when
        // the list is empty.
        if (greenZones.Contains(collision))
        {
            greenZones.Remove(collision);
            StartDamaging();
        }
    }
    /// <summary>
    /// Does nothing while damage is already running or any zone remains in the list.
    /// </summary>
    private void StartDamaging()
    {
        if (!isDamaging)
        {
            if(greenZones.Count == 0)
            {
                isHealing = false;
                StopAllCoroutines();
                StartCoroutine(Damaging());
            }
        }
    }
    /// <summary>
    /// Does nothing while healing is already running or the list is empty.
    /// </summary>
    private void StartHealing()
    {
        if (!isHealing)
        {
            if(greenZones.Count > 0)
            {
                isDamaging = false;
                StopAllCoroutines();
                StartCoroutine(Healing());
            }
        }
    }

}
