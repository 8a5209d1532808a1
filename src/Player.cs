/*
 * Core networked player component. Its synced fields carry the nickname, condition states,
 * invulnerability and hurt flags, and their hooks drive the load screen, model rendering and hurt
 * visuals on each client. Every frame, Update runs a client pass and a server pass. The client
 * pass names the object, works out the buffering, UI and chat flags, and updates the name tag
 * against _mainPlayer. The server pass counts down the invulnerability and hurt timers and clears
 * their flags when they run out. Set_IFrame starts the invulnerability timer, and the public
 * _currentHurtBuffer is counted down the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class Player : NetworkBehaviour {
    /// <summary>
    /// The local player, set in OnStartLocalPlayer; it is the reference point for every name tag's
    /// distance and level colour.
    /// </summary>
    public static Player _mainPlayer { get; private set; }
    private PlayerMove _pMove;
    private PlayerStats _pStats;
    private PlayerCombat _pCombat;
    private PlayerVisual _pVisual;
    private StatusEntity _statusEntity;
    /// <summary>
    /// True while the application window is out of focus; set by OnApplicationFocus.
    /// </summary>
    private bool _checkQuit;
    /// <summary>
    /// The coloured level label, rebuilt on each frame the tag is shown.
    /// </summary>
    private string _lvlDisp;

    [Header("Player General Params")]
    [SyncVar] public string _nickname = "null";
    [SyncVar(hook = nameof(OnPlayerIFrame))] public bool _inIFrame = false;
    [SyncVar(hook = nameof(OnGameConditionChange))] public GameCondition _currentGameCondition = GameCondition.Loading_Game;
    [SyncVar(hook = nameof(OnPlayerConditionChange))] public PlayerCondition _currentPlayerCondition = PlayerCondition.Connecting;
    [SyncVar(hook = nameof(OnVersusConditionChange))] public VersusCondition _currentVersusCondition = VersusCondition.Pve;
    [SyncVar] public PlayerAction _currentPlayerAction = PlayerAction.Idle;
    public bool _inUI = false, _inChat = false, _bufferingStatus = false;
    [SyncVar(hook = nameof(OnPlayerHurt))] public bool _isHurt = false;
    /// <summary>
    /// Seconds of hurt state left, counted down only on the server, which clears _isHurt when it
    /// runs out.
    /// </summary>
    public float _currentHurtBuffer = 0;
    /// <summary>
    /// Seconds of invulnerability left, set by Set_IFrame.
    /// </summary>
    private float _currentIFrameBuffer = 0;
    [SyncVar] public bool _isHostPlayer = false;


    [Header("Player World UI")]
    [SerializeField] private Text _nicknameText = null;

    private void OnPlayerHurt(bool oldBool, bool newBool) {
        // On hurt the model glows red and shader refresh stops; on recovery Enable_RefreshShader
        // turns refresh back on.
        if (newBool) {
            _pVisual._raceModelRenderMod.GlowTintShader(Color.red);
            _pVisual._raceModelRenderMod._RefreshShader = false;

            _pVisual._hurtCloudEffect.Play();
            _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 0);

        } else {
            _pVisual._raceModelRenderMod.Enable_RefreshShader();
            _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 2.25f);
        }
    }

    private void OnPlayerIFrame(bool _oldBool, bool _newBool) {}

    private void OnGameConditionChange(GameCondition oldCondition, GameCondition newCondition) {
        // Load screen changes apply only on the owning client, but every copy of the player shows
        // its model only while In_Game.
        if (isLocalPlayer) {
            if (newCondition == GameCondition.Loading_Game) {
                LoadSceneManager._current.Init_LoadScreen();
            }  
            if (newCondition == GameCondition.In_Game) {
                LoadSceneManager._current.Disable_LoadScreen();
                // Movement is reset to Idle on entering the game.
                _pMove.Set_MovementAction(MovementAction.Idle);
            }
        }

        _pVisual.RenderPlayerModel(newCondition == GameCondition.In_Game);
    }

    private void OnPlayerConditionChange(PlayerCondition oldCondition, PlayerCondition newCondition) {
        if (newCondition == PlayerCondition.Dead) {
            Player_OnDeath();
        }
    }

    private void OnVersusConditionChange(VersusCondition oldCondition, VersusCondition newCondition) {

    }

    private void Awake() {
        // Sibling components are cached once; the hooks and handlers use them directly, so they
        // must be on the same GameObject.
        _pMove = GetComponent<PlayerMove>();
        _pStats = GetComponent<PlayerStats>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();
        _statusEntity = GetComponent<StatusEntity>();
    }

    public override void OnStartAuthority() {
        base.OnStartAuthority();
        // True only when this process is both server and client, which is the host's own player.
        _isHostPlayer = isServer && isClient;
    }

    public override void OnStartLocalPlayer() {
        base.OnStartLocalPlayer();
        _mainPlayer = this;
        // OnGameConditionChange hides this load screen once the condition becomes In_Game.
        LoadSceneManager._current.Init_LoadScreen();
    }

    public override void OnStopLocalPlayer() {
        base.OnStopLocalPlayer();
        // Profile saving on local-player stop is skipped while the window is out of focus.
        if (!_checkQuit
         && _currentGameCondition == GameCondition.In_Game) {
            ProfileDataManager._current.Save_ProfileData();
        }
    }

    private void OnApplicationFocus(bool focus) {
        _checkQuit = !focus;
    }

    private void Update() {
        // Each pass returns early when its side of the network isn't active, so a host runs both.
        Handle_ClientConditions();
        Handle_ServerConditions();
    }

    [ClientCallback]
    private void Handle_ClientConditions() {
        if (!NetworkClient.active) return;
        // Only pure clients rename here; on a host, Handle_ServerConditions names the object with
        // its connection id.
        if (isClientOnly) {
            this.gameObject.name = "_player(" + _nickname + ")";
        }
        // Buffering is true while the player is connecting or the game is loading.
        _bufferingStatus = _currentPlayerCondition == PlayerCondition.Connecting || _currentGameCondition == GameCondition.Loading_Game;
        Handle_NameTag();
        if (isLocalPlayer) {
            // Tab menu and console count as UI, and chat or console input counts as chat, only for
            // the local player.
            _inUI = TabMenu._current._isOpen || HostConsole._current._isOpen;
            _inChat = GetComponent<ChatBehaviour>().focusedInChat || HostConsole._current._focusedInInput;
        }

    }

    [ClientCallback]
    private void Handle_NameTag() {
        if (!NetworkClient.active) return;
        // Name tags wait until the local player exists.
        if (!_mainPlayer) return;

        // Tags are hidden for players in another scene or not yet in game.
        if (this.gameObject.scene != _mainPlayer.gameObject.scene || _currentGameCondition != GameCondition.In_Game) {
            _nicknameText.transform.parent.gameObject.SetActive(false);
            return;

        } else {
            // Player distance culling
            float playerDist = Vector3.Distance(this.transform.position, _mainPlayer.transform.position);
            // The tag is visible only within 25.95 units of the local player.
            if (playerDist <= 25.95f) _nicknameText.transform.parent.gameObject.SetActive(true);

            else _nicknameText.transform.parent.gameObject.SetActive(false);


            // Display player relative level
            int lvlDifference = _pStats._currentLevel - _mainPlayer._pStats._currentLevel;
            if (lvlDifference < -2) _lvlDisp = string.Format("<color=lime>(lv-{0})</color>", _pStats._currentLevel);
            if (lvlDifference >= -2) _lvlDisp = string.Format("<color=yellow>(lv-{0})</color>", _pStats._currentLevel);
            if (lvlDifference >= 5) _lvlDisp = string.Format("<color=orange>(lv-{0})</color>", _pStats._currentLevel);
            if (lvlDifference >= 7) _lvlDisp = string.Format("<color=red>(lv-{0})</color>", _pStats._currentLevel);
            _nicknameText.text = _nickname + " <b>" + _lvlDisp + "</b>";  
        }
    }

    [ServerCallback]
    private void Handle_ServerConditions() {
        if (!NetworkServer.active) return;
        // The server-side name includes the connection id.
        this.gameObject.name = string.Format("[connID: {0}] _player({1})", connectionToClient.connectionId, _nickname);
        // When a timer runs out, its flag is set false on every later frame. For example,
        // Set_IFrame(0.5f) keeps _inIFrame true for about half a second of server frames.
        if (_currentIFrameBuffer > 0) {
            _currentIFrameBuffer -= Time.deltaTime;
        } else {
            _inIFrame = false;
        }

        if (_currentHurtBuffer > 0) {
            _currentHurtBuffer -= Time.deltaTime;
        } else {
            _isHurt = false;
        }
    }

    ///<summary>
    /// Set IFrame, a period of time where the player cannot receive damage.
    ///</summary>
    [ServerCallback]
    public void Set_IFrame(float _time) {
        if (!NetworkServer.active) return;
        // Timer and flag are set together, so the flag holds until the countdown passes zero.
        _currentIFrameBuffer = _time;
        _inIFrame = true;
    }

    public void Player_OnDeath() {
        if (isServer) {
        }
    }
}
