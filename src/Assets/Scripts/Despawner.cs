/*
 * Deactivates its object after a delay, but only once the object is outside the main camera's
 * view, re-waiting the full delay while it stays visible.
 */
using System.Collections;
using UnityEngine;

public class Despawner : MonoBehaviour
{
    public float timeUntilDespawn;

    private void OnEnable()
    {
        // A zero or negative delay starts no timer, so the object stays active.
        if(timeUntilDespawn > 0)
        {
            StopAllCoroutines();
            StartCoroutine(Despawn());
        }
    }
    IEnumerator Despawn()
    {
        do
        {
            yield return new WaitForSeconds(timeUntilDespawn);
        }
        while (HelperMethods.PointInCameraView(Camera.main, transform.position));
        gameObject.SetActive(false);
        yield return null;
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
