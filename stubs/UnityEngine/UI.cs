// Stand-in for the engine's UI components: what they show is kept, nothing is drawn.
namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
}

public class Text : Graphic
{
    public string text = "";
    public FontStyle fontStyle;
}

public class Image : Graphic
{
    public float fillAmount = 1f;
}
