// Plain stand-in for Unity's UI and TextMeshPro (not those packages): they keep what is shown and
// draw nothing.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
