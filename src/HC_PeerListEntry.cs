using UnityEngine;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// A host console entry for one connected peer.
/// </summary>
public class HC_PeerListEntry : MonoBehaviour {
    public int _dataID;
    public Player _peerPlayer;
    public NetworkIdentity _netId;
    [SerializeField] private Text _dataText = null;

    public void Apply_PeerDataEntry() => _dataText.text = string.Format("[connID: {0}] {1}", _dataID, _peerPlayer._nickname);
}
