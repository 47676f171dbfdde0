using UnityEngine;

/// <summary>
/// Chooses the music loop: the menu loop on the world map, the game loop in a level and the boss
/// loop once a boss has spawned.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    public AudioClip menuLoop;
    public AudioClip gameLoop;
    public AudioClip bossLoop;
    AudioClip playing;

    public void PlayGameMusic(bool boss)
    {
        playing = boss ? bossLoop : gameLoop;
    }

    public void PlayMenuMusic()
    {
        playing = menuLoop;
    }
}
