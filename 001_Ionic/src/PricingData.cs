/*
 * Maps tower ids to base prices stored as decimal strings. The price property parses its string
 * into a BigInteger on every read.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

[Serializable]
public struct TowerBasePrice
{
    public TowerId id;
    public string priceValue;
    public BigInteger price { get => BigInteger.Parse(priceValue); }
}

[CreateAssetMenu(fileName = "PricingData", menuName = "Gameplay/Pricing Data", order = 1)]
public class PricingData : ScriptableObject
{

    public List<TowerBasePrice> towerPrices;

    public BigInteger GetPriceOfTower(TowerId id)
    {
        for (int i = 0; i < towerPrices.Count; ++i)
        {
            if (towerPrices[i].id == id) return towerPrices[i].price;
        }
        // A tower with no entry gets -1 instead of a price.
        return -1;
    }
}
