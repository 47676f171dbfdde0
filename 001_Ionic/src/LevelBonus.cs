/*
 * One active bonus: its id, template value and formatted description.
 */
using UnityEngine;

public class LevelBonus
{
    public LevelBonusId bonusId;
    public int value;
    public string description;
}
