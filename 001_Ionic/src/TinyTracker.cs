/*
 * A tower that hides its missile model and stops turning right after each shot, then restores both
 * after half the fire interval through a named Invoke.
 */
using UnityEngine;

public class TinyTracker : Tower {
    public GameObject missile;
    bool rotate = true;

    protected override void Fire () {
        base.Fire ();
        missile.SetActive (false);
        rotate = false;
        Invoke ("ShowMissile", fireRate / 2);
    }

    void ShowMissile () {
        missile.SetActive (true);
        rotate = true;
    }

    protected override void RotateTower (bool snap = false) {
        if (rotate)
            base.RotateTower (snap);
    }
}
