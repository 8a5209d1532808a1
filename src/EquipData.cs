/// <summary>
/// Serializable wrapper holding one equipped item's asset in PlayerEquipment's list.
/// </summary>
[System.Serializable]
public class EquipData {
    public ScriptableEquip _scriptableEquip;
}
