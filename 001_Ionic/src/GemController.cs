/*
 * Drives a pooled gem pickup. Every frame it advances a shine value that wraps from 0 to 1 once
 * per second and writes it to _ShineLocation through a MaterialPropertyBlock, which changes this
 * renderer only, not the shared material. StartMoving plays the jump animation and calls Move by
 * name two seconds later. On arrival the gem returns itself to the pool and reports one gem to the
 * GameManager.
 */
using UnityEngine;

using UnityEngine.UI;

public class GemController : MonoBehaviour
{
    private MaterialPropertyBlock propBlock;
    private Renderer _renderer;
    public Vector3 target;

    private bool moving = false;
    private long reward;
    public ObjectPool pool;
    
    private GameManager gameManager;
    public Animator jumpAnim;
    float percent;

    // Use this for initialization
    void Start()
    {
        _renderer = GetComponentInChildren<Renderer>();

        propBlock = new MaterialPropertyBlock();

        _renderer.GetPropertyBlock(propBlock);

        propBlock.SetFloat("_ShineLocation", percent);

        _renderer.SetPropertyBlock(propBlock);
        
        gameManager = FindObjectOfType<GameManager>();
    }

    void Update()
    {
        percent += Time.deltaTime;

        if (percent > 1)
        {
            percent -= 1;
        }
        
        
        propBlock = new MaterialPropertyBlock();

        _renderer.GetPropertyBlock(propBlock);

        propBlock.SetFloat("_ShineLocation", percent);

        _renderer.SetPropertyBlock(propBlock);
        if (moving)
        {
            // Moves 0.5 units per frame, not per second, so flight speed depends on frame rate.
            transform.position = Vector3.MoveTowards(transform.position, target, 0.5f);


            if (Vector3.Distance(transform.position, target) < 0.1f)
            {
                moving = false;
                pool.ReturnObject(gameObject);
                gameManager.GemCollected(1);
            }
        }
    }

    public void SpawnText(float val)
    {
        
    }

    public void StartMoving()
    {
        jumpAnim.Play("conContainer", jumpAnim.GetLayerIndex("Base Layer"), 0f);
        moving = false;
        Invoke("Move", 2f);
        
    }

    public void Move()
    {
        // Only z is copied, so the gem stays in its own depth plane. The x and y come from
        // whatever last set the public target.
        target.z = transform.position.z;




        moving = true;
        reward = 1;
    }
}
