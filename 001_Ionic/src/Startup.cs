/*
 * Loads the MainMenu scene as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadScene("MainMenu");
    }

    void Update()
    {
    }
}
