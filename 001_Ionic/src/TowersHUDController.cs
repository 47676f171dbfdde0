/*
 * Drives the tower HUD's upgrade controls. DeselectAll deselects every tower button in the scene
 * and shows the ad and free upgrade objects again. UpdateTowerButtons asks each tower button to
 * refresh its disabled state. Every frame, CheckDisable hides both upgrade objects whenever the
 * game manager's current tower list exists but is empty.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.Events;

public class TowersHUDController : MonoBehaviour
{
    public TextMeshProUGUI timerText;
    public GameObject adUpgradeObj;
    public GameObject freeUpgradeObj;

    public UnityEvent OnConsume;
    bool available = false;

    TowerButtonController[] towers;

    GameManager gameManager;
    UIReferences uiReferences;


    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        uiReferences = FindObjectOfType<UIReferences>();
    }

    public void DeselectAll()
    {
        towers = FindObjectsOfType<TowerButtonController>();
        for (int i = 0; i < towers.Length; i++)
        {
            towers[i].DeSelect();
        }

        // Looked up again here in case DeselectAll runs before Start has filled uiReferences.
        if (uiReferences == null)
        {
            uiReferences = FindObjectOfType<UIReferences>();
        }

        uiReferences.adUpgrade.SetActive(true);
        uiReferences.freeUpgrade.SetActive(true);
    }

    public void UpdateTowerButtons()
    {
        TowerButtonController[] towers = FindObjectsOfType<TowerButtonController>();

        if (towers != null)
        {
            foreach (TowerButtonController towerController in towers)
            {
                towerController.UpdateDisabled();
            }
        }
    }

    private void Update()
    {
        CheckDisable();

    }

    public void CheckDisable()
    {
        // A null list leaves the objects untouched; only an existing list with zero towers hides
        // them.
        if (gameManager.currentTowers != null && gameManager.currentTowers.Count == 0)
        {
            uiReferences.adUpgrade.SetActive(false);
            uiReferences.freeUpgrade.SetActive(false);
        }
    }
}
