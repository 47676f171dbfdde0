/*
 * Shows a health fraction by scaling the blood sprite's width and blending its colour from red
 * toward green.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class HealthBarController : MonoBehaviour {

	public SpriteRenderer blood;

	public void SetPercentage (float p)
	{
		p = Mathf.Max(0f, p);
		p = Mathf.Min( p, 1); 

		Vector3 newScale = blood.transform.localScale;
		newScale.x = p;
		blood.transform.localScale = newScale;
		Color color;
		// At or below 0.2 the blend factor is 0, so low health keeps a single colour.
		if (p > 0.2f)
		{
			color = ColorLab.Lerp(Color.red, Color.green, p, ColorLab.LerpMode.RGB);
		}
		else
		{
			color = ColorLab.Lerp(Color.red, Color.green, 0f, ColorLab.LerpMode.RGB);
		}
		blood.color = color;

	}
}
