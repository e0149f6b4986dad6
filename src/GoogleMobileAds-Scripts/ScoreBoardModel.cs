/*
 * Caches the player's points, highest score and rank as plain JSON in PlayerPrefs, loaded lazily
 * by root. When nothing is stored, root creates and saves a zeroed record. ResetData clears both
 * the cache and the stored text before rebuilding it.
 */
using UnityEngine;

public static class ScoreBoardModel
{
    static string _storageKey = "phscoreboard";
    static ScoreBoardModel.Storage _root;

	[System.Serializable]
	public class Storage {
        public long t; // Points
        public long h; // Highest
        public long e; // Rank
        public Storage(){
		}
	}

    public static ScoreBoardModel.Storage root
    {
        get
        {
            if (_root == null){
                var jsonStr = PlayerPrefs.GetString(_storageKey);
                Debug.Log(_storageKey + " : " + jsonStr);
                if (jsonStr == null || jsonStr == string.Empty){
                    Debug.Log(_storageKey+" : Create New");
                    _root = new ScoreBoardModel.Storage();
					SaveData();
                } 
                else{
                    Debug.Log(_storageKey+" : Return existing");
                    _root = JsonUtility.FromJson<ScoreBoardModel.Storage>( jsonStr );
                }
            }
            return _root;
        }
    }
	
	/// <summary>
	/// Writes _root as it stands, so update the object through root first.
	/// </summary>
	public static void SaveData() {
		var storedJSON = JsonUtility.ToJson(_root);
		PlayerPrefs.SetString(_storageKey, storedJSON);
		PlayerPrefs.Save();
	}
	
	public static void ResetData() {
        _root = null;
		PlayerPrefs.SetString(_storageKey, string.Empty);
        var reset = ScoreBoardModel.root;
	}
}
