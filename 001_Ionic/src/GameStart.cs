using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStart : MonoBehaviour
{

    public TextMeshProUGUI loadingText;
    private bool isLoading = false;
    private long target;
    private long currentValue; //int so we don't have a lot of trailing numbers
    private float timer;
    // Start is called before the first frame update
    void Start()
    {
        isLoading = true;
        currentValue = 0;
        timer = 0;
        target = 100;

        StartCoroutine(LoadYourAsyncScene());
    }

    IEnumerator LoadYourAsyncScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("level1");

        // Wait until the asynchronous scene fully loads
        timer = 0;
        while (!asyncLoad.isDone)
        {
            // target follows load progress scaled to 0–100.
            target = (long) (asyncLoad.progress * 100);
            yield return null;
        }
    }

   

    // Update is called once per frame
    void Update()
    {
        // Shows the larger of a 0–99 ramp over five seconds and real progress, so the figure keeps
        // rising while loading stalls. At 2.5 seconds the ramp shows 49. After five seconds the
        // text stops changing.
        if (isLoading && timer < 5)
        {
            
            timer += Time.deltaTime;
            currentValue = (long)Mathf.Lerp(0, 99, timer / 5);
            loadingText.text = "Loading " + Mathf.Max(currentValue, target) + "%";
        }
        
    }
}
