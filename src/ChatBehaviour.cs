using UnityEngine;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// The player's chat: tracks input focus and writes server messages into the chat log.
/// </summary>
public class ChatBehaviour : NetworkBehaviour {
    public bool focusedInChat = false;
    [SerializeField] private InputField _chatInputField = null;
    [SerializeField] private Text _chatLogText = null;

    public override void OnStartLocalPlayer() {
        base.OnStartLocalPlayer();
        NetworkClient.RegisterHandler<ServerMessage>(Handle_ServerMessage);
    }

    private void Update() => focusedInChat = _chatInputField.isFocused;

    private void Handle_ServerMessage(ServerMessage _msg) => _chatLogText.text += _msg.servMsg + "\n";
}
