/*
 * Types lines into the host console and checks where they land: the console log, the local chat
 * log and the messages sent to a guest connection. Lines starting with a slash run commands, here
 * /help and /kick, while rich text, unknown commands and unknown nicknames leave everything
 * unchanged. The panel tests cover toggling with BackQuote, the server info texts, the fading
 * network status message, audit log files, clearing the log and the peer and instance lists
 * through to a full server disconnect.
 */
using System.IO;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsoleTests : HostTest {
    private string ChatLog => Get<Text>(Local.GetComponent<ChatBehaviour>(), "_chatLogText").text;

    [Fact]
    public void TypedLines_ReachEveryClientRunHelpAndKick() {
        // The nickname holds a slash, so /kick must match the whole nickname after the command.
        NetworkConnectionToClient _guest = Connect_Guest(ScriptableObject.CreateInstance<PlayerAppearance_Profile>(), "AC/DC");
        HostScene.Run_Frames(1);
        Player _guestPlayer = _guest.identity.GetComponent<Player>();

        // A slash inside a line doesn't make it a command: both lines reach the console, the local
        // chat and, as server messages, the guest, in order.
        _scene.Type_ConsoleLine("hello all");
        _scene.Type_ConsoleLine("and/or");
        Assert.Contains("] hello all\n", ConsoleLog);
        Assert.Equal("hello all\nand/or\n", ChatLog);
        Assert.Equal(new[] { "hello all", "and/or" }, _guest.received.ConvertAll(_m => ((ServerMessage)_m).servMsg).ToArray());

        _scene.Type_ConsoleLine("/help");
        Assert.Contains("/kick <nickname>", ConsoleLog);

        // The kick destroys the guest's player, drops its connection and its peer entry, and
        // reports the disconnect in both console and chat.
        _scene.Type_ConsoleLine("/kick AC/DC");
        Assert.False(_guestPlayer);
        Assert.False(NetworkServer.connections.ContainsKey(_guest.connectionId));
        Assert.Equal("Host", Assert.Single(HostConsole._current._peerListEntries)._peerPlayer._nickname);
        Assert.Contains("] AC/DC disconnected from the server.\n", ConsoleLog);
        Assert.EndsWith("AC/DC disconnected from the server.\n", ChatLog);
    }

    [Fact]
    public void RichText_UnknownCommandsAndNicknames_ChangeNothing() {
        _scene.Type_ConsoleLine("<b>bold</b>");
        _scene.Type_ConsoleLine("/dance");
        _scene.Type_ConsoleLine("/kick Nobody");

        // A rich-text line is dropped entirely: its text shows in neither log.
        Assert.DoesNotContain("bold", ConsoleLog);
        Assert.Equal("", ChatLog);
        Assert.Contains("Unknown command: dance", ConsoleLog);
        Assert.Contains("No peer with the nickname: Nobody", ConsoleLog);
        Assert.Single(HostConsole._current._peerListEntries);
        Assert.True(Local);
    }

    [Fact]
    public void Panel_TogglesAndShowsServerInfo() {
        HostConsole _console = HostConsole._current;
        Assert.True(_console._isOpen);
        HostScene.Press_Key(KeyCode.BackQuote);
        Assert.False(_console._isOpen);
        Assert.Equal(0, _scene._consoleInput.transform.parent.GetComponent<CanvasGroup>().alpha);

        // In server mode two presses end with the panel open, and in solo mode a press leaves it
        // open, so the panel doesn't stay closed in either mode.
        _scene._networkManager._inServerMode = true;
        HostScene.Press_Key(KeyCode.BackQuote);
        HostScene.Press_Key(KeyCode.BackQuote);
        Assert.True(_console._isOpen);
        _scene._networkManager._inServerMode = false;
        _scene._networkManager._inSoloMode = true;
        HostScene.Press_Key(KeyCode.BackQuote);
        Assert.True(_console._isOpen);
        _scene._networkManager._inSoloMode = false;

        Assert.Equal("Test Server", Get<Text>(_console, "_serverNameText").text);
        Assert.Equal("No password", Get<Text>(_console, "_serverPasswordText").text);
        Assert.Equal("Port: 7777 (TCP)", Get<Text>(_console, "_serverPortText").text);
        Assert.Equal("Connections: 1 / 100", Get<Text>(_console, "_serverConnectionsText").text);
        // The password text is refreshed per frame, so the new password shows after one frame.
        _scene._networkManager._serverPassword = "secret";
        HostScene.Run_Frames(1);
        Assert.Equal(" Password: secret", Get<Text>(_console, "_serverPasswordText").text);

        // The status group starts hidden, is fully shown 60 frames after the message and has faded
        // below 0.01 after 240 more.
        CanvasGroup _status = Get<CanvasGroup>(_console, "_networkStatusGroup");
        _status.alpha = 0;
        _console.Init_NetworkStatusMessage("Lost connection");
        HostScene.Run_Frames(60);
        Assert.Equal(1, _status.alpha);
        Assert.Equal("Lost connection", Get<Text>(_console, "_networkStatusMessage").text);
        HostScene.Run_Frames(240);
        Assert.True(_status.alpha < 0.01f);
    }

    [Fact]
    public void Panel_SavesAuditClearsAndKeepsLists() {
        HostConsole _console = HostConsole._current;
        // The audit folder is removed first so the saved file is the only one there.
        string _dir = Application.dataPath + "/AuditLogs/";
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);

        _console.Save_AuditFile();
        string _file = Assert.Single(Directory.GetFiles(_dir));
        Assert.Contains("Server (Test Server) Initialized.", File.ReadAllText(_file));
        Assert.Contains("Audit log saved. (" + Path.GetFileName(_file) + ").", ConsoleLog);

        // After clearing, a further save writes nothing into the console log.
        _console.Clear_Log();
        _console.Save_AuditFile();
        Assert.Equal("", ConsoleLog);

        // An entry shows its identity's object name and is removed one frame after that object is
        // destroyed.
        GameObject _instance = new GameObject("Map_Instance");
        _console.Create_InstanceListEntry(_instance.AddComponent<NetworkIdentity>());
        HostScene.Run_Frames(1);
        Assert.Equal("Map_Instance", Get<Text>(Assert.Single(_console._instanceListEntries), "_dataText").text);
        Object.Destroy(_instance);
        HostScene.Run_Frames(1);
        Assert.Empty(_console._instanceListEntries);

        _console.Create_InstanceListEntry(new GameObject("Map_Other").AddComponent<NetworkIdentity>());
        // Disconnecting empties both lists, stops server and client and removes the local player.
        _console.Init_ServerDisconnect();
        Assert.Empty(_console._peerListEntries);
        Assert.Empty(_console._instanceListEntries);
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.False(Local);
    }
}
