/*
 * Pauses by firing OnPause, setting the time scale to 0 and showing the pause canvas. Unpause
 * reverses each step with a scale of 1. TogglePause picks between them using its own paused flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class PauseScreen : MonoBehaviour
{
    public GameObject pauseCanvasObject;
    private bool paused;
    public UnityEvent OnPause;
    public UnityEvent OnUnPause;

    public void Pause()
    {
        // Listeners run before time stops and before the canvas appears.
        OnPause.Invoke();
        paused = true;
        SetTimeScale(0);
        pauseCanvasObject.SetActive(true);
    }
    public void SetTimeScale(float value)
    {
        Time.timeScale = value;
    }
    public void Unpause()
    {
        OnUnPause.Invoke();
        paused = false;
        SetTimeScale(1);
        pauseCanvasObject.SetActive(false);
    }
    public void TogglePause()
    {
        if (paused)
        {
            Unpause();
        }
        else
        {
            Pause();
        }
    }
}
