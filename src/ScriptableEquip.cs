/*
 * Empty ScriptableObject base from which armor and weapon assets derive.
 */
using UnityEngine;

public class ScriptableEquip : ScriptableObject {
}
