/*
 * Animates a shine across the tile's material: while glowing, each frame sets _ShineLocation to
 * the elapsed fraction of a one-second cycle and wraps it back to zero once the cycle passes.
 */
using UnityEngine;

public class TowerTileController : MonoBehaviour
{
    bool glowing = false;
    float glowTimer = 0;
    const float glowDuration = 1;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (glowing)
        {
            GetComponent<Renderer>().material.SetFloat("_ShineLocation", glowTimer / glowDuration);
            glowTimer += Time.deltaTime;

            if (glowTimer > glowDuration)
            {
                glowTimer = 0;
            }
        }
    }

    /// <summary>
    /// Resets the timer and the shader value, so switching the glow on or off restarts the shine at
    /// position 0.
    /// </summary>
    public void SetGlowing(bool g)
    {
        glowing = g;
        glowTimer = 0;
        GetComponent<Renderer>().material.SetFloat("_ShineLocation", 0);
    }
}
