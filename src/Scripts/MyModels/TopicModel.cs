/*
 * Holds the topic API paths, serializable shapes for topic and language JSON, and static slots for
 * the fetched list and the chosen topic.
 */
using System.Collections.Generic;
using UnityEngine;
using System;



public class TopicModel {

	public static string APIPATH = "/topic";
	public static string APIPATH_LANGUAGE = "/topic/get/language";

	[System.Serializable]
	public class Root {

		public List<Branch> topics;
	}

	[System.Serializable]
	public class Branch {

		public int id;
		public string title;
		public string image;
		public string language;
	}

	[System.Serializable]
	public class Language {
		
		public int id;
		public string value;
		public string image;
	}

	public static Root cachedData;
	public static Branch selData;

	public static string buildFetchApiLanguageOnly() {

		return APIPATH_LANGUAGE + "/" + LanguageModel.selData.id;
	}

	public static string buildFetchApi() {

		// With language id 2 this gives "/topic/get/language/era/2/" followed by
		// EraModel.eraids(). LanguageModel.selData must be set beforehand.
		return APIPATH_LANGUAGE + "/era/" + LanguageModel.selData.id  + "/" + EraModel.eraids();
	}
}
