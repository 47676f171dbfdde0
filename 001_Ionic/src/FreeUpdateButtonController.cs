/*
 * Empty Unity component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class FreeUpdateButtonController : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
       
    }
}
