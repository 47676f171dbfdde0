/*
 * Base enemy that walks a waypoint path in the 2D plane while keeping its own z, takes tap and
 * tower damage, and either dies or escapes at the last waypoint. Init resets all per-spawn state
 * so pooled objects can be reused, and scales HP from the level value. Each Update ticks frost,
 * then either counts down a stun or moves. TakeDamage reports hits through OnTookDamageValue and
 * calls Die at zero HP. Die returns the object to its pool and fires OnDie, which Start wires to
 * GameManager. Subclasses override Init, TakeDamage and Die.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Enemy : MonoBehaviour
{
    [HeaderAttribute("Enemy data")]
    public string enemyName;
    public int unlocksAt;
    public float speed;
    public Towers.DamageType immuneTo;
    public Towers.TargetType targetedBy;
    [HideInInspector]
    public static float globalSpeed = 1;
    public GameObject explosionPrefab;
    public GameObject skin;
    [Range(0, 500)]
    public float hpPercentage = 100;
    public HealthBarController healthBar;
    public bool boss;

    [HeaderAttribute("Enemy Events")]
    public UnityEvent OnReachedEnd;

    [Serializable]
    public class DieEvent : UnityEvent<Enemy>
    {
    }
    [SerializeField]
    public DieEvent OnDie;

    [Serializable]
    public class TookDamageEvent : UnityEvent<DamageInfo, Vector3, Enemy, Vector2>
    {
    }
    [SerializeField]
    public TookDamageEvent OnTookDamageValue;

    [HideInInspector]
    public ObjectPool pool;
    [HideInInspector]
    public List<Waypoint> waypoints;
    [HideInInspector]
    public int targetWaypoint;
    [HideInInspector]
    public BigInteger currentHp;
    [HideInInspector]
    public BigInteger maxHp;
    /// <summary>
    /// Reset to false in Init; subclasses such as GuardianController set it to flag the enemy to
    /// towers.
    /// </summary>
    [HideInInspector]
    public bool towerIgnored = false;

    protected bool stunned = false;
    protected float stunTimer = 0.0f;
    protected float speedModifier = 1;
    /// <summary>
    /// Set to 0.5 in Init for bosses, halving their step; it multiplies with speedModifier and
    /// globalSpeed.
    /// </summary>
    protected float bossSpeedModifier = 1;
    protected bool frosty = false;
    /// <summary>
    /// Seconds a frost slow lasts, counted by speedModifierTimer in UpdateProjectileModifiers.
    /// </summary>
    private float frostTime = 2.0f;
    protected float speedModifierTimer = 0.0f;

    [HideInInspector]
    public BigInteger reward;
    public bool givesReward;

    private bool paused = false;
    /// <summary>
    /// Makes the enemiesTapped achievement count an enemy once per spawn; Init clears it.
    /// </summary>
    protected bool tapped;

    [HideInInspector]
    public bool gemSpawner;
    [HideInInspector]
    public int consecutiveTaps;

    protected GameManager gameManager;
    protected SoundManager soundManager;

    /// <summary>
    /// Listeners are added once per object lifetime, so pooled enemies keep their GameManager hooks
    /// across reuse without duplicates.
    /// </summary>
    private void Start()
    {
        soundManager = FindObjectOfType<SoundManager>();
        gameManager = FindObjectOfType<GameManager>();

        if(gameManager != null)
        {
            OnTookDamageValue.AddListener(gameManager.EnemyTookDamage);
            OnDie.AddListener(gameManager.EnemyDied);
            OnReachedEnd.AddListener(gameManager.OnEnemyReachedEnd);
        }
    }

    /// <summary>
    /// Pushes the enemy back along the path toward the previous waypoint. If the push is longer
    /// than the gap, the enemy snaps onto that waypoint and recurses with the rest. Example: a push
    /// of 3 with the previous waypoint 1 away snaps there, then pushes 2 further. Recursion stops
    /// at waypoint 0.
    /// </summary>
    public virtual void Knockback(float distance)
    {
        // Clamped so an enemy still heading for waypoint 0 is pushed toward it, not to an index of
        // -1.
        int nextWPIndex = Mathf.Max(targetWaypoint - 1, 0);
        float z = transform.position.z;
        float distanceToWaypoint = Vector2.Distance(transform.position, waypoints[nextWPIndex].transform.position);
        if(distanceToWaypoint < distance)
        {
            Vector3 pos = waypoints[nextWPIndex].transform.position;
            targetWaypoint = nextWPIndex;
            transform.position = new Vector3(pos.x, pos.y, z);
            UpdateOrientation();
            if (nextWPIndex > 0)
            {
                Knockback(distance - distanceToWaypoint);
            }
        }
        else
        {
            Vector3 pos = (Vector3)Vector2.MoveTowards(transform.position, waypoints[nextWPIndex].transform.position, distance);
            transform.position = new Vector3(pos.x, pos.y, z);
        }
    }

    /// <summary>
    /// Mirrors the skin horizontally by the sign of its x scale, keeping its size, to match the
    /// target waypoint's orientation.
    /// </summary>
    protected void UpdateOrientation()
    {
        Vector3 newScale = skin.transform.localScale;
        if (waypoints[targetWaypoint].enemyOrientation == Waypoint.EnemyOrientation.LEFT)
        {
            newScale.x = -Mathf.Abs(newScale.x);
        }
        else
        {
            newScale.x = Mathf.Abs(newScale.x);
        }
        skin.transform.localScale = newScale;
    }

    /// <summary>
    /// Moves one step toward the target waypoint, advances to the next waypoint on arrival, and
    /// escapes after the last one.
    /// </summary>
    protected virtual void UpdatePosition()
    {
        if(waypoints == null || waypoints.Count == 0)
        {
            return;
        }


        float z = transform.position.z;
        // MoveTowards never overshoots. Example: deltaTime 0.02, speed 2, frost 0.5 and boss 0.5
        // give a step of 0.02 units.
        Vector3 pos = (Vector3)Vector2.MoveTowards(transform.position, waypoints[targetWaypoint].transform.position, (Time.deltaTime * speed * speedModifier * bossSpeedModifier * globalSpeed));
        transform.position = new Vector3(pos.x, pos.y, z);

        // A 0.1 tolerance counts as arrival, so float steps need not land exactly on the waypoint.
        if (Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position) <= 0.1f)
        {
            if (targetWaypoint < waypoints.Count - 1)
            {
                targetWaypoint++;
                UpdateOrientation();
            }
            else
            {
                // Escaping calls Die(false), so no reward is given; HP stays positive, so no kill
                // achievements are recorded either.
                OnReachedEnd.Invoke();
                Die(false);
            }
        }
    }

    public virtual void Stun(float duration)
    {
        stunned = true;
        stunTimer = duration;
    }

    /// <summary>
    /// Spawns a pooled explosion in place of the enemy, releases the enemy, records kill
    /// achievements, and finally notifies listeners through OnDie.
    /// </summary>
    public virtual void Die(bool giveReward = true, bool playSound = true)
    {
        givesReward = giveReward;
        GameObject explosion = PoolManager.GetPool(explosionPrefab).GetObject();
        explosion.transform.parent = transform.parent;
        explosion.transform.localPosition = transform.localPosition;
        explosion.SetActive(true);
        var explosionController = explosion.GetComponent<ExplosionController>();

        explosionController.Reset();
        // Pooled explosions keep their listeners, so old ones are cleared before the
        // return-to-pool callback is added; otherwise one explosion could be returned several
        // times.
        explosionController.OnExploded.RemoveAllListeners();
        explosionController.OnExploded.AddListener(() =>
        {
            PoolManager.GetPool(explosionPrefab).ReturnObject(explosion);
        });

        // An enemy without a pool is destroyed at once; the remaining code still runs, because the
        // method finishes before the destroyed object's fields stop being readable.
        if (pool != null)
            pool.ReturnObject(gameObject);
        else
            DestroyImmediate(gameObject);

        // Only a killed enemy has no HP left; one that escaped at the last waypoint counts no
        // kill and plays no death sound.
        if (currentHp.IsNegative || currentHp.IsZero)
        {
            PlayerData.Instance.MakeAchievementProgress("enemiesKilled", 1);
            if (targetedBy == Towers.TargetType.Air)
                PlayerData.Instance.MakeAchievementProgress("flyingSquashed", 1);
            if (boss && givesReward && gameManager.currentLevel == PlayerData.Instance.WaveLevel)
                PlayerData.Instance.MakeAchievementProgress("bossKills", 1);
            if (gemSpawner)
                PlayerData.Instance.MakeAchievementProgress("crabsKilled", 1);
            // Counts kills made while the enemy was already heading for the final waypoint.
            if (targetWaypoint == waypoints.Count - 1)
                PlayerData.Instance.MakeAchievementProgress("lastSecondSave", 1);

            if (playSound)
                soundManager.PlayEnemyDied();
        }

        // Fired last, after givesReward has been set, so GameManager can read whether this death
        // pays out.
        OnDie.Invoke(this);
    }

    public virtual void SetPaused(bool pause)
    {
        paused = pause;
    }

    public virtual bool IsPaused()
    {
        return paused;
    }

    /// <summary>
    /// Frost expires once speedModifierTimer passes frostTime. Expiry restores full speed and the
    /// red channel that TakeDamage halved as a tint.
    /// </summary>
    protected virtual void UpdateProjectileModifiers()
    {
        if (frosty)
        {
            if (speedModifierTimer > frostTime)
            {
                speedModifier = 1;
                frosty = false;
                SpriteRenderer[] rends = skin.GetComponentsInChildren<SpriteRenderer>(true);
                foreach (SpriteRenderer r in rends)
                {
                    Color c = r.color;
                    c.r = 1.0f;
                    r.color = c;
                }
            }
            speedModifierTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Hook for subclasses: the base returns false, so ReachedEnd never runs and GetDistanceToChest
    /// never short-circuits to 0.
    /// </summary>
    protected virtual bool HasReachedEnd()
    {
        return false;
    }

    protected virtual void ReachedEnd()
    {

    }

    /// <summary>
    /// Prepares a pooled or new enemy for a spawn. It clears stun, pause, frost and tap state, sets
    /// HP and reward, restarts at waypoint 0, and resets skin size and health-bar visibility.
    /// Managers are looked up again here because Init can run before Start.
    /// </summary>
    public virtual void Init(List<Waypoint> wp, BigInteger currentLevelHp, BigInteger rew, ObjectPool p = null, bool isBoss = false, bool spawnsGem = false)
    {
        consecutiveTaps = 0;
        paused = false;
        stunned = false;
        stunTimer = 0.0f;
        towerIgnored = false;
        gemSpawner = spawnsGem;
        waypoints = wp;
        // Integer form of levelHp × hpPercentage / 100, keeping three decimals of the percentage.
        // Example: level HP 2000 at 150 gives 2000 × 150000 / 100000 = 3000.
        maxHp = currentLevelHp * (int)(hpPercentage * 1000) / 100000;
        bossSpeedModifier = 1;
        gameManager = FindObjectOfType<GameManager>();
        soundManager = FindObjectOfType<SoundManager>();
        if (isBoss)
        {
            // The multiplier is truncated to int first, so 2.5 multiplies HP by 2.
            maxHp *= (int)gameManager.gameplaySettings.bossHpMultiplier;
            bossSpeedModifier = 0.5f;
        }
        boss = isBoss;
        currentHp = maxHp;
        reward = rew;
        targetWaypoint = 0;
        pool = p;
        tapped = false;
        healthBar.SetPercentage(1.0f);
        speedModifier = 1;
        frosty = false;
        SpriteRenderer[] rends = skin.GetComponentsInChildren<SpriteRenderer>(true);
        // The integer overload excludes the maximum, so the order lies in [-32767, -1]. All the
        // skin's renderers share it, so overlapping enemies stack as whole sprites.
        int newSortingOrder = UnityEngine.Random.Range(0 - short.MaxValue, 0);
        foreach (SpriteRenderer r in rends)
        {
            Color c = r.color;
            c.r = 1.0f;
            r.color = c;
            r.sortingOrder = newSortingOrder;
        }
        // Kept off until the first hit; PlayTakeDamageAnim turns it back on.
        GetComponent<Animator>().enabled = false;
        transform.localScale = Vector3.one;
        // X is set positive here, which clears any mirroring left from an earlier life;
        // orientation is next updated when the enemy advances a waypoint.
        Vector3 newScale = skin.transform.localScale;
        if (isBoss)
        {
            newScale.x = 1.7f;
            newScale.y = 1.7f;
            healthBar.gameObject.SetActive(false);
        }
        else
        {
            newScale.x = 1.0f;
            newScale.y = 1.0f;
            healthBar.gameObject.SetActive(true);
        }
        skin.transform.localScale = newScale;
    }

    /// <summary>
    /// Rough remaining path length, used to rank enemies. It adds a constant that shrinks as the
    /// target index grows to the straight distance to the target waypoint. Example: targeting
    /// waypoint 3 from 2 units away gives 13. Index 0 and indexes of 7 or more use the plain
    /// distance. Null waypoints return float.MaxValue, ranking the enemy farthest.
    /// </summary>
    public virtual float GetDistanceToChest()
    {
        if (waypoints == null)
        {
            return float.MaxValue;
        }

        float distanceToChest = float.MaxValue;

        if (HasReachedEnd())
        {
            return 0;
        }
        else if (targetWaypoint == 1)
        {
            distanceToChest = 24 + Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }
        else if (targetWaypoint == 2)
        {
            distanceToChest = 17 + Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }
        else if (targetWaypoint == 3)
        {
            distanceToChest = 11 + Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }
        else if (targetWaypoint == 4)
        {
            distanceToChest = 7 + Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }
        else if (targetWaypoint == 5)
        {
            distanceToChest = 3 + Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }
        else if (targetWaypoint == 6)
        {
            distanceToChest = 1 + Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }
        else
        {
            distanceToChest = Vector2.Distance(transform.position, waypoints[targetWaypoint].transform.position);
        }

        return distanceToChest;
    }

    /// <summary>
    /// Enables the Animator that Init disabled and restarts "EnemyScale" from time 0, so rapid hits
    /// replay it each time.
    /// </summary>
    protected virtual void PlayTakeDamageAnim()
    {
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Play("EnemyScale", GetComponent<Animator>().GetLayerIndex("Base Layer"), 0);
    }

    /// <summary>
    /// Subtracts the damage, applies frost, updates the health bar and reports the hit. The enemy
    /// dies at zero or below, and damage achievements are recorded by source.
    /// </summary>
    public virtual void TakeDamage(BigInteger val, bool crit, DamageSource dmgSource, Vector2 sourceTowerPos = default(Vector2), ProjectileType t = ProjectileType.Normal)
    {
        currentHp -= val;
        // Enemies whose immuneTo is Magical ignore frost slow and tint; the damage still applies.
        if(t == ProjectileType.Frost && immuneTo != Towers.DamageType.Magical)
        {
            speedModifier = 0.5f;
            speedModifierTimer = 0;
            frosty = true;
            SpriteRenderer[] rends = skin.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (SpriteRenderer r in rends)
            {
                Color c = r.color;
                c.r = 0.5f;
                r.color = c;
            }
        }
        if (!currentHp.IsNegative)
        {
            // Truncated to whole percent: 37 HP of 120 gives 3700 / 120 = 30, so the bar shows
            // 0.30. A negative HP skips the update.
            healthBar.SetPercentage(BigInteger.ToInt64(currentHp * 100 / maxHp) / 100.0f);
        }
        DamageInfo dInfo;
        dInfo.value = val;
        dInfo.critical = crit;
        dInfo.source = dmgSource;
        // Invoked before any Die call, so listeners receive the hit while the enemy is still
        // active.
        OnTookDamageValue.Invoke(dInfo, transform.localPosition, this, sourceTowerPos);
        PlayTakeDamageAnim();

        if (currentHp.IsNegative || currentHp.IsZero)
        {
            Die(true);
            if (dmgSource == DamageSource.Tower)
                PlayerData.Instance.MakeAchievementProgress("towerKills", 1);
        }
        if (dmgSource == DamageSource.Tap)
        {
            PlayerData.Instance.MakeAchievementProgress("tapDamage", val);
            // Only the first tap per spawn counts toward enemiesTapped; tapDamage adds the full
            // damage on every tap.
            if (!tapped)
            {
                tapped = true;
                PlayerData.Instance.MakeAchievementProgress("enemiesTapped", 1);
            }
        }
        else
        {
            PlayerData.Instance.MakeAchievementProgress("towerDamage", val);
        }
    }

    /// <summary>
    /// Counts the stun down; stunned clears on the first frame the timer is already at zero or
    /// below, so movement resumes the frame after that.
    /// </summary>
    protected virtual void UpdateStunned()
    {
        if (stunTimer <= 0)
        {
            stunned = false;
            return;
        }
        stunTimer -= Time.deltaTime;
    }

    /// <summary>
    /// A paused enemy freezes completely, frost timer included. A stunned enemy still ticks frost
    /// but does not move or check for the end.
    /// </summary>
    protected void Update()
    {
        if (IsPaused())
        {
            return;
        }

        UpdateProjectileModifiers();
        if (stunned)
        {
            UpdateStunned();
            return;
        }
        UpdatePosition();
        if (HasReachedEnd())
        {
            ReachedEnd();
        }
    }
}
