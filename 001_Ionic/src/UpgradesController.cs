/*
 * Coordinates the upgrade screen's skill rows and booster rows.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradesController : MonoBehaviour
{
    public List<UpgradeUIController> uiControllers;
    public List<BoosterUIController> boosterControllers;
    // Start is called before the first frame update
    public void Start()
    {
        LoadBoosters();
    }

    /// <summary>
    /// Refreshes each skill row's data and layout, then re-enables every booster row and refreshes
    /// its UI.
    /// </summary>
    public void GetSkillData()
    {
        for (int i = 0; i < uiControllers.Count; i++)
        {
            uiControllers[i].skill.GetData();
            uiControllers[i].FixLayout();
        }

        for (int i = 0; i < boosterControllers.Count; i++)
        {
            boosterControllers[i].enabled = true;
            boosterControllers[i].controller.UpdateUI();
        }
    }

    public void LoadBoosters()
    {
        for (int i = 0; i < boosterControllers.Count; i++)
        {
            boosterControllers[i].controller.Load();
        }
    }

    /// <summary>
    /// Disables only the booster row components, leaving their controllers untouched.
    /// </summary>
    public void DisableBoosterUIControllers()
    {
        for (int i = 0; i < boosterControllers.Count; i++)
        {
            boosterControllers[i].enabled = false;
        }
    }
}
