/*
 * Fills a tower info panel from a Tower's base stats. Goldmines swap the regular properties block
 * for their own cost and gain fields, though both sets of texts are written every time. Damage
 * type and allowed target type choose the label and icon shown. onScreen is only a flag set
 * through SetOnScreen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TowerInfoController : MonoBehaviour {
    public TextMeshProUGUI  towerName;
    public TextMeshProUGUI  towerDescription;
    public TextMeshProUGUI  damage;
    public TextMeshProUGUI  range;
    public TextMeshProUGUI  fireRate;
    public TextMeshProUGUI  cost;
    
    public TextMeshProUGUI  targeting;
    public TextMeshProUGUI  damageType;

    public Image            towerImage;
    public Image            targetingImage;
    public Image            damageImage;

    public Sprite            airSprite;
    public Sprite            groundSprite;
    public Sprite            bothSprite;
    
    public Sprite            physicalSprite;
    public Sprite            magicalSprite;
    
    // gold mine exception
    public GameObject       properties;
    public GameObject       propertiesGoldmine;
    public TextMeshProUGUI  costGoldmine;
    public TextMeshProUGUI  fireGainGoldmine;

    public bool onScreen = false;

    public void Init (Tower tower) {
        propertiesGoldmine.SetActive(tower.towerID == (int)Towers.ID.Goldmine);
        properties.SetActive(tower.towerID != (int) Towers.ID.Goldmine);

        costGoldmine.text = tower.baseCost.ToString();
        fireGainGoldmine.text = tower.baseDamage.ToString();

        towerName.text = tower.towerName;
        towerDescription.text = tower.towerDescription;

        damage.text = tower.baseDamage.ToString();

        // Range is shown scaled by 1000 and truncated, so 1.25 shows as 1250.
        range.text = ((long) (tower.range * 1000)).ToString();

        fireRate.text = tower.fireRate.ToString();
        cost.text = tower.baseCost.ToString();

        towerImage.sprite = tower.towerSprite;

        // A damage type other than Magical or Physical leaves the text and icon from the previous
        // Init.
        switch (tower.damageType) {
            case Towers.DamageType.Magical:
                damageType.text = "magical";
                damageImage.sprite = magicalSprite;
                break;
			case Towers.DamageType.Physical:
				damageType.text = "physical";
				damageImage.sprite = physicalSprite;
				break;
        }

        // Reads allowedTargetType, not targetType; a value not listed here leaves the previous
        // label and icon.
        switch (tower.allowedTargetType) {
            case Towers.TargetType.Air:
                targetingImage.sprite = airSprite;
                targeting.text = "only air";
                break;
            case Towers.TargetType.Ground:
                targetingImage.sprite = groundSprite;
                targeting.text = "only ground";
                break;
            case Towers.TargetType.Both:
                targetingImage.sprite = bothSprite;
                targeting.text = "ground & air";
                break;
        }
    }

    public void SetOnScreen(bool val) {
        onScreen = val;
    }
}
