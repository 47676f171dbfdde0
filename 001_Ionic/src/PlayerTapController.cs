using System.Collections.Generic;
using UnityEngine;

public class PlayerTapController : MonoBehaviour
{
    public List<GameObject> tapImages;
    private int index = 0;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowTap()
    {
    }
}
