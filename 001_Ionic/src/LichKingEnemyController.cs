/*
 * Lich King visuals: Init runs the base setup, then uses LichKingData.reviveTimer to show the
 * tombstone while a revive is pending and the body while it isn't.
 */
using UnityEngine;

public class LichKingEnemyController : EnemyController
{
    /// <summary>
    /// To be shown when it is reviving
    /// </summary>
    public GameObject tombstone;

    public override void Init(EnemyData enemy, Transform container, ObjectPool owningPool = null)
    {
        base.Init(enemy, container, owningPool);

        this.tombstone.SetActive((enemy as LichKingData).reviveTimer > 0);
        this.enemyVisuals.GetComponent<EnemyController>().enemyVisuals.SetActive((enemy as LichKingData).reviveTimer < 0);
    }
}
