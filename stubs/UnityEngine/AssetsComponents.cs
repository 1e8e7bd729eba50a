// Stand-in for the Unity engine: the TextMesh, GUIText and ParticleSystem components (state only, nothing drawn).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public Color color = Color.white;
    }

    public class GUIText : Behaviour
    {
        public Color color = Color.white;
    }

    /// <summary>Keeps whether it plays and how many particles it holds; no particle simulation.</summary>
    public class ParticleSystem : Component
    {
        public float startLifetime = 5f;
        public float startSize = 1f;

        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
            particleCount = 0;
        }

        public void Emit(int count)
        {
            particleCount += count;
        }
    }
}
