/*
 * Holds the scene references for the gameplay screen: the DoozyUI popups and menus, the HUD labels
 * and icons, the buttons, and the tutorial prompts. Other scripts assign, show or read these
 * objects through this component. For example, UnlockBonusController reaches pregamePopup through
 * Singleton<GlobalManager>.Instance.gameplayUI. The only behaviour defined here is writing the
 * wave label.
 */
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Numerics;
public class GameplayUI : MonoBehaviour
{
    public GameObject worldMap;
    public TextMeshProUGUI waveNumber;
    public UIElement towersMenu;
    public UIElement towerUpgrade;
    public UIElement waveFailedPopup;
    public UIElement waveCompletedPopup;
    public UIElement idleIncomePopup;
    public UIElement settingsMenu;
    public UIElement shop;
    public UIElement upgrades;
    public UIElement sellTower;
    public UIElement pregamePopup;
    public UIElement debug;
    public UIElement levelUnlock;
    public UIElement profile;
    public UIElement quests;
    public UIElement questsNotification;
    public UIElement topHud;
    public UIElement bottomHud;
    public UIElement levelLeaderboard;
    public UIElement mergePopup;
    public UIElement unlockBonus;
    public UIElement towerProperties;
    public UIElement bossWaveComplete;
    public TextMeshProUGUI questsNotificationText;
    public RectTransform tapacitorIcon;
    public RectTransform coinsImage;
    public RectTransform rubiesImage;
    public List<Image> speedArrows;
    public GameObject TapDamage;
    public GameObject coins;
    public GameObject crowns;
    public GameObject crownsImage;
    public GameObject speed;
    public List<GameObject> ingameDebug;
    public GameObject socialButton;
    public GameObject mapButton;
    public GameObject questsButton;
    public TextMeshProUGUI rubies;
    public TextMeshProUGUI bossKills;
    public GameObject prevButton;
    public GameObject nextButton;
    public GameObject levelUnlockPlayButton;
    public GameObject musicToggle;
    public GameObject soundToggle;
    public GameObject continueButton;
    public GameObject tapacitor;
    public TextMeshProUGUI playfabId;
    public CoinSpawner coinSpawner;
    

    /// <summary>
    /// The Header attribute only groups the tutorial fields under a "Tutorial" heading in the
    /// Inspector. It has no effect at runtime.
    /// </summary>
    [Header("Tutorial")]
    public UIElement tuturialKyle1;
    public UIElement tutorialKyle2;
    public UIElement tutorialKyle3;
    public UIElement tutorialKyle4;
    public UIElement tutorialKyle5;
    public UIElement tutorialKyle6;
    public UIElement tutorialKyle7;
    public TextMeshProUGUI kyle7Text;
    public GameObject tapacitorTutorial;
    public GameObject towersHand;
    public GameObject towersBuyHand;
    public GameObject crownsHand;
    public GameObject crownsTooltip;
    public List<GameObject> hideInTopHUD;
    /// <summary>
    /// The value 3 is only the default for newly added components. A value serialized in the scene
    /// or prefab replaces it.
    /// </summary>
    public float tapacitorTutorialHideTime = 3;

    

    /// <summary>
    /// Copies the caller's string into the wave label unchanged, so any formatting, such as a
    /// "Wave" prefix, must already be in the argument.
    /// </summary>
    public void SetWaveNumber(string text)
    {
        waveNumber.text = text;
    }
}
