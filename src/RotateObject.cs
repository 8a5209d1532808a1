using UnityEngine;

/// <summary>
/// Spins its object by the set degrees per second.
/// </summary>
public class RotateObject : MonoBehaviour {
    [SerializeField] private Vector3 _rotationValues = Vector3.zero;

    public void Alter_RotationValues(Vector3 _values) => _rotationValues = _values;

    private void Update() => transform.localRotation = transform.localRotation * Quaternion.Euler(_rotationValues * Time.deltaTime);
}
