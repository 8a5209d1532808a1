/*
 * Drives the animation-event methods of the PlayerModelAnimManager under the race model of Local's
 * PlayerVisual, then checks what they change on Local's PlayerCombat, PlayerSound, PlayerVisual
 * and PlayerRaceModel. The constructor runs 30 host frames before it picks these components, so
 * each test starts from a set-up player. Tests call the event methods directly or by name through
 * SendMessage, then run frames so timed hitboxes, tilts and spins can elapse before asserting.
 * Sounds are checked by the names recorded in the audio sources' oneShots lists.
 */
using UnityEngine;
using Xunit;
using static System.Math;

public class AnimationEventTests : HostTest {
    readonly PlayerModelAnimManager _a;
    readonly PlayerCombat _c;
    readonly PlayerSound _s;
    readonly PlayerVisual _v;
    readonly PlayerRaceModel _m;
    /// <summary>
    /// Reads activeSelf only, so a renderer counts as shown even when a parent object is hidden.
    /// </summary>
    static bool On(Component _c) => _c.gameObject.activeSelf;

    public AnimationEventTests() {
        HostScene.Run_Frames(30);
        (_c, _s, _v) = (Local.GetComponent<PlayerCombat>(), Local.GetComponent<PlayerSound>(), Local.GetComponent<PlayerVisual>());
        _a = (_m = _v._playerRaceModel).GetComponentInChildren<PlayerModelAnimManager>();
    }

    [Fact]
    public void MeleeEvents_HitboxForceSwing() {
        _a.gameObject.SendMessage("Init_HitboxCollider");
        _a.Set_WeaponForce(2);
        _a.PlayWeaponSwingSound();
        HostScene.Run_Frames(6);
        Assert.Equal((true, 15f, "swing"), (_c._meleeHitBox.enabled, _c._meleeHitBox.GetComponent<DamageCollider>()._damageForce, _s._aSrcGeneral.oneShots[0].name));
        // A second hit restarts the hitbox time.
        _a.gameObject.SendMessage("Init_HitboxCollider");
        HostScene.Run_Frames(6);
        Assert.True(_c._meleeHitBox.enabled);
        HostScene.Run_Frames(4);
        Assert.False(_c._meleeHitBox.enabled);
    }

    [Fact]
    public void WeaponRenders_DaggerByBottomWeight() {
        MeshRenderer[] _sh = _a._sheathedWeaponRenders, _un = _a._unsheathedWeaponRenders;
        // Bottom weights 25, -20 and 95 are expected to put the medium, skinny and fat sheathed
        // dagger, in that order, at sheathed render 0.
        foreach (var (_w, _d) in new[] { (25f, _a._sheathedDagger_med), (-20f, _a._sheathedDagger_skinny), (95f, _a._sheathedDagger_fat) }) {
            _v._bottomWeight = _w;
            _a.gameObject.SendMessage("Init_LightMeleeVisualSetting");
            Assert.Same(_d, _sh[0].gameObject);
        }
        _a.Show_SheathedWeaponRender(0);
        _a.Show_UnsheathedWeaponRender(1);
        Assert.True(On(_sh[0]) && !On(_sh[1]) && On(_un[1]));
        _a.Hide_SheathedWeaponRenders();
        _a.Hide_UnsheathedWeaponRenders();
        Assert.False(On(_sh[0]) || On(_un[1]));
    }

    [Fact]
    public void JumpHitbox_Tilt_Spin_Expressions() {
        _a.Init_JumpHitboxCollider();
        _a.Init_JumpHitboxCollider();
        Assert.Equal((1, true, true, EyeCondition.Pissed), (_s._aSrcGeneral.oneShots.Count, _c._meleeJumpHitBox.enabled, _c._isAirAttacked, _m._currentEyeCondition));
        Transform _r = _v._raceModelRotater.transform;
        _a.Set_ZRotation(30);
        Quaternion _tilt = _r.localRotation;
        _a.Set_ZRotation(60);
        HostScene.Run_Frames(5);
        // The 60° tilt is not taken while the 30° one stands; 0.259 is sin 15°, the z of a 30°
        // turn about Z.
        Assert.Equal((_tilt, 0.259), (_r.localRotation, Round(Abs(_tilt.z), 3)));
        _a.Init_ResetAllHitboxes();
        _a.Set_ZRotation(60);
        // After the reset the 60° tilt is taken: its z is sin 30° = 0.5.
        Assert.Equal((false, false, 0.5), (_c._meleeJumpHitBox.enabled, _c._isAirAttacked, Round(Abs(_r.localRotation.z), 3)));
        _a.Reset_Spin();
        HostScene.Run_Frames(1);
        _a.Init_HoriztonalSpin(90);
        HostScene.Run_Frames(60);
        // 0.707 is sin 45°, the y of a finished 90° turn about Y.
        Assert.Equal(0.707f, _r.localRotation.y, 2);
        _a.Init_IFrameTime(1);
        Assert.True(Local._inIFrame);
        // Arguments 257 and 259 are expected to set Up and Happy, while 1 and 2 below leave the
        // conditions set just before unchanged.
        _a.Init_EyeCondition(257);
        _a.Init_MouthCondition(259);
        Assert.Equal((EyeCondition.Up, MouthCondition.Happy), (_m._currentEyeCondition, _m._currentMouthCondition));
        _m.Set_EyeCondition(EyeCondition.Happy, 0);
        _m.Set_MouthCondition(MouthCondition.Open, 0);
        _a.Init_EyeCondition(1);
        _a.Init_MouthCondition(2);
        Assert.Equal((EyeCondition.Happy, MouthCondition.Open), (_m._currentEyeCondition, _m._currentMouthCondition));
    }

    [Fact]
    public void Effects_Sounds_SkippedWhileBuffering() {
        ParticleSystem[] _ch = _a._scepterChargeEffects;
        _a.Init_ChargeEffect(SwingState.Swing_Two);
        _a.Init_ChargeEffect(SwingState.Swing_Three);
        Assert.True(_ch[0].isPlaying && _ch[1].isPlaying);
        _a.Init_ChargeEffect(SwingState.Swing_One);
        _v._dashEffect.gameObject.SetActive(false);
        _a.PlayDashEffect();
        _a.PlayKnockbackCloudEffect();
        Assert.True(!_ch[0].isPlaying && !_ch[1].isPlaying && On(_v._dashEffect) && _v._knockbackCloudEffect.isPlaying);
        string _w = null;
        // _w keeps the most recent log message, which the second take-out call, made with no
        // unsheathe sound set, should produce.
        Application.logMessageReceived += (_m, _t, _l) => _w = _m;
        _a.PlaySound(2);
        _a.PlayWeaponTakeOutSound();
        _c._scriptableWeaponType._unsheatheSfx = null;
        _a.PlayWeaponTakeOutSound();
        Assert.Contains("take out sound", _w);
        Local._bufferingStatus = true;
        _a.PlaySound(0);
        // Trace: PlaySound(2) gives general_2, the first take-out gives unsheathe, the second adds
        // nothing, and PlaySound(0) adds nothing while buffering.
        Assert.Equal(new[] { "general_2", "unsheathe" }, _s._aSrcGeneral.oneShots.ConvertAll(_o => _o.name));
    }

    [Fact]
    public void Footsteps_ByGroundType() {
        AudioSource _f = _s._aSrcFootstep;
        _m._scriptablePlayerRace._footstepPitch = 1.5f;
        _a.PlayFootstep();
        Assert.InRange(_f.pitch, 1.4f, 1.6f);
        _scene._ground.AddComponent<GroundType>().groundMaterial = GroundMaterial.Wood;
        _a.PlayFootstep();
        Assert.True(_v._footStepEffects[0].isPlaying && _v._footStepEffects[4].isPlaying);
        Local.GetComponent<PlayerWater>()._isInWater = true;
        _a.PlayFootstep();
        Local.GetComponent<PlayerWater>()._isInWater = false;
        Local.transform.position = Vector3.up * 2;
        _a.PlayFootstep();
        // Four calls, two sounds: the plain ground gives footstep_0, Wood gives footstep_4, and
        // the calls in water and at height 2 add none.
        Assert.Equal(new[] { "footstep_0", "footstep_4" }, _f.oneShots.ConvertAll(_o => _o.name));
    }
}
