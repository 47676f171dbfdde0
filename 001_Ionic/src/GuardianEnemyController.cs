/*
 * Guardian visuals: PlayShieldDie, which GuardianData calls when the shield breaks, swaps the
 * static shield sprite for the animated shield and hides the shield bar; Init restores the intact
 * shield and a full bar before running the base initialisation.
 */
using UnityEngine;

public class GuardianEnemyController : EnemyController
{
    public HealthBarController shieldHealthBar;
    public GameObject shield;
    public GameObject shieldSprite;

    public void PlayShieldDie()
    {
        this.shieldSprite.SetActive(false);
        this.shield.SetActive(true);

        this.shield.GetComponent<Animator>().Play("Shield_die", 0, 0.0f);

        this.shieldHealthBar.gameObject.SetActive(false);
    }

    public override void Init(EnemyData enemy, Transform container, ObjectPool owningPool = null)
    {
        //reset shield stuff
        this.shieldSprite.SetActive(true);
        this.shield.SetActive(false);
        this.shieldHealthBar.gameObject.SetActive(true);
        this.shieldHealthBar.SetPercentage(1.0f);

        base.Init(enemy, container, owningPool);
    }
}
