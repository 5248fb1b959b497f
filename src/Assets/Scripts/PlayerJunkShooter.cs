/*
 * Throws pooled projectiles from the player toward the mouse's world position, each costing one
 * unit of trash. Start fills the pool with poolSize inactive instances under projectileContainer.
 * GetObjectFromPool activates and hands out the first inactive instance, so a projectile becomes
 * reusable once it is deactivated again. When every instance is active, nothing is thrown and no
 * trash is spent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerJunkShooter : MonoBehaviour
{
    public GameObject projectilePrefab;
    public float speed;
    public Camera refCamera;
    private List<GameObject> prefabPool;
    public int poolSize;
    public Transform projectileContainer;
    public TrashCollector trashResource;
    public UnityEvent OnThrow;

    private void Start()
    {
        prefabPool = new List<GameObject>();
        for (int i = 0; i < poolSize; i++)
        {
            GameObject obj = Instantiate(projectilePrefab, projectileContainer);
            prefabPool.Add(obj);
            obj.SetActive(false);
        }
    }
    public GameObject GetObjectFromPool()
    {
        // This is a linear scan in pool order, and it returns null when all instances are active.
        foreach (GameObject obj in prefabPool)
        {
            if (!obj.activeSelf)
            {
                obj.SetActive(true);
                return obj;
            }
        }
        return null;
    }

    public void ShootProjectile()
    {
        
        // A throw needs at least one trash and an active, enabled component.
        if (trashResource.amountOfTrash < 1 || !isActiveAndEnabled)
        {
            return;
        }
        Vector3 mousePosition = refCamera.ScreenToWorldPoint(Input.mousePosition);
        // The converted point lies at the camera's depth, so zeroing z keeps the direction flat in
        // the 2D plane.
        mousePosition.z = 0;
        Vector3 dir = mousePosition - transform.position;
        GameObject projectile = GetObjectFromPool();
        Debug.Log(projectile);
        if (projectile != null)
        {
            projectile.transform.position = transform.position;
            // Because the direction is normalized, speed does not depend on click distance; for
            // example, a direction of (3,4) with speed 10 gives a velocity of (6,8).
            projectile.GetComponent<Rigidbody2D>().velocity = dir.normalized * speed;
            trashResource.ChangeTrashAmount(-1);
            OnThrow.Invoke();
        }

    }
}
