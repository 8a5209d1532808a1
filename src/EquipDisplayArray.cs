/*
 * Keeps a list of GameObjects that make up an equipment display.
 */
using UnityEngine;

public class EquipDisplayArray : MonoBehaviour {
    public GameObject[] _displayArray;
}
