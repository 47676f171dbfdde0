/*
 * Keeps the player's sound on/off choice in PlayerPrefs under the "sound" key (1 on, 0 off) and
 * mirrors it in two places: the settings toggle's sprite and label, and DoozyUI Soundy's master
 * volume. Start applies the stored choice once, and ToggleSound flips it. The Play methods route
 * effects through Soundy, and tower and coin sounds are skipped while the master volume is zero.
 */
using UnityEngine;
using DoozyUI;
using TMPro;

public class SoundManager : Singleton<SoundManager>
{
    public static float globalVolume = 0.1f;

    public AudioSource soundsAudioSource;
    public float towersVolume = 0.05f;
    public float fadeDuration = 0.2f;

    /// <summary>
    /// Captured from the AudioSource at Start; ToggleSound restores both the source and Soundy's
    /// master volume to it when sound is turned back on.
    /// </summary>
    float volume = 0;
    float tweenId;

    void Start()
    {
        volume = soundsAudioSource.volume;

        // A first run defaults to sound on.
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
        }

        var settingsToggle = Singleton<GlobalManager>.Instance.gameplayUI.soundToggle.GetComponent<SettingsToggle>();

        if (PlayerPrefs.GetInt("sound") == 1)
        {
            settingsToggle.target.sprite = settingsToggle.onSprite;
            settingsToggle.toggleText.text = "On";
            UIManager.Soundy.masterVolume = globalVolume;
        }
        else
        {
            settingsToggle.target.sprite = settingsToggle.offSprite;
            settingsToggle.toggleText.text = "Off";
            UIManager.Soundy.masterVolume = 0;
        }
    }

    public void ToggleSound()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            PlayerPrefs.SetInt("sound", 0);
            var settingsToggle = Singleton<GlobalManager>.Instance.gameplayUI.soundToggle.GetComponent<SettingsToggle>();
            settingsToggle.target.sprite = settingsToggle.offSprite;
            settingsToggle.toggleText.text = "Off";
            UIManager.Soundy.masterVolume = 0;
        }
        else
        {
            PlayerPrefs.SetInt("sound", 1);

            soundsAudioSource.volume = volume;
            UIManager.Soundy.masterVolume = volume;

            var settingsToggle = Singleton<GlobalManager>.Instance.gameplayUI.soundToggle.GetComponent<SettingsToggle>();
            settingsToggle.target.sprite = settingsToggle.onSprite;
            settingsToggle.toggleText.text = "On";
        }
    }

    public void PlayTapSound()
    {
        UIManager.Soundy.PlaySound("Tap");
    }

    public void PlayTowerSound(AudioClip clip)
    {
        // A master volume of 0 is how "off" is kept, so this check, rather than PlayerPrefs, gates
        // the sound.
        if (UIManager.Soundy.masterVolume > 0)
        {
            UIManager.Soundy.PlaySound(clip, towersVolume);
        }
    }

    public void PlayCoinCollect()
    {
        if (UIManager.Soundy.masterVolume > 0)
        {
            UIManager.Soundy.PlaySound("CollectCoin", 0.05f);
        }
    }
}
