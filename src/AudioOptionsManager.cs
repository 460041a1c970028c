/// <summary>
/// The linear music and sound-effect volumes (0 to 1) that AudioManager turns into mixer decibels;
/// both start at full volume.
/// </summary>
public static class AudioOptionsManager
{
    public static float musicVolume = 1f;
    public static float soundEffectsVolume = 1f;
}
