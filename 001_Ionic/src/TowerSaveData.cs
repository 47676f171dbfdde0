/*
 * Serializable state of one placed tower: its slot, type, targeting and range, with BigInteger
 * level, damage, upgrade price and total value.
 */
using System;
using System.Numerics;

[Serializable]
public class TowerSaveData
{
    public int slotId;
    public TowerId id;
    public TargetingMode targeting;
    public EnemyMovementClass selectedTargeting;
    public BigInteger level;
    public BigInteger damage;
    public BigInteger upgradePrice;
    public BigInteger totalValue;
    public float range;
    public uint uId;
}
