/*
 * Drives a DoozyUI free-upgrade button whose cooldown start is saved in PlayerPrefs under
 * upgradeName. While the cooldown runs, Update re-checks every frame, draining a fill image and
 * showing the time left. When the cooldown ends, the button becomes interactable and the element
 * is shown again. Show acts only while the global state is MENU.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;

using DoozyUI;

public class FreeUpgradeButtonController : MonoBehaviour 
{
    public string upgradeName;
	public long upgradeTimeout;
	public TextMeshProUGUI timerText;
	public Image fillUpBackground;
	public UnityEvent OnConsume;

	private GlobalManager globalManager;
	private bool available = false;
    private UIElement uiElement;
    private Button button;

	// Use this for initialization
	void Start () 
	{
		globalManager = FindObjectOfType<GlobalManager>();
        uiElement = GetComponent<UIElement>();
		button = GetComponentInChildren<Button>();
        CheckAvailable();
        
        Show();
	}

	// Update is called once per frame
	void Update () 
	{
		if(!available)
		{
			CheckAvailable();
		}
	}

	private void CheckAvailable()
	{
		bool prevAvailable = available;
		string savedTime = PlayerPrefs.GetString(upgradeName, string.Empty);
		if(savedTime != string.Empty)
		{
			DateTime time = DateTime.Parse(savedTime);
            TimeSpan deltaTime = DateTime.Now - time;
			bool cooldownOver = deltaTime.TotalSeconds > upgradeTimeout;

			if(cooldownOver)
			{	
				available = true;
			}
			else{
				available = false;
                
                // The fill drains as time passes; for example, a 600 s timeout with 150 s elapsed
                // gives 0.75.
                fillUpBackground.fillAmount = Mathf.Max(0, 1f - (float)deltaTime.TotalSeconds / upgradeTimeout);
                
                TimeSpan timeRemaining = time.AddSeconds(upgradeTimeout) - DateTime.Now;

				//2h15m, 12m31s... etc
				if(timeRemaining.Hours >= 1)
				{
					timerText.text = timeRemaining.Hours.ToString()+"h"+timeRemaining.Minutes.ToString()+"m";
				}
				else{
					timerText.text = timeRemaining.Minutes.ToString()+"m"+timeRemaining.Seconds.ToString()+"s";
				}
			}	
		}
		else{
			available = true;
		}

        if(available)
		{
			timerText.text = string.Empty;
            fillUpBackground.fillAmount = 0;
		}

		// Show fires on the check in which the cooldown ends, or on the first check if no cooldown
		// is running.
		if(!prevAvailable && available)
		{
			Show();
		}

        button.interactable = available;
	}

	public void Consume()
	{
		available = false;
		// This saved string is what CheckAvailable parses to measure the cooldown.
		PlayerPrefs.SetString(upgradeName, DateTime.Now.ToString());

		OnConsume.Invoke();
		Hide();
	}

	public void Show()
	{
		if(globalManager.globalState == GlobalManager.GlobalState.MENU)
		{
		    uiElement.Show(false);
		    
            // During a cooldown the element is shown briefly and hidden again after two seconds.
            if(!available)
            {
			    uiElement.AutoHide(true, 2.0f);   
            }
        }
	}

	public void Hide(bool force=false)
	{
	    uiElement.Hide(force);
	}
}
