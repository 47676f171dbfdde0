/*
 * Serializable plain data for one tower slot: a 2D position plus two integer fields.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerSlotData
{
	public Vector2 position;

	public int id;

	public int waveUnlock;
}
