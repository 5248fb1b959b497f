/*
 * Remembers the first living object tagged treeTag that enters this trigger as the target, and
 * clears it when that object leaves.
 */
using UnityEngine;
using UnityEngine.Events;

public class TreeFinder : MonoBehaviour
{
    public string treeTag;
    public GameObject target;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag(treeTag) && target == null && !collision.gameObject.GetComponent<HealthComponent>().isDead)
        {
            target = collision.gameObject;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.gameObject == target)
        {
            target = null;
        }
    }
}
