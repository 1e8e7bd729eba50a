// Stand-in for the Unity engine: the Material, Font and TextAsset assets.
namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }
}
