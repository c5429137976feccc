// Stand-in for the game Valheim (not rebuilt): its audio manager, which the game sets up.
using UnityEngine.Audio;

public class AudioMan
{
    public static AudioMan instance;
    public AudioMixerGroup m_ambientMixer;
}
