/*
 * Enemy that splits on death. When the death pays out and the wave is not yet completed, it spawns
 * numSpiderlings children. They come from the spiderSpawn pool and continue from the parent's
 * waypoint and position. A boss spider gives no reward of its own but counts as killed in
 * GameManager. The spawned children are then added to GameManager's enemy list.
 */
using System.Linq;
using UnityEngine;

public class SpiderController : Enemy
{
    public GameObject spiderSpawn;
    public int numSpiderlings;
    [Range(0, 100)]
    public float rewardPercentage;

    public override void Die(bool giveReward = true, bool playsound = true)
    {
        if (boss)
        {
            // The reward is dropped, yet the giveReward argument below still decides whether
            // children spawn.
            base.Die(false, playsound);
            gameManager.killed += 1;
            gameManager.UpdateTexts();
        }
        else
        {
            base.Die(giveReward, playsound);
        }
        
        // An escape passes giveReward false, so an escaping spider spawns nothing.
        if (giveReward && !gameManager.waveCompleted)
        {
            ObjectPool spiderlingPool = PoolManager.GetPool(spiderSpawn);
            BigInteger reward = 0;
            if (!boss)
            {
                reward = gameManager.waveInfo.enemyReward;
                // The percentage is truncated to int before scaling. Example: reward 250 at 30
                // gives 75; reward 2 at 30 gives 0, raised to 1 below.
                reward = ((int)(rewardPercentage) * reward) / 100;
                reward = reward < 1 ? 1 : reward;
            }
            for (int i = 0; i < numSpiderlings; i++)
            {
                GameObject spiderling = spiderlingPool.GetObject();
                // Only the last child can differ: from a boss on the player's current wave level
                // it spawns a gem.
                if (i != numSpiderlings - 1)
                {
                    spiderling.GetComponent<Enemy>().Init(gameManager.map.waypoints, gameManager.waveInfo.enemyHP, reward, spiderlingPool);
                }
                else
                {
                    if (boss)
                    {
                        if (gameManager.currentLevel == PlayerData.Instance.WaveLevel)
                        {
                            spiderling.GetComponent<Enemy>().Init(gameManager.map.waypoints, gameManager.waveInfo.enemyHP, reward, spiderlingPool, false, true);
                        }
                        else
                        {
                            spiderling.GetComponent<Enemy>().Init(gameManager.map.waypoints, gameManager.waveInfo.enemyHP, reward, spiderlingPool);
                        }
                    }
                    else
                    {
                        spiderling.GetComponent<Enemy>().Init(gameManager.map.waypoints, gameManager.waveInfo.enemyHP, reward, spiderlingPool);
                    }
                }

                // Set after Init, which resets the target to 0, so children resume from the
                // parent's position on the path.
                spiderling.GetComponent<Enemy>().targetWaypoint = targetWaypoint;
                spiderling.GetComponent<Enemy>().skin.transform.localScale = skin.transform.localScale;
                spiderling.transform.parent = gameManager.map.enemiesContainer.transform;
                // Children land within half a unit of the parent so they do not stack exactly.
                spiderling.transform.position = transform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0);
            }
            // Rebuilt from the container so the new children are in GameManager's list; the dead
            // parent is already back in its pool.
            gameManager.currentSpawnedEnemies = gameManager.map.enemiesContainer.GetComponentsInChildren<Enemy>().ToList();
        }
    }
}
