/*
 * Caches the player's account ids for several social and game services as plain JSON in
 * PlayerPrefs. The root property loads them on first read, or creates and saves an empty record
 * when nothing is stored. SaveData writes the cached object back, and ResetData rebuilds an empty
 * record.
 */
using UnityEngine;

public static class SocialIDsModel
{

    static string _storagekey = "phsocialids";
    static SocialIDsModel.Storage _root;

	[System.Serializable]
	public class Storage {
		public string f; // Facebook ID
		public string t; // Twitter ID
		public string g; // Google ID
		public string i; // Instagram ID
		public string gc; // Game Center ID
		public string gp; // Google Play ID
        public Storage(){
		}
	}
    
    public static SocialIDsModel.Storage root {
        get {
            if (_root == null){
                var jsonStr = PlayerPrefs.GetString(_storagekey);
                Debug.Log(_storagekey+" : "+ jsonStr);
                if (jsonStr == null || jsonStr == string.Empty){
                    Debug.Log(_storagekey+" : Create New");
                    _root = new SocialIDsModel.Storage();
					SaveData();
                } 
                else{
                    Debug.Log(_storagekey+" : Return existing");
                    _root = JsonUtility.FromJson<SocialIDsModel.Storage>( jsonStr );
                }
            }
            return _root;
        }
    }
	
    public static void SaveData() {
        var jsonobjectstr = JsonUtility.ToJson(_root);
        PlayerPrefs.SetString(_storagekey, jsonobjectstr  );
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// The discarded read exists only to trigger the getter, which recreates and saves the empty
    /// record.
    /// </summary>
    public static void ResetData() {
        _root = null;
        PlayerPrefs.SetString(_storagekey, string.Empty);
        var reset = SocialIDsModel.root;
    }
}
