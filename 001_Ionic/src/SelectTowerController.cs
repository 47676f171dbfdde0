/*
 * Fills the info panel for a selected tower and lets the player cycle its targeting mode and
 * target type. Init must run before either Next method, because both read selectedTower, which
 * Init assigns as its final step. A tower whose towerID is 10 gets the goldmine properties panel
 * instead of the damage and properties panels. The cycle methods write the new value straight onto
 * the tower and refresh the same labels Init set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectTowerController : MonoBehaviour
{
	public TextMeshProUGUI towerLevel;
	public TextMeshProUGUI damage;
	public TextMeshProUGUI targeting;
	public Image targetingImage;
	public TextMeshProUGUI mode;
	public Sprite airSprite;
	public Sprite groundSprite;
	public Sprite bothSprite;	
	public GameObject changeTargetButton;
	public GameObject changeTargetPanel;
	public Image targetingButtonImage;
	public TextMeshProUGUI changeTargetButtonText;

	[HideInInspector]
	public Tower selectedTower;

	/// <summary>
	/// Looked up on the first Init only and then reused.
	/// </summary>
	private UIReferences uiReferences;

	public GameObject properties;
	public GameObject propertiesGoldmine;
	public TextMeshProUGUI gainsText;
	public GameObject damageObj;

	public void Init(Tower tower)
	{
		if (uiReferences == null)
		{
			uiReferences = FindObjectOfType<UIReferences>();
		}

		// This one ID check switches between the goldmine panel and the damage and properties
		// panels.
		propertiesGoldmine.SetActive(tower.towerID == 10);
		damageObj.SetActive(tower.towerID != 10);
		properties.SetActive(tower.towerID != 10);

		// Gains text is filled for every tower but is only visible when the goldmine panel is
		// active.
		gainsText.text = tower.currentDamage.ToString();

	
		// The sell popup is primed with the tower's total value each time a tower is selected.
		uiReferences.sellTowerPopup.SetSellValue(tower.totalValue);

		towerLevel.text = "Level " + tower.towerLevel;
		damage.text = Utils.GetFormattedCost(tower.currentDamage);

		switch (tower.targetingMode)
		{
			case Towers.TargetingMode.FirstEnemy:
				mode.text = "First Enemy"; break;
			case Towers.TargetingMode.LastEnemy:
				mode.text = "Last Enemy"; break;
			case Towers.TargetingMode.HighestHp:
				mode.text = "Highest Hp"; break;
			case Towers.TargetingMode.LowestHp:
				mode.text = "Lowest Hp"; break;
		}

		switch (tower.targetType)
		{
			case Towers.TargetType.Air:
				this.targetingImage.sprite = airSprite;
				this.targetingButtonImage.sprite = airSprite;
				targeting.text = "air";
				changeTargetButtonText.text = "air";
				break;
			case Towers.TargetType.Ground:
				this.targetingImage.sprite = groundSprite;
				this.targetingButtonImage.sprite = groundSprite;
				targeting.text = "ground";
				changeTargetButtonText.text = "ground";
				break;
			case Towers.TargetType.Both:
				this.targetingImage.sprite = bothSprite;
				this.targetingButtonImage.sprite = bothSprite;
				targeting.text = "ground & air";
				changeTargetButtonText.text = "ground & air";
				break;
		}

		// Towers allowed to target both air and ground show the change button, and all others show
		// the fixed panel instead.
		changeTargetButton.SetActive(tower.allowedTargetType == Towers.TargetType.Both);
		changeTargetPanel.SetActive(tower.allowedTargetType != Towers.TargetType.Both);
		// Assigned last, so the cycle methods act on the tower most recently passed to Init.
		selectedTower = tower;
	}

	public void NextTargetingMode()
	{
		// The mode advances by enum value and wraps with modulo 4, so value 3 goes back to 0.
		int mode = (int)selectedTower.targetingMode;
		mode++;
		mode %= 4;

		selectedTower.targetingMode = (Towers.TargetingMode)mode;

		switch (selectedTower.targetingMode)
		{
			case Towers.TargetingMode.FirstEnemy:
				this.mode.text = "First Enemy"; break;
			case Towers.TargetingMode.LastEnemy:
				this.mode.text = "Last Enemy"; break;
			case Towers.TargetingMode.HighestHp:
				this.mode.text = "Highest Hp"; break;
			case Towers.TargetingMode.LowestHp:
				this.mode.text = "Lowest Hp"; break;
		}
	}

	public void NextTowerTargetingType()
	{
		// Only towers allowed to target both can change target type.
		if (selectedTower.allowedTargetType != Towers.TargetType.Both)
		{
			return;
		}

		// The type wraps with modulo 3, so value 2 returns to 0.
		int type = (int)selectedTower.targetType;
		type++;
		type %= 3;

		selectedTower.targetType = (Towers.TargetType)type;

		switch (selectedTower.targetType)
		{
			case Towers.TargetType.Air:
				this.targetingImage.sprite = airSprite;
				this.targetingButtonImage.sprite = airSprite;
				targeting.text = "air";
				changeTargetButtonText.text = "air";
				break;
			case Towers.TargetType.Ground:
				this.targetingImage.sprite = groundSprite;
				this.targetingButtonImage.sprite = groundSprite;
				targeting.text = "ground";
				changeTargetButtonText.text = "ground";
				break;
			case Towers.TargetType.Both:
				this.targetingImage.sprite = bothSprite;
				this.targetingButtonImage.sprite = bothSprite;
				targeting.text = "ground & air";
				changeTargetButtonText.text = "ground & air";
				break;
		}
	}
}
