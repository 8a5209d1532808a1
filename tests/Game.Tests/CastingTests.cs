/*
 * Drives skill casting on the listen host through simulated key presses and direct server
 * commands, then checks player state, mana, channel and cast effects, sounds and spawned skill
 * objects. Press asserts the exact prompt each key raises. SkillObjects is snapshotted before a
 * cast and diffed afterwards, because spawned skill objects remain at the scene root across tests.
 * Timing is judged by how many frames Run_Frames has advanced.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CastingTests : HostTest {
    private readonly PlayerCasting _casting;
    private readonly PlayerCastEffect _effect;
    private readonly StatusEntity _status;

    // Closes the console the start opened, so the action bar reaches the player.
    public CastingTests() {
        HostScene.Press_Key(KeyCode.BackQuote);
        (_casting, _effect, _status) = (Local.GetComponent<PlayerCasting>(), Local.GetComponent<PlayerCastEffect>(), Local.GetComponent<StatusEntity>());
    }

    /// <summary>
    /// Clears the prompt before the key so the assertion sees only what this press wrote; the
    /// default empty prompt means the key must raise none.
    /// </summary>
    private void Press(KeyCode _key, string _prompt = "") {
        _scene._errorPrompt.text = "";
        HostScene.Press_Key(_key);
        Assert.Equal(_prompt, _scene._errorPrompt.text);
    }

    // Spawned skill objects stay at the root, from earlier tests too.
    private static Transform[] SkillObjects() => ((IEnumerable)typeof(Engine).GetField("_components", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
        .OfType<Transform>().Where(_t => _t && _t.name == "skillObject" && !_t.parent).ToArray();

    [Fact]
    public void Cast_FromKeyPress_ChannelsThenReleasesTheSkill() {
        // Slot 0 is the skill Alpha1 casts; the caster is moved off the origin so the released
        // object's position shows it spawned at the caster.
        ScriptableSkill _fireball = _scene._skills[0];
        Vector3 _at = Local.transform.position = new Vector3(2, 0, 3);
        Transform[] _before = SkillObjects();
        GameObject _glyph = Get<GameObject>(_effect, "_groundGlyphObject");
        AudioSource _channelSound = Get<AudioSource>(_effect, "_aSrc");
        ParticleSystem[] _channel = Get<ParticleSystem[]>(_effect, "_castChannelEffects");
        Press(KeyCode.Alpha1);

        // The press starts the channel at once: weapon sheathed, mana already down to 40 and the
        // skill held as set.
        Assert.Equal((PlayerAction.Casting, WeaponSheathCondition.Sheathed, 40, _fireball, true),
            (Local._currentPlayerAction, Local.GetComponent<PlayerCombat>()._currentSheathCondition, _status._currentMana, _casting._setSkill, _casting._isCasting));
        Assert.True(_glyph.activeSelf);
        Assert.Equal(_fireball._channelGroundGlyphTexture, _glyph.GetComponent<MeshRenderer>().material.mainTexture);
        foreach (ParticleSystem _p in _channel)
            Assert.Equal((true, _fireball._channelEffectColor, ParticleSystemSimulationSpace.Local, _fireball._channelEffectTexture),
                (_p.isPlaying, _p.main.startColor, _p.main.simulationSpace, _p.GetComponent<ParticleSystemRenderer>().material.mainTexture));
        Assert.Equal((true, _fireball._channelSound), (_channelSound.isPlaying, _channelSound.clip));
        // The channel sound fades in: one frame after the press its volume is between 0.01 and
        // 0.1, and 80 frames in it has risen to about 0.5.
        HostScene.Run_Frames(1);
        Assert.InRange(_channelSound.volume, 0.01f, 0.1f);

        // At 80 frames after the press the channel still runs; by 90 it has released and cleared
        // the set skill and the glyph.
        HostScene.Run_Frames(79);
        Assert.Equal(PlayerAction.Casting, Local._currentPlayerAction);
        Assert.InRange(_channelSound.volume, 0.5f, 0.55f);
        HostScene.Run_Frames(10);
        Assert.Equal((PlayerAction.Idle, null, false, false), (Local._currentPlayerAction, _casting._setSkill, _casting._isCasting, _glyph.activeSelf));
        Assert.All(_channel, _p => Assert.False(_p.isPlaying));
        Assert.All(Get<ParticleSystem[]>(_effect, "castEffects"), _p => Assert.True(_p.isPlaying));
        // Released once: one cast sound and one skill object at the caster.
        Assert.Equal(_fireball._castSound, Assert.Single(Get<AudioSource>(_effect, "castAsrc").oneShots));
        Assert.Equal(_at, Assert.Single(SkillObjects().Except(_before)).position);

        // Alpha2 costs 20 per cast: 40 becomes 20, then 0, and the third press is refused. The
        // 70-frame waits let each channel end before the next press.
        Press(KeyCode.Alpha2);
        Assert.Equal((PlayerAction.Casting, 20), (Local._currentPlayerAction, _status._currentMana));
        HostScene.Run_Frames(70);
        Press(KeyCode.Alpha2);
        HostScene.Run_Frames(70);
        Press(KeyCode.Alpha2, "Not enough mana");
        Assert.Equal((PlayerAction.Idle, 0), (Local._currentPlayerAction, _status._currentMana));
    }

    [Fact]
    public void RemoteCast_IsReleasedByTheServer() {
        // Calling the guest's command directly starts a cast with no client input; after 95 frames
        // the server alone has ended it and spawned one skill object.
        PlayerCasting _guest = Connect_Guest(_scene._appearanceProfile).identity.GetComponent<PlayerCasting>();
        HostScene.Run_Frames(30);
        Transform[] _before = SkillObjects();
        _guest.Cmd_InitSkill(0);
        HostScene.Run_Frames(95);
        Assert.Equal((PlayerAction.Idle, null), (_guest.GetComponent<Player>()._currentPlayerAction, _guest._setSkill));
        Assert.Single(SkillObjects().Except(_before));
    }

    [Fact]
    public void Selection_IsRefusedWithItsPrompt() {
        Local._currentPlayerCondition = PlayerCondition.Dead;
        Press(KeyCode.Alpha1, "You're dead");
        Local._currentPlayerCondition = PlayerCondition.Active;
        PlayerMove _move = Local.GetComponent<PlayerMove>();
        _move._movementLockType = MovementLockType.Soft_lock;
        Press(KeyCode.Alpha1, "Stunned");
        _move._movementLockType = MovementLockType.None;
        Press(KeyCode.Alpha6, "No Skill");
        PlayerCombat _combat = Local.GetComponent<PlayerCombat>();
        _combat._isChargingWeapon = true;
        Press(KeyCode.Alpha1, "Busy");
        _combat._isChargingWeapon = false;
        Press(KeyCode.Alpha3, "No Target");
        _status._currentMana = 9;
        Press(KeyCode.Alpha1, "Not enough mana");
        // The server's own checks refuse a bad slot, an empty one and too little mana.
        foreach (int _i in new[] { -1, 6, 3, 0 }) _casting.Cmd_InitSkill(_i);
        HostScene.Run_Frames(1);
        // None of the direct commands changed anything: mana is still 9 and no global cooldown
        // began, so a refused cast starts no cooldown.
        Assert.Equal((PlayerAction.Idle, null, 9, false), (Local._currentPlayerAction, _casting._setSkill, _status._currentMana, _casting._underGlobalCooldown));

        // With mana 50 and the ground as target, slot 3 casts for 5 mana, and Alpha1 pressed
        // during that cast is refused as on cooldown.
        _status._currentMana = 50;
        Local.GetComponent<PlayerTargeting>()._syncSelectedEntity = _scene._ground;
        Press(KeyCode.Alpha3);
        Press(KeyCode.Alpha1, "On Cooldown");
        Assert.Equal((PlayerAction.Casting, 45), (Local._currentPlayerAction, _status._currentMana));
        HostScene.Run_Frames(65);
        // 65 frames later the prompt is Not Ready rather than On Cooldown, raised by the
        // Interacting action; mana stays 45.
        Local._currentPlayerAction = PlayerAction.Interacting;
        Press(KeyCode.Alpha1, "Not Ready");
        Assert.Equal((null, 45), (_casting._setSkill, _status._currentMana));
    }

    [Fact]
    public void Channel_IsInterruptedByInputInMouseModeAndByDeath() {
        ParticleSystem _particles = Get<ParticleSystem>(_effect, "_interruptCastEffect");
        // With a controller axis type, a Mouse0 click neither ends the channel nor plays the
        // interrupt effect.
        InputControlManager.current.axisType = AnalogAxisType.Axis_Xbox;
        Press(KeyCode.Alpha1);
        Press(KeyCode.Mouse0);
        Assert.Equal((PlayerAction.Casting, false), (Local._currentPlayerAction, _particles.isPlaying));

        // Zero health interrupts within one frame: the state resets, the interrupt particles and
        // sound start and the glyph hides.
        _status._currentHealth = 0;
        HostScene.Run_Frames(1);
        Assert.Equal((PlayerAction.Idle, null, false, true, true, false), (Local._currentPlayerAction, _casting._setSkill, _casting._isCasting,
            _particles.isPlaying, Get<AudioSource>(_effect, "_castInterruptAsrc").isPlaying, Get<GameObject>(_effect, "_groundGlyphObject").activeSelf));

        _status._currentHealth = 100;
        InputControlManager.current.axisType = AnalogAxisType.Axis_Mouse;
        // In mouse mode each of E, LeftShift and Mouse0 interrupts a fresh cast, with a 61-frame
        // wait before every cast. Four casts in all leave mana at 10, so an interrupted cast keeps
        // its cost spent.
        foreach (KeyCode _key in new[] { KeyCode.E, KeyCode.LeftShift, KeyCode.Mouse0 }) {
            HostScene.Run_Frames(61);
            Press(KeyCode.Alpha1);
            Press(_key);
            Assert.Equal((PlayerAction.Idle, null), (Local._currentPlayerAction, _casting._setSkill));
        }
        Assert.Equal(10, _status._currentMana);
    }

    [Fact]
    public void GlobalCooldown_FollowsStatLogicsAndCountsDown() {
        GameManager._current._statLogics._skillGlobalCooldown = 0.5f;
        HostScene.Run_Frames(1);
        Press(KeyCode.Alpha1);
        // Press has already let one frame count down, so the timer reads 0.5 minus one frame time,
        // to four decimals.
        Assert.Equal(0.5f - HostScene.FrameTime, _casting._cooldownTimer, 4);
        Assert.True(_casting._underGlobalCooldown);
        // 31 more frames bring the timer to exactly 0, not below it, and clear the flag.
        HostScene.Run_Frames(31);
        Assert.Equal((0f, false), (_casting._cooldownTimer, _casting._underGlobalCooldown));
    }
}
