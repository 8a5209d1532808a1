/*
 * Empty ScriptableObject type that holds no data of its own.
 */
using UnityEngine;

public class PlayerStats_Profile : ScriptableObject {
}
