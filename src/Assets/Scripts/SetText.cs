/*
 * Writes an integer's string form, or a given string, into a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetText : MonoBehaviour
{
    public Text text;
    public void SetTextWithInt(int value)
    {
        text.text = value.ToString();
    }
    public void SetTextWithString(string newtext)
    {
        text.text = newtext;
    }
}
