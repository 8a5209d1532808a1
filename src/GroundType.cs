/*
 * Marks an object with its ground material, which is Basic unless set.
 */
using UnityEngine;

public class GroundType : MonoBehaviour {
    public GroundMaterial groundMaterial = GroundMaterial.Basic;
}
