/*
 * Holds fetched question sets and builds the request path for a level's questions. buildFetchApi
 * puts the selected topic id, the comma-joined selected era ids and the level id into the path. If
 * either selection is missing it logs and returns a fixed test path.
 */
using System;
using System.Collections.Generic;
    
public class QnsModel
{
    public static List<QnsModel.Root> cachedData = new List<QnsModel.Root>();
    public static string APIPATH = "/question/get";
	
    [System.Serializable]
    public class Root 
    {
        public int nextLevelId;
        public List<Branch> questions;
    }

    [System.Serializable]
    public class Branch 
    {
		
        public string collection;
        public string song;
        public string artworkUrl;
        public string ituneCollectionId;
        public string ituneSongId;
        public string question;
        public string url;
        public List<string> options;
        public int correctOptionId;
        /// <summary>
        /// -1 until the player picks an option.
        /// </summary>
        public int selectedOption = -1;
    }
	
    /// <summary>
    /// For example, topic 4, eras 1 and 2 and level 3 give "/question/get/topic/era/level/4/1,2/3".
    /// </summary>
    public static string buildFetchApi(int levelID){
        if (TopicModel.selData != null && EraModel.selDatas != null)
            return APIPATH + "/topic/era/level/" + TopicModel.selData.id + "/" + EraModel.eraids() + "/" + levelID;
		
        UnityEngine.Debug.Log("QnsModel: Invalid selection. Test mode activated");
        return "/question/get/topic/era/level/4/1/1";// For test purpose
    }
}
