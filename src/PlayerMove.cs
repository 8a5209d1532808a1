using UnityEngine;

/// <summary>
/// Movement state and jumping: a jump moves the player up and forward, then lets it fall until it
/// finds ground.
/// </summary>
public class PlayerMove : MonoBehaviour {
    private CharacterController _playerController;
    public MovementAction _movementAction = MovementAction.Idle;
    public MovementLockType _movementLockType = MovementLockType.None;
    private Vector3 _jumpVelocity = Vector3.zero;
    private float _gravityMultiply = 0;

    private void Awake() => _playerController = GetComponent<CharacterController>();

    private void Update() {
        if (_movementAction != MovementAction.Jumping) return;

        _playerController.Move(_jumpVelocity * Time.deltaTime);
        _jumpVelocity.y -= _gravityMultiply * Time.deltaTime;

        // Lands once falling onto ground.
        if (_jumpVelocity.y < 0 && RayGroundCheck()) Set_MovementAction(MovementAction.Idle);
    }

    public void Set_MovementAction(MovementAction _action) => _movementAction = _action;

    public void InitJump(float _jumpForce, float _forwardForce, float _gravity) {
        _jumpVelocity = Vector3.up * _jumpForce + transform.forward * _forwardForce;
        _gravityMultiply = _gravity;
        Set_MovementAction(MovementAction.Jumping);
    }

    /// <summary>
    /// A short down cast onto "Ground" from just above the player's feet.
    /// </summary>
    public bool RayGroundCheck() => gameObject.scene.GetPhysicsScene().Raycast(transform.position + Vector3.up * 0.5f, Vector3.down,
        out RaycastHit _hit, 1.0f, LayerMask.GetMask("Ground"));
}
