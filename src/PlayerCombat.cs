/*
 * Holds a networked player's combat state, hitboxes and equipped weapon; the sheath condition is a
 * SyncVar, so the server's value reaches clients. Init_ShootProjectile copies the weapon's
 * projectile one unit ahead of the player, facing the player's way.
 */
using UnityEngine;
using Mirror;

public class PlayerCombat : NetworkBehaviour {
    [Header("Combat State")]
    public bool _isChargingWeapon = false;
    [SyncVar] public WeaponSheathCondition _currentSheathCondition = WeaponSheathCondition.Sheathed;
    public bool _isAirAttacked = false;

    [Header("Hitboxes")]
    public Collider _meleeHitBox = null;
    public Collider _meleeJumpHitBox = null;

    [Header("Equipped Weapon")]
    public ScriptableWeaponType _scriptableWeaponType = null;
    public ScriptableWeapon _equippedWeapon = null;

    /// <summary>
    /// Spawns the weapon's projectile in front of the player with the swing's force.
    /// </summary>
    public void Init_ShootProjectile(int _swingState) {
        GameObject _projectile = Instantiate(_equippedWeapon._projectilePrefab);
        _projectile.transform.position = transform.position + transform.forward;
        _projectile.transform.rotation = transform.rotation;
        // The swing state indexes _weaponForces: with forces {5, 10, 15}, a state of 1 gives a
        // force of 10.
        _projectile.GetComponent<DamageCollider>()._damageForce = _equippedWeapon._weaponForces[_swingState];
    }
}
