using System.Collections.Generic;
using UnityEngine;

public class SingList : MonoBehaviour
{

	public class KaraokeTrack {
		public string title;
		public string description;
		public string fileLocation;
	}

	/// <summary>
	/// Unity's serializer does not handle Dictionary, so this field stays null until code assigns
	/// it.
	/// </summary>
	public Dictionary<string, Dictionary<string, string>> karaokeTracksList;
	
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
