/*
 * Holds inspector references to the HUD objects and Menu screens: top, game and bottom HUDs, the
 * battle and tower panels, menus and popups. On Awake it logs a message for each reference left
 * unassigned. The checks only log; nothing is disabled and no exception is raised, so a missing
 * reference surfaces later where it is used.
 */
using UnityEngine;

public class GameFlow : MonoBehaviour
{
    [Header("Game Hud elements")]
    public GameObject gameHud;
    [Space(10)]
    [Header("Top Hud ")]
    public GameObject topHud;
    [Space(10)]
    [Header("Bottom Hud menus")]
    public GameObject bottomHud;
    [Space(10)]
    public Menu battleHUD;
    public Menu towersHUD;
    public Menu towerPropertiesHUD;
    [Header("Menus")]
    public Menu shop;
    public Menu settings;
    public Menu quests;
    public Menu social;
    [Header("Popups")]
    public Menu sellTower;
    public Menu waveComplete;
    public Menu idleIncome;
    public Menu mapPreview;
    public Menu buyCoins;
    public void Awake()
    {
        if(topHud == null)
        {
            Debug.Log("missing top hud referece");
        }
        if (gameHud == null)
        {
            Debug.Log("missing game hud reference");
        }
        // This check logs the same text as the battleHUD check below it, so that message alone
        // does not say which of the two fields is empty.
        if (bottomHud == null)
        {
            Debug.Log("missing battle hud reference");
        }
        if (battleHUD == null)
        {
            Debug.Log("missing battle hud reference");
        }
        if (towersHUD == null)
        {
            Debug.Log("missing tower hud reference");
        }
        if (towerPropertiesHUD == null)
        {
            Debug.Log("missing tower properties reference");
        }
        if (shop == null)
        {
            Debug.Log("missing shop reference");
        }
        if (settings == null)
        {
            Debug.Log("missing settings reference");
        }
        if (quests == null)
        {
            Debug.Log("missing quests reference");
        }
        if (social == null)
        {
            Debug.Log("missing social reference");
        }
        if (sellTower == null)
        {
            Debug.Log("missing sell tower reference");
        }
        if (waveComplete == null)
        {
            Debug.Log("missing wave complete reference");
        }
        if (idleIncome == null)
        {
            Debug.Log("missing idle income reference");
        }
        if (mapPreview == null)
        {
            Debug.Log("missing map preview reference");
        }
        if (buyCoins == null)
        {
            Debug.Log("missing buy coins reference");
        }
    }
}
