/*
 * Fills a pool of inactive prefab copies under objectContainer at start, then a coroutine keeps
 * taking the first inactive copy and activating it at a random point near this object. A point is
 * rejected if a collider tagged with one of tagsToAvoid lies within checkRadius, or, with
 * avoidCam, if the camera sees it. With spawnAllAtOnce the loop never waits and ends when the pool
 * runs out; otherwise it waits spawnInterval between attempts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
    public int poolSize;
    public GameObject prefab;
    public List<string> tagsToAvoid;
    public Transform objectContainer;
    public Vector2 spawnAreaSize;
    public Camera cam;
    private List<GameObject> objectPool;
    public float spawnInterval;
    public bool avoidCam;
    public bool spawnAllAtOnce;
    public float checkRadius;
    private bool isSpawning = false;

    void Start()
    {
        objectPool = new List<GameObject>();
        for (int i = 0; i<poolSize;i++)
        {
            GameObject obj = Instantiate(prefab,objectContainer);
            objectPool.Add(obj);
            obj.SetActive(false);
        }
        StartCoroutine(SpawnInterval());
    }

    IEnumerator SpawnInterval()
    {
        isSpawning = true;
        while (isSpawning)
        {
            // A position is picked even when no inactive copy is left, and SpawnObject then
            // ignores it.
            SpawnObject(GetInactiveObject(),GetPositionToSpawn());
            if (!spawnAllAtOnce)
            {
                yield return new WaitForSeconds(spawnInterval);
            }
        }
        yield return null;
    }
    private GameObject GetInactiveObject()
    {
        foreach(GameObject obj in objectPool)
        {
            if (!obj.activeSelf)
            {
                return obj;
            }
        }
        return null;
    }
    private Vector3 GetPositionToSpawn()
    {
        Vector3 posToCheck = GetRandomizedVector();
        int tries = 0;
        // Retries are capped, so a crowded area still yields a position: after 16 rejected points,
        // a 17th is returned without being checked.
        while (!CheckPosition(posToCheck))
        {
            tries++;
            posToCheck = GetRandomizedVector();
            if(tries > 15)
            {
                break;
            }
        }

        return posToCheck;
    }
    private bool CheckPosition(Vector3 positionToCheck)
    {

        Collider2D[] colls = Physics2D.OverlapCircleAll(positionToCheck,checkRadius);
        foreach(Collider2D col in colls)
        {
            foreach(string tag in tagsToAvoid)
            {
                if (col.CompareTag(tag))
                {
                    return false;
                }
            }
        }
        if (avoidCam)
        {
            return !HelperMethods.PointInCameraView(cam, positionToCheck);
        }
        return true;
    }
    private Vector3 GetRandomizedVector()
    {
        // spawnAreaSize is a half-extent. With (5, 3), x varies by up to 5 and y by up to 3 around
        // this object, which gives a 10 by 6 rectangle.
        return transform.position + new Vector3((Random.Range(-(spawnAreaSize.x), (spawnAreaSize.x))),Random.Range(-(spawnAreaSize.y),spawnAreaSize.y),0);
    }
    private void SpawnObject(GameObject objectToSpawn,Vector3 position)
    {
        if(objectToSpawn == null)
        {
            // When the pool is used up, all-at-once mode ends the loop. Interval mode keeps trying
            // every interval, in case a copy has been deactivated.
            if (spawnAllAtOnce)
            {
                isSpawning = false;
            }
            return;
        }
        objectToSpawn.transform.position = position;
        objectToSpawn.SetActive(true);
    }
    private void OnDrawGizmos()
    {
        // Outlines the same rectangle that GetRandomizedVector samples from.
        Vector3 tR = new Vector2(spawnAreaSize.x, spawnAreaSize.y);
        Vector3 tL = new Vector2(-(spawnAreaSize.x), (spawnAreaSize.y));
        Vector3 bR = new Vector2(spawnAreaSize.x, -(spawnAreaSize.y));
        Vector3 bL = new Vector2(-(spawnAreaSize.x), -(spawnAreaSize.y));
        tR += transform.position;
        tL += transform.position;
        bL += transform.position;
        bR += transform.position;
        Gizmos.DrawLine(tR,tL);
        Gizmos.DrawLine(tR, bR);
        Gizmos.DrawLine(bL, bR);
        Gizmos.DrawLine(bL, tL);
    }


}
