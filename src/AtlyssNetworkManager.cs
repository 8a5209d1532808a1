/*
 * Extends Mirror's NetworkManager so a listen host runs the game's join flow. Starting the server
 * logs a start message in the host console and registers the profile data handler, and each client
 * sends its profile as soon as it connects. The handler spawns the server's copy of playerPrefab
 * with the sent nickname and look, adds it for the connection, waits for its race model before
 * switching it to In_Game, and lists it in the host console. A disconnect removes that list entry,
 * and Awake publishes the instance as _current.
 */
using System.Collections;
using UnityEngine;
using Mirror;

/// <summary>
/// The game's network manager: opens the host console log on server start and spawns each joining
/// client's player from the profile it sends.
/// </summary>
public class AtlyssNetworkManager : NetworkManager {
    public static AtlyssNetworkManager _current { get; private set; }

    [Header("Server Settings")]
    public bool _inServerMode = false;
    public bool _inSoloMode = false;
    public string _serverName = string.Empty;
    public string _serverPassword = string.Empty;

    private void Awake() => _current = this;

    public override void OnStartServer() {
        base.OnStartServer();
        HostConsole._current.New_InitalizeServerMessage();
        NetworkServer.RegisterHandler<PlayerProfileDataMessage>(Handle_PlayerProfileData);
    }

    public override void OnClientConnect() {
        base.OnClientConnect();
        NetworkClient.Send(ProfileDataManager._current.Get_ProfileData());
    }

    public override void OnServerDisconnect(NetworkConnectionToClient _conn) {
        // The peer entry is found by connectionId, the same id passed to Create_PeerListEntry when
        // the player was spawned.
        HostConsole._current.Destroy_PeerListEntry(_conn.connectionId);
        base.OnServerDisconnect(_conn);
    }

    /// <summary>
    /// [SERVERSIDE] Spawns the connection's player with the nickname and look it joined with.
    /// </summary>
    private void Handle_PlayerProfileData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _msg) {
        GameObject _playerObject = Instantiate(playerPrefab);
        Player _player = _playerObject.GetComponent<Player>();
        _player._nickname = _msg._nickName;
        Apply_AppearanceProfile(_playerObject.GetComponent<PlayerVisual>(), _msg._appearanceProfile);

        // The nickname and look are set before Mirror adds the object for the connection, so they
        // are already in place when it spawns.
        NetworkServer.AddPlayerForConnection(_conn, _playerObject);
        _player._currentPlayerCondition = PlayerCondition.Active;
        StartCoroutine(Wait_RaceModel(_player));
        HostConsole._current.Create_PeerListEntry(_conn.connectionId, _player);
    }

    // In_Game only once the race model exists: PlayerVisual hides the model as it spawns, and the
    // change of game condition shows it.
    private IEnumerator Wait_RaceModel(Player _player) {
        // The loop yields one frame at a time; Unity's destroyed-object check ends it if the
        // visual is destroyed first, and then the game condition stays unchanged.
        PlayerVisual _visual = _player.GetComponent<PlayerVisual>();
        while (_visual && !_visual._raceModelObject) yield return null;
        if (_visual) _player._currentGameCondition = GameCondition.In_Game;
    }

    // The reverse of PlayerVisual.ApplyOnProfile.
    private void Apply_AppearanceProfile(PlayerVisual _visual, PlayerAppearance_Profile _profile) {
        _visual._raceTag = _profile._setRaceTag;
        _visual._textureID = _profile._setTexture;
        _visual._eyeID = _profile._setEye;
        _visual._mouthID = _profile._setMouth;
        _visual._earID = _profile._setEar;
        _visual._miscID = _profile._setMisc;
        _visual._tailID = _profile._setTail;
        _visual._hairStyleID = _profile._setHairStyle;
        _visual._displayBoobs = _profile._displayBoobs;

        _visual._headWidth = _profile._headWidth;
        _visual._muzzleWeight = _profile._muzzleWeight;
        _visual._heightWeight = _profile._heightWeight;
        _visual._widthWeight = _profile._widthWeight;
        _visual._torsoWeight = _profile._torsoWeight;
        _visual._armWeight = _profile._armWeight;
        _visual._bellyWeight = _profile._bellyWeight;
        _visual._boobWeight = _profile._boobWeight;
        _visual._bottomWeight = _profile._bottomWeight;

        _visual._hairStyleHue = _profile._hairStyleHue;

        // The skin colour struct is split into four separate hue, saturation, brightness and
        // contrast fields on the visual.
        _visual._bodyColorHue = _profile._setSkinColorProfile._hue;
        _visual._bodyColorSaturation = _profile._setSkinColorProfile._saturation;
        _visual._bodyColorBrightness = _profile._setSkinColorProfile._brightness;
        _visual._bodyColorContrast = _profile._setSkinColorProfile._contrast;
    }
}
