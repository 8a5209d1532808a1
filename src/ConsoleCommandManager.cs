/*
 * Dispatches a host console command by its name. "help" logs two usage lines, "kick" disconnects a
 * peer chosen by nickname, and any other name logs an unknown-command message.
 */
using UnityEngine;

/// <summary>
/// Runs the host console's slash commands; every answer is logged in the console.
/// </summary>
public class ConsoleCommandManager : MonoBehaviour {
    public void Init_ConsoleCommand(string _cmd, string _args) {
        switch (_cmd) {
            case "help":
                HostConsole._current.New_LogMessage("/help : lists the console commands.");
                HostConsole._current.New_LogMessage("/kick <nickname> : disconnects the peer with that nickname.");
                break;
            case "kick":
                Kick_Peer(_args);
                break;
            default:
                HostConsole._current.New_LogMessage("Unknown command: " + _cmd);
                break;
        }
    }

    private void Kick_Peer(string _nickname) {
        foreach (HC_PeerListEntry _entry in HostConsole._current._peerListEntries) {
            // String equality is exact and case-sensitive, and only the first matching peer is
            // kicked; when none matches, a message is logged instead.
            if (_entry._peerPlayer._nickname == _nickname) {
                _entry._peerPlayer.connectionToClient.Disconnect();
                return;
            }
        }
        HostConsole._current.New_LogMessage("No peer with the nickname: " + _nickname);
    }
}
