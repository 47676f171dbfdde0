/*
 * Plays an explosion animation on this object's Animator. Enabling applies the configured playback
 * speed, Reset restarts the clip from its beginning, and ReturnToPool only raises OnExploded for
 * its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class ExplosionController : MonoBehaviour 
{
	public UnityEvent OnExploded;
	public float speed;
	
	void Start () 
	{
        
    }
    
    private void OnEnable()
    {
        GetComponent<Animator>().speed = speed;
    }
    
    public void Reset()
    {
        GetComponent<Animator>().Play("explosion", GetComponent<Animator>().GetLayerIndex("Base Layer"), 0f);
    }
    
    public void ReturnToPool()
    {
        OnExploded.Invoke();
    }
}
