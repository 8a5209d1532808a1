/*
 * Singleton set in Awake; Init_ErrorPrompt replaces the assigned Text's contents, so that Text
 * must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPromptTextManager : MonoBehaviour {
    public static ErrorPromptTextManager current { get; private set; }
    [SerializeField] private Text _errorPromptText = null;

    private void Awake() => current = this;

    public void Init_ErrorPrompt(string _text) => _errorPromptText.text = _text;
}
