using UnityEngine;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// A host console entry for one map instance.
/// </summary>
public class HC_InstanceListEntry : MonoBehaviour {
    public NetworkIdentity _netId;
    [SerializeField] private Text _dataText = null;

    public void Apply_MapInstanceData() => _dataText.text = _netId.gameObject.name;
}
