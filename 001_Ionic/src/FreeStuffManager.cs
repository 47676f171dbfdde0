/*
 * Keeps a list of FreeStuff entries and runs its availability check once on start.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeStuffManager : MonoBehaviour
{
	public List<FreeStuff> freeStuff;

	void Start () 
	{
		CheckAvailable();	
	}

	void Update () 
	{
	}
    
    private void CheckAvailable()
	{
	}
}
