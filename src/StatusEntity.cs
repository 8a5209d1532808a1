using Mirror;

/// <summary>
/// Health and mana, starting from the stat logics' base values.
/// </summary>
public class StatusEntity : NetworkBehaviour {
    [SyncVar] public int _currentHealth = 0;
    [SyncVar] public int _currentMana = 0;

    private void Awake() {
        _currentHealth = GameManager._current._statLogics._baseMaxHealth;
        _currentMana = GameManager._current._statLogics._baseMaxMana;
    }
}
