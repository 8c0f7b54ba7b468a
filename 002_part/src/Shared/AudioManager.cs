/// <summary>The game's sound: the audio device is not part of the client, so it keeps the volumes (0..100) and the mute.</summary>
public static class AudioManager
{
    public static int SEVolume = 100;
    public static int BGMVolume = 100;
    public static bool mute;
}
