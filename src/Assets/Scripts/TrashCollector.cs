/*
 * Counts collected trash. Touching a trigger with the trash tag deactivates that object, adds one
 * and fires both events. ChangeTrashAmount keeps the count at 0 or above and reports the new
 * value.
 */
using UnityEngine;
using UnityEngine.Events;

public class TrashCollector : MonoBehaviour
{
    public int amountOfTrash;
    public string trashTag;
    public UnityEvent OnCollectTrash;
    public IntUnityEvent OnTrashCountChanged;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(trashTag))
        {
            collision.gameObject.SetActive(false);
            ChangeTrashAmount(1);
            OnCollectTrash.Invoke();
        }
    }

    public void ChangeTrashAmount(int amount)
    {
        amountOfTrash += amount;
        // Negative results clamp to 0; for example, 2 minus 5 gives 0.
        amountOfTrash = Mathf.Max(0, amountOfTrash);
        OnTrashCountChanged.Invoke(amountOfTrash);
    }

    public void DropTrash()
    {
        // Subtracting the whole current amount empties the count to 0.
        ChangeTrashAmount(-amountOfTrash);
    }
    [System.Serializable]
    public class IntUnityEvent : UnityEvent<int> { }
}
