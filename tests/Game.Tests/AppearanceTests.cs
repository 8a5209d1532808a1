/*
 * Checks how PlayerVisual turns appearance values into the race model's scales, blend shapes,
 * materials, shown parts and layer, and how its animation and spin calls reach the animator and
 * the rotater. The constructor runs 30 host frames and takes Local's PlayerVisual; each test
 * changes values or calls methods, then runs frames before asserting.
 */
using Mirror;
using UnityEngine;
using Xunit;

public class AppearanceTests : HostTest {
    readonly PlayerVisual V;
    /// <summary>
    /// Layers 0 and 10 are Default and "Cull Object Render" in the LayerMask table.
    /// </summary>
    static int Layer(PlayerVisual _v) => _v._raceModelObject.layer;

    public AppearanceTests() {
        HostScene.Run_Frames(30);
        V = Local.GetComponent<PlayerVisual>();
    }

    [Fact]
    public void RaceModel_ShowsEquipsAndLook() {
        PlayerRaceModel _m = V._playerRaceModel;
        Assert.Same(V._raceModelRotater.transform, _m.transform.parent);
        Assert.False(_m._armorDisplay._displayArray[0].activeSelf || _m._earDisplays[0].activeSelf || _m._hairDisplays[0].activeSelf);
        Assert.True(_m.GetComponentInChildren<PlayerModelAnimManager>()._sheathedWeaponRenders[1].gameObject.activeSelf);
        V._headWidth = 1.5f; V._widthWeight = 2; V._heightWeight = 3; V._muzzleWeight = 4;
        V._tailID = V._miscID = V._textureID = 1; V._hairStyleHue = 0.7f; V._bodyColorContrast = 0.3f;
        HostScene.Run_Frames(1);
        // Traced: head width 1.5 scales the head bone's x, width 2 and height 3 scale the
        // armature's x and y, and muzzle 4 sets face blend shape 1 and armor body blend shape 3.
        Assert.Equal((new Vector3(1.5f, 1, 1), new Vector3(2, 3, 1), 4f, 4f), (_m._headBoneTransform.localScale, _m._armatureTransform.localScale, _m._faceMesh.GetBlendShapeWeight(1), _m._armorBodyMesh.GetBlendShapeWeight(3)));
        Assert.False(_m._tailDisplays[0].activeSelf || _m._miscDisplays[0].activeSelf);
        Assert.Same(_m._bodyTextures[1], _m._baseBodyMesh.material.mainTexture);
        Assert.Equal((0.7f, 0.3f, 0.3f), (_m._hairDisplays[0].GetComponent<Renderer>().material.GetFloat("_Hue"), _m._baseArmMesh.material.GetFloat("_Contrast"), _scene._appearanceProfile._setSkinColorProfile._contrast));
    }

    [Fact]
    public void Guest_WaitsForRaceTag_CulledInOtherScene() {
        PlayerVisual _g = Connect_Guest(ScriptableObject.CreateInstance<PlayerAppearance_Profile>()).identity.GetComponent<PlayerVisual>();
        HostScene.Run_Frames(30);
        _g._raceTag = "human";
        HostScene.Run_Frames(30);
        // Once the race tag is set, ear display 1 is hidden, the shared profile's _setEar is 1 and
        // the guest model sits on layer 0.
        Assert.Equal((false, 1, 0), (_g._playerRaceModel._earDisplays[1].activeSelf, _scene._appearanceProfile._setEar, Layer(_g)));
        _g.gameObject.scene = new UnityEngine.SceneManagement.Scene { name = "Other" };
        HostScene.Run_Frames(1);
        Assert.Equal(10, Layer(_g));
    }

    [Fact]
    public void RenderPlayerModel_DelayedWhileSheathed() {
        ParticleSystem _tp = Get<ParticleSystem>(V, "_teleportEffect");
        _tp.Stop();
        V.RenderPlayerModel(false);
        HostScene.Run_Frames(10);
        // While sheathed the change waits: nothing happens within 10 frames, but by 15 the model
        // is on layer 10 and the teleport effect plays.
        Assert.Equal((0, false), (Layer(V), _tp.isPlaying));
        HostScene.Run_Frames(5);
        Assert.Equal((10, true), (Layer(V), _tp.isPlaying));
        _tp.Stop();
        Local.GetComponent<PlayerCombat>()._currentSheathCondition = WeaponSheathCondition.Unsheathed;
        // Unsheathed, showing the model takes effect at once, before any frame runs.
        V.RenderPlayerModel(true);
        Assert.Equal((0, true), (Layer(V), _tp.isPlaying));
    }

    [Fact]
    public void AnimationCommands_ReachAnimatorAndRotater() {
        Animator _a = V._visualAnimator;
        Transform _r = V._raceModelRotater.transform;
        V.Cmd_CrossFadeAnim("Run", 0.1f, 0);
        HostScene.Run_Frames(1);
        Assert.True(_a.GetBool("_inMovement"));
        V.Cmd_CrossFadeAnim("Idle", 0.1f, 0);
        V.Cmd_SetPlaybackSpeed(0.5f);
        HostScene.Run_Frames(1);
        _a.CrossFade("Run", 0, 0);
        V.Rpc_CrossFadeAnim("Cast", 0.1f, 1);
        HostScene.Run_Frames(1);
        // After the frame layer 0 reads Idle, not the direct Run, and the 0.5 playback speed has
        // reached the animator.
        Assert.Equal(("Idle", "Cast", false, 0.5f), (_a.states[0], _a.states[1], _a.GetBool("_inMovement"), _a.speed));
        V.Rpc_PreventRotationLerp(0.5f);
        V.Rpc_RandomSpinPlayerModel(180);
        HostScene.Run_Frames(10);
        Assert.True(V._preventRotationLerp);
        Assert.NotEqual(Quaternion.identity, _r.localRotation);
        V.Rpc_ResetSpinPlayerModel();
        HostScene.Run_Frames(30);
        Assert.Equal((false, Quaternion.identity), (V._preventRotationLerp, _r.localRotation));
    }
}
