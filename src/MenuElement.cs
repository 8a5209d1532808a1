using UnityEngine;

/// <summary>
/// A menu panel shown or hidden through its CanvasGroup.
/// </summary>
public class MenuElement : MonoBehaviour {
    public bool isEnabled = false;
    private CanvasGroup _canvasGroup;

    private void Awake() => _canvasGroup = GetComponent<CanvasGroup>();

    private void Update() => _canvasGroup.alpha = isEnabled ? 1 : 0;
}
