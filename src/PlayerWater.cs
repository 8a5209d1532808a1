using UnityEngine;

/// <summary>
/// Tracks whether the player is inside a "Water" trigger.
/// </summary>
public class PlayerWater : MonoBehaviour {
    public bool _isInWater = false;

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Water")) _isInWater = true;
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Water")) _isInWater = false;
    }
}
