/*
 * Drives one race model's look from plain values. Each cosmetic index setter turns on one object
 * of its display set and turns the rest off, the texture setter swaps the base body texture, and
 * the colour setters push shader floats onto materials. Setters store the value they are given, so
 * a getter returns the last request even when nothing matched it. Eye and mouth expressions reset
 * themselves through Invoke unless given a time of 0. The equipment calls show one armor display
 * and pass the weapon's sheathed index to the PlayerModelAnimManager below the model.
 */
using UnityEngine;

/// <summary>
/// A race's model: shows the chosen cosmetic objects and body texture, colours its materials, holds
/// facial expressions and shows equipment displays.
/// </summary>
public class PlayerRaceModel : MonoBehaviour {
    [HideInInspector] public ScriptablePlayerRace _scriptablePlayerRace;
    public float _baseMovementMultiplier = 1.0f;
    public bool _displayBoobs = false;

    [Header("Model Transforms")]
    public Transform _headBoneTransform = null;
    public Transform _armatureTransform = null;

    [Header("Model Meshes")]
    public SkinnedMeshRenderer _baseBodyMesh = null, _faceMesh = null, _armorBodyMesh = null;
    public SkinnedMeshRenderer _baseArmMesh = null, _armorArmMesh = null, _robeSkirtMesh = null;
    public SkinnedMeshRenderer _baseBoobMesh = null, _armorBoobMesh = null;
    public GameObject _robeSkirtObject = null;
    public Texture[] _bodyTextures = new Texture[0];

    [Header("Cosmetic Displays")]
    public GameObject[] _earDisplays = new GameObject[0];
    public GameObject[] _hairDisplays = new GameObject[0];
    public GameObject[] _miscDisplays = new GameObject[0];
    public GameObject[] _tailDisplays = new GameObject[0];
    public int _SetEyeIndex, _SetMouthIndex;

    [Header("Equipment Displays")]
    public EquipDisplayArray _armorDisplay = null;

    [Header("Expressions")]
    public EyeCondition _currentEyeCondition = EyeCondition.Center;
    public MouthCondition _currentMouthCondition = MouthCondition.Closed;
    public bool _eyeConditionIsInfinite = false, _mouthConditionIsInfinite = false;

    private int _earIndex, _hairIndex, _miscIndex, _tailIndex, _textureIndex;
    private ColorAdjustShader_Profile _skinColorProfile;
    private float _hairStyleHue, _miscHue;

    /// <summary>
    /// With two ear displays, setting 1 shows ear_1 and hides ear_0, while 2 or -1 hides both
    /// without error and the getter still returns the value given.
    /// </summary>
    public int _SetEarIndex { get => _earIndex; set => _earIndex = Show_Display(_earDisplays, value); }
    public int _SetHairIndex { get => _hairIndex; set => _hairIndex = Show_Display(_hairDisplays, value); }
    public int _SetMiscIndex { get => _miscIndex; set => _miscIndex = Show_Display(_miscDisplays, value); }
    public int _SetTailIndex { get => _tailIndex; set => _tailIndex = Show_Display(_tailDisplays, value); }

    public int _SetTextureIndex {
        get => _textureIndex;
        // Unlike the display setters, an index outside _bodyTextures throws, and the field has
        // already been updated when it does.
        set { _textureIndex = value; _baseBodyMesh.material.mainTexture = _bodyTextures[value]; }
    }

    public ColorAdjustShader_Profile _setSkinColorProfile {
        get => _skinColorProfile;
        set {
            _skinColorProfile = value;
            // Only the four base skin renderers get the colour, and the armor meshes are left as
            // they are; each of the four must be set, since a null entry throws on .material.
            foreach (Renderer _r in new Renderer[] { _baseBodyMesh, _faceMesh, _baseArmMesh, _baseBoobMesh }) {
                _r.material.SetFloat("_Hue", value._hue);
                _r.material.SetFloat("_Saturation", value._saturation);
                _r.material.SetFloat("_Brightness", value._brightness);
                _r.material.SetFloat("_Contrast", value._contrast);
            }
        }
    }

    public float _setHairStyleHue { get => _hairStyleHue; set => _hairStyleHue = Apply_Hue(_hairDisplays, value); }
    public float _setMiscHue { get => _miscHue; set => _miscHue = Apply_Hue(_miscDisplays, value); }

    // Shows only the chosen object of a display set.
    private int Show_Display(GameObject[] _displays, int _index) {
        for (int i = 0; i < _displays.Length; i++) _displays[i].SetActive(i == _index);
        return _index;
    }

    private float Apply_Hue(GameObject[] _displays, float _hue) {
        // Each display object must carry a Renderer; every display in the set gets the hue,
        // whether it is shown or hidden.
        foreach (GameObject _d in _displays) _d.GetComponent<Renderer>().material.SetFloat("_Hue", _hue);
        return _hue;
    }

    /// <summary>
    /// Holds the expression for _time seconds, then returns to Center; a time of 0 holds it until the
    /// next call.
    /// </summary>
    public void Set_EyeCondition(EyeCondition _condition, float _time) {
        _currentEyeCondition = _condition;
        _eyeConditionIsInfinite = _time == 0;
        // Any pending reset is cancelled first, so a 2 s expression set one second into a 5 s one
        // ends 2 s later rather than when the old timer would have fired; the zero test is exact,
        // so only a time of precisely 0 holds.
        CancelInvoke("Reset_EyeCondition");
        if (!_eyeConditionIsInfinite) Invoke("Reset_EyeCondition", _time);
    }

    public void Set_MouthCondition(MouthCondition _condition, float _time) {
        _currentMouthCondition = _condition;
        _mouthConditionIsInfinite = _time == 0;
        CancelInvoke("Reset_MouthCondition");
        if (!_mouthConditionIsInfinite) Invoke("Reset_MouthCondition", _time);
    }

    private void Reset_EyeCondition() => _currentEyeCondition = EyeCondition.Center;
    private void Reset_MouthCondition() => _currentMouthCondition = MouthCondition.Closed;

    /// <summary>
    /// Only the armor's display index decides which object is shown; an index past the array hides
    /// every armor display.
    /// </summary>
    public void Apply_ArmorDisplay(ScriptableArmor _armor) => Show_Display(_armorDisplay._displayArray, _armor._armorDisplayIndex);

    /// <summary>
    /// GetComponentInChildren also checks this object itself and returns the first match; the call
    /// throws when no PlayerModelAnimManager is found.
    /// </summary>
    public void Apply_WeaponDisplay(ScriptableWeapon _weapon) =>
        GetComponentInChildren<PlayerModelAnimManager>().Show_SheathedWeaponRender(_weapon._scriptableWeaponType._weaponDisplaySheathedIndex);
}
