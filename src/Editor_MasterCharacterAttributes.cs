/*
 * Declares serializable data holders and a component that holds designer-set tuning values for
 * character stats, levels, skill and attribute points, and currency. None of these types has
 * methods, so every value here has effect only where other code reads it.
 */
using UnityEngine;
using Mirror;

//For debugging only
[System.Serializable]
public class StatArray
{
    /// <summary>
    /// Plain integer fields that all start at zero; because the class is Serializable, Unity can
    /// show and save them inside a component's inspector.
    /// </summary>
    public int _attack = 0;
    public int _defense = 0;
    public int _magicAttack = 0;
    public int _rangedAttack = 0;
}

[System.Serializable]
public class ConditionData {
    public ScriptableCondition _scriptableCondition;
    public GameObject _conditionEffectObject;

    /// <summary>
    /// These per-instance values sit next to the shared condition asset, so each copy of one
    /// condition asset can carry its own current duration and repeat rate.
    /// </summary>
    public float _currentDuration;
    public float _currentRepeatRate;
}

public class StatLogics : MonoBehaviour {
    [Header("Elements")]
    public ScriptableCombatElement _defaultCombatElement;
    public ScriptableLevelGainTable _expGainTable;

    [Header("Stat Bases / Growth Modifiers")]
    public int _baseMaxHealth;
    [Space]
    public int _baseMaxMana;

    [Header("Attributes")]
    public ScriptableStatAttribute[] _statAttributes;

    [Header("Player Base Class Info")]
    public string _emptyClassName = "Freelancer";
    /// <summary>
    /// The array defaults to three slots, but the inspector can resize it, so code reading it
    /// should not rely on the length being three.
    /// </summary>
    public ScriptablePlayerBaseClass[] _baseClasses = new ScriptablePlayerBaseClass[3];

    [Header("Experience Expodential Rates")]
    public int _maxMainLevel = 100;
    public int _mainLevel_BaseExperience = 99;
    public float _mainLevel_GrowthModifier = .45f;
    public float _maxHealth_Mod = 0; //added experience*mod when leveling up
    public float _maxMana_Mod = 0; //added experience*mod when leveling up

    [Header("Skill / Attribute Point")]
    public float _skillGlobalCooldown = 1.0f;
    public int _attributePointsEachLevel = 5;
    public int _inputAttributesEachLevel = 4;
    public int _skillPointsEachLevel = 3;

    [Header("Currency")]
    public string _currencyName = "Currency";
    public int _maxCurrency = 99999;
}
