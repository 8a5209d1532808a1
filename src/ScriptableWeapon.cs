/*
 * Weapon equipment asset with a weapon type, three force values and a projectile prefab.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weapon_", menuName = "ScriptableObjects/Equipment/Weapon")]
public class ScriptableWeapon : ScriptableEquip {
    public ScriptableWeaponType _scriptableWeaponType = null;
    public float[] _weaponForces = new float[3];
    public GameObject _projectilePrefab = null;
}
