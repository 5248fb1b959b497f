/*
 * Loads scenes by build index, whether index 0, a given index, or the active scene's own index to
 * restart, or quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneRestarter : MonoBehaviour
{
    public void GoToTitle()
    {
        SceneManager.LoadScene(0);
    }
    public void GoToScene(int buildIndex)
    {
        SceneManager.LoadScene(buildIndex);
    }
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void ExitApplication()
    {
        Application.Quit();
    }
}
