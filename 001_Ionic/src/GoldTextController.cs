/*
 * The same pooled floating label as the gem text, but for coin amounts. It takes a BigInteger, so
 * large values are formatted without truncation. Init caches the TextMeshPro child once and
 * replays "test" from the Base Layer.
 */
using UnityEngine;
using System.Numerics;
using TMPro;

public class GoldTextController : MonoBehaviour
{

    public ObjectPool pool;
    private TextMeshPro text;
    // Use this for initialization
    void Start()
    {
        GetComponentInChildren<MeshRenderer>().sortingLayerName = "enemies";
        GetComponentInChildren<MeshRenderer>().sortingOrder = 10;
        
    }

    public void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void Init(ObjectPool p, BigInteger val)
    {
        pool = p;
        if (text == null)
        {
            text = GetComponentInChildren<TextMeshPro>();
        }

        text.text =  "+" + Utils.GetFormattedCost(val) ;

        GetComponent<Animator>().Play("test", GetComponent<Animator>().GetLayerIndex("Base Layer"));
    }
}
