/*
 * Asset holding a player's chosen look: cosmetic indices, body weights, hair hue, voice pitch and
 * skin colour. Head width, height, width and voice pitch default to 1.0, and the other numbers
 * default to 0. AtlyssNetworkManager copies these values onto PlayerVisual when a player joins.
 */
using UnityEngine;

/// <summary>
/// The player's look, as PlayerVisual.ApplyOnProfile writes it.
/// </summary>
[CreateAssetMenu(fileName = "appearanceProfile_", menuName = "ScriptableObjects/Profile/Appearance")]
public class PlayerAppearance_Profile : ScriptableObject {
    public string _setRaceTag = string.Empty;
    public int _setTexture, _setEye, _setMouth, _setEar, _setMisc, _setTail, _setHairStyle;
    public bool _displayBoobs;

    public float _headWidth = 1.0f, _muzzleWeight, _heightWeight = 1.0f, _widthWeight = 1.0f;
    public float _torsoWeight, _armWeight, _bellyWeight, _boobWeight, _bottomWeight;

    public float _hairStyleHue;
    public float _voicePitch = 1.0f;
    public ColorAdjustShader_Profile _setSkinColorProfile;
}
