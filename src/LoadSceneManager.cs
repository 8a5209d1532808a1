/*
 * Singleton that shows or hides its assigned load screen object; both calls need that object to be
 * assigned.
 */
using UnityEngine;

public class LoadSceneManager : MonoBehaviour {
    public static LoadSceneManager _current { get; private set; }
    [SerializeField] private GameObject _loadScreen = null;

    private void Awake() => _current = this;

    public void Init_LoadScreen() => _loadScreen.SetActive(true);

    public void Disable_LoadScreen() => _loadScreen.SetActive(false);
}
