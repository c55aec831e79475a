// Stand-in for Unity's UI (UnityEngine.UI): a text and an image, with only what the scripts set.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}
