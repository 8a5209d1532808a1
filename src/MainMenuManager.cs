/*
 * Singleton exposing the main menu's condition, which starts at MainMenu.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour {
    public static MainMenuManager _current { get; private set; }
    public MainMenuCondition _mainMenuCondition = MainMenuCondition.MainMenu;

    private void Awake() => _current = this;
}
