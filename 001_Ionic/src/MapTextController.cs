using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Floating text on the map: it rises for defaultDuration seconds and then returns to its pool.
/// </summary>
public class MapTextController : MonoBehaviour
{
    public TextMeshPro txt;
    public ObjectPool pool;
    public const float defaultDuration = 2f;

    public void Init(ObjectPool p, string text)
    {
        pool = p;
        txt.text = text;
        transform.DOMove(transform.position + new Vector3(0f, 1f, 0f), defaultDuration).OnComplete(ReturnToPool);
    }

    public void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }
}
