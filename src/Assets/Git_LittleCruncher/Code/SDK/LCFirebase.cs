/*
 * Wraps Firebase for the game: a one-time app check, Facebook-token sign-in, user ID lookup and
 * sign-out, device-data reads and writes passed to LCFireDBRest, and analytics events with cleaned
 * names and values. A sign-in task that succeeds sets the shared isLoggedInSessionEstablished
 * flag. That flag gates the remote device fetch, and sign-out clears it. DBHackProofAndClean ties
 * the stored device data to the signed-in user ID.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.Auth;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System.Text.RegularExpressions;
using Facebook.Unity;

public static class LCFirebase
{
	/// <summary>
	/// Only a successful sign-in continuation sets this, and AuthLogOut clears it; remote fetches
	/// are skipped while it is false.
	/// </summary>
	public static bool isLoggedInSessionEstablished=false;
	public static string FBPATH_DATA="data";

	private static bool isAlreadyInitialized=false;
	public static void initSetup()
	{
		if (!isAlreadyInitialized)
		{
			// The flag is set before the app is checked, so a null app on the first call is not
			// checked again by later calls.
			isAlreadyInitialized = true;

			FirebaseApp app = FirebaseApp.DefaultInstance;
			if (app == null) 
			{
				Debug.Log ("LCFirebase: initSetup: Error: Null instance");//DB Setup Failed. 				
			}			
			else
			{
				Debug.Log ("LCFirebase: initSetup: Success");		
			}
		}
	}
	
	static public string AuthUserID()
	{
		try
		{
			FirebaseAuth auth = FirebaseAuth.DefaultInstance;
			if(auth!=null)
			{
				FirebaseUser user = auth.CurrentUser;
				if(user!=null)
				{
					return user.UserId;
				}
			}
		}
		catch{
			LCAnalytics.Event("LCFirebase","AuthUserID","Exception");
		}
		// An empty string means there was no auth instance, no signed-in user, or an exception
		// while reading them.
		return string.Empty;
	}
	
	static public bool AuthLogOut()
	{
		FirebaseAuth auth = FirebaseAuth.DefaultInstance;
		if(auth!=null)
		{
			auth.SignOut();
			isLoggedInSessionEstablished=false;
			return true;
		}
		return false;
	}
	
	static System.Action<Task<FirebaseUser>> signInTaskAction;
	static public void AuthLogin()
	{
		Debug.Log("DbConnect()");
		// Sign-in needs an existing Facebook session; without a token the call returns quietly and
		// the session flag keeps its value.
		string accessToken=AccessToken.CurrentAccessToken?.TokenString;
		
		if (string.IsNullOrEmpty(accessToken))
		{
			Debug.Log("DbConnect(): Ignore No Access Token");
			return;
		}
		FirebaseAuth auth = FirebaseAuth.DefaultInstance;
		
		if(auth==null)
		{
			return;
		}
		
		Credential credential=FacebookAuthProvider.GetCredential(accessToken);
		
		Task<FirebaseUser> signInTask= auth.SignInWithCredentialAsync(credential);
		
		// The continuation is built once and reused for every later sign-in attempt; on success it
		// sets the session flag and starts the remote device fetch straight away.
		if(signInTaskAction==null)
		{
			signInTaskAction=(Task<FirebaseUser> task)=>{						
				Debug.Log("SignInWithCredentialAsync");				
				// Canceled or faulted tasks only log, and the flag keeps its previous value.
				if (task.IsCompleted && !task.IsCanceled && !task.IsFaulted) 
				{
					Debug.Log("SignInWithCredentialAsync: Logged In");
					isLoggedInSessionEstablished=true;
					DBFetchRemoteDevicesData();
				}else
				{
					Debug.Log("SignInWithCredentialAsync: Login Failed");
				}			
			};
		}
		
		signInTask.ContinueWith (signInTaskAction);
	}
	
	static public void DBFetchRemoteDevicesData()
	{
		if (isLoggedInSessionEstablished == false) 
		{
			Debug.Log("LCFireBase: DBFetchRemoteDevicesData: Ignore: No session");
			return;
		}
		Debug.Log("LCFireBase: DBFetchRemoteDevicesData(): Start");
		LCFireDBRest.LCFDBRInstance.DBFetchRemoteDevicesData();
	}    
	
	static public void DBWriteDeviceData(string data)
	{       
		// Unlike the fetch, writes are passed on without checking the session flag.
		LCFireDBRest.LCFDBRInstance.DBWriteDeviceData(data);
	}
	
	static public void DBHackProofAndClean()
	{
		FirebaseAuth auth = FirebaseAuth.DefaultInstance;
		if(auth!=null)
		{
			FirebaseUser user = auth.CurrentUser;
			if(user!=null)
			{
				// The first time a user is signed in, the stored PI takes the Firebase user ID;
				// after that, any other ID throws away all device data by replacing it with a
				// fresh DeviceStorage.
				if (string.IsNullOrEmpty (DeviceDataModel.curDeviceData.PI)) 
				{
					DeviceDataModel.curDeviceData.PI=user.UserId;
				}
				else
				{
					if(DeviceDataModel.curDeviceData.PI!=user.UserId)
					{
						Debug.Log("Error: User ID mismatch: Force Data Reset");
						DeviceDataModel.curDeviceData =new DeviceDataModel.DeviceStorage();
					}
				}
			}
		}
	}

	//Firebase Event Name Accepts only letters numbers and underscore upto 40 characters
	static public void LogEvent(string eName, Dictionary<string, object> eventParams){
		string selectEventName = CleanFirebaseEventName(eName);
		if(eventParams == null){
			FirebaseAnalytics.LogEvent(selectEventName);
		}else{
			try{
				// The array is sized to the dictionary count and filled in key order; a null value
				// makes ToString throw, and the catch then logs the event with no parameters at
				// all.
				Parameter[] FireEventParam = new Parameter[eventParams.Count];
				int filledSlotCount = 0;
				foreach (string key in eventParams.Keys) {
					object value = null;
					eventParams.TryGetValue(key, out value);
					Parameter pm = new Parameter(key, CleanFirebaseParamValue(value.ToString()));					
					FireEventParam[filledSlotCount] = pm;
					filledSlotCount++;
				}
				FirebaseAnalytics.LogEvent(selectEventName,FireEventParam);
			}catch{
				FirebaseAnalytics.LogEvent(selectEventName);
			}
		}
	}

	static public string CleanFirebaseEventName(string str){
		// Each run of characters other than ASCII letters and digits, underscores included,
		// becomes one underscore: "Level Up!" gives "Level_Up_".
		string cleanStr = Regex.Replace (str, @"[^0-9a-zA-Z]+", "_"); //removing special characters/punctuations including space
		// A name over 40 characters keeps its first 40.
		if (cleanStr.Length > 40) {
			cleanStr=cleanStr.Substring (0, 40);
		}
		return cleanStr;
	}

	static public string CleanFirebaseParamValue(string str){
		string cleanStr = Regex.Replace (str, @"[^0-9a-zA-Z]+", "_"); //removing special characters/punctuations including space
		// A value longer than 22 characters is cut to its first 21, while a value of exactly 22
		// stays whole.
		if (cleanStr.Length > 22) {
			cleanStr=cleanStr.Substring (0, 21);
		}
		return cleanStr;
	}
}
