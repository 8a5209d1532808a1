/*
 * Gathers the game's category and state enums, most backed by byte to keep values small, and two
 * interfaces for objects that take damage or can be interacted with. Members are numbered from
 * zero in declaration order, so reordering them changes any stored or sent value.
 */
using UnityEngine;
using Mirror;

////////////////// ENUMS

public enum WeaponCombatType : byte
{
	Melee, Ranged, Magic
}

public enum SkillType : byte
{
	Offensive, Utility, Support
}

public enum SkillTargetType : byte
{
	TargetAll, TargetEnemy, TargetFriendly
}


public enum SkillControlType : byte
{
	Standard, Channel, Holdkey
}

public enum VersusCondition : byte
{
	Pve, Pvp
}


public enum ItemRarity : byte
{
	Trash, Common, Rare, Exotic
}

public enum AnalogAxisType : byte
{
	Axis_Mouse, Axis_Xbox, Axis_Playstation, Axis_Misc
}


public enum EyeCondition : byte
{
	Center, Up, Down, Left, Right, Hurt, Happy, Pissed, Closed
}

public enum MouthCondition : byte
{
	Closed, Open, Hurt, Happy, Pissed
}

public enum GameCondition : byte
{
	Loading_Game, In_Game
}

public enum MainMenuCondition : byte
{
	MainMenu, CharacterSelect, CharacterCreation, ServerMenu, In_Game
}

/// <summary>
/// Backed by int rather than byte, like GroundMaterial and FloatTextColor, which use the default
/// int type.
/// </summary>
public enum DungeonKey_Type : int
{
	Ruby, Sapphire, Emerald
}

//Player Condition
public enum PlayerAction : byte
{
	Idle, Attacking, Casting, Interacting	
}


public enum MovementAction : byte
{
	Idle, Moving, Jumping, Dashing, JumpDashing, Falling, Climbing
}

//Movement Lock Types 
public enum MovementLockType : byte
{
	None, Soft_lock, Soft_lock_bounce, Hard_lock
}


public enum NetworkInitCondition : byte
{
	Singleplayer, Host_Multiplayer, Join_Multiplayer
}

public enum WeaponSheathCondition : byte
{
	Sheathed, Unsheathed
}

public enum SwingState : byte
{
	Swing_One, Swing_Two, Swing_Three
}

public enum PlayerCondition : byte
{
	Connecting, Spawning, Active, Dead
}

public enum WeightCondition : byte
{
	None, Encumbered
}

public enum ZoneType : byte
{
	Town, Field, Dungeon, Arena
}

public enum DamageType : byte
{
	/// <summary>
	/// Has the same members in the same order as WeaponCombatType, so a cast from one to the other
	/// maps Melee to Melee, Ranged to Ranged and Magic to Magic.
	/// </summary>
	Melee, Ranged, Magic
}

public enum GroundMaterial
{
	Basic, Stone, Grass, Water, Wood
}

public enum CreepCondition : byte
{
	Idle, Aggro, Dead, Respawning
}

public enum CreepHostilityCondition : byte
{
	Neutral, Hostile
}

public enum FloatTextColor
{
	Miss, Damage, PlayerTakeDamage, Exp, Heal
}

public enum DamageWeight : byte
{
	Light,
	Medium,
	Heavy
}

public enum Damage_Strength : byte
{
	Weak, Normal, Strong
}

public enum BlendMode : byte
{
	Multiply, Overlay, Screen
}







public interface ITakeDamage
{
    /// <summary>
    /// The struct arrives by value, so changes made inside TakeDamage do not reach the caller's
    /// copy.
    /// </summary>
    void TakeDamage(DamageStruct _damage);
}

public interface IInteractable
{
    /// <summary>
    /// Takes a Mirror NetworkIdentity, which is why this file imports Mirror.
    /// </summary>
    void OnInteract(NetworkIdentity _netID);
}
