/*
 * An editor-created asset holding music and effect clips plus the music and sound volumes. Several
 * events take a list of clips rather than a single clip.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundSettings", menuName = "GameSettings/Sounds", order = 1)]
public class SoundSettings : ScriptableObject
{
    /// <summary>
    /// Range only limits the value in the inspector; values set from code are not clamped.
    /// </summary>
    [Range(0f, 1f)]
    public float musicVolume;

    [Range(0f, 1f)]
    public float soundsVolume;

    public AudioClip menuLoop;
    public AudioClip gameLoop;
    public AudioClip bossLoop;

    [Header("Player Tap Sounds")]
    public List<AudioClip> tapSounds;
    public AudioClip upgradeTapDamage;

    [Header("Enemy Sounds")]
    public List<AudioClip> enemyDied;
    public List<AudioClip> enemySpawned;

    [Header("Other")]
    public AudioClip enterShop;
    public AudioClip completeWatchAd;

    public AudioClip buttonTap;
    public AudioClip buttonConfirm;
    public AudioClip buttonCancel;
    public AudioClip towerUpgrade;
    public AudioClip towerSell;
    public AudioClip towerSelect;
    public AudioClip towerPlacement;
    public AudioClip questComplete;
    public AudioClip shopPurchase;
    public AudioClip collectCoins;
    public AudioClip upgradeSkill;
    public AudioClip coinCollected;
    public AudioClip rubyCollected;

    [Header("WaveComplete")]
    public List<AudioClip> waveCompleteSounds;

    [Header("WaveFailed")]
    public AudioClip waveFailedSound;
}
