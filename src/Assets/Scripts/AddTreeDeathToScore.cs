/*
 * Forwards a tree death to the shared TreeCounter, raising its lost-tree count.
 */
using UnityEngine;
public class AddTreeDeathToScore : MonoBehaviour
{
    public void TreeDied()
    {
        TreeCounter.instance.TreeDied();
    }
}
