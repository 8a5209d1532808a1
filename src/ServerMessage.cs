using UnityEngine;
using Mirror;
using Mirror.Examples.MultipleMatch;

/// <summary>
/// Sent from server to client; the text is written as is.
/// </summary>
public struct ServerMessage : NetworkMessage
{
    public string servMsg;
}
