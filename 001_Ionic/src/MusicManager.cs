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

    // The music toggle, as SoundManager's sound toggle: "musicOn" is 1 for on and 0 for off, on by default.
    void Start()
    {
        if (!PlayerPrefs.HasKey("musicOn"))
        {
            PlayerPrefs.SetInt("musicOn", 1);
        }
        ShowMusicToggle();
    }

    public void ToggleMusic()
    {
        PlayerPrefs.SetInt("musicOn", PlayerPrefs.GetInt("musicOn") == 1 ? 0 : 1);
        ShowMusicToggle();
    }

    void ShowMusicToggle()
    {
        bool on = PlayerPrefs.GetInt("musicOn") == 1;
        var settingsToggle = Singleton<GlobalManager>.Instance.gameplayUI.musicToggle.GetComponent<SettingsToggle>();
        settingsToggle.target.sprite = on ? settingsToggle.onSprite : settingsToggle.offSprite;
        settingsToggle.toggleText.text = on ? "On" : "Off";
    }
}
