/*
 * Marks a build spot on the map. On Awake it forces its 2D collider to 0.7 by 0.7. The free-slot
 * and selection markers are loaded from Resources and instantiated as children on first request,
 * then reused while they still exist.
 */
using UnityEngine;

public class TowerSlot : MonoBehaviour
{
    public int id;
    public BoxCollider2D boxCollider;
    public int waveUnlock;
    private GameObject selector;
    private GameObject free;
    private GameObject select;
    private static Vector2 adjustColliderSize = new Vector2(0.7f, 0.7f);

    public void Awake()
    {
        boxCollider.size = adjustColliderSize;
    }

    public GameObject GetFreeGraphics()
    {
        if (free == null)
        {
            free = Instantiate(Resources.Load("freeSlot") as GameObject, transform);
        }

        return free;
    }

    public GameObject GetSelectorGraphics()
    {
        if (select == null)
        {
            select = Instantiate(Resources.Load("selectSlot") as GameObject, transform);
        }

        return select;
    }

    private void OnDrawGizmos()
    {
    }
}
