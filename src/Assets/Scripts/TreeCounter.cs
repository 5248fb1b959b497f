/*
 * Keeps the run's tallies of trees planted, trees lost and cans collected, each reported through
 * its event after the increment, along with an elapsed-time counter shown as mm:ss. Other scripts
 * reach it through the static instance, which the first copy to run Start claims; later copies
 * remove this component.
 */
using UnityEngine;
using UnityEngine.Events;

public class TreeCounter : MonoBehaviour
{
    public static TreeCounter instance;
    private int numberOfTreesPlanted = 0;
    private int numberOfTreesLost = 0;
    private int cansCollected = 0;
    public IntUnityEvent OnTreePlanted;
    public IntUnityEvent OnTreeDead;
    public IntUnityEvent OnCanCollected;
    private float time = 0;
    [System.Serializable]
    public class IntUnityEvent : UnityEvent<int> { }
    public StringUnityEvent UpdatedTime;
    [System.Serializable]
    public class StringUnityEvent : UnityEvent<string> { }
    public void Start()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }
    public void AddTree()
    {
        numberOfTreesPlanted++;
        OnTreePlanted.Invoke(numberOfTreesPlanted);
    }
    public void AddCan()
    {
        cansCollected++;
        OnCanCollected.Invoke(cansCollected);
    }
    public void TreeDied()
    {
        numberOfTreesLost++;
        OnTreeDead.Invoke(numberOfTreesLost);
    }
    public void UpdateTime()
    {
        // deltaTime scales with the time scale, so the timer stops while the game is paused at
        // scale 0.
        time += Time.deltaTime;
        // The cast truncates time first; for example, 125.7 seconds gives 02:05.
        int minutes = (int)time / 60;
        int seconds = (int)time % 60;
        UpdatedTime.Invoke($"{minutes:00}:{seconds:00}");
    }
    private void Update()
    {
        UpdateTime();
    }

}
