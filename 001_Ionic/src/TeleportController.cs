/*
 * Plays a two-stage teleport effect for an enemy. Init stores the destination, the waypoint index
 * and the enemy, then plays Skill_Teleport from the start. The first Finished call moves the
 * effect to the destination and replays the animation. The next call places the enemy there, sets
 * its target waypoint, shows and refreshes its visuals and returns the effect to its pool.
 */
using UnityEngine;

public class TeleportController : MonoBehaviour
{
    ObjectPool pool;
    bool startTeleport = false;
    Vector3 newPosition;
    int index;
    EnemyData enemy;

    public void Init(ObjectPool p, Vector3 nPos, int waypointIndex, EnemyData e)
    {
        pool = p;
        GetComponent<Animator>().Play("Skill_Teleport", 0, 0);
        startTeleport = true;
        newPosition = nPos;
        index = waypointIndex;
        enemy = e;
    }

    public void Finished()
    {
        if(startTeleport)
        {
            startTeleport = false;
            this.transform.position = newPosition;
            GetComponent<Animator>().Play("Skill_Teleport", 0, 0);
        }
        else
        {
            enemy.position = newPosition;
            enemy.targetWaypointIndex = index;
            enemy.enemyVisuals.SetActive(true);
            enemy.UpdateOrientation();
            enemy.UpdateVisuals();
            pool.ReturnObject(this.gameObject);
        }
    }
}
