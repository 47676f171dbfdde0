/*
 * Turns pointer input into actions on the active simulator: tapping enemies, opening tower or
 * build menus on slots, and dragging a tower to another slot, swapping with any tower already
 * there. Update gates on tutorial step and simulator state and converts the pointer to world space
 * in touchPos. It then routes to HandleTowerMoving during a drag, to CheckTowerMove to start one,
 * or to HandleTouchDown and HandleTouchUp. The collision checks fill the shared enemyHits and
 * towerHits lists that the handlers read. An enemy hit sets noTowerTimer, which suppresses slot
 * checks for half a second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Distance in screen pixels the pointer must travel from pressPosition before a held tower
    /// starts dragging.
    /// </summary>
    public float towerMoveEpsilon = 5;
    private TowerData pressedTower;
    /// <summary>
    /// Tower on the hovered slot, temporarily shown at the dragged tower's starting spot as a swap
    /// preview. Its visuals go back to its own slot when the hover moves away.
    /// </summary>
    private TowerData collidedTower;
    /// <summary>
    /// World position of the dragged tower's visuals at press time. It is restored on release and
    /// also used to place the swap preview.
    /// </summary>
    private Vector3 towerOriginalPosition;
    private bool pressed = false;
    private Vector3 pressPosition;
    private bool isMoving = false;
    private TowerSlot currentSlot;
    private Vector2 touchPos;

    private float timerPressed = 0f;

    /// <summary>
    /// Counts down in Update. While it is positive, CheckTowerSlotCollision finds nothing, so a tap
    /// that hit an enemy does not also select a slot.
    /// </summary>
    private float noTowerTimer = 0f;

    private List<EnemyData> enemyHits = new List<EnemyData>();
    private List<TowerSlot> towerHits = new List<TowerSlot>();

    /// <summary>
    /// Rebuilds enemyHits from touchPos. During the TapTowerSlot tutorial step the list stays
    /// empty, so only slots respond.
    /// </summary>
    public void CheckEnemyCollision()
    {
        enemyHits.Clear();
        if (Singleton<GlobalManager>.Instance.GetTutorialStep() == TutorialStep.TapTowerSlot)
            return;
        
        List<EnemyData> enemiesCache = Singleton<GlobalManager>.Instance.activeSimulator.GetEnemies();

        for (int i = 0; i < enemiesCache.Count; i++)
        {
            if (enemiesCache[i].untappable)
                continue;

            var hitbox = enemiesCache[i].enemyVisuals.GetComponent<BoxCollider2D>().bounds;

            //scale hitbox to account for zooming out of camera

            float hitboxScl = Mathf.Max(0,
                hitbox.size.x * (Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraSize / 17.5f - 1));

            // Worked example: with cameraSize 35 and a hitbox 2 wide, 2 * (35/17.5 - 1) = 2, and
            // Bounds.Expand adds that to the full size, making the box 4 wide. At cameraSize 17.5
            // or less the factor is zero or negative, and Max clamps it to no growth.
            hitbox.Expand(hitboxScl);

            if (hitbox.Contains(touchPos))
            {
                enemyHits.Add(enemiesCache[i]);
                // Any enemy hit also arms the half-second window in which slot checks are skipped.
                noTowerTimer = .5f;
            }
        }
    }

    /// <summary>
    /// Rebuilds towerHits with every slot whose 2D collider contains touchPos. Callers use only the
    /// first hit.
    /// </summary>
    public void CheckTowerSlotCollision()
    {
        towerHits.Clear();

        if (noTowerTimer > 0)
            return;

        List<TowerSlot> towerSlotCache = Singleton<GlobalManager>.Instance.activeSimulator.GetTowerSlots();

        for (int i = 0; i < towerSlotCache.Count; i++)
        {
            if (towerSlotCache[i].GetComponent<BoxCollider2D>().OverlapPoint(touchPos))
            {
                towerHits.Add(towerSlotCache[i]);
            }
        }
    }

    /// <summary>
    /// Runs on each frame of a drag. The dragged visuals snap to a hovered slot or follow the
    /// pointer, and the hovered slot's tower is previewed at the dragged tower's starting spot. On
    /// release the move is committed.
    /// </summary>
    private void HandleTowerMoving()
    {
        CheckTowerSlotCollision();
        float zpos = pressedTower.towerVisuals.GetComponent<TowerController>().towerVisuals.transform.position.z;
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        TowerSlot hoveredSlot = towerHits.Count > 0 ? towerHits[0] : null;

        if (hoveredSlot)
        {
            // Moving from one slot to another returns the previously displaced tower to its own
            // slot before the new slot is checked.
            if (hoveredSlot != currentSlot && collidedTower != null && collidedTower.towerVisuals != null)
            {
                collidedTower.towerVisuals.transform.localPosition = Vector3.zero;
            }

            currentSlot = hoveredSlot;
            pos = currentSlot.transform.position;

            TowerData tower = Singleton<GlobalManager>.Instance.activeSimulator.GetTowerForSlot(currentSlot);
            if (tower != null)
            {
                if (collidedTower != null)
                {
                    collidedTower.towerVisuals.transform.localPosition = Vector3.zero;
                }

                collidedTower = tower;
                collidedTower.towerVisuals.transform.position = towerOriginalPosition;
            }
        }
        else
        {
            if (collidedTower != null)
            {
                collidedTower.towerVisuals.transform.localPosition = Vector3.zero;
            }

            currentSlot = null;
        }

        // ScreenToWorldPoint on the mouse position does not give the tower's depth, so the
        // original z is put back and the tower stays at its depth.
        pos.z = zpos;
        pressedTower.towerVisuals.GetComponent<TowerController>().towerVisuals.transform.position = pos;
        pressedTower.towerVisuals.GetComponentInChildren<TowerController>().SetDrawRange(true, pressedTower.range);

        // The dragged visuals are reset first, so the reparenting below places them under the new
        // slot at zero local offset.
        if (Input.GetMouseButtonUp(0))
        {
            pressed = false;
            isMoving = false;
            pressedTower.towerVisuals.GetComponent<TowerController>().towerVisuals.transform.position =
                towerOriginalPosition;

            if (currentSlot)
            {
                TowerData towerOnSlot = Singleton<GlobalManager>.Instance.activeSimulator.GetTowerForSlot(currentSlot);
                // For a swap, the occupant takes the dragged tower's old slot id, parent and
                // position. Otherwise the old slot is now empty and its free graphics are shown.
                // Dropping a tower on its own slot also takes the else branch, but the same
                // graphics are hidden again below because the slot id is unchanged.
                if (towerOnSlot != null && towerOnSlot != pressedTower)
                {
                    towerOnSlot.slot = pressedTower.slot;
                    towerOnSlot.towerVisuals.transform.SetParent(Singleton<GlobalManager>.Instance.activeSimulator
                        .GetLevelController().GetSlotForId(pressedTower.slot).transform);
                    towerOnSlot.towerVisuals.transform.localEulerAngles = Vector3.zero;
                    towerOnSlot.position = Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController()
                        .GetSlotForId(pressedTower.slot).position;
                }
                else
                {
                    Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController()
                        .GetSlotForId(pressedTower.slot).GetComponent<TowerSlot>().GetFreeGraphics().SetActive(true);
                }

                pressedTower.slot = currentSlot.id;
                pressedTower.towerVisuals.transform.SetParent(currentSlot.transform);
                pressedTower.towerVisuals.transform.localPosition = Vector3.zero;
                pressedTower.position = currentSlot.transform.position;

                Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController()
                    .GetSlotForId(pressedTower.slot).GetComponent<TowerSlot>().GetFreeGraphics().SetActive(false);
            }

            // Range circles are cleared on every release, whether or not a slot was hovered.
            List<TowerController> towerControllersCache =
                Singleton<GlobalManager>.Instance.activeSimulator.GetTowerControllers();
            for (int i = 0; i < towerControllersCache.Count; i++)
            {
                towerControllersCache[i].SetDrawRange(false, 0);
            }

            pressedTower.SetMoving(false);
            pressedTower = null;
        }
    }

    /// <summary>
    /// Enemy taps take priority and end the press. Otherwise, pressing an occupied slot arms a
    /// possible drag: it records the tower and screen position, hides both tower menus and shows
    /// only this tower's range.
    /// </summary>
    private void HandleTouchDown()
    {
        CheckEnemyCollision();

        if (enemyHits.Count > 0 && !IsPointerOverUIObject()
        ) //didn't tap ui, and did tap enemy, otherwise if we check slots we might tap enemy through ui
        {
            // Up to GetNumPierces enemies under the pointer are tapped, in hit-list order, and
            // every one after the first is flagged by the second argument. With 3 pierces and 2
            // hits, k = 0 and k = 1 tap and k = 2 is skipped. A pierce count of 0 taps nothing but
            // still returns before any slot check.
            int numPierces = Singleton<UpgradesManager>.Instance.GetNumPierces();

            for (int k = 0; k < numPierces; k++)
            {
                if (k < enemyHits.Count)
                {
                    Singleton<GlobalManager>.Instance.activeSimulator.OnEnemyTapped(enemyHits[k], k != 0);
                }
            }

            return;
        }

        //Check towers
        CheckTowerSlotCollision();

        TowerSlot tappingSlot = towerHits.Count > 0 ? towerHits[0] : null;

        if (tappingSlot != null)
        {
            TowerData tower = Singleton<GlobalManager>.Instance.activeSimulator.GetTowerForSlot(tappingSlot);
            if (tower != null)
            {
                pressedTower = tower;
                pressed = true;
                pressedTower.SetMoving(true);

                Singleton<GlobalManager>.Instance.gameplayUI.towersMenu.Hide();
                Singleton<GlobalManager>.Instance.gameplayUI.towerUpgrade.Hide();

                pressPosition = Input.mousePosition;
                towerOriginalPosition = pressedTower.towerVisuals.GetComponent<TowerController>()
                    .towerVisuals.transform.position;

                List<TowerController> towerControllersCache =
                    Singleton<GlobalManager>.Instance.activeSimulator.GetTowerControllers();

                for (int i = 0; i < towerControllersCache.Count; i++)
                {
                    towerControllersCache[i].SetDrawRange(false, 0);
                }

                tappingSlot.GetComponentInChildren<TowerController>().SetDrawRange(true, tower.range);
            }
        }
    }

    /// <summary>
    /// Handles a release without a drag. Clearing pressed first means CheckTowerMove cannot start a
    /// drag afterwards. A tap on an occupied slot opens its upgrade menu and range, and a tap on an
    /// empty slot opens the build menu with that slot's selector.
    /// </summary>
    private void HandleTouchUp()
    {
        pressed = false;

        //check tower
        CheckTowerSlotCollision();

        TowerSlot tappingSlot = towerHits.Count > 0 ? towerHits[0] : null;

        if (tappingSlot != null && !IsPointerOverUIObject())
        {
            TowerData tower = Singleton<GlobalManager>.Instance.activeSimulator.GetTowerForSlot(tappingSlot);
            if (tower != null)
            {
                // During the FinishWave tutorial step, tapping a built tower opens nothing.
                if (Singleton<GlobalManager>.Instance.GetTutorialStep() == TutorialStep.FinishWave)
                    return;

                Singleton<GlobalManager>.Instance.ShowTowersUpgradeMenu(tower);
                tower.SetMoving(false);

                List<TowerController> towerControllersCache =
                    Singleton<GlobalManager>.Instance.activeSimulator.GetTowerControllers();
                for (int i = 0; i < towerControllersCache.Count; i++)
                {
                    towerControllersCache[i].SetDrawRange(false, 0);
                }

                tappingSlot.GetComponentInChildren<TowerController>().SetDrawRange(true, tower.range);

                Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController().HideTowerSlotSelectors();
            }
            else
            {
                Singleton<GlobalManager>.Instance.ShowTowersMenu(tappingSlot);
                Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController().HideTowerSlotSelectors();
                tappingSlot.GetSelectorGraphics().SetActive(true);
            }
        }
        else if (tappingSlot == null && EventSystem.current.currentSelectedGameObject == null && !IsPointerOverUIObject())
        {
            Singleton<GlobalManager>.Instance.gameplayUI.towersMenu.Hide();
            Singleton<GlobalManager>.Instance.gameplayUI.towerUpgrade.Hide();

            if (pressedTower != null)
            {
                pressedTower.SetMoving(false);
            }

            Singleton<GlobalManager>.Instance.cameraZoom.ZoomIn(
                Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraPosition,
                Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraSize);

            Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController()
                .HideTowerSlotSelectors();
            
            Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController()
                .ShowTowerFreeGfx();
        }
    }

    /// <summary>
    /// Starts a drag once a held press on a tower moves farther than towerMoveEpsilon. With epsilon
    /// 5, a pointer 6 pixels from pressPosition starts it. Starting also resets the zoom and hides
    /// the upgrade menu, and HandleTowerMoving takes over from the next frame.
    /// </summary>
    private bool CheckTowerMove()
    {
        if (Input.GetMouseButton(0) && !isMoving && pressedTower != null && pressed &&
            Vector2.Distance(pressPosition, Input.mousePosition) > towerMoveEpsilon)
        {
            isMoving = true;
            
            Singleton<GlobalManager>.Instance.cameraZoom.ZoomIn(
                Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraPosition,
                Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraSize);

            Singleton<GlobalManager>.Instance.gameplayUI.towerUpgrade.Hide();

            return true;
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // Decremented before the gates below, so the window runs out even while input is being
        // ignored.
        if (noTowerTimer > 0)
        {
            noTowerTimer -= Time.deltaTime;
        }

        
        // No input is handled in the None, SelectTower and BuyTower tutorial steps.
        if (Singleton<GlobalManager>.Instance.GetTutorialStep() == TutorialStep.None ||
            Singleton<GlobalManager>.Instance.GetTutorialStep() == TutorialStep.SelectTower ||
            Singleton<GlobalManager>.Instance.GetTutorialStep() == TutorialStep.BuyTower)
            return;

        // Outside WavePlaying, input continues only during a drag or in the TapSnailiens and
        // TapTowerSlot tutorial steps.
        if (Singleton<GlobalManager>.Instance.activeSimulator._simulatorState != SimulatorState.WavePlaying &&
            !isMoving && Singleton<GlobalManager>.Instance.GetTutorialStep() != TutorialStep.TapSnailiens && Singleton<GlobalManager>.Instance.GetTutorialStep() != TutorialStep.TapTowerSlot)
            return;

        // An active drag takes the whole frame, so its release is handled by HandleTowerMoving and
        // not by HandleTouchUp.
        if (isMoving)
        {
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            touchPos = new Vector2(mousePos.x, mousePos.y);
            HandleTowerMoving();
            return;
        }

        if (CheckTowerMove())
        {
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            touchPos = new Vector2(mousePos.x, mousePos.y);
            return;
        }

        // Down and up are tested separately, so a press and release in the same frame runs both
        // handlers, down first.
        if (Input.GetMouseButtonDown(0) && !IsPointerOverUIObject())
        {
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            touchPos = new Vector2(mousePos.x, mousePos.y);
            HandleTouchDown();
        }

        if (Input.GetMouseButtonUp(0))
        {
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            touchPos = new Vector2(mousePos.x, mousePos.y);

            HandleTouchUp();
        }
    }

    /// <summary>
    /// Returns true when the EventSystem raycast at the pointer hits any UI element. The handlers
    /// use this to ignore taps meant for menus.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
