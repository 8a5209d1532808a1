/*
 * Checks that the skybox camera follows the main camera each frame.
 */
using UnityEngine;
using Xunit;

public class SkyboxTests : HostTest {
    [Fact]
    public void Skybox_FollowsCamera() {
        Transform _c = CameraFunction._current._mainCamera.transform, _sky = _scene._root.GetComponentInChildren<SkyboxCamera>().transform;
        // A camera at (200, 0, 100) puts the skybox at local (2, 0, 1) with its rotation; without
        // CameraFunction it keeps that position.
        _scene._root.transform.position = Vector3.up;
        _c.position = new Vector3(200, 0, 100);
        _c.rotation = Quaternion.Euler(10, 20, 0);
        HostScene.Run_Frames(1);
        Assert.Equal((new Vector3(2, 0, 1), _c.rotation), (_sky.localPosition, _sky.rotation));
        Object.Destroy(CameraFunction._current);
        _c.position = Vector3.zero;
        HostScene.Run_Frames(1);
        Assert.Equal(new Vector3(2, 0, 1), _sky.localPosition);
    }
}
