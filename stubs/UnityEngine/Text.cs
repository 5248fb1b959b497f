// Stands in for the Unity engine: UI text, which keeps the string set on it.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text = "";
    public Transform rectTransform => transform;
}
