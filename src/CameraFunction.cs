/*
 * Singleton, set in Awake, that exposes the scene's main camera.
 */
using UnityEngine;

public class CameraFunction : MonoBehaviour {
    public static CameraFunction _current { get; private set; }
    public Camera _mainCamera = null;

    private void Awake() => _current = this;
}
