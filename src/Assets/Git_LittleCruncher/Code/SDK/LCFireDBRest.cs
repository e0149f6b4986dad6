/*
 * Runs remote reads and writes of per-device data as coroutines on one lazily created object that
 * survives scene loads. The public calls only queue a request, and Update starts every queued one.
 * A fetch GETs the signed-in user's node and hands the body to DeviceDataModel.SaveAllDevicesData.
 * A write PUTs one string under this device's identifier. Each outcome is reported to analytics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LCFireDBRest : MonoBehaviour
{
	private const string evName = "LCFireDBRest";

	private static LCFireDBRest _instance;
	// Requests may be asked for off the main thread (sign-in continuation): they start on the next frame
	private readonly Queue<IEnumerator> pending = new Queue<IEnumerator>();

	public static LCFireDBRest LCFDBRInstance
	{
		get
		{
			// This is also true once the holder has been destroyed, so a new one is made.
			if (_instance == null)
			{
				GameObject holder = new GameObject("LCFireDBRest");
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<LCFireDBRest>();
			}
			return _instance;
		}
	}

	void Update()
	{
		lock (pending)
		{
			while (pending.Count > 0)
			{
				StartCoroutine(pending.Dequeue());
			}
		}
	}

	void Enqueue(IEnumerator request)
	{
		lock (pending)
		{
			pending.Enqueue(request);
		}
	}

	public void DBFetchRemoteDevicesData()
	{
		Enqueue(FetchRemoteDevicesData());
	}

	public void DBWriteDeviceData(string data)
	{
		// With no signed-in user the write is dropped without any analytics event.
		if (string.IsNullOrEmpty(LCFirebase.AuthUserID()))
		{
			return;
		}
		Enqueue(WriteDeviceData(data));
	}

	IEnumerator FetchRemoteDevicesData()
	{
		string url = PhServerConstants.DATABASE + "/" + LCFirebase.FBPATH_DATA + "/" + LCFirebase.AuthUserID() + ".json";
		using (UnityWebRequest request = UnityWebRequest.Get(url))
		{
			yield return request.SendWebRequest();
			if (request.error != null)
			{
				Debug.Log("LCFireDBRest: Fetch Error: " + request.error);
				LCAnalytics.Event(evName, "Fetch", "Error");
				yield break;
			}
			LCAnalytics.Event(evName, "Fetch", "Success");
			DeviceDataModel.SaveAllDevicesData(request.downloadHandler.text);
		}
	}

	IEnumerator WriteDeviceData(string data)
	{
		string url = PhServerConstants.DATABASE + "/" + LCFirebase.FBPATH_DATA + "/" + LCFirebase.AuthUserID() + "/" + SystemInfo.deviceUniqueIdentifier + ".json";
		// The data is wrapped in double quotes so the body is sent as a JSON string, e.g. abc
		// becomes "abc".
		using (UnityWebRequest request = UnityWebRequest.Put(url, "\"" + data + "\""))
		{
			yield return request.SendWebRequest();
			LCAnalytics.Event(evName, "Write", request.error == null ? "Success" : "Error");
		}
	}
}
