/*
 * Runs a player's skill casting across client and server with Mirror. The local client reads
 * action-bar keys, checks casting conditions, marks itself casting and sends Cmd_InitSkill; the
 * server rechecks index, mana and idle state, sets the Casting action and broadcasts
 * Rpc_StartCastChannelEffect so every client starts the channel effect. Each frame
 * Handle_ChannelCasting counts up _castTimer while a skill is set, then either watches for
 * interrupt input or, once the skill's cast time is reached, has the server release the skill and
 * tell clients to do the same. Interrupts and releases both end in Reset_CastConditions, and a
 * separate global cooldown gates how often the client may start a skill.
 */
using Mirror;
using UnityEngine;

public class PlayerCasting : NetworkBehaviour
{
    private Player _player = null;
    private StatusEntity _pStatus = null;   
    private PlayerCombat _pCombat = null;
    private PlayerTargeting _pTargeting = null;
    public PlayerCastEffect _playerCastEffect = null;


    /// <summary>
    /// Four slots, while Handle_SkillControl offers indices 0 to 5; Client_SelectSkill reports "No
    /// Skill" for indices past the array length.
    /// </summary>
    public ScriptableSkill[] _skillLoadout = new ScriptableSkill[4];

    [SerializeField]
    private ParticleSystem learningEffect = null;

    /// <summary>
    /// Seconds since the channel began; zeroed at frame start whenever _isCasting is false, and by
    /// Reset_CastConditions.
    /// </summary>
    private float _castTimer = 0;
    public ScriptableSkill _setSkill = null;
    public bool _isCasting = false;
    /// <summary>
    /// Latches after one interrupt request so the command is sent at most once per cast until
    /// Reset_CastConditions clears it.
    /// </summary>
    private bool _initCastInterruptInput = false;

    [Header("Ability Global Cooldown")]
    public float _globalCooldown = 0.25f;
    /// <summary>
    /// Counts down to zero; _underGlobalCooldown is recomputed from it every frame in
    /// Handle_GlobalCoolDown.
    /// </summary>
    public float _cooldownTimer = 0;
    public bool _underGlobalCooldown = false;


    private void Awake()
    {
        _player = GetComponent<Player>();
        _pStatus = GetComponent<StatusEntity>();
        _pCombat = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
    }

    private void Update()
    {
        // Input runs first, so a skill selected this frame already has its timer advanced by
        // Handle_ChannelCasting in the same frame.
        Handle_SkillControl();
        Handle_ChannelCasting();
        Handle_GlobalCoolDown();
    }

    #region Skill/Ability Control & Cast Initializing
    [ClientCallback]
    public void Handle_SkillControl()
    {
        if (!NetworkClient.active) return;

        if (!_player.isLocalPlayer) return;
        if (_player._bufferingStatus) return; //Dont do anything when buffering
        if (_player._inChat) return; //Do not perform when in chat
        if (_player._inUI) return; //Do not perform when in UI

        // Each key is checked on its own, so several presses in one frame each attempt a
        // selection.
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0)) Client_SelectSkill(0);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_1)) Client_SelectSkill(1);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_2)) Client_SelectSkill(2);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_3)) Client_SelectSkill(3);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_4)) Client_SelectSkill(4);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_5)) Client_SelectSkill(5);
    }

    [ClientCallback]
    public void Client_SelectSkill(int _index)
    {
        if (!NetworkClient.active) return;

        // Conditions are tested in order and only the first failing one shows its prompt; no
        // command or cooldown starts unless all pass.
        if (_player._currentPlayerCondition == PlayerCondition.Dead)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("You're dead");
        }
        else if (_underGlobalCooldown == true)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("On Cooldown");
            return;
        }
        else if (this.gameObject.GetComponent<PlayerMove>()._movementLockType != MovementLockType.None)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Stunned");
        }
        else if (_index >= _skillLoadout.Length || _skillLoadout[_index] == null)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("No Skill");
        }
        else if (_player._currentPlayerAction != PlayerAction.Idle)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Not Ready");
            return;
        }
        else if (this.GetComponent<PlayerCombat>()._isChargingWeapon == true)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Busy");
            return;
        }       
        else if (_skillLoadout[_index]._requireTarget == true && !_pTargeting._syncSelectedEntity)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("No Target");
        }
        else if (_pStatus._currentMana < _skillLoadout[_index]._manaCost) 
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Not enough mana");
        }
        else
        {
            // Set locally before the server answers, so the cast timer starts on this client right
            // away.
            _setSkill = _skillLoadout[_index];
            _isCasting = true;

            Cmd_InitSkill(_index);

            // Uses the value last copied in Handle_GlobalCoolDown; for example 0.25 s lasts about
            // 15 frames at 60 fps.
            _cooldownTimer = _globalCooldown;
            _underGlobalCooldown = true;
        }
    }

    [Command]
    public void Cmd_InitSkill(int _index)
    {
        // The server repeats the client's checks because the index comes from the client; any
        // failure drops the request without a reply.
        if (_index < 0 || _index >= _skillLoadout.Length) return;
        if (_skillLoadout[_index] == null) return;
        if (_pStatus._currentMana < _skillLoadout[_index]._manaCost) return; //PREVENT DESYNC ON MANA STATUS
        if (_player._currentPlayerAction != PlayerAction.Idle) return;

        _player._currentPlayerAction = PlayerAction.Casting;
        _pCombat._currentSheathCondition = WeaponSheathCondition.Sheathed;

        // Init_SkillInput runs only on the server, before clients are told to start their channel
        // effect.
        _skillLoadout[_index].Init_SkillInput(_pStatus);

        Rpc_StartCastChannelEffect(_index);
    }

    [ClientRpc]
    private void Rpc_StartCastChannelEffect(int _index)
    {
        // Clients resolve the skill by index into their own _skillLoadout, so the effect shown
        // depends on that slot holding the same skill as on the server.
        _setSkill = _skillLoadout[_index];
        _playerCastEffect.Play_ChannelEffect(_skillLoadout[_index]);
    }

    [ServerCallback]
    public void Cast_Skill(ScriptableSkill _skill)
    {
        if (!NetworkServer.active) return;

        // Starts a cast directly on the server without the client path; Handle_ChannelCasting then
        // times and releases it.
        _setSkill = _skill;
        _isCasting = true;
    }

    #endregion


    #region Handle Global Cooldown
    private void Handle_GlobalCoolDown()
    {
        // Re-read from the game manager every frame, so a changed value applies to the next skill
        // use.
        _globalCooldown = GameManager._current._statLogics._skillGlobalCooldown;
        // Recomputed before the countdown, so the flag clears on the frame after the timer reaches
        // 0.
        _underGlobalCooldown = _cooldownTimer > 0;

        if (_underGlobalCooldown == true)
        {
            if (_cooldownTimer > 0)
            {
                _cooldownTimer -= Time.deltaTime;
            }

            if (_cooldownTimer <= 0)
            {
                // Clamped so a long frame never leaves a negative timer.
                _cooldownTimer = 0;
            }
        }
    }
    #endregion

    #region Channel Casting
    private void Handle_ChannelCasting()
    {
        if (_player._bufferingStatus == true) return;
        // Where a skill was set only by Rpc_StartCastChannelEffect, _isCasting stays false, so the
        // timer restarts every frame and never reaches the cast time; such copies are released by
        // Rpc_Client_CastSkill instead.
        if (!_isCasting) _castTimer = 0;

        if (_setSkill != null)
        {
            _castTimer += Time.deltaTime;
        }
        else
        {
            return;
        }

        //SERVER COMMANDS
        if (_pStatus._currentHealth <= 0)
        {
            // On clients Server_InterruptCast returns at once, so only the server clears _setSkill
            // here; the null check then ends this frame's work.
            Server_InterruptCast();
            if (_setSkill == null) return;
        }

        // Example: with _castTime 1.5 the local player can interrupt for 1.5 s; after that each
        // frame calls Server_CastSkill, which does nothing off the server.
        if (_castTimer < _setSkill._castTime)
        {
            Handle_CastingControl();
        }
        else
        {
            Server_CastSkill();
        }
    }

    [ClientCallback]
    private void Handle_CastingControl()
    {
        if (!NetworkClient.active) return;

        if (!isLocalPlayer) return;
        if (_initCastInterruptInput == true) return;

        var _keys = InputControlManager.current;
        bool input = Input.GetKeyDown(_keys.attack) || Input.GetKeyDown(_keys.dash) || (Input.GetKeyDown(_keys.interact));

        // Attack, dash or interact count as interrupt keys only when the mouse axis type is
        // selected.
        bool interruptInput = (_keys.axisType == AnalogAxisType.Axis_Mouse && input);

        if (interruptInput)
        {
            Cmd_InitCastInterrupt();
            _initCastInterruptInput = true;
        }
    }

    [Command]
    public void Cmd_InitCastInterrupt()
    {
        Server_InterruptCast();
    }

    [ServerCallback]
    public void Server_InterruptCast()
    {
        if (!NetworkServer.active) return;

        // Returning to Idle lets Cmd_InitSkill accept the next cast.
        _player._currentPlayerAction = PlayerAction.Idle;

        // The RPC also runs Reset_CastConditions on each client, clearing their timer and skill
        // alongside the server's.
        Rpc_Client_InterruptCast();
        Reset_CastConditions();
    }

    [ClientRpc]
    private void Rpc_Client_InterruptCast()
    {
        _playerCastEffect.Play_InterruptEffect();
        Reset_CastConditions();
    }

    [ServerCallback]
    public void Server_CastSkill()
    {
        if (!NetworkServer.active) return;

        if (_setSkill == null) return;

        _player._currentPlayerAction = PlayerAction.Idle;
        // The server runs the stored skill's behavior; clients run their own copy in
        // Rpc_Client_CastSkill, found by name.
        _setSkill.Init_SkillBehavior(_pStatus);

        _playerCastEffect.Play_CastEffect();
        // Sent by name rather than slot index, so GameManager.LocateSkill has to find it on every
        // client.
        Rpc_Client_CastSkill(_setSkill._skillName);
        Reset_CastConditions();
    }

    [ClientRpc]
    private void Rpc_Client_CastSkill(string _skillName)
    {
        // On the host the server has already released the skill and cleared it, so it is not
        // released twice.
        if (_setSkill == null) return;

        ScriptableSkill skill = GameManager._current.LocateSkill(_skillName);

        // Returns without effects if no skill has this name.
        if (skill == null) return;

        skill.Init_SkillBehavior(_pStatus);

        _playerCastEffect.Play_CastEffect();
        Reset_CastConditions();
    }

    /// <summary>
    /// Shared end of every cast on server and client: clears the interrupt latch, stops channel
    /// visuals and zeroes state so Handle_ChannelCasting returns early next frame.
    /// </summary>
    private void Reset_CastConditions()
    {
        _initCastInterruptInput = false;
        _playerCastEffect.Stop_ChannelEffect();

        _setSkill = null;
        _isCasting = false;
        _castTimer = 0;

    }
    #endregion
}
