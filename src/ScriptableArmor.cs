/*
 * Armor equipment asset that holds one display index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "armor_", menuName = "ScriptableObjects/Equipment/Armor")]
public class ScriptableArmor : ScriptableEquip {
    public int _armorDisplayIndex = 0;
}
