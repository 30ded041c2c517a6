// Plain stand-in for the Unity engine, which is not rebuilt here: only what the game's scripts,
// its start and its tests call. Sound and UI as console text.
namespace UnityEngine
{
    // A blank placeholder for a sound: only its name.
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // True from Play until Stop.
        public bool isPlaying { get; private set; }

        // Writes the clip's name to the console, so that sound can be followed.
        public void Play()
        {
            isPlaying = true;
            Debug.write("Sound: " + (clip == null ? "none" : clip.name));
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
    }
}
