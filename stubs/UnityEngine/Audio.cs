// Stands in for the engine's AudioSource and AudioClip as plain values: the volume; no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
