/*
 * Debug actions on the simulator: restarting the current wave, jumping to the next one, or raising
 * gameplay speed and displaying the new value.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{
	public void RestartWave()
	{
		simulator.StartWave(simulator.CurrentWave);
	}

	public void IncreaseSpeed()
	{
		float speed = simulator.IncreaseGameplaySpeed();
		debugUI.SetSpeed(speed);
	}

	public void NextWave()
	{
		simulator.StartWave(simulator.CurrentWave + 1);
	}

	public GameplaySimulator simulator;

	public DebugUI debugUI;
}
