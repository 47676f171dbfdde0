/*
 * Spawns enemies for one spawn point. Init builds a weighted bag of the enemy ids unlocked by the
 * wave number, UpdateLogic counts down a random interval, and Spawn draws an id, creates its data
 * through EnemyFactory and picks a path. Init must run before ResetTimer, UpdateLogic or Spawn,
 * because they read the wave it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnStats
{
    public List<EnemyId> bucket = new List<EnemyId>();
}

[Serializable]
public class SpawnerData
{
    public Vector2 position;
    [HideInInspector]
    public float timer;
    public SpawnRules spawnRules;
    [HideInInspector]
    public List<EnemyId> enemyOrder;
    public List<WaypointDataPath> paths;
    List<WaypointDataPath> allowedPaths = new List<WaypointDataPath>();
    int _wavenumber;
    Wave _wave;
    SpawnStats _spawnStats = new SpawnStats();
    bool bossSpawned;
    //Public Mothods
    public void Init(Wave wave)
    {
        _wave = wave;
        // This is marked as already spawned unless the current rule is a Boss wave, so each
        // spawner gives at most one boss per Init.
        bossSpawned = wave.rules[wave.ruleNumber].waveType != WaveRule.WaveType.Boss;
        _wavenumber = wave.waveNumber;
        _spawnStats.bucket.Clear();
        enemyOrder = new List<EnemyId>();
        for (int i = 0; i < spawnRules.rules.Count; i++)
        {
            if (spawnRules.rules[i].levelUnlock <= _wavenumber)
            {
                // enemyOrder keeps the unlocked ids in rule order for boss selection, while the
                // bucket holds each id weight times; weights of 3 and 1 give four entries.
                enemyOrder.Add(spawnRules.rules[i].enemyId);
                for (int j = 0; j < spawnRules.rules[i].weight; j++)
                {
                    _spawnStats.bucket.Add(spawnRules.rules[i].enemyId);
                }
            }
        }
    }

    public void ResetSpawnStats()
    {
        _spawnStats.bucket.Clear();
        for (int i = 0; i < spawnRules.rules.Count; i++)
        {
            if (spawnRules.rules[i].levelUnlock <= _wavenumber)
            {
                for (int j = 0; j < spawnRules.rules[i].weight; j++)
                {
                    _spawnStats.bucket.Add(spawnRules.rules[i].enemyId);
                }
            }
        }
    }

    public void ResetTimer()
    {
        timer = UnityEngine.Random.Range(_wave.rules[_wave.ruleNumber].minSpawnTime, _wave.rules[_wave.ruleNumber].maxSpawnTime);
    }

    public bool UpdateLogic (float time)
    {
        // Any overshoot below zero is dropped, so the next interval always runs its full length.
        timer -= time;
        if (timer <= 0)
        {
            ResetTimer();
            return true;
        }
        return false;
    }

    public EnemyData Spawn(bool spawnedbyOther, EnemyCollection collection)
    {
        EnemyData newEnemy;
        EnemyId enemyType;
        bool isBoss = false;
        if (_wave.rules[_wave.ruleNumber].waveType == WaveRule.WaveType.Boss && !bossSpawned && !spawnedbyOther)
        {
            // The boss type cycles through enemyOrder by wave number. For example, wave 10 with 5
            // wave rules gives index 10 / 5 - 1 = 1.
            int index = _wave.waveNumber / _wave.rules.Count - 1;
            enemyType = enemyOrder[index % enemyOrder.Count];
            isBoss = true;
            bossSpawned = true;
        }
        else
        {
            // Because draws are made without replacement, each refill yields every type exactly
            // its weight in times before the bag is refilled.
            int curIndex = UnityEngine.Random.Range(0,_spawnStats.bucket.Count);
            enemyType = _spawnStats.bucket[curIndex];
            _spawnStats.bucket.RemoveAt(curIndex);
            if (_spawnStats.bucket.Count == 0)
            {
               ResetSpawnStats();
            }
        }

        newEnemy = EnemyFactory.GetEnemyData(enemyType, collection);
        newEnemy.isBoss = isBoss;
        newEnemy.id = enemyType;
        newEnemy.position = position;
        newEnemy.startPosition = position;
        newEnemy.tapped = false;

        // Only a boss from a spawner in the active simulator's level renames the wave label.
        if(newEnemy.isBoss && GlobalManager.Instance.activeSimulator != null && GlobalManager.Instance.activeSimulator.levelData.spawners.Contains(this))
            GlobalManager.Instance.gameplayUI.SetWaveNumber(newEnemy.properties.enemyName);
        allowedPaths.Clear();
        // Paths are chosen in three tiers: first those whose categories list this enemy, else
        // those with no categories, else all paths. One of the chosen tier is then picked at
        // random.
        for (int i = 0; i < paths.Count; i++)
        {
            for (int j = 0; j < paths[i].allowedCategories.Count; j++)
            {
                if(paths[i].allowedCategories[j] != null && paths[i].allowedCategories[j].enemies != null && paths[i].allowedCategories[j].enemies.Contains(enemyType))
                {
                    if(!allowedPaths.Contains(paths[i]))
                        allowedPaths.Add(paths[i]);

                }
            }
        }
        if(allowedPaths.Count == 0)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i].allowedCategories == null || paths[i].allowedCategories.Count == 0)
                {
                    
                        allowedPaths.Add(paths[i]);

                }
            }
        }
        if(allowedPaths.Count == 0)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                allowedPaths.Add(paths[i]);
            }
        }
        newEnemy.waypoints = allowedPaths[UnityEngine.Random.Range(0,allowedPaths.Count)].path;

        newEnemy.targetWaypointIndex = 0;
        return newEnemy;
    }
}
