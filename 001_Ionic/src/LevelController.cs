/*
 * Scene component for one level that holds its spawners, enemy container, tower slots, camera
 * framing and objective text. When it wakes it calls SetTheme on the first ThemeSelect among its
 * children. Slot lookup and slot graphics toggles all walk the towerSlots list in order and skip
 * empty entries. The kill-count display tweens its text color with DOTween.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class LevelController : MonoBehaviour
{
    public List<Spawner> spawners;
    public Transform enemiesContainer;
    public List<TowerSlot> towerSlots;
    public string levelId = "none";
    public Vector3 cameraPosition;
    public float cameraSize = 17;
    public Vector3 introCameraPosition;
    public float introCameraSize = 17;

    public TextMeshPro objectiveText;

    public void Awake()
    {
        // A ThemeSelect must exist on this object or a child, or this call dereferences null.
        GetComponentInChildren<ThemeSelect>().SetTheme();
    }

    /// <summary>
    /// Returns the transform of the first slot whose TowerSlot id equals slotId, or null when none
    /// matches.
    /// </summary>
    public Transform GetSlotForId(int slotId)
    {
        for(int i = 0; i < towerSlots.Count; i++)
        {
            if(towerSlots[i] == null)
            {
                continue;
            }
            
            if(towerSlots[i].GetComponent<TowerSlot>().id == slotId)
            {
                return towerSlots[i].transform;
            }
        }

        return null;
    }

    public void SetNumKillsLeft(long killsLeft)
    {
        // Zero or negative counts clear the text and start no tween.
        if(killsLeft <= 0)
        {
            objectiveText.text = "";
            return;
        }
        
        // More than three kills left shows red, otherwise green, so 4 gives red and 3 gives green.
        Color textColor = killsLeft > 3 ? Color.red : Color.green;

        objectiveText.text = killsLeft.ToString();
        // The number first fades to white over 0.25 seconds, then to the chosen color over another
        // 0.25 seconds.
        objectiveText.DOColor(Color.white, 0.25f).OnComplete(() =>
        {
                objectiveText.DOColor(textColor, 0.25f);
        });
    }

    public void HideTowerSlotSelectors()
    {
        for(int i = 0; i < towerSlots.Count; i++)
        {
            if(towerSlots[i] == null)
            {
                continue;
            }
            // Hides the selector on every non-null slot, whether or not it holds a tower.
            towerSlots[i].GetSelectorGraphics().SetActive(false);
        }
    }
    
    public void ShowTowerFreeGfx()
    {
        for(int i = 0; i < towerSlots.Count; i++)
        {
            if(towerSlots[i] == null)
            {
                continue;
            }
            
            // Only slots without a tower get their free marker turned on, and this method never
            // turns a marker off.
            if(towerSlots[i].GetComponentInChildren<TowerController>() != null)
            {
                continue;
            }
            towerSlots[i].GetFreeGraphics().SetActive(true);
        }
    }
}
