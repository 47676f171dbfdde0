/*
 * Holds the skill controllers that DownloadPlayerData reloads after a cloud restore.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillsController : MonoBehaviour
{
	public List<SkillController> skills;	
}
