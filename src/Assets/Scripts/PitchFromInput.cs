/*
 * Eases an audio source's volume and pitch toward one of three presets: sprint values while moving
 * forward and sprinting, max values while moving forward, and min values otherwise. Sprint only
 * stores the flag that later TakeInput calls read.
 */
using UnityEngine;

public class PitchFromInput : MonoBehaviour
{
    public AudioSource audioSource;
    public float sprintPitch = 1;
    public float maxPitch = 1;
    public float minPitch = 0.5f;
    public float maxVolume = 0.5f;
    public float sprintVolume = 0.5f;
    public float minVolume = 0.3f;
    private bool isSprinting;
    public void Sprint(float input)
    {
        // Any positive input counts as sprinting; zero or a negative value clears it.
        if(input > 0)
        {
            isSprinting = true;
            return;
        }
        isSprinting = false;
        
    }
    public void TakeInput(Vector2 input)
    {
        if(input.y > 0)
        {
            if (isSprinting)
            {
                LerpToValues(sprintVolume, sprintPitch);
                return;
            }
            LerpToValues(maxVolume, maxPitch);
        }
        else
        {
            LerpToValues(minVolume, minPitch);
        }
        
    }
    private void LerpToValues(float newVolume, float newPitch)
    {
        // Each call closes 10% of the remaining gap, so values settle only across repeated calls;
        // for example, volume 0.3 heading to 0.5 becomes 0.32.
        audioSource.volume = Mathf.Lerp(audioSource.volume, newVolume, 0.1f);
        audioSource.pitch = Mathf.Lerp(audioSource.pitch, newPitch, 0.1f);
    }
}
