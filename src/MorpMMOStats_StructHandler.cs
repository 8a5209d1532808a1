/*
 * Plain value structs for a damage hit, a stat block, a named attribute and an item stack; they
 * hold fields only and have no methods. Because they are structs, assigning one copies every
 * field.
 */
using UnityEngine;
using Mirror;

////////////////// STRUCTS

public struct DamageStruct
{
	public int _damageValue;
	public Vector3 _dir;
	public ScriptableCombatElement _damageElement;
	public DamageWeight _damageWeight;
	public float _appliedForce;
	public int _passedLevel;
	public bool _isCriticalHit;
	public bool _ignoreIFrames;
}

public struct StatStruct
{
	public int _maxHealth;
	public int _maxMana;
	public int _maxExp;
	public int _attack;
	public int _magicAttack;
	public int _rangedAttack;
	public int _defense;
	/// <summary>
	/// Both chance values are floats, while the other stats are whole numbers.
	/// </summary>
	public float _evasionChance;
	public float _critChance;
}

public struct AttributeStruct
{
	public string _attributeName;
	public int _attributeID;
	public int _attributeValue;
} 


public struct ItemStruct
{
	public string _itemName;
	public int _quantity;
	public int _maxQuantity;
	public bool _isEquipped;

	public int _attack;
	public int _defense;
	public int _magicAttack;
	public int _rangedAttack;
}
