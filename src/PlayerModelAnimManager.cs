/*
 * Shows and hides weapon, sheath and shield meshes, toggles melee hitboxes, spins the model and
 * plays sounds and effects, mostly by forwarding to the player's combat, visual, sound and
 * race-model components. Awake finds the race model in the parents. Start then picks the sheathed
 * dagger that suits the body shape and registers every weapon and shield renderer with the parent
 * RenderModify. One melee hitbox timer runs at a time, and when it ends it clears both hitboxes
 * and the random-rotation flag that Set_ZRotation relies on. Sound hooks do nothing while the
 * player is missing or buffering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerModelAnimManager : MonoBehaviour {
    [HideInInspector] public Player _player;
    [HideInInspector] public PlayerCombat _pCombat;
    [HideInInspector] public PlayerVisual _pVisual;
    [HideInInspector] public PlayerSound _pSound;

    /// <summary>
    /// Found in the parents during Awake, so it is ready before Start and before any public hook
    /// runs.
    /// </summary>
    PlayerRaceModel _raceModel;

    [Header("Weapon Display")]
    public MeshRenderer[] _sheathedWeaponRenders;
    public MeshRenderer[] _unsheathedWeaponRenders;
    public GameObject _sheathedDagger_skinny;
    public GameObject _sheathedDagger_med;
    public GameObject _sheathedDagger_fat;

    [Header("Shield Display")]
    public MeshRenderer _sheathedShieldRender;
    public MeshRenderer _unsheathedShieldRender;

    [Header("Magic Weapon Charge Effect")]
    public ParticleSystem[] _scepterChargeEffects = new ParticleSystem[2];

    /// <summary>
    /// Set by Set_ZRotation and cleared only by Init_ResetAllHitboxes, so the model gets at most
    /// one random tilt per hitbox window.
    /// </summary>
    bool _isRandomRotated = false;

    void Awake() {
        _raceModel = GetComponentInParent<PlayerRaceModel>();
    }

    void Start() {
        Init_LightMeleeVisualSetting();
        // Must follow Init_LightMeleeVisualSetting, so the dagger renderer chosen for slot 0 is
        // the one that gets registered and hidden.
        Apply_WeaponMeshesToRenderModifier();
    }

    public void Set_TailMovementCondition() {
        if (_raceModel._tailDisplays[_raceModel._SetTailIndex].transform.parent.gameObject == null) { return; }
        _raceModel._tailDisplays[_raceModel._SetTailIndex].GetComponentInParent<Animator>().CrossFade("Move", 0.5f);
    }

    void Init_LightMeleeVisualSetting() {
        _sheathedDagger_skinny.SetActive(false);
        _sheathedDagger_med.SetActive(false);
        _sheathedDagger_fat.SetActive(false);

        if (!_pVisual) { return; }

        // Thresholds on bottom weight: -30 picks skinny, 40 picks medium, 120 picks fat. At
        // exactly 90.0 no branch runs, so slot 0 keeps its Inspector renderer.
        if (_pVisual._bottomWeight <= -20.0f) {
            _sheathedDagger_med.SetActive(false);
            _sheathedDagger_fat.SetActive(false);
            _sheathedWeaponRenders[0] = _sheathedDagger_skinny.GetComponent<MeshRenderer>();
        }
        if (_pVisual._bottomWeight > -20.0f && _pVisual._bottomWeight < 90.0f) {
            _sheathedDagger_skinny.SetActive(false);
            _sheathedDagger_fat.SetActive(false);
            _sheathedWeaponRenders[0] = _sheathedDagger_med.GetComponent<MeshRenderer>();
        }
        if (_pVisual._bottomWeight > 90.0f) {
            _sheathedDagger_skinny.SetActive(false);
            _sheathedDagger_med.SetActive(false);
            _sheathedWeaponRenders[0] = _sheathedDagger_fat.GetComponent<MeshRenderer>();
        }
    }

    void Apply_WeaponMeshesToRenderModifier() {
        RenderModify renderModify = GetComponentInParent<RenderModify>();

        // Each renderer goes into RenderModify's dynamic list and starts hidden until a Show_ call
        // activates it. Both shield renderers are registered but left as they are.
        foreach (MeshRenderer m in _sheathedWeaponRenders) {
            renderModify._dynamicObjRenders.Add(m);
            m.gameObject.SetActive(false);
        }

        foreach (MeshRenderer m in _unsheathedWeaponRenders) {
            renderModify._dynamicObjRenders.Add(m);
            m.gameObject.SetActive(false);
        }

        renderModify._dynamicObjRenders.Add(_sheathedShieldRender);
        renderModify._dynamicObjRenders.Add(_unsheathedShieldRender);
    }

    #region Sheathed Weapon Renders
    public void Show_SheathedWeaponRender(int _index) {
        // Hides every sheathed mesh first, so at most one is visible; an index outside the array
        // throws after the others are already hidden.
        foreach (MeshRenderer mr in _sheathedWeaponRenders) { mr.gameObject.SetActive(false); }
        _sheathedWeaponRenders[_index].gameObject.SetActive(true);
    }

    public void Hide_SheathedWeaponRenders() {
        foreach (MeshRenderer mr in _sheathedWeaponRenders) { mr.gameObject.SetActive(false); }
    }
    #endregion

    #region Unsheathed Weapon Renders
    public void Show_UnsheathedWeaponRender(int _index) {
        // Same pattern as the sheathed set: hide all, then show the one at the given index.
        foreach (MeshRenderer mr in _unsheathedWeaponRenders) { mr.gameObject.SetActive(false); }
        _unsheathedWeaponRenders[_index].gameObject.SetActive(true);
    }

    public void Hide_UnsheathedWeaponRenders() {
        foreach (MeshRenderer mr in _unsheathedWeaponRenders) { mr.gameObject.SetActive(false); }
    }
    #endregion

    #region Ranged Weapon Attack
    public void Init_RangedWeaponAttack(int _swingState) {
        _pCombat.Init_ShootProjectile(_swingState);
    }
    #endregion

    #region Melee
    public void Init_HitboxCollider() {
        _pCombat._meleeHitBox.enabled = true;
        // Stopping by name before starting restarts the timer, so each call gives a full
        // _hitboxTime window measured from the latest call.
        StopCoroutine("Reset_Hitboxes");
        StartCoroutine("Reset_Hitboxes");
    }

    public void Init_JumpHitboxCollider() {
        // The air-attack sound plays only when the jump hitbox turns on, not on repeat calls. The
        // angry eyes and the air-attack flag are set on every call.
        if (!_pCombat._meleeJumpHitBox.enabled) {
            _pCombat._meleeJumpHitBox.enabled = true;
            _pSound._aSrcGeneral.PlayOneShot(_pSound._airAttackInitSound, 0.45f);
        }
        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 2.75f);
        _pCombat._isAirAttacked = true;
    }

    IEnumerator Reset_Hitboxes() {
        // The weapon type is read when the timer ends, so its _hitboxTime at that moment sets the
        // delay.
        yield return new WaitForSeconds(_pCombat._scriptableWeaponType._hitboxTime);
        Init_ResetAllHitboxes();
    }

    public void Init_ResetAllHitboxes() {
        _pCombat._meleeHitBox.enabled = false;
        _pCombat._meleeJumpHitBox.enabled = false;
        _pCombat._isAirAttacked = false;
        // Clearing this lets the next Set_ZRotation roll a new tilt.
        _isRandomRotated = false;
    }
    #endregion

    #region Light Melee
    public void Init_VerticalSpin(float _value) {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(_value, 0.0f, 0.0f));
        // Stops the visual component from lerping the rotation back while the spin plays;
        // Reset_Spin turns that lerp back on.
        _pVisual._preventRotationLerp = true;
    }

    public void Init_HoriztonalSpin(float _value) {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(0.0f, _value, 0.0f));
        _pVisual._preventRotationLerp = true;
    }

    public void Init_IFrameTime(float _value) {
        _player.Set_IFrame(_value);
    }

    public void Set_ZRotation(float _value) {
        if (!_isRandomRotated) {
            // Integer Random.Range excludes its maximum, so this yields 1 or 2, giving an even
            // chance of flipping the sign, for example 30 becoming -30.
            int _random = Random.Range(1, 3);
            if (_random == 2) {
                _value = _value * -1;
            }
            _pVisual._raceModelRotater.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, _value));
            _pVisual._preventRotationLerp = true;
        }
        // Set even when the branch was skipped, so later calls in the same window change nothing.
        _isRandomRotated = true;
    }

    public void Reset_Spin() {
        _pVisual._preventRotationLerp = false;
        // Only the server sends the RPC that resets the model spin on clients; elsewhere only the
        // local lerp flag changes.
        if (_pVisual.isServer) {
            _pVisual.Rpc_ResetSpinPlayerModel();
        }
    }

    public void Set_WeaponForce(int _index) {
        // Copies one entry of the equipped weapon's force table onto the melee hitbox's
        // DamageCollider, so later hits use that force.
        _pCombat._meleeHitBox.GetComponent<DamageCollider>()._damageForce = _pCombat._equippedWeapon._weaponForces[_index];
    }
    #endregion

    #region Magic Weapon Effects
    public void Init_ChargeEffect(SwingState _value) {
        // Any other SwingState value leaves both effects as they are.
        switch (_value) {
            case SwingState.Swing_One:
                _scepterChargeEffects[0].Stop();
                _scepterChargeEffects[1].Stop();
                break;
            case SwingState.Swing_Two:
                _scepterChargeEffects[0].Play();
                break;
            case SwingState.Swing_Three:
                _scepterChargeEffects[1].Play();
                break;
        }
    }
    #endregion

    #region Dash
    public void PlayDashEffect() {
        _pVisual._dashEffect.gameObject.SetActive(true);
    }
    #endregion

    public void PlayKnockbackCloudEffect() {
        _pVisual._knockbackCloudEffect.Play();
    }

    public void PlaySound(int _index) {
        if (!_player) { return; }
        // Skips the sound while the player is buffering; the same guard appears in every sound
        // hook below.
        if (_player._bufferingStatus) { return; }

        _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[_index], 0.65f);
    }

    public void PlayWeaponSwingSound() {
        if (!_player) { return; }
        if (_player._bufferingStatus) { return; }

        ScriptableWeaponType _type = _pCombat._scriptableWeaponType;

        // Without a swing clip it only logs a warning and plays nothing.
        if (_type._swingSfx) {
            _pSound._aSrcGeneral.PlayOneShot(_type._swingSfx, 0.45f);
        } else {
            Debug.LogWarning("Cannot find weapon swing sound in weapon type. Check that.");
        }
    }

    public void PlayWeaponTakeOutSound() {
        if (!_player) { return; }
        if (_player._bufferingStatus) { return; }

        ScriptableWeaponType _type = _pCombat._scriptableWeaponType;

        if (_type._unsheatheSfx) {
            _pSound._aSrcGeneral.PlayOneShot(_type._unsheatheSfx, 0.45f);
        } else {
            Debug.LogWarning("Cannot find weapon take out sound in weapon type. Check that.");
        }
    }

    public void PlayFootstep() {
        if (!_player) { return; }
        if (_player._bufferingStatus) { return; }

        PhysicsScene _scene = gameObject.scene.GetPhysicsScene();
        PlayerMove _pMove = GetComponentInParent<PlayerMove>();
        // No footstep while movement is locked or the ground ray check fails.
        if (_pMove._movementLockType != MovementLockType.None) { return; }
        if (!_pMove.RayGroundCheck()) { return; }

        Vector3 _origin = transform.position;
        // Casting from 3.5 units above the model finds ground even when the feet sit slightly
        // inside it.
        _origin.y = transform.position.y + 3.5f;

        // A 0.3-radius sphere with unlimited range, hitting only the Ground and Water layers.
        _scene.SphereCast(_origin, 0.3f, Vector3.down, out RaycastHit _hit, Mathf.Infinity, LayerMask.GetMask("Ground", "Water"));

        // The pitch jitter is about ±0.095, so a race pitch of 1.0 lands between roughly 0.905 and
        // 1.095. It is applied before the hit checks, so it changes even when no step plays.
        _pSound._aSrcFootstep.pitch = _raceModel._scriptablePlayerRace._footstepPitch + UnityEngine.Random.Range(-0.0946982f, 0.0945692f);
        if (!_hit.collider) { return; }

        // No dry footstep while the player is in water.
        if (_player.GetComponentInChildren<PlayerWater>()._isInWater) { return; }

        if (_hit.collider.gameObject.GetComponent<GroundType>()) {
            GroundType _gType = _hit.collider.gameObject.GetComponent<GroundType>();
            // The ground material's enum value indexes both the footstep clip array and the
            // footstep effect, so both need an entry for every material used.
            _pSound._aSrcFootstep.PlayOneShot(_pSound._footstepSounds[(int)_gType.groundMaterial]);
            _pVisual.Play_FootstepEffect((int)_gType.groundMaterial);
        } else {
            // Surfaces without a GroundType use clip 0 and the Basic effect.
            _pSound._aSrcFootstep.PlayOneShot(_pSound._footstepSounds[0]);
            _pVisual.Play_FootstepEffect((int)GroundMaterial.Basic);
        }
    }

    public void Init_EyeCondition(int _index) {
        // An eye condition set as infinite is never overridden here; otherwise the new one lasts
        // 1.25 seconds.
        if (_raceModel._eyeConditionIsInfinite) { return; }
        // EyeCondition is byte-backed, so values wrap modulo 256, for example 257 becomes 1.
        _raceModel.Set_EyeCondition((EyeCondition)_index, 1.25f);
    }

    public void Init_MouthCondition(int _index) {
        // Same rule as the eyes: an infinite mouth condition stays, and otherwise the new one
        // lasts 1.25 seconds.
        if (_raceModel._mouthConditionIsInfinite) { return; }
        _raceModel.Set_MouthCondition((MouthCondition)_index, 1.25f);
    }
}
