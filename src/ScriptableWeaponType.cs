/*
 * Defines an asset that designers create from the editor's asset menu, describing one kind of
 * weapon: its combat style, shield allowance, attack timing, hitbox size and duration, jump attack
 * forces, sound clips and animation handles. It only stores values, and each new asset starts from
 * the defaults written here.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weaponType_", menuName = "ScriptableObjects/Game Logic/Weapon Type")]
public class ScriptableWeaponType : ScriptableObject {
    [Header("Scriptable Weapon Type")]
    public string _weaponTypeName = "New WeaponType";
    public Sprite _weaponTypeIcon = null;
    public WeaponCombatType _combatType = WeaponCombatType.Melee;
    public DamageWeight _damageWeight = DamageWeight.Medium;
    public bool _allowShield = false;

    [Header("Standard Attacking")]
    public float _attackActionBuffer = 1.25f;
    public float _attackSwingCooldown = 0.80f;
    public float _maxComboResetBuffer = 1.35f;
    [Space]
    public Vector3 _hitboxScale = Vector3.one;
    public float _hitboxTime = 0.15f;

    [Header("Melee - Jump Attacking")]
    public Vector3 _jumpAtkHitboxScale = Vector3.one;
    public float _jumpAtkHitboxTime = 1.25f;
    public bool _jumpAtkPersistantDamage = true;
    /// <summary>
    /// If this is used as the repeat interval, the defaults fit about ten hits into one jump
    /// attack: 1.25 divided by 0.12 is about 10.4.
    /// </summary>
    public float _persistantDamageRate = 0.12f;
    [Space]
    public float _JumpAttackJumpForce = 5f;
    public float _JumpAttackFowardForce = 25f;
    public float _JumpAttackJumpGravityMultiply = 50f;

    [Header("Weapon Type Audio")]
    public AudioClip _sheatheSfx;
    public AudioClip _unsheatheSfx;
    public AudioClip _swingSfx;

    [Header("Animation Clip Params")]
    public string _weaponTypeSheatheClipHandle = "PutAway_typeName";
    public string _weaponTypeUnsheatheClipHandle = "Hold_typeName";
    public string _weaponTypeAttackClipHandle = "typeName_atk";
    public string _weaponTypeJumpAttackClipHandle = "typeName_jumpAtk";
    public string _weaponTypeJumpLandClipHandle = "typeName_jumpLand";
    public string _weaponTypeChargeHandle = "typeName_charge";
    public float _smoothBetweenClips = 0f;
    public int _weaponDisplaySheathedIndex = 0;
    public int _weaponDisplayUnsheathedIndex = 0;
}
