/*
 * Exposes the last-awoken instance as _current, along with an open flag.
 */
using UnityEngine;

public class TabMenu : MonoBehaviour {
    public static TabMenu _current { get; private set; }
    public bool _isOpen = false;

    private void Awake() => _current = this;
}
