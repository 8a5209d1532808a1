/*
 * Carries the damage force that a projectile copy is given when it is fired.
 */
using UnityEngine;

public class DamageCollider : MonoBehaviour {
    public float _damageForce = 0;
}
