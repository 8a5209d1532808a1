/*
 * Sets "_ColorTint" on the model's skinned renderers and on the listed extra renderers.
 * GlowTintShader applies a tint at once, and while _RefreshShader is on, Update fades it toward
 * clear every frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints every renderer of a model through "_ColorTint"; while refreshing, the tint eases back to none.
/// </summary>
public class RenderModify : MonoBehaviour {
    public SkinnedMeshRenderer[] _skinnedObjRenders = new SkinnedMeshRenderer[0];
    public List<Renderer> _dynamicObjRenders = new List<Renderer>();
    public bool _RefreshShader = true;
    private Color _currentTint = Color.clear;

    private void Awake() => FindRenders();

    private void Update() {
        if (!_RefreshShader) return;
        // At 60 fps, t is 8.5 × 0.0167 ≈ 0.14, so about 14% of the remaining tint fades each
        // frame. A frame longer than about 0.118 s clears it outright, because Lerp clamps t to 1.
        _currentTint = Color.Lerp(_currentTint, Color.clear, 8.5f * Time.deltaTime);
        Apply_Tint();
    }

    public void FindRenders() => _skinnedObjRenders = GetComponentsInChildren<SkinnedMeshRenderer>(true);

    public void GlowTintShader(Color _color) {
        _currentTint = _color;
        Apply_Tint();
    }

    public void Enable_RefreshShader() => _RefreshShader = true;

    private void Apply_Tint() {
        foreach (Renderer _r in _skinnedObjRenders) _r.material.SetColor("_ColorTint", _currentTint);
        foreach (Renderer _r in _dynamicObjRenders) _r.material.SetColor("_ColorTint", _currentTint);
    }
}
