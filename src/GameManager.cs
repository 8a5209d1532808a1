/*
 * Singleton holding the shared StatLogics and the skill and race assets. A lookup returns the
 * first entry whose name or tag equals the argument exactly, or null when none does:
 * LocateSkill("Heal") finds Heal, but "heal" finds nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds the shared game data: stat logics, skills and races.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager _current { get; private set; }
    public StatLogics _statLogics = null;
    [SerializeField] private ScriptableSkill[] _skills = new ScriptableSkill[0];
    [SerializeField] private ScriptablePlayerRace[] _races = new ScriptablePlayerRace[0];

    private void Awake() => _current = this;

    public ScriptableSkill LocateSkill(string _skillName) => Array.Find(_skills, _s => _s._skillName == _skillName);

    public ScriptablePlayerRace LocateRace(string _raceTag) => Array.Find(_races, _r => _r._raceTag == _raceTag);
}
