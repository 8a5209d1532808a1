/*
 * Lets the local player climb ladders: entering a trigger on the Ladder layer attaches the player,
 * and each frame Handle_ClimbControl moves the CharacterController vertically from input, turns
 * the player toward the ladder and switches animations through server commands. Jumping or leaving
 * the trigger detaches; a jump also sets _climbAttachBuffer, which blocks reattaching for 0.45 s
 * so the same ladder doesn't catch the player at once.
 */
using Mirror;
using UnityEngine;

public class PlayerClimbing : NetworkBehaviour
{
    private Player _player;
    private PlayerMove _pMov;
    private PlayerVisual _pVisual;
    private CharacterController _playerController;

    [Header("Climbing")]
    public bool _isClimbing = false;
    [SerializeField]
    private float _climbSpeed = 9.85f;
    private Transform _ladderParent = null;
    private bool _climbAttachBuffer = false;
    /// <summary>
    /// Tracks whether the climb animation is playing, so playback commands are sent only when
    /// movement starts or stops, not every frame.
    /// </summary>
    private bool _isMoving = false;

    private void Awake()
    {
        _player = GetComponent<Player>();        
        _pMov = GetComponent<PlayerMove>();
        _pVisual = GetComponent<PlayerVisual>();
        _playerController = GetComponent<CharacterController>();
    }
    private void Update()
    {
        Handle_ClimbControl();
    }


    void Refresh_ClimbAttachBuffer() => _climbAttachBuffer = false;

    #region Ladder Climbing

    [ClientCallback]
    private void Handle_ClimbControl()
    {
        if (!NetworkClient.active) return;

        if (!isLocalPlayer) return;
        if (_player._inChat == true) return; //Do not perform when in chat
        if (_isClimbing == false) return;

        float vertMovement = InputControlManager.current.vert_input;

        if (vertMovement > 0)
        {
            _playerController.Move(new Vector3(0, vertMovement * _climbSpeed * Time.deltaTime, 0));
        }
        else
        {
            // Zero or negative input lands here; descending is 2.5 times faster, e.g. full down
            // input at 9.85 moves about 24.6 units per second.
            _playerController.Move(new Vector3(0, vertMovement * _climbSpeed * 2.5f * Time.deltaTime, 0));
        }
       

        if (vertMovement == 0)
        {
            if (_isMoving == true)
            {
                _pVisual.Cmd_SetPlaybackSpeed(0);
                _isMoving = false;
            }
        }
        else
        {
            // Only upward input restarts the climb animation; moving down leaves the current
            // playback state as it is.
            if (_isMoving == false && vertMovement > 0)
            {
                _pVisual.Cmd_SetPlaybackSpeed(1);
                _pVisual.Cmd_CrossFadeAnim("Climb", 0, 0);
                _isMoving = true;
            }
        }

        if (_ladderParent != null)
        {
            Vector3 lookAtTarget = _ladderParent.position - this.transform.position;
            // Flattened so the player turns only around the vertical axis.
            lookAtTarget.y = 0;

            this.transform.rotation = Quaternion.Lerp(this.transform.rotation,
                Quaternion.LookRotation(lookAtTarget), 16.5f * Time.deltaTime);

            // Only when the bottom is the sole contact, i.e. standing at the ladder's foot, is the
            // player pulled toward it; the vector is not normalized, so the pull grows with
            // distance.
            if (_playerController.collisionFlags == CollisionFlags.Below)
            {
                _playerController.Move(lookAtTarget * 20.5f * Time.deltaTime);
            }
        }

        if (Input.GetKeyDown(InputControlManager.current.jump))
        {
            if (_climbAttachBuffer == true) return;

            _isClimbing = false;
            _ladderParent = null;

            _pMov.InitJump(15.5f, -3.5f, 45);

            _pVisual.Cmd_SetPlaybackSpeed(1);
            _pVisual.Cmd_CrossFadeAnim("Jump", 0, 0);
            _climbAttachBuffer = true;
            // Invoke finds Refresh_ClimbAttachBuffer by its string name, so renaming that method
            // stops the buffer from clearing.
            Invoke("Refresh_ClimbAttachBuffer", 0.45f);
        }
    }


    [ClientCallback]
    void OnTriggerEnter(Collider other)
    {
        if (!NetworkClient.active) return;

        if (_isClimbing == true) return;

        if (other.gameObject.layer == LayerMask.NameToLayer("Ladder"))
        {
            // Blocks reattaching to a ladder the player just jumped from.
            if (_climbAttachBuffer == true) return;

            _isClimbing = true;
            _ladderParent = other.gameObject.transform;

            _pVisual.Cmd_CrossFadeAnim("Climb", 0, 0);
            _pVisual.Cmd_SetPlaybackSpeed(0);
            _isMoving = false;
        }      
    }
    
    [ClientCallback]
    void OnTriggerExit(Collider other)
    {
        if (!NetworkClient.active) return;

        if (_isClimbing == false) return;

        if (other.gameObject.layer == LayerMask.NameToLayer("Ladder"))
        {
            _isClimbing = false;
            _ladderParent = null;

            // Detaching restores normal playback speed, which climbing may have set to 0, before
            // the jump animation.
            _pVisual.Cmd_SetPlaybackSpeed(1);
            _pVisual.Cmd_CrossFadeAnim("Jump", 0, 0);
        }
    }
    #endregion
}
