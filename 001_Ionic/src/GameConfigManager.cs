/*
 * Singleton exposing the constant tower sell percentage of 50.
 */
using UnityEngine;

public class GameConfigManager : Singleton<GameConfigManager> {

	const long towerSellPercentage = 50;

	public long GetTowerSellPercentage () {
		return towerSellPercentage;
	}
}
