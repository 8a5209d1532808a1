/*
 * Defines two Mirror messages: one carries a player's name, currency, appearance, stats and
 * inventory; the other carries arrays of positions and Euler rotations.
 */
using UnityEngine;
using Mirror;

public struct PlayerProfileDataMessage : NetworkMessage
{
	public string _nickName;
	public int _currency;
	public PlayerAppearance_Profile _appearanceProfile;
	public PlayerStats_Profile _statsProfile;

	public ItemData[] _inventoryProfile;
}


public struct MoveObjectUpdateMessage : NetworkMessage
{
	public Vector3[] _positions;
	public Vector3[] _rotations; //euler angle
}
