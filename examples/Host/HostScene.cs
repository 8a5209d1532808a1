// The start's scene: builds in code the objects that the game's scene and player prefab would hold,
// with the references the engine's inspector would set, and plays the engine's part in running it.
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the handles that later calls need after Build returns: the network manager to start, the
/// console input to type into, and the shared profile and skill assets.
/// </summary>
public class HostScene {
    /// <summary>
    /// Step length passed to Engine.Frame on every frame this class runs: 1/60 ≈ 0.0167 s, so
    /// Run_Frames(60) covers one second of simulated time.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// _prefabs is not parented under _root, so activating the scene leaves it and every template
    /// under it inactive.
    /// </summary>
    public GameObject _root, _prefabs, _ground;
    public AtlyssNetworkManager _networkManager;
    /// <summary>
    /// The same InputField the console holds as _consoleInputField; Type_ConsoleLine writes into it
    /// directly.
    /// </summary>
    public InputField _consoleInput;
    public Text _errorPrompt;
    public GameObject _loadScreen;
    /// <summary>
    /// Fireball, Heal and Strike in that order; GameManager and the player template's skill loadout
    /// share these same instances.
    /// </summary>
    public ScriptableSkill[] _skills;
    /// <summary>
    /// Used both by ProfileDataManager, whose Get_ProfileData result the client sends on connect,
    /// and by the player template's PlayerVisual.
    /// </summary>
    public PlayerAppearance_Profile _appearanceProfile;

    /// <summary>
    /// Builds the scene inactive, then activates it so every Awake sees its references set.
    /// </summary>
    public static HostScene Build(string _serverName) {
        HostScene _scene = new HostScene();
        GameObject _root = _scene._root = new GameObject("Scene");
        // Components added to an inactive object get no Awake yet, so singletons such as
        // GameManager._current stay unset while the rest is built.
        _root.SetActive(false);
        // Prefabs stay inactive; only their copies run.
        GameObject _prefabs = _scene._prefabs = new GameObject("Prefabs");
        // Because Prefabs is never parented to the scene root, its children keep activeSelf true;
        // a copy made by Instantiate without a parent is therefore active even though its template
        // is not.
        _prefabs.SetActive(false);

        // Game data
        ScriptablePlayerRace _race = ScriptableObject.CreateInstance<ScriptablePlayerRace>();
        _race._raceTag = "human";
        // The race model template is built before the profile, and the tag "human" is the string
        // GameManager.LocateRace must be given to find this race.
        _race._raceModel = Build_RaceModel(_prefabs);
        PlayerAppearance_Profile _profile = _scene._appearanceProfile = ScriptableObject.CreateInstance<PlayerAppearance_Profile>();
        _profile._setRaceTag = _race._raceTag;
        // Through PlayerRaceModel._SetHairIndex and _SetEarIndex, a value of 1 would show hair_1
        // and ear_1 of the two displays Build_RaceModel creates; any value of 2 or more would hide
        // both.
        _profile._setHairStyle = 1;
        _profile._setEar = 1;
        _profile._bottomWeight = 25;
        _profile._hairStyleHue = 0.5f;
        // PlayerRaceModel._setSkinColorProfile writes these four values to the shader floats _Hue,
        // _Saturation, _Brightness and _Contrast.
        _profile._setSkinColorProfile = new ColorAdjustShader_Profile { _hue = 0.2f, _saturation = 1, _brightness = 1, _contrast = 1 };

        // One empty object under Prefabs serves as the _skillObject of all three skills.
        GameObject _skillObject = Child(_prefabs, "skillObject");
        // Order matters because Build_Player reads indices 0 to 2 for the loadout; only Strike
        // requires a target, casts take 1.5, 1.0 and 0.5 s, and they cost 10, 20 and 5 mana.
        _scene._skills = new[] {
            Skill("Fireball", 1.5f, 10, false, _skillObject),
            Skill("Heal", 1.0f, 20, false, _skillObject),
            Skill("Strike", 0.5f, 5, true, _skillObject)
        };

        // Managers
        GameObject _managers = Child(_root, "Managers");
        _managers.AddComponent<EventSystem>();
        _managers.AddComponent<InputControlManager>();
        _managers.AddComponent<MainMenuManager>();
        _managers.AddComponent<TabMenu>();
        // GameManager receives this same StatLogics instance below, so its base health of 100 and
        // mana of 50 are what GameManager._current._statLogics reports.
        StatLogics _statLogics = _managers.AddComponent<StatLogics>();
        _statLogics._baseMaxHealth = 100;
        _statLogics._baseMaxMana = 50;
        GameManager _gameManager = _managers.AddComponent<GameManager>();
        _gameManager._statLogics = _statLogics;
        // Reflection is needed because GameManager keeps _skills and _races private; LocateSkill
        // and LocateRace search these arrays by exact name and tag.
        Set(_gameManager, "_skills", _scene._skills);
        Set(_gameManager, "_races", new[] { _race });
        // The chained assignment keeps the Text in the scene and passes the same object as the
        // manager's private field, so Init_ErrorPrompt writes into _scene._errorPrompt.
        Set(_managers.AddComponent<ErrorPromptTextManager>(), "_errorPromptText", _scene._errorPrompt = Add<Text>(_managers, "ErrorPrompt"));
        // The load screen object starts active and stays so until Disable_LoadScreen is called.
        Set(_managers.AddComponent<LoadSceneManager>(), "_loadScreen", _scene._loadScreen = Child(_managers, "LoadScreen"));
        ProfileDataManager _profileData = _managers.AddComponent<ProfileDataManager>();
        // OnClientConnect sends whatever Get_ProfileData returns from this manager, and that
        // message carries the nickname and the look the server spawns the player with.
        _profileData._nickname = "Host";
        _profileData._appearanceProfile = _profile;
        // The camera sits under the scene root, not under Managers, and CameraFunction receives it
        // as _mainCamera.
        _managers.AddComponent<CameraFunction>()._mainCamera = Add<Camera>(_root, "Main Camera");
        Add<SkyboxCamera>(_root, "Skybox");
        _scene._ground = Child(_root, "Ground");
        _scene._ground.AddComponent<Collider>();
        // PlayerMove.RayGroundCheck only hits colliders on the layer named Ground, so this
        // assignment is what lets a jump land on this object.
        _scene._ground.layer = LayerMask.NameToLayer("Ground");

        Build_HostConsole(_scene, _root, _prefabs);

        GameObject _network = Child(_root, "NetworkManager");
        _network.AddComponent<TelepathyTransport>();
        _scene._networkManager = _network.AddComponent<AtlyssNetworkManager>();
        _scene._networkManager._serverName = _serverName;
        // Handle_PlayerProfileData instantiates this template once for each connection that sends
        // its profile.
        _scene._networkManager.playerPrefab = Build_Player(_scene, _prefabs);

        // This activation runs Awake on every component under the root, setting singletons such as
        // GameManager._current, CameraFunction._current and AtlyssNetworkManager._current; the
        // Prefabs tree is outside the root and stays inactive.
        _root.SetActive(true);
        return _scene;
    }

    /// <summary>
    /// Wires each reference HostConsole reads, by field name through Set; child objects are named
    /// after their roles or, in the loops, after the fields they fill.
    /// </summary>
    private static void Build_HostConsole(HostScene _scene, GameObject _root, GameObject _prefabs) {
        GameObject _console = Child(_root, "HostConsole");
        HostConsole _hostConsole = _console.AddComponent<HostConsole>();
        _console.AddComponent<ConsoleCommandManager>();
        GameObject _panel = Child(_console, "Panel");
        // MenuElement.Awake fetches the CanvasGroup on its own object and its Update writes that
        // group's alpha, so the panel must carry one.
        _panel.AddComponent<CanvasGroup>();
        Set(_hostConsole, "_hostConsoleElement", _panel.AddComponent<MenuElement>());
        Set(_hostConsole, "_hostConsolePressPrompt", Add<Text>(_console, "PressPrompt"));
        Set(_hostConsole, "_hostConsoleCamera", Add<Camera>(_console, "ConsoleCamera"));
        Set(_hostConsole, "_networkStatusGroup", Add<CanvasGroup>(_console, "NetworkStatus"));
        Set(_hostConsole, "_networkStatusMessage", Add<Text>(_console, "NetworkStatusMessage"));
        Set(_hostConsole, "_consoleTextField", Add<Text>(_panel, "Log"));
        // The chained assignment also keeps the field in _scene._consoleInput for
        // Type_ConsoleLine.
        Set(_hostConsole, "_consoleInputField", _scene._consoleInput = Add<InputField>(_panel, "Input"));
        ScrollRect _scroll = Add<ScrollRect>(_panel, "Scroll");
        // The scrollbar is on the same object as the ScrollRect that uses it.
        _scroll.verticalScrollbar = _scroll.gameObject.AddComponent<Scrollbar>();
        Set(_hostConsole, "_consoleLogContent", _scroll);
        foreach (string _field in new[] { "_consoleClearFieldButton", "_consoleAuditSaveButton" })
            Set(_hostConsole, _field, Add<Button>(_panel, _field));
        foreach (string _field in new[] { "_serverNameText", "_serverPasswordText", "_serverPortText", "_serverConnectionsText" })
            Set(_hostConsole, _field, Add<Text>(_panel, _field));
        Set(_hostConsole, "_peerListContent", Child(_panel, "PeerList").transform);
        Set(_hostConsole, "_instanceListContent", Child(_panel, "InstanceList").transform);
        // Entry builds an inactive template under Prefabs whose own Text is its _dataText, which
        // Apply_PeerDataEntry and Apply_MapInstanceData write.
        Set(_hostConsole, "_peerListDataEntryPrefab", Entry<HC_PeerListEntry>(_prefabs));
        Set(_hostConsole, "_instanceListDataEntryPrefab", Entry<HC_InstanceListEntry>(_prefabs));
    }

    /// <summary>
    /// Builds the player template under Prefabs with every component and reference a spawned copy
    /// uses; the returned object becomes the network manager's playerPrefab.
    /// </summary>
    private static GameObject Build_Player(HostScene _scene, GameObject _prefabs) {
        GameObject _p = Child(_prefabs, "_player");
        // Mirror's AddPlayerForConnection requires a NetworkIdentity on the player object.
        _p.AddComponent<NetworkIdentity>();
        // PlayerMove.Awake fetches this CharacterController, and its jumps move through it.
        _p.AddComponent<CharacterController>();
        Player _player = _p.AddComponent<Player>();
        _p.AddComponent<PlayerMove>();
        _p.AddComponent<PlayerStats>();
        _p.AddComponent<StatusEntity>();
        _p.AddComponent<PlayerTargeting>();
        PlayerCombat _combat = _p.AddComponent<PlayerCombat>();
        PlayerVisual _visual = _p.AddComponent<PlayerVisual>();
        PlayerSound _sound = _p.AddComponent<PlayerSound>();
        PlayerCasting _casting = _p.AddComponent<PlayerCasting>();
        PlayerCastEffect _castEffect = _p.AddComponent<PlayerCastEffect>();
        _p.AddComponent<PlayerClimbing>();
        _p.AddComponent<PlayerWater>();
        PlayerEquipment _equipment = _p.AddComponent<PlayerEquipment>();
        ChatBehaviour _chat = _p.AddComponent<ChatBehaviour>();

        Set(_player, "_nicknameText", Add<Text>(Child(_p, "NameTag"), "Nickname"));
        // ChatBehaviour.Update reads this field's focus every frame and Handle_ServerMessage
        // appends to the log Text, so both must be set.
        Set(_chat, "_chatInputField", Add<InputField>(_p, "ChatInput"));
        Set(_chat, "_chatLogText", Add<Text>(_p, "ChatLog"));

        // Visuals
        _visual._raceModelRotater = Add<RotateObject>(_p, "ModelContainer");
        // The container is the rotater's own transform, so the rotated object and the model's
        // parent are the same.
        Set(_visual, "_raceModelContainer", _visual._raceModelRotater.transform);
        Set(_visual, "_teleportEffect", Add<ParticleSystem>(_p, "TeleportEffect"));
        _visual._dashEffect = Add<ParticleSystem>(_p, "DashEffect");
        _visual._levelupEffect = Add<ParticleSystem>(_p, "LevelupEffect");
        _visual._hurtCloudEffect = Add<ParticleSystem>(_p, "HurtCloudEffect");
        _visual._knockbackCloudEffect = Add<ParticleSystem>(_p, "KnockbackCloudEffect");
        _visual._waterEnterEffect = Add<ParticleSystem>(_p, "WaterEnterEffect");
        _visual._waterExitEffect = Add<ParticleSystem>(_p, "WaterExitEffect");
        // One footstep effect and sound per GroundMaterial.
        _visual._footStepEffects = Many(5, _i => Add<ParticleSystem>(_p, "FootstepEffect_" + _i));
        _visual._playerAppearanceProfile = _scene._appearanceProfile;

        _sound._aSrcGeneral = Add<AudioSource>(_p, "GeneralAudio");
        _sound._aSrcFootstep = Add<AudioSource>(_p, "FootstepAudio");
        _sound._airAttackInitSound = new AudioClip() { name = "airAttackInit" };
        // Three general clips and five footstep clips, the latter matching the five footstep
        // effects above.
        _sound._generalSounds = Many(3, _i => new AudioClip() { name = "general_" + _i });
        _sound._footstepSounds = Many(5, _i => new AudioClip() { name = "footstep_" + _i });

        // Casting
        GameObject _glyph = Child(_p, "GroundGlyph");
        _glyph.AddComponent<MeshRenderer>();
        Set(_castEffect, "_groundGlyphObject", _glyph);
        Set(_castEffect, "_interruptCastEffect", Add<ParticleSystem>(_p, "InterruptEffect"));
        // Two channel effects and two cast effects; Effect gives each one a ParticleSystemRenderer
        // as well.
        Set(_castEffect, "_castChannelEffects", Many(2, _i => Effect(_p, "ChannelEffect_" + _i)));
        Set(_castEffect, "castEffects", Many(2, _i => Effect(_p, "CastEffect_" + _i)));
        Set(_castEffect, "_aSrc", Add<AudioSource>(_p, "ChannelAudio"));
        Set(_castEffect, "castAsrc", Add<AudioSource>(_p, "CastAudio"));
        Set(_castEffect, "_castInterruptAsrc", Add<AudioSource>(_p, "InterruptAudio"));
        // Casting uses the same PlayerCastEffect instance that lives on this player object.
        _casting._playerCastEffect = _castEffect;
        // The loadout's four default slots; the last two action-bar keys have none.
        _casting._skillLoadout = new[] { _scene._skills[0], _scene._skills[1], _scene._skills[2], null };

        // Combat and equipment
        ScriptableWeaponType _weaponType = ScriptableObject.CreateInstance<ScriptableWeaponType>();
        _weaponType._swingSfx = new AudioClip() { name = "swing" };
        _weaponType._unsheatheSfx = new AudioClip() { name = "unsheathe" };
        // Apply_WeaponDisplay passes this index to Show_SheathedWeaponRender; Build_RaceModel
        // makes two sheathed renders, sheathed_0 and sheathed_1.
        _weaponType._weaponDisplaySheathedIndex = 1;
        ScriptableWeapon _weapon = ScriptableObject.CreateInstance<ScriptableWeapon>();
        _weapon._scriptableWeaponType = _weaponType;
        // PlayerCombat.Init_ShootProjectile indexes this array by swing state: states 0, 1 and 2
        // give damage forces of 5, 10 and 15, and any other state is out of range.
        _weapon._weaponForces = new[] { 5f, 10f, 15f };
        // The projectile template is an object under Prefabs that carries the DamageCollider
        // itself, so GetComponent<DamageCollider> finds it on the root of each copy.
        _weapon._projectilePrefab = Add<DamageCollider>(_prefabs, "projectile").gameObject;
        ScriptableArmor _armor = ScriptableObject.CreateInstance<ScriptableArmor>();
        // Apply_ArmorDisplay with this armor shows armor_1 and hides armor_0.
        _armor._armorDisplayIndex = 1;
        // The equips list holds the armor first and then the weapon.
        _equipment._equips.Add(new EquipData() { _scriptableEquip = _armor });
        _equipment._equips.Add(new EquipData() { _scriptableEquip = _weapon });
        _combat._scriptableWeaponType = _weaponType;
        _combat._equippedWeapon = _weapon;
        _combat._meleeHitBox = Add<Collider>(_p, "MeleeHitbox");
        _combat._meleeHitBox.gameObject.AddComponent<DamageCollider>();
        _combat._meleeJumpHitBox = Add<Collider>(_p, "JumpHitbox");
        // Both hitboxes start disabled; only the melee hitbox carries a DamageCollider.
        _combat._meleeHitBox.enabled = _combat._meleeJumpHitBox.enabled = false;
        return _p;
    }

    /// <summary>
    /// Builds the race model template: meshes named after the fields they fill, two of each
    /// cosmetic display, and a child Model holding PlayerModelAnimManager.
    /// </summary>
    private static GameObject Build_RaceModel(GameObject _prefabs) {
        GameObject _m = Child(_prefabs, "raceModel");
        PlayerRaceModel _model = _m.AddComponent<PlayerRaceModel>();
        _m.AddComponent<RenderModify>();
        _m.AddComponent<Animator>();
        _model._armatureTransform = Child(_m, "Armature").transform;
        // Head is created as a child of Armature, not of the model root.
        _model._headBoneTransform = Child(_model._armatureTransform.gameObject, "Head").transform;
        foreach (string _field in new[] { "_baseBodyMesh", "_faceMesh", "_armorBodyMesh", "_baseArmMesh", "_armorArmMesh", "_robeSkirtMesh", "_baseBoobMesh", "_armorBoobMesh" })
            Set(_model, _field, Add<SkinnedMeshRenderer>(_m, _field));
        // Must follow the loop above, because that loop is what fills _robeSkirtMesh.
        _model._robeSkirtObject = _model._robeSkirtMesh.gameObject;
        _model._bodyTextures = Many(2, _i => new Texture() { name = "body_" + _i });
        _model._earDisplays = Many(2, _i => Add<MeshRenderer>(_m, "ear_" + _i).gameObject);
        _model._hairDisplays = Many(2, _i => Add<MeshRenderer>(_m, "hair_" + _i).gameObject);
        _model._miscDisplays = Many(2, _i => Add<MeshRenderer>(_m, "misc_" + _i).gameObject);
        _model._tailDisplays = Many(2, _i => Add<MeshRenderer>(_m, "tail_" + _i).gameObject);
        _model._armorDisplay = Add<EquipDisplayArray>(_m, "ArmorDisplay");
        // The armor display objects are children of ArmorDisplay, not of the model root.
        _model._armorDisplay._displayArray = Many(2, _i => Add<MeshRenderer>(_model._armorDisplay.gameObject, "armor_" + _i).gameObject);

        // Model is a child of the race model, so PlayerRaceModel.Apply_WeaponDisplay finds this
        // manager through GetComponentInChildren.
        PlayerModelAnimManager _anim = Add<PlayerModelAnimManager>(_m, "Model");
        GameObject _a = _anim.gameObject;
        _anim._sheathedWeaponRenders = Many(2, _i => Add<MeshRenderer>(_a, "sheathed_" + _i));
        _anim._unsheathedWeaponRenders = Many(2, _i => Add<MeshRenderer>(_a, "unsheathed_" + _i));
        _anim._sheathedDagger_skinny = Add<MeshRenderer>(_a, "dagger_skinny").gameObject;
        _anim._sheathedDagger_med = Add<MeshRenderer>(_a, "dagger_med").gameObject;
        _anim._sheathedDagger_fat = Add<MeshRenderer>(_a, "dagger_fat").gameObject;
        _anim._sheathedShieldRender = Add<MeshRenderer>(_a, "shield_sheathed");
        _anim._unsheathedShieldRender = Add<MeshRenderer>(_a, "shield_unsheathed");
        _anim._scepterChargeEffects = Many(2, _i => Add<ParticleSystem>(_a, "charge_" + _i));
        return _m;
    }

    /// <summary>
    /// Creates one skill asset; every skill gets the channel colour (1, 0.5, 0) and the skill
    /// object passed in, and each texture and clip is named after the skill, for example
    /// Fireball_glyph and Fireball_cast.
    /// </summary>
    private static ScriptableSkill Skill(string _name, float _castTime, int _manaCost, bool _requireTarget, GameObject _skillObject) {
        ScriptableSkill _skill = ScriptableObject.CreateInstance<ScriptableSkill>();
        _skill._skillName = _name;
        _skill._castTime = _castTime;
        _skill._manaCost = _manaCost;
        _skill._requireTarget = _requireTarget;
        _skill._channelGroundGlyphTexture = new Texture() { name = _name + "_glyph" };
        _skill._channelEffectTexture = new Texture() { name = _name + "_effect" };
        _skill._channelEffectColor = new Color(1, 0.5f, 0);
        _skill._channelSound = new AudioClip() { name = _name + "_channel" };
        _skill._castSound = new AudioClip() { name = _name + "_cast" };
        _skill._skillObject = _skillObject;
        return _skill;
    }

    /// <summary>
    /// The entry component and its Text share one object named after T, for example
    /// HC_PeerListEntry; T must declare a _dataText field, or Set throws.
    /// </summary>
    private static GameObject Entry<T>(GameObject _prefabs) where T : MonoBehaviour {
        T _entry = Add<T>(_prefabs, typeof(T).Name);
        Set(_entry, "_dataText", _entry.gameObject.AddComponent<Text>());
        return _entry.gameObject;
    }

    private static ParticleSystem Effect(GameObject _parent, string _name) {
        ParticleSystem _effect = Add<ParticleSystem>(_parent, _name);
        _effect.gameObject.AddComponent<ParticleSystemRenderer>();
        return _effect;
    }

    /// <summary>
    /// Many(3, make) calls make with 0, 1 and 2 in order and returns the three results; a count of
    /// 0 gives an empty array.
    /// </summary>
    private static T[] Many<T>(int _count, System.Func<int, T> _make) => Enumerable.Range(0, _count).Select(_make).ToArray();

    /// <summary>
    /// SetParent keeps the world position, and every new object starts at the origin, so all built
    /// objects stay at the world origin.
    /// </summary>
    public static GameObject Child(GameObject _parent, string _name) {
        GameObject _go = new GameObject(_name);
        _go.transform.SetParent(_parent.transform);
        return _go;
    }

    public static T Add<T>(GameObject _parent, string _name) where T : Component => Child(_parent, _name).AddComponent<T>();

    /// <summary>
    /// Sets a serialized field, as the inspector does.
    /// </summary>
    public static void Set(object _target, string _field, object _value) =>
        _target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(_target, _value);

    /// <summary>
    /// Runs _count frames back to back, each FrameTime long; a count of 0 or less runs none.
    /// </summary>
    public static void Run_Frames(int _count) {
        for (int i = 0; i < _count; i++) Engine.Frame(FrameTime);
    }

    // Holds the key down for one frame.
    public static void Press_Key(KeyCode _key) {
        Engine.Press(_key);
        Engine.Frame(FrameTime);
        Engine.Release(_key);
    }

    /// <summary>
    /// Starts the listen host, lets its player join, and opens the console.
    /// </summary>
    public void Start_Host() {
        // The frame before StartHost and the two after it are all the time the join gets before
        // the console key is pressed.
        Run_Frames(1);
        _networkManager.StartHost();
        Run_Frames(2);
        Press_Key(KeyCode.BackQuote);
    }

    /// <summary>
    /// Types a line into the console: Return ends the edit, and the input field hands its text on.
    /// </summary>
    public void Type_ConsoleLine(string _line) {
        // Setting the text directly replaces typing key by key; the Return press supplies the
        // frame in which the field ends its edit.
        _consoleInput.text = _line;
        Press_Key(KeyCode.Return);
        // The text is read after that frame, so whatever the field holds then is what is sent; the
        // extra frame after the send lets it be processed.
        HostConsole._current.Send_ServerMessage(_consoleInput.text);
        Run_Frames(1);
    }
}
