// Stand-in for TextMesh Pro: a plain replacement with the one member src/ uses.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
