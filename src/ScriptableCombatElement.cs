/*
 * Empty ScriptableObject type that holds no data of its own.
 */
using UnityEngine;

public class ScriptableCombatElement : ScriptableObject {
}
