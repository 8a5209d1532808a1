using UnityEngine;
using Mirror;

/// <summary>
/// Mirror network message whose only content is one string, servMsg.
/// </summary>
public struct ServerMessage : NetworkMessage
{
    public string servMsg;
}
