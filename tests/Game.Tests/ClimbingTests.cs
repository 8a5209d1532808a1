/*
 * Exercises ladder climbing on the host player by delivering trigger enter and exit messages for a
 * ladder collider and holding movement keys for set frame counts. It checks height, facing,
 * animator state and speed, jumping off and the short block on reattaching after a jump. A last
 * case shows that neither a player typing in chat nor a remote player is moved by the keys.
 */
using Mirror;
using UnityEngine;
using Xunit;

public class ClimbingTests : HostTest {
    private PlayerClimbing Climb => Local.GetComponent<PlayerClimbing>();
    private Animator Anim => Local.GetComponent<PlayerVisual>()._visualAnimator;

    /// <summary>
    /// Builds a trigger collider on the Ladder layer under the scene root at the given x, so each
    /// test can place its own ladder.
    /// </summary>
    private Collider Ladder(float _x) {
        Collider _ladder = HostScene.Add<Collider>(_scene._root, "Ladder");
        _ladder.gameObject.layer = LayerMask.NameToLayer("Ladder");
        _ladder.transform.position = new Vector3(_x, 0, 0);
        return _ladder;
    }

    /// <summary>
    /// Keeps the key down for exactly the given number of frames, then releases it.
    /// </summary>
    private static void Hold(KeyCode _key, int _frames) {
        Engine.Press(_key);
        HostScene.Run_Frames(_frames);
        Engine.Release(_key);
    }

    [Fact]
    public void Ladder_ClimbFacingAndJumpOff() {
        HostScene.Run_Frames(30);
        // Entering the trigger attaches after one frame: the Climb state is shown with the
        // animator paused until the player moves.
        Local.gameObject.SendMessage("OnTriggerEnter", Ladder(5));
        HostScene.Run_Frames(1);
        Assert.Equal(("Climb", 0f), (Anim.states[0], Anim.speed));
        // 60 frames of W climb to 9.85 and turn the player toward +x, the ladder at x 5; the
        // animator runs while moving and pauses one still frame later.
        Hold(KeyCode.W, 60);
        Assert.Equal(9.85f, Local.transform.position.y, 0.01f);
        Assert.Equal(1f, Anim.speed);
        Assert.Equal(1f, Local.transform.forward.x, 0.01f);
        HostScene.Run_Frames(1);
        Assert.Equal(0f, Anim.speed);
        // 12 frames of S drop 4.925, half of what 60 frames of climbing gained.
        Hold(KeyCode.S, 12);
        Assert.Equal(9.85f - 4.925f, Local.transform.position.y, 0.01f);
        Assert.Equal(("Climb", 0f), (Anim.states[0], Anim.speed));

        // Space detaches at once into Jump; the player rises above 6 within 10 frames and is idle
        // near the ground 60 frames after that.
        HostScene.Press_Key(KeyCode.Space);
        Assert.Equal(("Jump", 1f, false), (Anim.states[0], Anim.speed, Climb._isClimbing));
        HostScene.Run_Frames(10);
        Assert.True(Local.transform.position.y > 6);
        HostScene.Run_Frames(60);
        Assert.Equal(MovementAction.Idle, Local.GetComponent<PlayerMove>()._movementAction);
        Assert.InRange(Local.transform.position.y, -0.5f, 0.5f);
    }

    [Fact]
    public void JumpOff_BlocksReattachFor045s_AndLeavingTriggerDetaches() {
        HostScene.Run_Frames(30);
        Collider _ladder = Ladder(5);
        // Exiting in the same frame as entering leaves the player unattached in Jump, and W then
        // moves nothing upward.
        Local.gameObject.SendMessage("OnTriggerEnter", _ladder);
        Local.gameObject.SendMessage("OnTriggerExit", _ladder);
        HostScene.Run_Frames(1);
        Assert.Equal(("Jump", 1f, false), (Anim.states[0], Anim.speed, Climb._isClimbing));
        Hold(KeyCode.W, 10);
        Assert.Equal(0f, Local.transform.position.y);

        Local.gameObject.SendMessage("OnTriggerEnter", _ladder);
        HostScene.Press_Key(KeyCode.Space);
        // 25 frames after a jump-off, entering again doesn't attach, and Space doesn't detach a
        // climb set by hand; one frame later entering attaches again.
        HostScene.Run_Frames(25);
        Local.gameObject.SendMessage("OnTriggerEnter", _ladder);
        Assert.False(Climb._isClimbing);
        Climb._isClimbing = true;
        HostScene.Press_Key(KeyCode.Space);
        Assert.True(Climb._isClimbing);
        Climb._isClimbing = false;
        HostScene.Run_Frames(1);
        Local.gameObject.SendMessage("OnTriggerEnter", _ladder);
        Assert.True(Climb._isClimbing);
    }

    [Fact]
    public void NothingMoves_InChatOrForRemotePlayer() {
        // The guest is remote and the local player is typing, so holding W must move neither,
        // though the guest is attached to its ladder.
        Player _guest = Connect_Guest(ScriptableObject.CreateInstance<PlayerAppearance_Profile>()).identity.GetComponent<Player>();
        HostScene.Run_Frames(30);
        Get<UnityEngine.UI.InputField>(Local.GetComponent<ChatBehaviour>(), "_chatInputField").ActivateInputField();
        HostScene.Run_Frames(1);
        foreach (Player _p in new[] { Local, _guest }) _p.gameObject.SendMessage("OnTriggerEnter", Ladder(5));
        Hold(KeyCode.W, 10);
        Assert.True(Local._inChat && _guest.GetComponent<PlayerClimbing>()._isClimbing);
        Assert.Equal(0f, Local.transform.position.y);
        Assert.Equal(0f, _guest.transform.position.y);
    }
}
