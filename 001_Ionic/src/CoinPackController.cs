/*
 * Holds the display and price data of one coin pack offer and tints its price by whether the
 * player can afford it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using String = System.String;

public class CoinPackController : MonoBehaviour
{
	public List<GameObject> coinsObjects;
	[SerializeField] [HideInInspector] public TextMeshProUGUI quantityText;
	public TextMeshProUGUI priceText;
	public BigInteger price;
	public int numCoins;
	public CoinsPack pack;

	public void UpdateTextColor()
	{
		// White when rubies are at least price, so an exact balance counts as affordable; red
		// otherwise.
		if (GlobalManager.Instance.GetRubies() >= price)
		{
			priceText.color = Color.white;
		}
		else priceText.color = Color.red;
	}
}
