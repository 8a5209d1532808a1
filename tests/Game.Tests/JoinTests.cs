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
        Assert.Equal(GameCondition.In_Game, _host._currentGameCondition);
        Assert.Equal(PlayerCondition.Active, _host._currentPlayerCondition);
        Assert.Equal(("human", 1, 1, 25f, 0.5f, 0.2f), (_visual._raceTag, _visual._hairStyleID, _visual._earID, _visual._bottomWeight, _visual._hairStyleHue, _visual._bodyColorHue));
        Assert.False(_scene._loadScreen.activeSelf);
        HC_PeerListEntry _entry = Assert.Single(HostConsole._current._peerListEntries);
        Assert.Equal("[connID: 0] Host", Get<Text>(_entry, "_dataText").text);

        PlayerAppearance_Profile _guestLook = ScriptableObject.CreateInstance<PlayerAppearance_Profile>();
        _guestLook._setRaceTag = "human";
        NetworkConnectionToClient _guest = Connect_Guest(_guestLook);
        HostScene.Run_Frames(1);

        Player _guestPlayer = _guest.identity.GetComponent<Player>();
        Assert.Equal("Guest", _guestPlayer._nickname);
        Assert.False(_guestPlayer.isLocalPlayer);
        Assert.Equal(2, HostConsole._current._peerListEntries.Count);
        Assert.Equal("Connections: 2 / 100", Get<Text>(HostConsole._current, "_serverConnectionsText").text);
    }
}
