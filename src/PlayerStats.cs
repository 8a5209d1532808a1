/*
 * Player level, synchronized from server to clients, starting at 1.
 */
using Mirror;

public class PlayerStats : NetworkBehaviour {
    [SyncVar] public int _currentLevel = 1;
}
