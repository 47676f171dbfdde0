/*
 * While enabled, any left mouse press or tap hides the crown tutorial hand and tooltip and marks
 * that tutorial as seen in the save data.
 */
using UnityEngine;

public class CrownTutorialDismiss : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Singleton<GlobalManager>.Instance.gameplayUI.crownsHand.SetActive(false);
            Singleton<GlobalManager>.Instance.gameplayUI.crownsTooltip.SetActive(false);
            Singleton<GlobalManager>.Instance.gameSaveData.tutorialCrowns = true;
        }
    }
}
