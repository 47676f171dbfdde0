/*
 * Fills the tower info panel from a TowerController's properties. It shows the avatar, name,
 * description, base damage, range and fire rate, the price taken from the active simulator's
 * pricing data, the damage type, and which movement classes the tower can target. Init sets every
 * field in one pass and needs the tower to show, as TowersMenuController passes the selected
 * prefab's controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TowerPropertiesController : MonoBehaviour
{
    public TowerAvatarCollection avatarCollection;
    public Image towerImage;
    public TextMeshProUGUI towerName;
    public TextMeshProUGUI towerDescription;
    public TextMeshProUGUI damage;
    public TextMeshProUGUI range;
    public TextMeshProUGUI price;
    public TextMeshProUGUI fireRate;
    public TextMeshProUGUI targeting;
    public Image targetingIcon;
    public TextMeshProUGUI type;
    public Image typeIcon;

    public Sprite targetingGround;
    public Sprite targetingAir;
    public Sprite targetingBoth;
    public Sprite typeMagical;
    public Sprite typePhysical;

    const long rangeBeautificationMultiplier = 1000;

    public void Init(TowerController tc)
    {
        towerImage.sprite = avatarCollection.GetSpriteForId(tc.id);
        towerName.text = tc.properties.towerName;
        towerDescription.text = tc.properties.towerDescription;
        damage.SetNumber(tc.properties.baseDamage);
        // Range is multiplied by 1000 and truncated for display, so a range of 1.25 shows as 1250.
        range.text = ((int)(tc.properties.range * rangeBeautificationMultiplier)).ToString();
        price.SetNumber(GlobalManager.Instance.activeSimulator.pricingData.GetPriceOfTower(tc.id));
        fireRate.text = tc.properties.fireRate.ToString();
        UpdateSelectedTargeting(tc);

        // Any damage type other than Magical is shown as Physical.
        if (tc.properties.damageType == Immunity.Magical)
        {
            typeIcon.sprite = typeMagical;
            type.text = "Magical";
        }
        else
        {
            typeIcon.sprite = typePhysical;
            type.text = "Physical";
        }
    }

    private void UpdateSelectedTargeting(TowerController tc)
    {
        // When both the Ground and Air bits are set, the combined label is shown. Ground alone
        // shows Ground. Any other value, including neither bit, falls through to Air.
        if ((tc.properties.canTargetByMovement & EnemyMovementClass.Ground) == EnemyMovementClass.Ground
            && (tc.properties.canTargetByMovement & EnemyMovementClass.Air) == EnemyMovementClass.Air)
        {
            targetingIcon.sprite = targetingBoth;
            targeting.text = "Ground & air";

            return;
        }

        if ((tc.properties.canTargetByMovement & EnemyMovementClass.Ground) == EnemyMovementClass.Ground)
        {
            targetingIcon.sprite = targetingGround;
            targeting.text = "Ground";
           
            return;
        }

        targetingIcon.sprite = targetingAir;
        targeting.text = "Air";
    }
}
