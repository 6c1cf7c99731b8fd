/// <summary>
/// Four compression levels, Off = 0 rising to High = 3.
/// </summary>
public enum GameEngineVertexAmbientOcclusionMeshCompression
{
    Off,
    Low,
    Medium,
    High
}
