/// <summary>
/// An empty serializable class with no fields.
/// </summary>
[System.Serializable]
public class ItemData {
}
