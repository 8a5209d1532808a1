/*
 * Covers host player state across restarts and frames: saving the profile file when the host
 * stops, the load screen and model layer while loading, hurt and invincibility timers with their
 * colour tint and eye state, the name tag's colour by level gap and its hiding by distance or
 * scene, and the in-UI and in-chat flags.
 */
using System.IO;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerStateTests : HostTest {
    private static readonly string _profileFile = Application.dataPath + "/ProfileData.json";

    [Fact]
    public void HostRestart_SavesProfile_ShowsLoadScreenThenModel() {
        HostScene.Run_Frames(30);
        // The profile file is deleted first, so its presence after StopHost shows that stopping
        // the host wrote it.
        File.Delete(_profileFile);
        _scene._networkManager.StopHost();
        Assert.Contains("\"_nickName\": \"Host\"", File.ReadAllText(_profileFile));
        _scene._networkManager.StartHost();
        Assert.True(_scene._loadScreen.activeSelf);
        HostScene.Run_Frames(30);
        Assert.Equal((false, 0), (_scene._loadScreen.activeSelf, Local.GetComponent<PlayerVisual>()._raceModelObject.layer));
        // Returning to Loading_Game shows the load screen again and puts the model on layer 10.
        Local._currentGameCondition = GameCondition.Loading_Game;
        HostScene.Run_Frames(30);
        Assert.Equal((true, 10), (_scene._loadScreen.activeSelf, Local.GetComponent<PlayerVisual>()._raceModelObject.layer));
    }

    [Fact]
    public void Profile_NotSavedOutOfFocusOrWhileLoading() {
        HostScene.Run_Frames(30);
        File.Delete(_profileFile);
        // Losing focus before a stop, and a stop while loading, both leave no profile file,
        // checked after the second stop.
        Local.gameObject.SendMessage("OnApplicationFocus", false);
        _scene._networkManager.StopHost();
        _scene._networkManager.StartHost();
        HostScene.Run_Frames(30);
        Local._currentGameCondition = GameCondition.Loading_Game;
        _scene._networkManager.StopHost();
        Assert.False(File.Exists(_profileFile));
        _scene._networkManager.StartHost();
        HostScene.Run_Frames(30);
        // Focus regained before the stop lets the profile save again.
        Local.gameObject.SendMessage("OnApplicationFocus", false);
        Local.gameObject.SendMessage("OnApplicationFocus", true);
        _scene._networkManager.StopHost();
        Assert.True(File.Exists(_profileFile));
    }

    [Fact]
    public void HurtAndIFrame_HoldUntilBuffersRunOut() {
        HostScene.Run_Frames(30);
        PlayerVisual _visual = Local.GetComponent<PlayerVisual>();
        PlayerRaceModel _model = _visual._playerRaceModel;
        Material _body = _model._baseBodyMesh.material;
        Local._currentHurtBuffer = 0.5f;
        Local._isHurt = true;
        // A shorter later call replaces the longer one: the frame ends at 0.5 s like the hurt
        // buffer, not at 5 s.
        Local.Set_IFrame(5);
        Local.Set_IFrame(0.5f);
        HostScene.Run_Frames(29);
        // 29 frames in, hurt and the invincibility frame still hold, with a red tint, an endless
        // Hurt eye and the hurt cloud playing; 3 frames later both flags are off.
        Assert.Equal((true, true, Color.red), (Local._isHurt, Local._inIFrame, _body.GetColor("_ColorTint")));
        Assert.Equal((EyeCondition.Hurt, true, true), (_model._currentEyeCondition, _model._eyeConditionIsInfinite, _visual._hurtCloudEffect.isPlaying));
        HostScene.Run_Frames(3);
        Assert.Equal((false, false), (Local._isHurt, Local._inIFrame));
        // The tint fades rather than snapping back: one frame later red sits between 0.01 and 0.9.
        HostScene.Run_Frames(1);
        Assert.InRange(_body.GetColor("_ColorTint").r, 0.01f, 0.9f);
        // The Hurt eye lasts 130 further frames and is back to Center within 5 more, when the tint
        // has faded below 0.01.
        HostScene.Run_Frames(130);
        Assert.Equal(EyeCondition.Hurt, _model._currentEyeCondition);
        HostScene.Run_Frames(5);
        Assert.Equal(EyeCondition.Center, _model._currentEyeCondition);
        Assert.InRange(_body.GetColor("_ColorTint").r, 0, 0.01f);
    }

    [Fact]
    public void NameTag_ColourByLevelGap_HiddenFarOrInOtherScene() {
        Player _guest = Connect_Guest(_scene._appearanceProfile).identity.GetComponent<Player>();
        HostScene.Run_Frames(3);
        Text _tag = Get<Text>(_guest, "_nicknameText");
        Local.GetComponent<PlayerStats>()._currentLevel = 10;
        // With the host at level 10, a gap of -3 is lime, -2 to +4 yellow, +5 and +6 orange and +7
        // red.
        foreach ((int _lv, string _colour) in new[] { (7, "lime"), (8, "yellow"), (14, "yellow"), (15, "orange"), (16, "orange"), (17, "red") }) {
            _guest.GetComponent<PlayerStats>()._currentLevel = _lv;
            HostScene.Run_Frames(1);
            Assert.Equal($"Guest <b><color={_colour}>(lv-{_lv})</color></b>", _tag.text);
        }
        GameObject _tagObject = _tag.transform.parent.gameObject;
        // The tag shows at 25.9 units and hides from 26.
        foreach ((float _x, bool _shown) in new[] { (25.9f, true), (26f, false) }) {
            _guest.transform.position = new Vector3(_x, 0, 0);
            HostScene.Run_Frames(1);
            Assert.Equal(_shown, _tagObject.activeSelf);
        }
        _guest.transform.position = Vector3.zero;
        // A guest in another scene hides its tag even at the host's position.
        _guest.gameObject.scene = new UnityEngine.SceneManagement.Scene { name = "Other" };
        HostScene.Run_Frames(1);
        Assert.False(_tagObject.activeSelf);
    }

    [Fact]
    public void InUIAndInChat_FollowMenusAndInputFocus() {
        HostScene.Run_Frames(1);
        Assert.Equal((true, false), (Local._inUI, Local._inChat));
        // At start the open console counts as UI; focusing its input also sets in-chat.
        _scene._consoleInput.ActivateInputField();
        HostScene.Run_Frames(1);
        Assert.True(Local._inChat);
        // Closing the console clears both flags within a frame.
        HostScene.Press_Key(KeyCode.BackQuote);
        HostScene.Run_Frames(1);
        Assert.Equal((false, false), (Local._inUI, Local._inChat));
        Get<InputField>(Local.GetComponent<ChatBehaviour>(), "_chatInputField").ActivateInputField();
        // The chat field and an open tab menu set both flags again after two frames.
        TabMenu._current._isOpen = true;
        HostScene.Run_Frames(2);
        Assert.Equal((true, true), (Local._inUI, Local._inChat));
    }
}
