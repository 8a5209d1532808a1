using System;
using System.Reflection;
using Mirror;
using UnityEngine;
using Xunit;

// The engine and network stand-ins are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in a fresh scene built by the start's own code, with the listen host started.
/// </summary>
public abstract class HostTest : IDisposable {
    protected readonly HostScene _scene;
    // Script exceptions are logged as errors, as in the engine; a test fails on any.
    private readonly System.Collections.Generic.List<string> _errors = new System.Collections.Generic.List<string>();

    protected HostTest() {
        Application.logMessageReceived = (_message, _trace, _type) => { if (_type == LogType.Error) _errors.Add(_message); };
        _scene = HostScene.Build("Test Server");
        _scene.Start_Host();
    }

    protected static Player Local => Player._mainPlayer;
    protected static string ConsoleLog => Get<UnityEngine.UI.Text>(HostConsole._current, "_consoleTextField").text;

    public void Dispose() {
        if (NetworkServer.active) _scene._networkManager.StopHost();
        UnityEngine.Object.Destroy(_scene._root);
        UnityEngine.Object.Destroy(_scene._prefabs);
        HostScene.Run_Frames(1);
        Assert.Empty(_errors);
    }

    // A remote client joins with that nickname and look, as the transport hands it on.
    protected NetworkConnectionToClient Connect_Guest(PlayerAppearance_Profile _look, string _nickname = "Guest") =>
        _scene._networkManager.GetComponent<TelepathyTransport>().Connect_RemoteClient(new PlayerProfileDataMessage() { _nickName = _nickname, _appearanceProfile = _look });

    protected static T Get<T>(object _target, string _field) =>
        (T)_target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(_target);
}
