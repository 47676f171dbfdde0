/// <summary>
/// Holds a shared z depth for text placed on the map.
/// </summary>
public class DepthConstants
{
    public const float mapTextZ = -2.0f;
}
