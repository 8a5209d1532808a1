/*
 * Holds one synchronized GameObject reference, which starts as null.
 */
using UnityEngine;
using Mirror;

public class PlayerTargeting : NetworkBehaviour {
    [SyncVar] public GameObject _syncSelectedEntity = null;
}
