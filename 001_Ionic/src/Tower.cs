/*
 * Provides the base tower behaviour. Stats scale by level using BigInteger arithmetic in
 * thousandths. Mouse dragging moves a tower between map cells, with a swap preview and a rollback.
 * A per-frame loop picks a target, turns toward it and fires a pooled projectile. Each LateUpdate
 * draws the range mesh if enabled, eases the tower back toward its cell and processes input.
 * Unless paused, it then runs UpdateTowerLogic, which calls FindTarget, RotateTower and Fire in
 * that order. Subclasses override Fire, FindTarget, RotateTower, LateUpdate or PlayFireSound to
 * change a single stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using Towers;
using UnityEngine;
using UnityEngine.Events;

public class Tower : MonoBehaviour {
    [HeaderAttribute ("TowerData")]
    public int towerID;
    public string towerName;
    public string towerDescription;
    public Sprite towerSprite;
    [HideInInspector]
    public long towerLevel;

    [HeaderAttribute ("TowerProperties")]
    public Towers.DamageType damageType;
    public float range;
    public float fireRate;
    public float rangeUpgrade;
    public long baseDamage;
    public float damageMultiplier;
    public long damageBonus;
    public long baseCost;
    public float upgradeMultiplier;
    public float upgradeBonus;
    [HideInInspector]
    public TargetingMode targetingMode;
    [HideInInspector]
    public TargetType targetType;
    public TargetType allowedTargetType;
    public GameObject rotatingPart;
    public AudioClip fireSound;

    [HeaderAttribute ("ProjectileProperties")]
    public Projectile projectile;
    public Transform firePosition;

    [HeaderAttribute ("AnimationProperties")]
    public Animator fireAnimator;
    public string fireAnimationName;

    public UnityEvent OnDragStarted;
    public UnityEvent OnDragEnded;

    public UnityEvent OnTowerUpgraded;
    public UnityEvent OnFire;

    [SerializeField]
    public FireEvent OnTowerFired;

    [HideInInspector]
    public bool resetPosition = false;
    [HideInInspector]
    public bool interactable = false;
    bool dragging = false;
    [HideInInspector]
    public bool paused;

    protected Enemy target;
    protected float fireTimer;
    /// <summary>
    /// Shared by every tower. It holds a snapshot of each tower's parent taken when a drag starts,
    /// and it is replayed if the drop leaves two towers under one parent.
    /// </summary>
    static Dictionary<Tower, Transform> towerParents = new Dictionary<Tower, Transform> ();
    /// <summary>
    /// The tower being displaced by the current drag, held in savedParent, along with the cell it
    /// came from.
    /// </summary>
    Tower otherTower;
    Transform otherTowerParent;
    protected GameManager gameManager;

    Quaternion targetRotation;

    public Material rangeMaterial;

    [HideInInspector]
    public bool isSelected;
    [HideInInspector]
    public BigInteger currentDamage;
    [HideInInspector]
    public BigInteger totalValue;

    /// <summary>
    /// Reused between frames and cleared at the start of each FindTarget scan.
    /// </summary>
    protected List<Enemy> enemiesInRange;

    [System.Serializable]
    public class FireEvent : UnityEvent<Tower> { }

    protected Transform savedParent;

    Mesh rangeMesh;
    bool drawMesh = false;

    Vector3 initialLocalScale;

    SoundManager soundManager;

    protected virtual void Start () {
        gameManager = FindObjectOfType<GameManager> ();
        // Start derives the level-based values from towerLevel, so towerLevel must already be set
        // when Start runs. Later levels are applied one step at a time by Upgrade.
        currentDamage = GetDamageForLevel (towerLevel);
        totalValue = GetTotalValue ();

        soundManager = FindObjectOfType<SoundManager> ();
        OnTowerFired.AddListener (gameManager.TowerFired);
        OnFire.AddListener (PlayFireSound);

        // A tower that starts at level 2 gets two range steps, matching what two Upgrade calls
        // would add.
        range += towerLevel * rangeUpgrade;

        enemiesInRange = new List<Enemy> ();
    }

    protected virtual void PlayFireSound () {
        if (fireSound != null && soundManager != null) {
            soundManager.PlayTowerOneShot (fireSound);
        }
    }

    public void DeleteTower () {
        gameObject.SetActive (false);
        Destroy (gameObject);
    }

    /// <summary>
    /// Enabling rebuilds the mesh at the current range with 30 segments. LateUpdate then draws it
    /// every frame while drawMesh is set.
    /// </summary>
    public void DrawRange (bool enable = false) {
        if (enable) {
            MakeCircle (30, range);
            drawMesh = true;
        } else {
            drawMesh = false;
        }
    }

    public void DisableRange () {
        drawMesh = false;
    }

    public void SetSelected (bool val) {
        isSelected = val;
        if (isSelected) {
            DrawRange (true);
        } else {
            DrawRange (false);
        }
    }

    /// <summary>
    /// Moves at most 0.5 local units per frame toward the cell origin, so an offset of 1.2 takes
    /// three frames. MoveTowards lands exactly on zero, which lets the equality test clear the
    /// flag.
    /// </summary>
    protected virtual void ResetPosition () {
        if (resetPosition) {
            if (isSelected) {
                DrawRange (true);
            }
            transform.localPosition = Vector3.MoveTowards (transform.localPosition, Vector3.zero, 0.5f);
            if (transform.localPosition == Vector3.zero)
                resetPosition = false;
        }
    }

    public BigInteger GetUpgradeCost () {
        return GetUpgradeCostForLevel (towerLevel);
    }

    /// <summary>
    /// Compounds lvl times. With baseCost 100, upgradeMultiplier 0.5 and no bonus, level 0 gives
    /// 100, level 1 gives 100 * 1500 / 1000 = 150, and level 2 gives 225. The cast drops any
    /// fraction of upgradeBonus.
    /// </summary>
    public BigInteger GetUpgradeCostForLevel (long lvl) {
        BigInteger cost = (BigInteger) baseCost;
        while (lvl-- > 0) {
            // 100 * 1.5 = 150
            cost = cost * (long) ((1 + upgradeMultiplier) * 1000);
            cost = cost / 1000;

            cost += (BigInteger) upgradeBonus;
        }
        return cost;
    }

    /// <summary>
    /// Adds the cost step of the level just reached, as GetTotalValue sums it.
    /// </summary>
    void UpgradeTotalCost () {
        totalValue += GetUpgradeCostForLevel (towerLevel);
    }

    /// <summary>
    /// Sums baseCost and the cost step of every level reached. With the numbers above, level 2
    /// totals 100 + 150 + 225 = 475.
    /// </summary>
    BigInteger GetTotalValue () {
        BigInteger total = (BigInteger) baseCost;

        // initial value to calc from
        BigInteger levelCost = (BigInteger) baseCost;
        long lvl = towerLevel;
        while (lvl-- > 0) {
            // 100 * 1.5 = 150
            levelCost = levelCost * (long) ((1 + upgradeMultiplier) * 1000);
            levelCost = levelCost / 1000; // 15000 / 1000 = 15
            levelCost += (BigInteger) upgradeBonus;
            total += levelCost;
        }
        return total;
    }

    /// <summary>
    /// towerLevel is raised first, so UpgradeTotalCost prices the level just reached. The mesh is
    /// rebuilt so the range display shows the new radius.
    /// </summary>
    public void Upgrade () {
        towerLevel++;
        UpgradeDamage ();
        UpgradeTotalCost ();
        range += rangeUpgrade;

        MakeCircle (30, range);

        if (soundManager) {
            soundManager.PlayTowerUpgrade ();
        }

        OnTowerUpgraded.Invoke ();
    }

    /// <summary>
    /// Blinks the range display between the previous radius and r every half second, three times,
    /// and finishes on r. As a coroutine, it only runs through StartCoroutine.
    /// </summary>
    IEnumerator AnimateCircle (float r) {
        MakeCircle (30, r - rangeUpgrade);
        yield return new WaitForSeconds (.5f);

        MakeCircle (30, r);
        yield return new WaitForSeconds (.5f);

        MakeCircle (30, r - rangeUpgrade);
        yield return new WaitForSeconds (.5f);

        MakeCircle (30, r);
        yield return new WaitForSeconds (.5f);

        MakeCircle (30, r - rangeUpgrade);
        yield return new WaitForSeconds (.5f);

        MakeCircle (30, r);
    }

    protected void HandleTouchDown (Vector3 pos) {
        Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint (pos);
        Vector2 touchWorldPos2D = new Vector2 (touchWorldPos.x, touchWorldPos.y);
        Collider2D hit = Physics2D.OverlapPoint (touchWorldPos2D);

        // Only reacts when the collider under the pointer has this tower among its children.
        if (hit) {
            Tower tower = hit.GetComponentInChildren<Tower> ();
            if (tower == this) {
                OnDragStarted.Invoke ();
                dragging = true;
                gameManager.SetTowersInteractable (false);
                // Set after the call that turns interaction off across the towers, so this tower
                // keeps handling the rest of the drag.
                interactable = true;
                towerParents.Clear ();
                for (int i = 0; i < gameManager.currentTowers.Count; i++) {
                    towerParents[gameManager.currentTowers[i]] = gameManager.currentTowers[i].transform.parent;
                }
                savedParent = transform.parent;
                // Detaching from the cell lets the tower follow the pointer in world space, and
                // savedParent records where it came from.
                transform.parent = null;
            }
        }
    }

    protected void HandleDragging (Vector3 pos) {
        if (!dragging)
            return;
        DrawRange (true);
        Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint (pos);
        // Keeps the tower's own z, so only x and y follow the pointer.
        touchWorldPos.z = transform.position.z;
        transform.position = touchWorldPos;

        Vector3 touchWorldPos2 = Camera.main.ScreenToWorldPoint (pos);
        Vector2 touchWorldPos2D = new Vector2 (touchWorldPos2.x, touchWorldPos2.y);
        Collider2D hit = Physics2D.OverlapPoint (touchWorldPos2D);

        if (hit) {
            // While hovering over an empty placeable cell, the tower snaps onto that cell's
            // position.
            if (hit.GetComponent<Cell> () != null && hit.GetComponent<Cell> ().type == Cell.CellType.Placeable && hit.GetComponentInChildren<Tower> () == null) {
                transform.position = hit.transform.position;
            }
            // Swap preview: a tower on the hovered cell is moved into the dragged tower's former
            // cell and eased there. Once the pointer leaves that cell, it is sent back.
            if (otherTower == null) {
                otherTower = hit.GetComponentInChildren<Tower> ();
                if (otherTower != null) {
                    if (otherTower != this) {
                        otherTowerParent = otherTower.transform.parent;
                        otherTower.transform.SetParent (savedParent, true);
                        otherTower.resetPosition = true;
                        soundManager.PlayTowerSelect ();
                    } else
                        otherTower = null;
                }
            } else if (hit.transform != otherTowerParent) {
                otherTower.transform.SetParent (otherTowerParent, true);
                otherTower.resetPosition = true;
                otherTower = null;
                soundManager.PlayTowerSelect ();
            }
        }
        gameManager.map.ShowSelectorAll ();
    }

    protected void HandleTouchUp (Vector3 pos) {
        if (!dragging)
            return;

        Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint (pos);
        Vector2 touchWorldPos2D = new Vector2 (touchWorldPos.x, touchWorldPos.y);
        Collider2D hit = Physics2D.OverlapPoint (touchWorldPos2D);

        if (hit) {
            DrawRange (true);
            // Dropping onto the previewed tower's cell succeeds here, because the preview already
            // moved that tower out and left the cell empty. Clearing otherTower then makes the
            // swap permanent.
            if (hit.GetComponent<Cell> () != null && hit.GetComponent<Cell> ().type == Cell.CellType.Placeable && hit.GetComponentInChildren<Tower> () == null) {
                transform.SetParent (hit.GetComponent<Cell> ().transform, false);
                transform.localPosition = Vector3.zero;
                otherTower = null;
                soundManager.PlayTowerPlacement ();
            } else {
                transform.parent = savedParent;
                resetPosition = true;
            }
        } else {
            transform.parent = savedParent;
            resetPosition = true;
        }

        bool sharedParent = false;
        // Compares every pair of towers, which is quadratic in tower count. A dragged tower
        // returning to savedParent while the previewed tower still sits there is one way the check
        // trips.
        for (int i = 0; i < gameManager.currentTowers.Count && !sharedParent; i++) {
            for (int j = i + 1; j < gameManager.currentTowers.Count; j++) {
                if (gameManager.currentTowers[i].transform.parent == gameManager.currentTowers[j].transform.parent) {
                    sharedParent = true;
                    break;
                }
            }
        }
        if (sharedParent) {
            // Rolls every tower back to the parent snapshot taken at touch down.
            foreach (var kvp in towerParents) {
                kvp.Key.transform.SetParent (kvp.Value, true);
                kvp.Key.resetPosition = true;
            }
        }

        OnDragEnded.Invoke ();

        dragging = false;
        gameManager.map.ShowSelector (false);
    }

    protected void HandleInput () {
        if (!interactable)
            return;

        // All three checks can pass in the same frame, so the press frame runs both
        // HandleTouchDown and HandleDragging.
        if (Input.GetMouseButtonDown (0)) {
            HandleTouchDown (Input.mousePosition);
        }

        if (Input.GetMouseButton (0)) {
            HandleDragging (Input.mousePosition);
        }

        if (Input.GetMouseButtonUp (0)) {
            HandleTouchUp (Input.mousePosition);
        }
    }

    protected virtual void Fire () {
        ObjectPool pool = PoolManager.GetPool (projectile.gameObject);
        Vector3 firePos = firePosition.position;
        // z is zeroed before Init, which uses this value as a local position inside the
        // projectiles container.
        firePos.z = 0;
        Vector2 sourceTowerPos;
        // The source position is the x and y of the parent Cell, so the tower must sit under a
        // Cell when it fires.
        sourceTowerPos.x = GetComponentInParent<Cell> ().x;
        sourceTowerPos.y = GetComponentInParent<Cell> ().y;
        GameObject proj = pool.GetObject ();
        proj.GetComponent<Projectile> ().Init (gameManager.map.projectiles.transform, pool, target, GetDamage (), firePos, sourceTowerPos);

        OnFire.Invoke ();
        OnTowerFired.Invoke (this);
        // Resetting to 0 rather than subtracting fireRate discards whatever time the frame ran
        // past the threshold.
        fireTimer = 0;

        if (fireAnimator != null && !string.IsNullOrEmpty (fireAnimationName)) {
            fireAnimator.Play (fireAnimationName, fireAnimator.GetLayerIndex ("Base Layer"), 0);
        }
    }

    public BigInteger GetDamage () {
        return currentDamage;
    }

    public BigInteger GetDamageForLevel (long lvl) {
        BigInteger damage = (BigInteger) baseDamage;
        // Compounds once per level, as Upgrade does, so level 0 returns baseDamage. With 50 and
        // multiplier 0.8, level 1 gives 50 * 1800 / 1000 = 90.
        while (lvl-- > 0) {
            // 50 * 1.8 = 90.000 / 1000 = 90
            damage = damage * (long) ((1 + damageMultiplier) * 1000);
            damage = damage / 1000;
            damage += (BigInteger) damageBonus;
        }

        return damage;
    }

    /// <summary>
    /// Applies one step of the GetDamageForLevel formula to currentDamage, so the two agree at each
    /// level while the stats stay unchanged.
    /// </summary>
    void UpgradeDamage () {
        // 50 * 1.8 = 90.000 / 1000 = 90
        currentDamage = currentDamage * (long) ((1 + damageMultiplier) * 1000);
        currentDamage = currentDamage / 1000;
        currentDamage += (BigInteger) damageBonus;
    }

    /// <summary>
    /// Scans every spawned enemy each frame. It skips those with HP at or below zero, those of a
    /// type the tower cannot hit, immune ones, ignored ones, and any beyond range by 2D distance
    /// (an enemy at exactly range is included).
    /// </summary>
    protected virtual void FindTarget () {
        target = null;
        List<Enemy> enemies = gameManager.currentSpawnedEnemies;

        enemiesInRange.Clear ();

        if (enemies == null || enemies.Count == 0)
            return;
        for (int i = 0; i < enemies.Count; i++) {
            Enemy e = enemies[i];

            if (e.currentHp.IsNegative || e.currentHp.IsZero)
                continue;

            // An Air tower skips enemies that only Ground can target, and a Ground tower skips
            // Air-only ones. Any other combination passes.
            if ((targetType == TargetType.Air && e.targetedBy == TargetType.Ground) ||
                    (targetType == TargetType.Ground && e.targetedBy == TargetType.Air))
                continue;

            if (e.immuneTo == damageType)
                continue;

            if (e.towerIgnored)
                continue;

            Vector2 posE, posT;

            posE.x = e.transform.position.x;
            posE.y = e.transform.position.y;

            posT.x = transform.position.x;
            posT.y = transform.position.y;

            float distance = Vector2.Distance (posE, posT);

            if (distance <= range)
                enemiesInRange.Add (e);
        }

        if (enemiesInRange == null || enemiesInRange.Count == 0)
            return;

        // The sort is ascending by distance to the chest. FirstEnemy takes the first element and
        // LastEnemy the last, and HP ties keep the earlier one.
        enemiesInRange.Sort ((a, b) => a.GetDistanceToChest ().CompareTo (b.GetDistanceToChest ()));
        // If targetingMode matches none of the cases, target stays null and the tower does not
        // fire.
        switch (targetingMode) {
            case TargetingMode.LowestHp:
                target = enemiesInRange[0];
                enemiesInRange.ForEach (e =>
                {
                    if (e.currentHp < target.currentHp)
                        target = e;
                });
                break;
            case TargetingMode.HighestHp:
                target = enemiesInRange[0];
                enemiesInRange.ForEach (e =>
                {
                    if (e.currentHp > target.currentHp)
                        target = e;
                });
                break;
            case TargetingMode.FirstEnemy:
                target = enemiesInRange[0];
                break;
            case TargetingMode.LastEnemy:
                target = enemiesInRange[enemiesInRange.Count - 1];
                break;
        }
    }

    /// <summary>
    /// Atan2(x, y) measures the angle clockwise from up, and rotating around Vector3.back also
    /// turns clockwise, so the part's up axis faces the target. The Lerp factor is deltaTime * 50,
    /// about 0.83 at 60 fps. Unity clamps the factor at 1, so frames of 0.02 s or longer snap.
    /// </summary>
    protected virtual void RotateTower (bool snap = false) {
        Vector3 dir = target.transform.position - rotatingPart.transform.position;
        float angle = Mathf.Atan2 (dir.x, dir.y) * Mathf.Rad2Deg;
        targetRotation = Quaternion.AngleAxis (angle, Vector3.back);

        if (!snap) {
            rotatingPart.transform.rotation = Quaternion.Lerp (rotatingPart.transform.rotation, targetRotation, Time.deltaTime * 50);
        } else {
            rotatingPart.transform.rotation = targetRotation;
        }
    }

    /// <summary>
    /// Firing requires fireTimer &gt;= fireRate, so fireRate is seconds between shots. fireRate 0.5
    /// with globalSpeedMultiplier 2 fires every 0.25 real seconds. The rotation snaps just before
    /// each shot.
    /// </summary>
    protected void UpdateTowerLogic () {
        fireTimer += Time.deltaTime * gameManager.globalSpeedMultiplier;
        FindTarget ();
        if (target) {
            if (fireTimer >= fireRate) {
                RotateTower (true);
                Fire ();
            } else {
                RotateTower ();
            }
        }
    }

    protected virtual void LateUpdate () {
        if (drawMesh) {
            Graphics.DrawMesh (rangeMesh, transform.position, Quaternion.identity, rangeMaterial, 0);
        }

        ResetPosition ();
        HandleInput ();

        // The pause check comes after input handling, so paused towers can still be dragged.
        if (paused)
            return;

        UpdateTowerLogic ();
    }

    public void RouletteScale (float delay) {
        // Both Invoke calls here and in DoubleScale name their methods by string, so renaming
        // those methods stops the calls.
        Invoke ("DoubleScale", delay);
    }

    public void DoubleScale () {
        initialLocalScale = transform.localScale;
        // Grows the tower to 1.8 times its current scale, then restores it after
        // gameManager.increment seconds.
        transform.localScale = initialLocalScale * 1.8f;
        Invoke ("ResetScale", gameManager.increment);
    }

    public void ResetScale () {
        transform.localScale = initialLocalScale;
    }

    /// <summary>
    /// Builds a triangle fan: a centre vertex at z 0.5 plus rim points, each rotated by
    /// 360/numOfPoints. With 30 points this gives 12° steps, 32 vertices and 30 triangles. The last
    /// rim vertex lands back on the first.
    /// </summary>
    public void MakeCircle (int numOfPoints, float radius) {
        float degreeStep = 360.0f / (float) numOfPoints;

        List<Vector3> vertices = new List<Vector3> ();
        List<int> indices = new List<int> ();

        Quaternion rotation = Quaternion.Euler (0, 0, degreeStep);

        vertices.Add (new Vector3 (0, 0, .5f));
        vertices.Add (new Vector3 (0, radius, .5f));
        vertices.Add (rotation * vertices[1]);

        indices.Add (0);
        indices.Add (1);
        indices.Add (2);
        for (int i = 0; i < numOfPoints - 1; i++) {
            indices.Add (0);
            indices.Add (vertices.Count - 1);
            indices.Add (vertices.Count);
            vertices.Add (rotation * vertices[vertices.Count - 1]);
        }

        // The mesh of the last call is released before a new one is made.
        if (rangeMesh != null)
            Destroy (rangeMesh);
        rangeMesh = new Mesh ();
        rangeMesh.vertices = vertices.ToArray ();
        rangeMesh.triangles = indices.ToArray ();
    }
}
