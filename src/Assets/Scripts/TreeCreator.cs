/*
 * Lets the player craft a tree while holding an input. A craft starts only when the input is
 * positive, enough trash is held and the object stands in a collider tagged as the green zone. A
 * coroutine then counts up to seedCraftingTime, spawns the prefab at the spawn point and deducts
 * the cost. Releasing the input (zero or less) mid-craft clears makingTree, which ends the loop
 * without spawning. CreateSeed takes the current input value on each call, and makingTree stops a
 * second coroutine from starting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TreeCreator : MonoBehaviour
{
    public string GreenZoneTag;
    public GameObject TreePrefab;
    public Transform treeContainer;

    public UnityEvent OnTreeCreated;
    public UnityEvent OnStartCrafting;
    public UnityEvent OnCraftingAborted;

    private bool hasTree = false;
    private bool makingTree = false;
    public float seedCraftingTime;
    public int seedCraftCostInTrash;
    public TrashCollector trashResource;
    public Transform treeSpawnPoint;

    private bool isInGreenZone()
    {
        // Only a 0.1 radius around the pivot is tested, so the pivot itself must lie inside the
        // zone.
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 0.1f);
        foreach (Collider2D collider2DHit in hits)
        {
            if (collider2DHit.CompareTag(GreenZoneTag))
            {
                return true;
            }
        }

        return false;
    }
    public void CreateSeed(float input)
    {
        // Fires the abort event even when no craft is running.
        if (!isActiveAndEnabled) { AbortCrafting(); return; }
        if (input > 0 && !makingTree && trashResource.amountOfTrash >= seedCraftCostInTrash && isInGreenZone())
        {
            StartCoroutine(CraftTree());
        }
        else if(input <= 0 && makingTree)
        {
            AbortCrafting();
        }
    }

    IEnumerator CraftTree()
    {
        OnStartCrafting.Invoke();
        float timer = 0f;
        makingTree = true;

        // Mathf.Min clamps the timer so it reaches seedCraftingTime exactly. For example, with a
        // time of 2 and steps of 0.3, 2.1 is clamped to 2.
        while(makingTree && timer != seedCraftingTime)
        {
            timer = Mathf.Min(timer + Time.deltaTime, seedCraftingTime);
            if(timer == seedCraftingTime)
            {
                makingTree = false;
                SpawnTree();
            }
            yield return null;
        }
        yield return null;
    }

    void AbortCrafting()
    {
        makingTree = false;
        OnCraftingAborted.Invoke();
    }

    public void SpawnTree()
    {
        GameObject newTree = Instantiate(TreePrefab, treeContainer);
        newTree.transform.position = treeSpawnPoint.position;
        // The cost is taken at spawn time, not when crafting starts.
        trashResource.ChangeTrashAmount(-seedCraftCostInTrash);
        OnTreeCreated.Invoke();
    }
}
