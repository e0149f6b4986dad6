/*
 * Caches the player's name, email, birthday, country and profile picture URL as plain JSON in
 * PlayerPrefs. The root property loads it lazily on first read; when nothing is stored it creates
 * an empty record and saves it at once. ResetData clears the cache and stored text, then rebuilds
 * that empty record.
 */
using UnityEngine;

public static class PersonalInfoModel
{
    static string _storagekey = "phpersonalinfos";
    static PersonalInfoModel.Storage _root;

	[System.Serializable]
	public class Storage {
		public string n; // Name
		public string e; // email
		public long s; // Birthday
		public string c; // Country
		public string p; // Profile pic url
        public Storage(){
		}
	}
    
    public static PersonalInfoModel.Storage root {
        get {
            if (_root == null){
                var jsonStr = PlayerPrefs.GetString(_storagekey);
                Debug.Log(_storagekey+" : "+ jsonStr);
                if (jsonStr == null || jsonStr == string.Empty){
                    Debug.Log(_storagekey+" : Create New");
                    _root = new PersonalInfoModel.Storage();
					SaveData();
                } 
                else{
                    Debug.Log(_storagekey+" : Return existing");
                    _root = JsonUtility.FromJson<PersonalInfoModel.Storage>( jsonStr );
                }
            }
            return _root;
        }
    }
	
    /// <summary>
    /// Serializes _root as it stands, so call it after root has been read or the record changed.
    /// </summary>
    public static void SaveData() {
        var jsonobjectstr = JsonUtility.ToJson(_root);
        PlayerPrefs.SetString(_storagekey, jsonobjectstr  );
        PlayerPrefs.Save();
    }
    
    public static void ResetData() {
        _root = null;
        PlayerPrefs.SetString(_storagekey, string.Empty);
        var reset = PersonalInfoModel.root;
    }
}
