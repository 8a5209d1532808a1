/// <summary>
/// Four colour adjustment values that PlayerRaceModel writes into skin shaders.
/// </summary>
[System.Serializable]
public struct ColorAdjustShader_Profile {
    public float _hue;
    public float _saturation;
    public float _brightness;
    public float _contrast;
}
