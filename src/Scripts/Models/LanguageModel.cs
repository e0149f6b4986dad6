/*
 * Downloads the language list and keeps it in cachedData, while selData holds the chosen language
 * and its eras. PreCacheLangs starts the DownloadLangs coroutine on the given MonoBehaviour unless
 * a download is running or a language is already chosen. The coroutine repeats that check, sets
 * isLoading and sends a signed GET request. It stores the parsed result only if nothing is cached
 * yet, and reports each outcome through LCAnalytics.ApiEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LanguageModel{

    public static LanguageModel.Root cachedData;
    public static LanguageModel.Branch selData;
    public static string APIPATH = "/language";
    public static bool isLoading = false;
	private static string evAction = "Langs";
	
    [System.Serializable]
    public class Root {
        public List<Branch> languages;
    }

    [System.Serializable]
    public class Branch {
        public int id;
        public string value;
        public string image;
        public bool enableFlag;
        public List<EraModel.Branch> eras;
    }
	
    public static void PreCacheLangs(MonoBehaviour sender){
        if (isLoading || selData != null)
		{
			LCAnalytics.ApiEvent( evAction, "Ignore" );
			return;
		}
		sender.StartCoroutine(DownloadLangs());
    }

    static IEnumerator DownloadLangs() {
		LCAnalytics.ApiEvent( evAction, "Start" );
        if (isLoading || selData != null){
			LCAnalytics.ApiEvent( evAction, "Ignore" );
			yield break;
        }
        selData = null;
        isLoading = true;
        string url = CrudUtil.READ_ALL(APIPATH);
        DateTime dateTime = DateTime.UtcNow;
        string random = "585850e1ac051";
        // Quoting the slashes keeps them literal whatever the culture. The same string is sent as
        // the Date header and used in the hash, so the two must stay identical.
        string dateString = dateTime.ToString("MM'/'dd'/'yy HH:mm:ss") + " GMT";
        string base64Hash = CrudUtil.encryptedVal(new Uri(url), dateString, random);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Accept", "application/json");
        headers.Add("Date", dateString);
        // The header carries the same random value that went into the hash, so changing one
        // without the other breaks the signature.
        headers.Add("Authorization", "HmacSHA512 Ixvenex:" + random + ":" + base64Hash);
        WWW www = new WWW(url, null, headers);
        yield return www;
        if (www.error == null) {
            if(www != null) {
                var data = JsonUtility.FromJson<LanguageModel.Root>( www.text );
				if (data != null)
				{
                    // The first successful download wins. Later results are discarded and logged
                    // as already cached.
                    if (cachedData == null){
                        cachedData = data;	
						LCAnalytics.ApiEvent( evAction, "Success" );
                    }
					else
					{
						LCAnalytics.ApiEvent( evAction, "Already Cached" );
					}
                }
				else
				{
					LCAnalytics.ApiEvent( evAction, "Error Data" );
				}
            } 
			else
			{
				LCAnalytics.ApiEvent( evAction, "Error No WWW" );
			}
        } else {
            Debug.Log("WWW Error: " + www.error);
			LCAnalytics.ApiEvent( evAction, "Error WWW" );
        }
        www.Dispose();
        // Cleared once the response has been handled, success or error, so PreCacheLangs can start
        // another download later.
        isLoading = false;
    }
}
