/*
 * Shows a random phrase at a random tilt between minRotation and maxRotation, then fires the
 * animator trigger that plays it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class HappyText : MonoBehaviour
{
    public Text text;
    public List<string> phrases;
    public float minRotation;
    public float maxRotation;
    public Animator textAnimator;
    public string triggerName;

    public void TriggerHappyText()
    {
        text.text = phrases[Random.Range(0, phrases.Count)];
        text.rectTransform.eulerAngles = new Vector3(0, 0, Random.Range(minRotation, maxRotation));
        textAnimator.SetTrigger(triggerName);
    }
}
