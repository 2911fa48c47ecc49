// Stand-in for the Unity engine: the UI text that the console uses.
namespace UnityEngine.UI;

public class Text : MonoBehaviour
{
    public string text = string.Empty;
}
