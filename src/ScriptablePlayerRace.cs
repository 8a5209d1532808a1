/*
 * Race asset giving a tag, a footstep pitch and a model prefab, which it spawns for a player
 * visual.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "race_", menuName = "ScriptableObjects/Game Logic/Player Race")]
public class ScriptablePlayerRace : ScriptableObject {
    [Header("Scriptable Player Race")]
    public string _raceTag = "race";
    public float _footstepPitch = 1.0f;
    public GameObject _raceModel = null;

    /// <summary>
    /// No parent is passed, so the model is created at the scene root; it is linked back to this
    /// race before the visual stores it.
    /// </summary>
    public void Spawn_RaceModel(PlayerVisual _visual) {
        GameObject _model = Instantiate(_raceModel);
        _model.GetComponent<PlayerRaceModel>()._scriptablePlayerRace = this;
        _visual._raceModelObject = _model;
    }
}
