using UnityEngine;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlayerVisual : NetworkBehaviour
{
    //Shader Properties
    private PlayerSound _pSound = null;
    /// <summary>
    /// Shader property IDs are looked up once and shared by all instances.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    [Header("Player Visual Parameters")]
    [SyncVar]
    public string _raceTag = string.Empty;
    [SyncVar]
    public int _eyeID = 0;
    [SyncVar]
    public int _mouthID = 0;
    [SyncVar]
    public int _hairStyleID = 0;
    [SyncVar]
    public int _earID = 0;
    [SyncVar]
    public int _tailID = 0;
    [SyncVar]
    public int _miscID = 0;
    [SyncVar]
    public bool _displayBoobs = false;
    [SyncVar]
    public float _headWidth = 1.0f;
    [SyncVar]
    public float _muzzleWeight = 0.0f;
    [SyncVar]
    public float _heightWeight = 1.0f;
    [SyncVar]
    public float _widthWeight = 1.0f;
    [SyncVar]
    public float _torsoWeight = 0.0f;
    [SyncVar]
    public float _armWeight = 0.0f;
    [SyncVar]
    public float _boobWeight = 0.0f;
    [SyncVar]
    public float _bellyWeight = 0.0f;
    [SyncVar]
    public float _bottomWeight = 0.0f;
    [SyncVar]
    public float _bodyColorHue = 0.0f;
    [SyncVar]
    public float _bodyColorBrightness = 0.0f;
    [SyncVar]
    public float _bodyColorContrast = 0.0f;
    [SyncVar]
    public float _bodyColorSaturation = 0.0f;
    [SyncVar]
    public float _hairStyleHue = 0.0f;
    [SyncVar]
    public float _miscHue = 0.0f;
    [SyncVar]
    [Space]
    public int _textureID = 0;

    [Header("Player Model")]
    [SerializeField]
    private Transform _raceModelContainer = null;
    public RotateObject _raceModelRotater = null;
    public bool _preventRotationLerp = false;
    [HideInInspector]
    public GameObject _raceModelObject = null;
    [HideInInspector]
    public PlayerRaceModel _playerRaceModel = null;
    [HideInInspector]
    public RenderModify _raceModelRenderMod = null;

    [Header("Player Animator")]
    public Animator _visualAnimator = null;
    [HideInInspector]
    public bool _isIdleAnim = true;
    public float _movementAnimSpeedMod = 0.0f;

    [Header("Effects")]
    [SerializeField]
    private ParticleSystem _teleportEffect = null;
    public ParticleSystem _dashEffect = null, _levelupEffect = null, _hurtCloudEffect = null, _knockbackCloudEffect = null, _waterEnterEffect = null, _waterExitEffect = null;
    public ParticleSystem[] _footStepEffects = null;

    //Character Appearance
    public PlayerAppearance_Profile _playerAppearanceProfile = null;
    #region Network

    /// <summary>
    /// Plays the crossfade on the server, then relays it to every client.
    /// </summary>
    [Command]
    public void Cmd_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        //Do not execute on server if there is no animator
        if (!_visualAnimator) return;

        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc]
    public void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        //Do not execute on clients if there is no animator
        if (!_visualAnimator) return;

        // Only base-layer crossfades change the movement flag; any animation other than "Idle"
        // counts as moving.
        if (_animLayer == 0)
            _visualAnimator.SetBool("_inMovement", _animName != "Idle");

        // Before playing on a higher layer, the base layer is snapped to "Idle" when the player is
        // not moving, so the layered clip plays over a known pose.
        if (_animLayer != 0)
            if (!_visualAnimator.GetBool("_inMovement"))
                _visualAnimator.CrossFade("Idle", 0.0f, 0);

        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    [Command]
    public void Cmd_SetPlaybackSpeed(float _value)
    {
        //Do not execute on server if there is no animator
        if (!_visualAnimator) return;

        Rpc_SetPlaybackSpeed(_value);
    }

    [ClientRpc]
    private void Rpc_SetPlaybackSpeed(float _value)
    {
        //Do not execute on clients if there is no animator
        if (!_visualAnimator) return;

        _visualAnimator.speed = _value;
    }

    [ClientRpc]
    public void Rpc_RandomSpinPlayerModel(float _value)
    {
        float _angleX = UnityEngine.Random.Range(-_value, _value);
        float _angleY = UnityEngine.Random.Range(-_value, _value);
        float _angleZ = UnityEngine.Random.Range(-_value, _value);
        _raceModelRotater.Alter_RotationValues(new Vector3(_angleX, _angleY, _angleZ));
    }

    [ClientRpc]
    public void Rpc_ResetSpinPlayerModel()
    {
        // Clears the spin, snaps the rotation back to identity, then clears the spin again, so no
        // rotation applied in between survives.
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
    }

    [ClientRpc]
    public void Rpc_PreventRotationLerp(float _time)
    {
        // Turns off the per-frame rotation lerp in Apply_NetworkedCharacterDisplay until the timer
        // ends.
        _preventRotationLerp = true;
        StopCoroutine("PreventRotationLerp_Reset");
        StartCoroutine("PreventRotationLerp_Reset", _time);
    }

    /// <summary>
    /// Clears the flag after _time seconds.
    /// </summary>
    private IEnumerator PreventRotationLerp_Reset(float _time)
    {
        yield return new WaitForSeconds(_time);
        _preventRotationLerp = false;
    }

    #endregion
    #region Start Functions

    private void Awake() => _pSound = GetComponent<PlayerSound>();

    private void Start()
    {
        //Check if there is a model Object
        if (!_raceModelObject) Init_CheckRaceTag();
    }

    private void Init_CheckRaceTag() => StartCoroutine(Locate_RaceTag());

    /// <summary>
    /// Waits one frame so the SyncVars can arrive, then polls each frame until a race tag is set.
    /// It bails out if a model was created in the meantime, so the model is never spawned twice.
    /// </summary>
    private IEnumerator Locate_RaceTag()
    {
        //delay so syncvars can update
        yield return null;
        while (_raceTag == string.Empty) yield return null;

        //Do not execute this function if there is already a race model object
        if (_raceModelObject) yield break;

        //Find Race 
        ScriptablePlayerRace _findRace = GameManager._current.LocateRace(_raceTag);

        //Do not continue if nothing is found
        if (_findRace)
        {
            //Spawn client model
            _findRace.Spawn_RaceModel(this);
            // The lookups below search inside the spawned model, so they depend on Spawn_RaceModel
            // having filled in _raceModelObject.
            _raceModelObject.transform.SetParent(_raceModelContainer);
            _raceModelRenderMod = _raceModelObject.GetComponentInChildren<RenderModify>();
            _visualAnimator = _raceModelObject.GetComponentInChildren<Animator>();
            _playerRaceModel = _raceModelObject.GetComponent<PlayerRaceModel>();
            _raceModelObject.transform.localPosition = Vector3.zero;
            // The model is zeroed inside the container and takes the world rotation of the player,
            // so it starts aligned with this object.
            _raceModelObject.transform.rotation = transform.rotation;

            //Disable Robe skirt
            _playerRaceModel._robeSkirtObject.SetActive(false);

            //model animator component
            PlayerModelAnimManager _pAnimManager = _playerRaceModel.GetComponentInChildren<PlayerModelAnimManager>();
            // The model's animation manager gets references back to this player's components, so
            // events raised by the model reach its combat, sound and visual scripts.
            _pAnimManager._player = GetComponent<Player>();
            _pAnimManager._pCombat = GetComponent<PlayerCombat>();
            _pAnimManager._pSound = GetComponent<PlayerSound>();
            _pAnimManager._pVisual = this;

            //Render Model
            RenderPlayerModel(false);

            //refresh audio sources
            _pSound.ReCache_AudioSources();
        }

        //delay before applying equips locally
        if (isClient)
        {
            // Waits 0.2 seconds before reading the equipment list, so the synced equipment has
            // time to arrive before the displays are built.
            yield return new WaitForSeconds(0.2f);

            //list of equipment cache
            List<EquipData> _equipsCache = GetComponent<PlayerEquipment>()._equips;

            //loop through stored equipments
            foreach (EquipData _eq in _equipsCache)
            {
                //First condition, equipment is not null, continue
                if (_eq._scriptableEquip != null)
                {
                    //Check if its an armor
                    if (_eq._scriptableEquip.GetType() == typeof(ScriptableArmor))
                    {
                        ScriptableArmor _sArmor = (ScriptableArmor)_eq._scriptableEquip;
                        //Set up armor component container
                        _playerRaceModel.Apply_ArmorDisplay(_sArmor);
                    }

                    //Check if its a weapon
                    if (_eq._scriptableEquip.GetType() == typeof(ScriptableWeapon))
                    {
                        ScriptableWeapon _sWeapon = (ScriptableWeapon)_eq._scriptableEquip;
                        //Set up weapon display
                        _playerRaceModel.Apply_WeaponDisplay(_sWeapon);
                    }
                }//equipment null check ends
            }//loop end
        }//isClient condition end
    }

    #endregion
    #region Update Functions

    private void Update()
    {
        Apply_NetworkedCharacterDisplay();
        HostFunction_CullOutOfScenePeers();
    }

    /// <summary>
    /// Runs where isServer is true and a main player exists, on peers other than the local player.
    /// It hides peers whose scene differs from the main player's scene and shows them again when
    /// the scenes match.
    /// </summary>
    private void HostFunction_CullOutOfScenePeers()
    {
        //Function is meant for server within ongoing events only
        if (!Player._mainPlayer) return;

        //Do not predict presence if models are not initialized
        if (!_raceModelContainer) return;

        //Do not execute if this is the local player
        if (isLocalPlayer) return;

        //Execute if this is on server
        if (isServer)
        {
            //Condition that disables renders if the host is on a different scene
            if (gameObject.scene != Player._mainPlayer.gameObject.scene)
                Emit_RenderDisplay(false);

            //Condition that enables renders if the host is on the same scene
            if (gameObject.scene == Player._mainPlayer.gameObject.scene)
                Emit_RenderDisplay(true);
        }
    }

    /// <summary>
    /// Runs every frame and copies all SyncVars onto the model, so appearance changes show up
    /// without any SyncVar hooks. Nothing happens until a race model exists.
    /// </summary>
    private void Apply_NetworkedCharacterDisplay()
    {
        //Do not execute this, if there is no loaded model
        if (!_playerRaceModel) return;

        //Do not execute lerp when blocked by specific state
        if(!_preventRotationLerp)
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.Lerp(_raceModelRotater.gameObject.transform.localRotation, Quaternion.identity, 18.5f * Time.deltaTime);

        //Set animations speed
        _visualAnimator.SetFloat("_movAnimSpd", _playerRaceModel._baseMovementMultiplier + _movementAnimSpeedMod);

        //Model Display changes
        _playerRaceModel._SetTextureIndex = _textureID;
        _playerRaceModel._displayBoobs = _displayBoobs;

        //Set blendshape weights
        _playerRaceModel._headBoneTransform.localScale = new Vector3(_headWidth, 1.0f, 1.0f);
        // Width scales the armature on X and height on Y; Z is always 1.
        _playerRaceModel._armatureTransform.localScale = new Vector3(_widthWeight, _heightWeight, 1.0f);
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(1, _bottomWeight);
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
        // Muzzle weight goes to shape 3 on the body meshes but shape 1 on the face mesh. The
        // indexes depend on each mesh's blend-shape order.
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);
        _playerRaceModel._faceMesh.SetBlendShapeWeight(1, _muzzleWeight);
        // Armour meshes get the same weights as the base meshes, so worn gear follows the body
        // shape.
        _playerRaceModel._armorBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
        _playerRaceModel._armorBodyMesh.SetBlendShapeWeight(1, _bottomWeight);
        _playerRaceModel._armorBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
        _playerRaceModel._armorBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);
        _playerRaceModel._baseArmMesh.SetBlendShapeWeight(0, _armWeight);
        _playerRaceModel._armorArmMesh.SetBlendShapeWeight(0, _armWeight);
        _playerRaceModel._robeSkirtMesh.SetBlendShapeWeight(0, _bottomWeight);
        _playerRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _boobWeight);
        _playerRaceModel._armorBoobMesh.SetBlendShapeWeight(0, _boobWeight);

        //Set cosmetic items
        _playerRaceModel._SetEarIndex = _earID;
        _playerRaceModel._SetHairIndex = _hairStyleID;
        _playerRaceModel._SetMiscIndex = _miscID;
        _playerRaceModel._SetEyeIndex = _eyeID;
        _playerRaceModel._SetMouthIndex = _mouthID;
        _playerRaceModel._SetTailIndex = _tailID;

        //Body color profile
        ColorAdjustShader_Profile _skinColorProfile = new ColorAdjustShader_Profile
        {
            _hue = _bodyColorHue,
            _brightness = _bodyColorBrightness,
            _contrast = _bodyColorContrast,
            _saturation = _bodyColorSaturation
        };
        _playerRaceModel._setSkinColorProfile = _skinColorProfile;

        //Set hairstyle hue
        _playerRaceModel._setHairStyleHue = _hairStyleHue;
        _playerRaceModel._setMiscHue = _miscHue;

        //copy values to the scriptable object
        ApplyOnProfile(_skinColorProfile);
    }

    /// <summary>
    /// Only the local player writes its current look into the appearance profile. Other players'
    /// SyncVars never overwrite it.
    /// </summary>
    private void ApplyOnProfile(ColorAdjustShader_Profile _skinColorProfile)
    {
        //Do not apply to this profile on non-local players
        if (!isLocalPlayer) return;

        _playerAppearanceProfile._setRaceTag = _raceTag;
        _playerAppearanceProfile._setTexture = _textureID;
        _playerAppearanceProfile._setEye = _eyeID;
        _playerAppearanceProfile._setMouth = _mouthID;
        _playerAppearanceProfile._setEar = _earID;
        _playerAppearanceProfile._setMisc = _miscID;
        _playerAppearanceProfile._setTail = _tailID;
        _playerAppearanceProfile._setHairStyle = _hairStyleID;
        _playerAppearanceProfile._displayBoobs = _displayBoobs;

        _playerAppearanceProfile._headWidth = _headWidth;
        _playerAppearanceProfile._muzzleWeight = _muzzleWeight;
        _playerAppearanceProfile._heightWeight = _heightWeight;
        _playerAppearanceProfile._widthWeight = _widthWeight;
        _playerAppearanceProfile._torsoWeight = _torsoWeight;
        _playerAppearanceProfile._armWeight = _armWeight;
        _playerAppearanceProfile._bellyWeight = _bellyWeight;
        _playerAppearanceProfile._boobWeight = _boobWeight;
        _playerAppearanceProfile._bottomWeight = _bottomWeight;

        _playerAppearanceProfile._hairStyleHue = _hairStyleHue;

        // The voice pitch comes from PlayerSound, not from a SyncVar.
        _playerAppearanceProfile._voicePitch = _pSound._voicePitch;

        _playerAppearanceProfile._setSkinColorProfile = _skinColorProfile;
    }

    #endregion

    /// <summary>
    /// _index must be a valid index into _footStepEffects.
    /// </summary>
    public void Play_FootstepEffect(int _index) => _footStepEffects[_index].Play();
    public void Local_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        //Do not execute if there is no animator
        if (!_visualAnimator) return;

        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    /// <summary>
    /// Adds to the modifier rather than setting it, so every change has to be undone with the
    /// opposite value to return to the base speed.
    /// </summary>
    public void Change_MovAnimSpeed(float _value) => _movementAnimSpeedMod += _value;

    /// <summary>
    /// Client-side only. It does nothing until a model exists and its RenderModify has found
    /// skinned renderers.
    /// </summary>
    public void RenderPlayerModel(bool _isVisible)
    {
        //Execute only on clients
        if (!isClient) return;

        //Do not show up if there is nothing to show up
        if (!_playerRaceModel) return;

        //Null check
        if (_raceModelRenderMod._skinnedObjRenders.Length == 0) return;

        //Stealth Condition, delay show up
        if (GetComponent<PlayerCombat>()._currentSheathCondition == WeaponSheathCondition.Sheathed)
        {
            StartCoroutine(Delay_ShowRenders(_isVisible));
            return;
        }

        //Emit display changes
        Emit_RenderDisplay(_isVisible);

        //Show up effects
        _teleportEffect.Play();
    }

    private IEnumerator Delay_ShowRenders(bool _isVisible)
    {
        yield return new WaitForSeconds(0.2f);
        //Emit display changes
        Emit_RenderDisplay(_isVisible);

        //Show up effects
        _teleportEffect.Play();
    }

    /// <summary>
    /// Hiding works by moving every object under the model container to the "Cull Object Render"
    /// layer, and showing moves them back to "Default". The renderers themselves stay enabled.
    /// </summary>
    private void Emit_RenderDisplay(bool _isVisible)
    {
        if (!_playerRaceModel) return;

        //Null check
        if (!_raceModelRenderMod) return;

        // Renderers are looked up again on every call, so parts added since the last call are
        // included.
        _raceModelRenderMod.FindRenders();

        //false condition
        if (!_isVisible)
        {
            Transform[] _cTransforms = _raceModelContainer.gameObject.GetComponentsInChildren<Transform>();

            //Loop through all child objects
            foreach (Transform _cT in _cTransforms)
                _cT.gameObject.layer = LayerMask.NameToLayer("Cull Object Render");
        }

        //true condition
        else
        {
            Transform[] _cTransforms = _raceModelContainer.gameObject.GetComponentsInChildren<Transform>();

            //Loop through all child objects
            foreach (Transform _cT in _cTransforms)
                _cT.gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }
}
