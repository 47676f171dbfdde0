/// <summary>
/// Serializable switch between headless and rendering modes, with Headless as the zero default.
/// </summary>
[System.Serializable]
public enum SimulatorRenderingState {
    Headless,
    Rendering
}
