/// <summary>
/// Simulator phases: tutorial, paused, and a wave that is playing, completed or failed.
/// </summary>
public enum SimulatorState {
    Tutorial,
    Paused,
    WavePlaying,
    WaveCompleted,
    WaveFailed,
}
