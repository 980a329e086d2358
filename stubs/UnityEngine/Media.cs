// Stand-in for the engine's assets and media components: AudioSource (PlayOneShot logs the clip),
// AudioClip, Sprite, Texture, Material, ParticleSystem, Animator, the UnityEvent types and the
// EventSystems namespace. Nothing is drawn or heard: the art is blank.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;

        public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + (clip == null ? "(none)" : clip.name));
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour { }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0> { }

    public class UnityEvent<T0, T1, T2> { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
