/*
 * Runs the host's in-game server console as a singleton that survives scene loads. Each frame,
 * Update reads the current network manager and then handles the console. It shows or hides the
 * console and its prompt, fades the status banner, removes stale instance rows and refreshes the
 * server info labels. Typed input goes from Send_ServerMessage to Init_ServerMessage, which either
 * passes a slash command to the ConsoleCommandManager on the same object or sends a ServerMessage
 * to every client. Every message is written by New_LogMessage to both the on-screen log and the
 * standard console. Peer and instance rows are made from prefabs and kept in two public lists,
 * which Init_ServerDisconnect empties before it stops the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mirror;

public class HostConsole : MonoBehaviour {
    /// <summary>
    /// Assigned by the first Awake and read elsewhere through HostConsole._current, for example by
    /// Player.
    /// </summary>
    public static HostConsole _current { get; private set; }
    /// <summary>
    /// Refreshed from AtlyssNetworkManager._current at the start of every Update, before any
    /// handler uses it.
    /// </summary>
    private AtlyssNetworkManager _nM;
    private ConsoleCommandManager _cmdManager;

    [Header("Host Console")]
    [SerializeField] private MenuElement _hostConsoleElement = null;
    [SerializeField] private Text _hostConsolePressPrompt = null;
    [SerializeField] private Camera _hostConsoleCamera = null;
    /// <summary>
    /// Copied from the menu element at the end of Update, so checks earlier in the same frame see
    /// the previous frame's state.
    /// </summary>
    public bool _isOpen = false;
    /// <summary>
    /// True only while the input field has focus and the console is open; Player counts this as
    /// being in chat.
    /// </summary>
    public bool _focusedInInput = false;

    [Header("Network Status Message")]
    [SerializeField] private CanvasGroup _networkStatusGroup = null;
    [SerializeField] private Text _networkStatusMessage = null;
    /// <summary>
    /// Seconds the status banner stays fully opaque; Init_NetworkStatusMessage copies it into the
    /// countdown below.
    /// </summary>
    [SerializeField] private float _networkStatusTimer = 3.5f;
    private float _currentNetworkStatusTimer = 0;

    [Header("Console Log")]
    [SerializeField] private Text _consoleTextField = null;
    [SerializeField] private InputField _consoleInputField = null;
    [SerializeField] private ScrollRect _consoleLogContent = null;
    [SerializeField] private Button _consoleClearFieldButton = null, _consoleAuditSaveButton = null;
    /// <summary>
    /// Set in Awake to an AuditLogs folder under Application.dataPath; Save_AuditFile creates it
    /// when needed.
    /// </summary>
    private string _dataPath = string.Empty;

    [SerializeField] private Text _serverNameText, _serverPasswordText, _serverPortText, _serverConnectionsText;

    [Header("Data Entry Lists")]
    [SerializeField] private Transform _peerListContent;
    [SerializeField] private Transform _instanceListContent;
    [SerializeField] private GameObject _peerListDataEntryPrefab = null, _instanceListDataEntryPrefab = null;
    /// <summary>
    /// Peer rows are found by _dataID, the connection id given when they are created.
    /// </summary>
    public List<HC_PeerListEntry> _peerListEntries = new List<HC_PeerListEntry>();
    public List<HC_InstanceListEntry> _instanceListEntries = new List<HC_InstanceListEntry>();

    private void Awake() {
        // A second instance destroys itself and returns before any setup, so only the first
        // console persists.
        if (_current == null) { _current = this; 
            DontDestroyOnLoad(this.gameObject); 
        } else { Destroy(this.gameObject); return; }

        _dataPath = Application.dataPath + "/AuditLogs/";

        _hostConsolePressPrompt.enabled = false;
        // Must be a ConsoleCommandManager on this same GameObject, because Init_ServerMessage
        // calls it directly.
        _cmdManager = GetComponent<ConsoleCommandManager>();
    }

    /// <summary>
    /// A Unity vertical scrollbar reads 0 at the bottom, so this pins the log to its newest line;
    /// New_LogMessage schedules it by name.
    /// </summary>
    private void ScrollToBottom() => _consoleLogContent.verticalScrollbar.value = 0;

    private void Update() {
        _nM = AtlyssNetworkManager._current;
        // Nothing below runs until a network manager exists.
        if (!_nM) return;

        // Handle Main Stuff
        _hostConsoleCamera.enabled = MainMenuManager._current._mainMenuCondition == MainMenuCondition.ServerMenu;
        // Clear and save are available only while the log holds non-whitespace text, which matches
        // the early return in Save_AuditFile.
        _consoleClearFieldButton.interactable = !string.IsNullOrWhiteSpace(_consoleTextField.text);
        _consoleAuditSaveButton.interactable = !string.IsNullOrWhiteSpace(_consoleTextField.text);

        // The prompt shows only for a listen host: the server must be active and the manager in
        // neither server mode nor solo mode.
        _hostConsolePressPrompt.enabled = NetworkServer.active && !_nM._inServerMode && !_nM._inSoloMode;
        _focusedInInput = _consoleInputField.isFocused && _isOpen;

        // Handle network status message
        if (_currentNetworkStatusTimer > 0) {
            // While the timer is positive, the banner is held fully opaque.
            _networkStatusGroup.alpha = 1;
            _currentNetworkStatusTimer -= Time.deltaTime;

        } else {
            // After expiry the banner fades instead of vanishing. At 60 fps each frame keeps about
            // 79% of its alpha (1 - 12.5/60). Below 12.5 fps the lerp factor clamps to 1 and the
            // alpha drops to 0 at once.
            _currentNetworkStatusTimer = 0;
            _networkStatusGroup.alpha = Mathf.Lerp(_networkStatusGroup.alpha, 0, (12.5f * Time.deltaTime));
        }

        // Handle data lists
        Iterate_DataListEntries();

        // Host console stuff
        Handle_HostConsoleControl();
        Handle_ServerInfo();

        // Get open state
        _isOpen = _hostConsoleElement.isEnabled;
    }

    /// <summary>
    /// Initiate a network status message that displays connection errors and info.
    /// </summary>
    /// <param name="_msg"></param>
    public void Init_NetworkStatusMessage(string _msg) {
        _networkStatusMessage.text = _msg;
        // Calling this again while a message is showing replaces the text and restarts the full
        // timer.
        _currentNetworkStatusTimer = _networkStatusTimer;
    }

    private void Handle_HostConsoleControl() {
        // Solo play skips all console control and leaves the element as it is.
        if (AtlyssNetworkManager._current._inSoloMode) return;
        _consoleInputField.interactable = _isOpen;
        
        // If server is not active, reset content and disable menu element.
        if (!NetworkServer.active) {
            // When the server stops, the console is closed and its log wiped, so the next session
            // starts empty.
            _hostConsoleElement.isEnabled = false;
            _consoleTextField.text = string.Empty;
            return;
        } 

        if (_isOpen) {
            // Return focuses the field only when it isn't focused already, so a Return typed
            // inside the field is left alone.
            if (Input.GetKeyDown(KeyCode.Return)) {
                if (!_consoleInputField.isFocused) {
                    _consoleInputField.ActivateInputField();
                }
            }

        } else { // Force proper cleanup.
            // Half-typed text is thrown away on every frame the console is closed.
            _consoleInputField.text = string.Empty;
        }

        // Open console (always open in server mode)
        if (_nM._inServerMode) {
            // A dedicated server forces the console open and returns before the BackQuote toggle,
            // so the console can't be closed there.
            _hostConsoleElement.isEnabled = true;
            return;
        }

        if (Input.GetKeyDown(KeyCode.BackQuote)) {
            _hostConsoleElement.isEnabled = !_hostConsoleElement.isEnabled;
        }

        // Force auto scroll to prevent focus lost...
        if (!_hostConsoleElement.isEnabled) {
            // While the console is closed the log stays scrolled to the bottom, so reopening shows
            // the newest lines.
            _consoleLogContent.verticalScrollbar.value = 0;
        }
    }

    /// <summary>
    /// Displays the current server info.
    /// </summary>
    private void Handle_ServerInfo() {
        _serverNameText.text = _nM._serverName ?? "";

        if (!string.IsNullOrWhiteSpace(_nM._serverPassword)) {
            // The password is shown in plain text after a leading space; an empty or whitespace
            // password reads as No password.
            _serverPasswordText.text = " Password: " + _nM._serverPassword;
        } else {
            _serverPasswordText.text = "No password";
        }

        // The port comes from the TelepathyTransport on the network manager's GameObject.
        _serverPortText.text = string.Format("Port: {0} (TCP)", _nM.GetComponent<Mirror.TelepathyTransport>().port);
        // For example, 3 connections with a limit of 16 shows Connections: 3 / 16.
        _serverConnectionsText.text = string.Format("Connections: {0} / {1}", NetworkServer.connections.Count, NetworkServer.maxConnections);
    }

    public void Init_ServerDisconnect() {
        if (!NetworkServer.active) return;
        
        // The lists are emptied before stopping, so no row outlives the session.
        Clear_DataEntryLists();

        // A connected local client means this is a host, so StopHost shuts down both sides;
        // otherwise only the server is stopped.
        if (NetworkClient.isConnected) {
            _nM.StopHost();
            return;
        }
        _nM.StopServer();
    }

    public void Clear_Log() {
        _consoleTextField.text = string.Empty;
    }

    public void New_InitalizeServerMessage() {
        New_LogMessage(string.Format("Server ({0}) Initialized. Port: {1}.", _nM._serverName, _nM.GetComponent<Mirror.TelepathyTransport>().port));
        New_LogMessage("Type '/help' for listing of console commands.");
    }

    /// <summary>
    /// Logs a specified message to the console, and also, line breaks with .rtf parameters.
    /// </summary>
    /// <param name="_message"></param>
    public void New_LogMessage(string _message) { 
        // Sampled before the text is appended. Being within 15% of the bottom counts as following
        // the log.
        bool _autoScroll = _consoleLogContent.verticalScrollbar.value <= 0.15f;
        // Hour and minute are unpadded integers, so 9:05 is stamped as [9:5].
        string consoleLog = "[" + DateTime.Now.Hour + ":" + DateTime.Now.Minute + "] " + _message + "\n";
        _consoleTextField.text += consoleLog;

        // The same line is printed to the standard console in yellow, and the colour is then reset
        // for later output.
        System.Console.ForegroundColor = ConsoleColor.Yellow;
        System.Console.WriteLine("{0}", consoleLog);
        System.Console.ResetColor();

        //  Prevent weird looking auto-scrolling while scrolled down a little.
        if (_autoScroll) {
            // Cancelling any pending scroll first means a burst of messages gives a single scroll,
            // 0.085 s after the last one.
            if (IsInvoking("ScrollToBottom")) CancelInvoke("ScrollToBottom");
            Invoke("ScrollToBottom", 0.085f);
        }
    }

    /// <summary>
    /// Saves an audit log file, for moderation purposes.
    /// </summary>
    public void Save_AuditFile() {
        // An empty log writes no file.
        if (string.IsNullOrWhiteSpace(_consoleTextField.text)) return;

        if (!Directory.Exists(_dataPath)) {
            Directory.CreateDirectory(_dataPath);
        }

        // The name holds only month, day, hour and minute, so a second save in the same minute
        // replaces the first through File.WriteAllText.
        string fileName = string.Format("AuditLog_[{0}-{1}-{2}-{3}].rtf", DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);
        File.WriteAllText(_dataPath + fileName, _consoleTextField.text);

        // The confirmation is logged after writing, so it is not in the saved file.
        New_LogMessage("Audit log saved. (" + fileName + ").");
    } 

    public void Send_ServerMessage(string _message) {
        // Acts only on a frame in which Return was pressed; calls on any other frame do nothing.
        if (!Input.GetKeyDown(KeyCode.Return)) return;
        
        if (!string.IsNullOrWhiteSpace(_message)) {
            EventSystem.current.SetSelectedGameObject(null);

            // Text with angle brackets is blanked. Init_ServerMessage then returns on the empty
            // string, so nothing is sent or logged, though the field is still cleared.
            if (_message.Contains('<') || _message.Contains('>')) { // RTF
                _message = string.Empty;
            }

            Init_ServerMessage(_message);
            _consoleInputField.text = string.Empty;
        }
    }

    /// <summary>
    /// [SERVERSIDE] Runs a console command, or sends the message to all connected clients.
    /// </summary>
    /// <param name="_message"></param>
    public void Init_ServerMessage(string _message, bool _allowCommand = true) {
        // Only the exact empty string is rejected; whitespace-only text from other callers still
        // goes through.
        if (_message == string.Empty) return;

        // For /kick bob, splitting on slash and space gives ["", "kick", "bob"], so servCmd is
        // kick. Splitting on space alone gives ["/kick", "bob"], so servArgs is bob. Only the
        // second word becomes the argument.
        string[] singleMessageArgs = _message.Split('/',' ');
        string[] multipleMessageArgs = _message.Split(' ');
        string servCmd = string.Empty, servArgs = string.Empty;

        // Send command
        if (singleMessageArgs.Length > 1) servCmd = singleMessageArgs[1];
        if (multipleMessageArgs.Length > 1) servArgs = multipleMessageArgs[1];

        // Check for command use
        if (_allowCommand && servCmd != string.Empty && _message.StartsWith('/')) {
            // Commands are logged locally and never sent to clients.
            New_LogMessage(_message);
            _cmdManager.Init_ConsoleCommand(servCmd, servArgs);

        } else {
            ServerMessage _msg = new ServerMessage() {
                servMsg = _message
            };
            // Chat goes to every client on channel 0 and is then echoed into the local log.
            NetworkServer.SendToAll(_msg, 0, false);
            New_LogMessage(_message);
        }
    }

    /// <summary>
    /// Checks if data entry has a null reference to purge invalid data.
    /// </summary>
    private void Iterate_DataListEntries() { 
        // Pruning runs only while a server is active.
        if (!NetworkServer.active) return;
        for (int i = 0; i < _instanceListEntries.Count; i++) {
            // Unity's null check also catches destroyed objects. A row whose component or tracked
            // NetworkIdentity is gone is removed, and its GameObject is destroyed only if it still
            // exists. Peer rows are not pruned here.
            if (_instanceListEntries[i] == null || _instanceListEntries[i]._netId == null) {
                if (_instanceListEntries[i] != null) Destroy(_instanceListEntries[i].gameObject);
                _instanceListEntries.RemoveAt(i);
                // Stepping back keeps the element that shifted into slot i from being skipped.
                i--;
            }
        }
    }

    /// <summary>
    /// Destroys all data entries, and clear data-entry lists.
    /// </summary>
    public void Clear_DataEntryLists() {
        for (int i = 0; i < _peerListEntries.Count; i++) {
            Destroy(_peerListEntries[i].gameObject);
        }
        for (int i = 0; i < _instanceListEntries.Count; i++) {
            Destroy(_instanceListEntries[i].gameObject);
        }

        _peerListEntries.Clear();
        _instanceListEntries.Clear();
    }

    /// <param name="_connID"></param>
    /// <param name="_playerObject"></param>
    public void Create_PeerListEntry(int _connID, Player _playerObject) {
        GameObject _entryObject = Instantiate(_peerListDataEntryPrefab);
        // SetParent keeps the world transform by default, so position and scale are set again
        // after parenting.
        _entryObject.transform.SetParent(_peerListContent);
        _entryObject.transform.position = Vector3.zero;
        _entryObject.transform.localScale = Vector3.one;

        // The prefab must carry HC_PeerListEntry. The id, player and NetworkIdentity are assigned
        // before Apply_PeerDataEntry runs.
        HC_PeerListEntry _entry = _entryObject.GetComponent<HC_PeerListEntry>();
        _entry._dataID = _connID;
        _entry._peerPlayer = _playerObject;
        _entry._netId = _playerObject.netIdentity;
        _entry.Apply_PeerDataEntry();
        _peerListEntries.Add(_entry);
    }

    /// <param name="_connID"></param>
    public void Destroy_PeerListEntry(int _connID) {
        for (int i = 0; i < _peerListEntries.Count; i++) {
            if (_peerListEntries[i]._dataID == _connID) {
                // The notice passes _allowCommand false, so a nickname starting with a slash is
                // broadcast as text and never run as a command.
                _current.Init_ServerMessage(_peerListEntries[i]._peerPlayer._nickname  + " disconnected from the server.", false);
                Destroy(_peerListEntries[i].gameObject);
                _peerListEntries.RemoveAt(i);
            }
        }
    }

    /// <param name="_netId"></param>
    public void Create_InstanceListEntry(NetworkIdentity _netId) {
        // A null or destroyed identity creates no row.
        if (!_netId) return;

        GameObject _entryObject = Instantiate(_instanceListDataEntryPrefab);
        _entryObject.transform.SetParent(_instanceListContent);
        _entryObject.transform.position = Vector3.zero;
        _entryObject.transform.localScale = Vector3.one;

        // The prefab must carry HC_InstanceListEntry, and its identity is set before
        // Apply_MapInstanceData runs.
        HC_InstanceListEntry _entry = _entryObject.GetComponent<HC_InstanceListEntry>();
        _entry._netId = _netId;
        _entry.Apply_MapInstanceData();
        _instanceListEntries.Add(_entry);
    }
}
