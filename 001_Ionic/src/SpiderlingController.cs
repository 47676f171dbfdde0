/*
 * Runs the base setup, then fixes max and current HP at 1, so any hit of at least 1 kills it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiderlingController : Enemy
{
    public override void Init(List<Waypoint> wp, BigInteger currentLevelHp, BigInteger rew, ObjectPool p = null, bool isBoss = false, bool spawnsGem = false)
    {
        base.Init(wp, currentLevelHp, rew, p, isBoss, spawnsGem);
        maxHp = 1;
        currentHp = 1;
    }
}
