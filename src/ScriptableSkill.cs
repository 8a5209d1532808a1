using UnityEngine;

[CreateAssetMenu(fileName = "skill_", menuName = "ScriptableObjects/Game Logic/Skill")]
public class ScriptableSkill : ScriptableObject {
    [Header("Scriptable Skill")]
    public string _skillName = "New Skill";
    public float _castTime = 1.0f;
    public int _manaCost = 0;
    public bool _requireTarget = false;

    [Header("Channel Effect")]
    public Texture _channelGroundGlyphTexture = null;
    public Texture _channelEffectTexture = null;
    public Color _channelEffectColor = new Color(1, 1, 1);
    public bool _channelEffectIsWorldSpace = false;
    public AudioClip _channelSound = null;
    public float _channelSoundPitch = 1.0f;

    [Header("Cast Effect")]
    public AudioClip _castSound = null;
    public float _castSoundPitch = 1.0f;
    public GameObject _skillObject = null;

    /// <summary>
    /// Spends the skill's mana cost from the caster, and sets it as the skill the server channels.
    /// </summary>
    public void Init_SkillInput(StatusEntity _caster) {
        _caster._currentMana -= _manaCost;
        _caster.GetComponent<PlayerCasting>().Cast_Skill(this);
    }

    /// <summary>
    /// Spawns the skill's object at the caster.
    /// </summary>
    public void Init_SkillBehavior(StatusEntity _caster) {
        GameObject _obj = Instantiate(_skillObject);
        _obj.transform.position = _caster.transform.position;
        _obj.transform.rotation = _caster.transform.rotation;
    }
}
