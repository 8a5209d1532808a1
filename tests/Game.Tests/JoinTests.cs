/*
 * Checks the listen host's start: console greeting lines, the host player's nickname, condition
 * and appearance values, and the load screen that closes once the race model exists. It then
 * connects a remote guest with its own appearance profile and checks that it finishes loading, is
 * not the local player, shows its model and adds a peer entry and a connection to the server info.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JoinTests : HostTest {
    [Fact]
    public void Host_StartsAndPlayersJoinWithTheirProfiles() {
        Assert.Contains("Server (Test Server) Initialized. Port: 7777.", ConsoleLog);
        Assert.Contains("Type '/help' for listing of console commands.", ConsoleLog);

        Player _host = Local;
        PlayerVisual _visual = _host.GetComponent<PlayerVisual>();
        Assert.Equal("Host", _host._nickname);
        Assert.Equal((PlayerCondition.Active, true), (_host._currentPlayerCondition, _scene._loadScreen.activeSelf));
        Assert.Equal(("human", 1, 1, 25f, 0.5f, 0.2f), (_visual._raceTag, _visual._hairStyleID, _visual._earID, _visual._bottomWeight, _visual._hairStyleHue, _visual._bodyColorHue));
        // In game once the race model exists: the load screen closes and the model stays shown.
        foreach (int _frames in new[] { 60, 200 }) {
            // The checks run at 60 and again at 260 frames in total, so the load screen must stay
            // closed and every part of the model stay on layer 0.
            HostScene.Run_Frames(_frames);
            Assert.Equal((GameCondition.In_Game, false), (_host._currentGameCondition, _scene._loadScreen.activeSelf));
            Assert.All(_visual._raceModelObject.GetComponentsInChildren<Transform>(), _t => Assert.Equal(0, _t.gameObject.layer));
        }
        HC_PeerListEntry _entry = Assert.Single(HostConsole._current._peerListEntries);
        Assert.Equal("[connID: 0] Host", Get<Text>(_entry, "_dataText").text);

        PlayerAppearance_Profile _guestLook = ScriptableObject.CreateInstance<PlayerAppearance_Profile>();
        _guestLook._setRaceTag = "human";
        // A remote guest starts in Loading_Game and is in game 60 frames later.
        NetworkConnectionToClient _guest = Connect_Guest(_guestLook);
        Player _guestPlayer = _guest.identity.GetComponent<Player>();
        Assert.Equal(GameCondition.Loading_Game, _guestPlayer._currentGameCondition);
        HostScene.Run_Frames(60);

        Assert.Equal(("Guest", false, GameCondition.In_Game), (_guestPlayer._nickname, _guestPlayer.isLocalPlayer, _guestPlayer._currentGameCondition));
        Assert.Equal(0, _guestPlayer.GetComponent<PlayerVisual>()._raceModelObject.layer);
        // The host and guest now give two peer entries and a connection count of 2.
        Assert.Equal(2, HostConsole._current._peerListEntries.Count);
        Assert.Equal("Connections: 2 / 100", Get<Text>(HostConsole._current, "_serverConnectionsText").text);
    }
}
