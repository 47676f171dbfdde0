/*
 * Serializable record of which level bonus is saved, stored by its id.
 */
using System;

[Serializable]
public class BonusSaveData
{
    public LevelBonusId id;
}
