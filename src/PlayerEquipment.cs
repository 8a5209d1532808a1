/*
 * Holds the player's equipped items as a list of EquipData.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerEquipment : MonoBehaviour {
    public List<EquipData> _equips = new List<EquipData>();
}
