using UnityEngine;

/// <summary>
/// Scales the Skybox texture according to the Camera's rotation
/// This is because Unlit Skybox shaders do not account for 3D rotations, they stay on the horizontal axis but since the
/// non-unity 3D cameras allow the player to angle up and downs, we also want the skybox align with the angle as well.
/// GameObjects that are children of this object will be affected by this scaling.
/// </summary>
public class SkyboxCamera : MonoBehaviour
{
    [SerializeField]
    private Transform _mainCamera;
    [SerializeField]
    private float _skyboxScale = 100f;

    /// <summary>
    /// Runs in LateUpdate so it reads the camera after it has moved this frame and the skybox does
    /// not lag a frame behind.
    /// </summary>
    private void LateUpdate() => Handle_SkyboxCameraParams();

    private void Handle_SkyboxCameraParams()
    {
        // Skips the frame when no camera is active, so the skybox keeps its last pose.
        if (!CameraFunction._current)
            return;

        // Overwrites the serialized field every frame, so any camera assigned in the Inspector is
        // ignored.
        _mainCamera = CameraFunction._current._mainCamera.transform;
        this.transform.rotation = _mainCamera.rotation;
        // For example, a camera at (200, 0, 100) with a scale of 100 gives a local position of (2,
        // 0, 1). A scale of zero divides by zero.
        this.transform.localPosition = _mainCamera.position / _skyboxScale;
    }
}
