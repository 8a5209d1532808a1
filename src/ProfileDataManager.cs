using System.IO;
using UnityEngine;

/// <summary>
/// Holds the nickname and appearance profile the client joins with, and saves them as JSON.
/// </summary>
public class ProfileDataManager : MonoBehaviour {
    public static ProfileDataManager _current { get; private set; }
    public string _nickname = "Player";
    public PlayerAppearance_Profile _appearanceProfile = null;

    private void Awake() => _current = this;

    // The profile as the client sends it on joining and as it is saved.
    public PlayerProfileDataMessage Get_ProfileData() => new PlayerProfileDataMessage() {
        _nickName = _nickname,
        _appearanceProfile = _appearanceProfile
    };

    public void Save_ProfileData() {
        Directory.CreateDirectory(Application.dataPath);
        File.WriteAllText(Application.dataPath + "/ProfileData.json", JsonUtility.ToJson(Get_ProfileData(), true));
    }
}
