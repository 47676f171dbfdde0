/*
 * Builds the runtime data object for an enemy id from the properties on the matching prefab's
 * EnemyController. Four ids get their own data subclasses, and every other id gets plain
 * EnemyData.
 */
using UnityEngine;

public class EnemyFactory
{
    public static EnemyData GetEnemyData(EnemyId id, EnemyCollection collection)
    {
        // Each case returns, so the last line runs only for ids not listed here.
        switch (id)
        {
            case EnemyId.Guardian:
                return new GuardianData(collection.GetPrefab(id).GetComponent<EnemyController>().properties);

            case EnemyId.Vampire:
                return new VampireData(collection.GetPrefab(id).GetComponent<EnemyController>().properties);

            case EnemyId.Centurion:
                return new CenturionData(collection.GetPrefab(id).GetComponent<EnemyController>().properties);
            case EnemyId.LichKing:
                return new LichKingData(collection.GetPrefab(id).GetComponent<EnemyController>().properties);
        }
        return new EnemyData(collection.GetPrefab(id).GetComponent<EnemyController>().properties);
    }
}
