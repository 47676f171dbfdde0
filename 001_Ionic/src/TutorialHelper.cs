/*
 * Holds four scene GameObject references for tutorial use as public fields, with no behavior of
 * its own.
 */
using UnityEngine;

public class TutorialHelper : MonoBehaviour
{
	public GameObject tutorialTrigger;

	public GameObject mask;

	public GameObject maskTower;

	public GameObject goldmineArrow;
}
