/*
 * Reads the saved music and sound flags from PlayerPrefs and sets both toggles. Only a stored 1
 * counts as on, so a missing key, read as 0, shows as off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
	public CustomToggleController musicToggle;
	public CustomToggleController soundsToggle;

	public void Init()
	{
		var music = PlayerPrefs.GetInt("musicOn");
		var sounds = PlayerPrefs.GetInt("soundsOn");
		bool musicOn = music == 1;
		bool soundsOn = sounds == 1;

		musicToggle.Toggle(true, musicOn);
		soundsToggle.Toggle(true, soundsOn);
	}	
}
