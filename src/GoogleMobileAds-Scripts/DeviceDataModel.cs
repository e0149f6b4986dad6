/*
 * Keeps one player-progress record for this device (currencies, points, upgrades) and a cached
 * list of the same player's records from other devices. Both are stored in PlayerPrefs as JSON
 * that is AES-encrypted and written as three decimal digits per byte. curDeviceData and
 * AllDevicesData load lazily from their keys on first read. SaveCurDevData writes the record back,
 * and SaveAndUploadCurDevData also passes the encrypted text to LCFirebase. SaveAllDevicesData
 * filters incoming device entries by the signed-in user, caches them, then keeps, merges into or
 * overwrites the local record before uploading it.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;

public static class DeviceDataModel
{
	
    //============================ CRUD =====================
    const string evName = "DeviceDataModel";
    /// <summary>
    /// PlayerPrefs key for the encrypted current-device record. ReloadCurDevicesDataFromStorage
    /// reads it; SaveCurDevData, ResetCurDeviceData and the overwrite case of SaveAllDevicesData
    /// write it.
    /// </summary>
    static string _storagelocalkey = "phlocaldevicesdata";
    /// <summary>
    /// PlayerPrefs key for the encrypted RemoteDevicesStorage list that SaveAllDevicesData builds
    /// and RemoveRemoteDevicesData clears.
    /// </summary>
    static string _KeyAllDevicesData = "PhKeyAllDevicesData";

    /// <summary>
    /// Wraps the list in a class because JsonUtility serializes an object root, not a bare List.
    /// </summary>
    [Serializable]
    public class RemoteDevicesStorage
    {
        public List<DeviceStorage> devices;
        public RemoteDevicesStorage()
        {
            devices = new List<DeviceStorage>();
        }
    }

    /// <summary>
    /// JsonUtility writes enum fields as their integer values, so these numbers are what appears in
    /// stored JSON and must not be renumbered.
    /// </summary>
    [Serializable]
    public enum PlayerDevice
    {
        MOB_IOS = 1,
        MOB_AND = 2,
        MOB_WIN = 3,
        WEBGL = 11,
        DES_MAC = 21,
        DES_AND = 22,
        DES_WIN = 23
    }
	
    [Serializable]
    public class DeviceStorage
    {
        public PlayerDevice PD;
        public string DI;
        public GameCurrency CS; // Current Session
        public GameCurrency PO; // Permanently obtained
        public Points PS;
        public Upgrades UG;

        /// <summary>
        /// Owner of the record. SaveAllDevicesData compares it with the signed-in Firebase user id,
        /// and treats null or empty as a record no player has claimed yet.
        /// </summary>
        public string PI;
        /// <summary>
        /// PI is filled only when LCFirebase reports a signed-in user, so a record created before
        /// sign-in stays unowned. DI always takes this device's identifier.
        /// </summary>
        public DeviceStorage()
        {
            Debug.Log("DeviceDataModel: Storage Initialized");
            var userid = LCFirebase.AuthUserID();
            if ( ! string.IsNullOrEmpty(userid)){
                PI = userid;
            }
            CS = new GameCurrency();
            PO = new GameCurrency();
            PS = new Points();
            UG = new Upgrades();
            DI = SystemInfo.deviceUniqueIdentifier;
        }
    }
	
    /// <summary>
    /// Used for both CS and PO. When merging, every counter is summed except h, which keeps the
    /// larger value.
    /// </summary>
    [Serializable]
    public class GameCurrency
    {
        public long t; // Total
        public long h; // Highscore
        public long r; // Rewards
        public long e; // Earned
        public long s; // Purchased
        public long b; // Lost

        public GameCurrency()
        {
        }
    }
    [Serializable]
    public class Points
    {
        public long t; // Total
        public long h; // Highscore
        public Points()
        {
        }
    }
    /// <summary>
    /// When merging, each level keeps the larger of local and remote, except s1 and s2, which are
    /// summed.
    /// </summary>
    [Serializable]
    public class Upgrades
    {
        public long h; // Header - Golden Era
        public long w; // Hot Wings - Reduce Wrong
        public long m; // Magnifier - Enlarge Pictures
        public long r; // Pro Referree - Display Verdict
        public long cm; // Car Master - FasterCar
        public long s1; // Stock Market - Development Fee
        public long s2; // Stock Crash - Development Fee
        public long t1; // Term Finance: Earn 1 Time
        public long t2; // Term Deposit: Loss incur 50%
        public long t3; // Flexi Fixed: Loss incur 20%
        public long c1; // Timer 1 - 15s
        public long c2; // Timer 2 - 12s
        public long c3; // Timer 3 - 09s
        public long c4; // Timer 4 - 06s
        public long c5; // Timer 5 - 05s
        public long c11; // Timer 11 - Unlim
        public long c12; // Stop Watch 1 - 3/Timer
        public long c13; // Stop Watch 2 - 2/Timer
        public long c14; // Stop Watch 3 - 1/Timer
        public long c21; // Level Skip
        public long p1; // Levels - Unlock 1 - 10 - Eduguru
        public long p2; // Levels - Unlock 11 - 20 - Teacher's Pet
        public long p3; // Levels - Unlock 21 - 30 - Professorial
        public long p4; // Levels - Unlock 31 - 40 - Educated Elite
        public long p5; // Levels - Unlock 41 - 50 - Cream of Class
        public long p21; // Domains - Templates - Unlock 21-50 - PRO

        public Upgrades()
        {
        }
    }
	
    // Encryption
    class IxvenexEncryptoAES
    {
        byte[] Key = new byte[32];
        byte[] Vector = new byte[16];
		
        /// <summary>
        /// Both transforms are built once in the constructor and reused by every Encrypt or Decrypt
        /// call on this instance. Callers in this file create a new instance for each operation.
        /// </summary>
        ICryptoTransform EncryptorTransform, DecryptorTransform;
        System.Text.UTF8Encoding UTFEncoder;
		
        /// <summary>
        /// RijndaelManaged defaults to CBC mode, PKCS7 padding and a 16-byte block. With the
        /// 32-byte Key and 16-byte Vector fields, every ciphertext is a multiple of 16 bytes.
        /// </summary>
        public IxvenexEncryptoAES()
        {
            RijndaelManaged cipher = new RijndaelManaged();
            EncryptorTransform = cipher.CreateEncryptor(this.Key, this.Vector);
            DecryptorTransform = cipher.CreateDecryptor(this.Key, this.Vector);
            UTFEncoder = new System.Text.UTF8Encoding();
        }

        /// <summary>
        /// Returns a fresh random key of RijndaelManaged's default size, 32 bytes.
        /// </summary>
        public static byte[] GenerateEncryptionKey()
        {
            RijndaelManaged Cipher = new RijndaelManaged();
            Cipher.GenerateKey();
            return Cipher.Key;
        }

        public static byte[] GenerateEncryptionVector()
        {
            RijndaelManaged Cipher = new RijndaelManaged();
            Cipher.GenerateIV();
            return Cipher.IV;
        }

        /// <summary>
        /// The result has three digits per cipher byte, so one 16-byte block becomes a 48-character
        /// string.
        /// </summary>
        public string EncryptToString(string TextValue)
        {
            return ByteArrToString(Encrypt(TextValue));
        }

        public byte[] Encrypt(string TextValue)
        {
            byte[] bytes = UTFEncoder.GetBytes(TextValue);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, EncryptorTransform, CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            // Writes the padded final block. Without it the last block would be missing from ms
            // when it is read back.
            cs.FlushFinalBlock();
            ms.Position = 0;
            byte[] encrypted = new byte[ms.Length];
            ms.Read(encrypted, 0, encrypted.Length);
            cs.Close();
            ms.Close();
            return encrypted;
        }

        /// <summary>
        /// Inverse of EncryptToString. Malformed digits or bad padding throw here, and
        /// DecryptDeviceData and DecryptAllDeviceData catch that.
        /// </summary>
        public string DecryptString(string EncryptedString)
        {
            return Decrypt(StrToByteArray(EncryptedString));
        }

        public string Decrypt(byte[] EncryptedValue)
        {
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DecryptorTransform, CryptoStreamMode.Write);
            cs.Write(EncryptedValue, 0, EncryptedValue.Length);
            cs.FlushFinalBlock();
            ms.Position = 0;
            byte[] decryptedBytes = new Byte[ms.Length];
            ms.Read(decryptedBytes, 0, decryptedBytes.Length);
            ms.Close();
            return UTFEncoder.GetString(decryptedBytes);
        }

        /// <summary>
        /// Reads fixed groups of three digits, so "001255" gives {1, 255}. An empty string throws.
        /// A length that is not a multiple of three fails in Substring, and a group above 255 fails
        /// in byte.Parse.
        /// </summary>
        public byte[] StrToByteArray(string str)
        {
            if (str.Length == 0)
                throw new Exception("Invalid string value in StrToByteArray");

            byte val;
            byte[] byteArr = new byte[str.Length/3];
            int i = 0;
            int j = 0;
            do
            {
                val = byte.Parse(str.Substring(i,3));
                byteArr[j++] = val;
                i+=3;
            }
            while(i < str.Length);
            return byteArr;
        }

        /// <summary>
        /// Zero-pads each byte to three digits: 7 becomes "007", 42 becomes "042" and 200 stays
        /// "200". An empty array gives "".
        /// </summary>
        public string ByteArrToString(byte[] byteArr)
        {
            byte val;
            string tempStr = "";
            for (int i = 0; i <= byteArr.GetUpperBound(0); i++)
            {
                val = byteArr[i];
                if (val < 10)
                    tempStr += "00" + val.ToString();
                else if (val < 100)
                    tempStr += "0" + val.ToString();
                else
                    tempStr += val.ToString();
            }
            return tempStr;
        }
    }

    static class IxvenexEncryptoSHA
    {
        /// <summary>
        /// Hashes the UTF-16LE bytes (Encoding.Unicode) and returns 64 lowercase hex characters.
        /// </summary>
        public static string getHashSha256(string text)
        {
            SHA256Managed hashstring = new SHA256Managed();
            string hash = string.Empty;
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            byte[] hashValue = hashstring.ComputeHash(bytes);
            foreach (byte x in hashValue)
            {
                hash += String.Format("{0:x2}", x);
            }
            return hash;
        }

        /// <summary>
        /// Hashes ASCII bytes instead, so it gives a different hash than getHashSha256 for the same
        /// text, and non-ASCII characters are hashed as '?'.
        /// </summary>
        public static string sha256(string text)
        {
            SHA256Managed crypt = new SHA256Managed();
            string hash = String.Empty;
            byte[] crypto = crypt.ComputeHash(Encoding.ASCII.GetBytes(text), 0, Encoding.ASCII.GetByteCount(text));
            foreach (byte bit in crypto)
            {
                hash += bit.ToString("x2");
            }
            return hash;
        }
    }
	
    static DeviceDataModel.DeviceStorage _curDeviceData;
    /// <summary>
    /// Loads from PlayerPrefs on the first read after startup or after being set to null, which is
    /// how ResetCurDeviceData forces a rebuild.
    /// </summary>
    public static DeviceDataModel.DeviceStorage curDeviceData{
        get{
            if (_curDeviceData == null){
                ReloadCurDevicesDataFromStorage();
            }
            return _curDeviceData;
        }
        set{
            _curDeviceData = value;
        }
    }

    /// <summary>
    /// PlayerPrefs.GetString returns "" for a missing key, which DecryptDeviceData turns into a new
    /// record.
    /// </summary>
    public static void ReloadCurDevicesDataFromStorage()
    {
        var retrieved = PlayerPrefs.GetString(_storagelocalkey);
        Debug.Log("ReloadCurDevicesDataFromStorage() : "+ retrieved);
        curDeviceData = DecryptDeviceData(retrieved);
    }

    /// <summary>
    /// Saves locally first, then uploads the same encrypted string, so the device and the database
    /// hold identical text.
    /// </summary>
    public static void SaveAndUploadCurDevData()
    {
        Debug.Log("SaveAndUploadCurDevData()");
        var encrypted = SaveCurDevData();
        LCFirebase.DBWriteDeviceData(encrypted);
    }

    /// <summary>
    /// Reading curDeviceData here loads the record first if it isn't cached.
    /// LCFirebase.DBHackProofAndClean runs before serializing, so any change it makes to the record
    /// is included in the stored text.
    /// </summary>
    public static string SaveCurDevData()
    {
        Debug.Log("SaveCurDevData()");
        LCFirebase.DBHackProofAndClean();
        var json = JsonUtility.ToJson(curDeviceData);
        var crypto = new IxvenexEncryptoAES();
        string encrypted = crypto.EncryptToString(json);
        PlayerPrefs.SetString(_storagelocalkey, encrypted);
        PlayerPrefs.Save();
        return encrypted;
    }

    /// <summary>
    /// Clears the cache and the stored text. The discarded read then rebuilds a fresh record
    /// through the getter, which takes PI from the current user if one is signed in. The new record
    /// is not stored until SaveCurDevData runs.
    /// </summary>
    public static void ResetCurDeviceData()
    {
        Debug.Log("DeviceDataModel: ResetCurDeviceData()");
        curDeviceData = null;
        PlayerPrefs.SetString(_storagelocalkey, string.Empty);
        var reset = DeviceDataModel.curDeviceData;
    }

    /// <summary>
    /// Null or empty input gives a new record owned by the current user, if any. A decrypt or parse
    /// failure gives a new record with PI null, so SaveAllDevicesData rejects it as a remote entry
    /// and treats it as unowned when it is local.
    /// </summary>
    public static DeviceStorage DecryptDeviceData(string encryptedData)
    {
        DeviceStorage root = null;
        var crypto = new IxvenexEncryptoAES();
        if (encryptedData == null || encryptedData == string.Empty){
            Debug.Log("DecryptDeviceData() : Create New");
            root = new DeviceStorage();
        }
        else{
            try {
                Debug.Log("DecryptDeviceData(): (1) Decompress Success");
                var decryptedData = crypto.DecryptString(encryptedData);
                Debug.Log("DecryptDeviceData(): (2)Decrypt Success");
                root = JsonUtility.FromJson<DeviceStorage>(decryptedData);
                Debug.Log("DecryptDeviceData(): (3)Model Build Success");
            }catch (Exception e){
                Debug.Log("DecryptDeviceData(): Exception thrown : " + e);
                root = new DeviceStorage();
                root.PI = null; // nothing was read: no player's data
            }
        }
        return root;
    }

    static RemoteDevicesStorage _AllDevicesData;
    /// <summary>
    /// Lazily loaded like curDeviceData, but read-only. The cache changes only through the reload
    /// methods.
    /// </summary>
    public static RemoteDevicesStorage AllDevicesData {
        get{
            if (_AllDevicesData == null){
                ReloadAllDevicesDataFromStorage();
            }
            return _AllDevicesData;
        }
    }

    public static void ReloadAllDevicesDataFromStorage()
    {
        var retrieved = PlayerPrefs.GetString(_KeyAllDevicesData);
        _AllDevicesData = DecryptAllDeviceData(retrieved);
        Debug.Log("ReloadAllDevicesDataFromStorage(): " + _AllDevicesData.devices.Count);
    }

    /// <summary>
    /// Same pattern as DecryptDeviceData. Empty input or any failure yields an empty device list.
    /// </summary>
    public static RemoteDevicesStorage DecryptAllDeviceData(string encryptedData)
    {
        RemoteDevicesStorage root = null;
        var crypto = new IxvenexEncryptoAES();
        if (encryptedData == null || encryptedData == string.Empty){
            Debug.Log("DecryptAllDeviceData() : Create New");
            root = new RemoteDevicesStorage();
        }
        else{
            try {
                Debug.Log("DecryptAllDeviceData(): (1) Decompress Success");
                var decryptedData = crypto.DecryptString(encryptedData);
                Debug.Log("DecryptAllDeviceData(): (2)Decrypt Success");
                root = JsonUtility.FromJson<RemoteDevicesStorage>(decryptedData);
                Debug.Log("DecryptAllDeviceData(): (3)Model Build Success");
            }catch (Exception e){
                Debug.Log("DecryptAllDeviceData(): Exception thrown : " + e);
                root = new RemoteDevicesStorage();
            }
        }
        return root;
    }

    /// <summary>
    /// Accumulating counters are summed and high-water values keep the maximum. For example, local
    /// CS.t=50, h=30 and remote CS.t=20, h=40 become t=70, h=40. Ends by saving locally only; the
    /// caller uploads afterwards.
    /// </summary>
    private static void MergeRemoteInLocalStorage(DeviceStorage local, DeviceStorage remote)
    {
        local.CS.t += remote.CS.t;
        local.CS.e += remote.CS.e;
        local.CS.r += remote.CS.r;
        local.CS.s += remote.CS.s;
        local.CS.b += remote.CS.b;
        if (remote.CS.h > local.CS.h){
            local.CS.h = remote.CS.h;
        }

        local.PO.t += remote.PO.t;
        local.PO.e += remote.PO.e;
        local.PO.r += remote.PO.r;
        local.PO.s += remote.PO.s;
        local.PO.b += remote.PO.b;
        if (remote.PO.h > local.PO.h){
            local.PO.h = remote.PO.h;
        }

        local.PS.t += remote.PS.t;
        if (remote.PS.h > local.PS.h){
            local.PS.h = remote.PS.h;
        }

        if (remote.UG.h > local.UG.h){local.UG.h=remote.UG.h;}
        if (remote.UG.w > local.UG.w){local.UG.w=remote.UG.w;}
        if (remote.UG.m > local.UG.m){local.UG.m=remote.UG.m;}
        if (remote.UG.r > local.UG.r){local.UG.r=remote.UG.r;}
        if (remote.UG.cm > local.UG.cm){local.UG.cm=remote.UG.cm;}
        local.UG.s1 += remote.UG.s1;
        local.UG.s2 += remote.UG.s2;
        if (remote.UG.t1 > local.UG.t1){local.UG.t1=remote.UG.t1;}
        if (remote.UG.t2 > local.UG.t2){local.UG.t2=remote.UG.t2;}
        if (remote.UG.t3 > local.UG.t3){local.UG.t3=remote.UG.t3;}
        if (remote.UG.c1 > local.UG.c1){local.UG.c1=remote.UG.c1;}
        if (remote.UG.c2 > local.UG.c2){local.UG.c2=remote.UG.c2;}
        if (remote.UG.c3 > local.UG.c3){local.UG.c3=remote.UG.c3;}
        if (remote.UG.c4 > local.UG.c4){local.UG.c4=remote.UG.c4;}
        if (remote.UG.c5 > local.UG.c5){local.UG.c5=remote.UG.c5;}
        if (remote.UG.c11 > local.UG.c11){local.UG.c11=remote.UG.c11;}
        if (remote.UG.c12 > local.UG.c12){local.UG.c12=remote.UG.c12;}
        if (remote.UG.c13 > local.UG.c13){local.UG.c13=remote.UG.c13;}
        if (remote.UG.c14 > local.UG.c14){local.UG.c14=remote.UG.c14;}
        if (remote.UG.c21 > local.UG.c21){local.UG.c21=remote.UG.c21;}
        if (remote.UG.p1 > local.UG.p1){local.UG.p1=remote.UG.p1;}
        if (remote.UG.p2 > local.UG.p2){local.UG.p2=remote.UG.p2;}
        if (remote.UG.p3 > local.UG.p3){local.UG.p3=remote.UG.p3;}
        if (remote.UG.p4 > local.UG.p4){local.UG.p4=remote.UG.p4;}
        if (remote.UG.p5 > local.UG.p5){local.UG.p5=remote.UG.p5;}
        if (remote.UG.p21 > local.UG.p21){local.UG.p21=remote.UG.p21;}

        SaveCurDevData();
    }

    /// <summary>
    /// Clears the stored list, then reloads so the cached AllDevicesData reflects whatever is now
    /// stored.
    /// </summary>
    public static void RemoveRemoteDevicesData()
    {
        Debug.Log("RemoveRemoteDevicesData()");
        PlayerPrefs.SetString(_KeyAllDevicesData, null);
        PlayerPrefs.Save();

        // Refresh cache
        ReloadAllDevicesDataFromStorage();
    }
    
    /// <summary>
    /// Expects a JSON object keyed by device identifier, each value being a record in
    /// EncryptToString format. An empty or "null" payload, or no signed-in user, logs an analytics
    /// event and stops before anything is stored.
    /// </summary>
    public static void SaveAllDevicesData(string json)
    {
        var evAction = "SaveAllDevicesData";
        var userid = LCFirebase.AuthUserID();
        if (string.IsNullOrEmpty(userid)){
			LCAnalytics.Event( evName, evAction, "No User" );
            return;
        }
        if (string.IsNullOrEmpty(json) || json == "null"){
			LCAnalytics.Event( evName, evAction, "No Data1" );
            return;
        }
        Debug.Log(evAction+" : Start: " + json);
        var authUser = Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser;
        var jsonObj = new JSONObject(json);
        if (jsonObj == null){
			LCAnalytics.Event( evName, evAction, "No Data2" );
            return;
        }
        List<string> allDevices = new List<string>();
        string currentDeviceEncodedStr = null;
        Debug.Log(evAction+" : Devices found: "+ jsonObj.keys.Count );
        foreach(var key in jsonObj.keys)
        {
            var encoded = jsonObj[key].str;
            Debug.Log(evAction+" : "+key+" : "+encoded);
            allDevices.Add(encoded);
            // Picks out the entry stored under this device's identifier. It decides between the
            // two reconciliation cases below.
            if (key == SystemInfo.deviceUniqueIdentifier){
                currentDeviceEncodedStr = encoded;
            }
        }
        var newlist = new RemoteDevicesStorage();
        foreach(var item in allDevices){
            var decoded = DecryptDeviceData(item);
            // Only entries owned by the signed-in user are kept. Entries that failed to decrypt
            // come back with PI null, so they are dropped here too.
            if (decoded.PI == authUser.UserId)
            {
                newlist.devices.Add(decoded);
            } else {
                LCAnalytics.Event( evName, evAction, "Illegal UserID" );
            }
        }

        // Save to PlayerPrefs
        var appJSON = JsonUtility.ToJson(newlist);
        // The filtered list is encrypted the same way as the device record and stored under
        // _KeyAllDevicesData.
        IxvenexEncryptoAES crypto = new IxvenexEncryptoAES();
        string encodedStr = crypto.EncryptToString(appJSON);
        Debug.Log(evAction+" : Store in Keychain()");
        PlayerPrefs.SetString(_KeyAllDevicesData, encodedStr);
        PlayerPrefs.Save();

        // Refresh cache
        DeviceDataModel.ReloadAllDevicesDataFromStorage();

        // Case 1, no remote entry for this device: an unowned local record is claimed by the user.
        // A record owned by someone else is reset, and the fresh record picks up the current user
        // as its PI.
        if (currentDeviceEncodedStr == null){
            curDeviceData.DI = SystemInfo.deviceUniqueIdentifier;
            if (string.IsNullOrEmpty(curDeviceData.PI)){
                curDeviceData.PI = authUser.UserId;
            }

            if (curDeviceData.PI != authUser.UserId){
                ResetCurDeviceData();
                LCAnalytics.Event( evName, evAction, "1.1 Reset Local" );
                Debug.Log(evAction+" : Case 1.1: Reset Local: Local Player ID: "+curDeviceData.PI+ " Remote Player ID: "+authUser.UserId);
            }
            else{
                LCAnalytics.Event( evName, evAction, "1.2 Local to Remote" );
            }

        } else {
            // Case 2, a remote entry exists for this device. An unowned local record is claimed
            // and the remote counters are merged into it. A record already owned by this user is
            // kept as is. A record owned by another user is replaced by the remote text.
            curDeviceData.DI = SystemInfo.deviceUniqueIdentifier;
            if (string.IsNullOrEmpty(curDeviceData.PI)){
                LCAnalytics.Event( evName, evAction, "2.1 Local and Remote Merge" );
                curDeviceData.PI = authUser.UserId;
                // Merge remote device
                var otherDevice = DecryptDeviceData(currentDeviceEncodedStr);
                // The backing field is already loaded, because curDeviceData was read just above.
                // MergeRemoteInLocalStorage saves the merged result.
                var curDevice = DeviceDataModel._curDeviceData;
                MergeRemoteInLocalStorage(curDevice, otherDevice);

            } else if(curDeviceData.PI == authUser.UserId){
                LCAnalytics.Event( evName, evAction, "2.1 Local to Remote" );
            } else {
                LCAnalytics.Event( evName, evAction, "2.3 Overwrite Local" );
                // Overwrite local
                PlayerPrefs.SetString(_storagelocalkey, currentDeviceEncodedStr);
                PlayerPrefs.Save();
                // Decrypts the remote text just stored, so the local record becomes the remote
                // record unchanged.
                ReloadCurDevicesDataFromStorage();
            }
        }
		// Every branch that gets past the early returns ends here, so the local, merged, reset or
		// overwritten record is saved and uploaded.
		SaveAndUploadCurDevData();
        return;
    }
}
