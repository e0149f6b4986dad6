/*
 * Caches purchase counts (total, consumable, non-consumable) as plain JSON in PlayerPrefs. The
 * root property loads them lazily on first read, or creates and saves a zeroed record when nothing
 * is stored. SaveData writes the cached object back.
 */
using UnityEngine;

public static class PurchasesModel
{
	
    static string _storageKey = "phpurchases";
    static PurchasesModel.Storage _root;

    [System.Serializable]
    public class Storage
    {
        public long t; // total ppurchases
        public long c; // consumables
        public long n; // non-consumables

        public Storage(){
        }
    }

    public static PurchasesModel.Storage root
    {
        get
        {
            if (_root == null){
                var jsonStr = PlayerPrefs.GetString(_storageKey);
                Debug.Log(_storageKey + " : " + jsonStr);
                if (jsonStr == null || jsonStr == string.Empty){
                    Debug.Log(_storageKey+" : Create New");
                    _root = new PurchasesModel.Storage();
					SaveData();
                } 
                else{
                    Debug.Log(_storageKey+" : Return existing");
                    _root = JsonUtility.FromJson<PurchasesModel.Storage>( jsonStr );
                }
            }
            return _root;
        }
    }
	
    public static void SaveData()
    {
        var storedJSON = JsonUtility.ToJson(_root);
        PlayerPrefs.SetString(_storageKey, storedJSON);
        PlayerPrefs.Save();
    }
	
    public static void ResetData()
    {
        _root = null;
        PlayerPrefs.SetString(_storageKey, string.Empty);
        // The discarded read rebuilds a zeroed record through the getter and saves it. After a
        // reset the key therefore holds JSON of zeros, not an empty string.
        var reset = PurchasesModel.root;
    }
}
