/*
 * Holds the era list (cachedData) and the user's selected eras (selDatas), and turns the selection
 * into text. eraids builds the comma-separated id list that QnsModel puts into request paths.
 * selErasText builds a readable list of era names.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

public class EraModel {
    public static EraModel.Root cachedData = null;
    public static List<EraModel.Branch> selDatas = null;
    public static string APIPATH = "/era";
    public static string APIPATH_LANGUAGE = "/era/get/language";

    [System.Serializable]
    public class Root {
        public List<Branch> eras;
    }

    [System.Serializable]
    public class Branch {
        public int id;
        public string value;
        public long startDate;
        public long endDate;
        public string image;
        public bool isSelected;
    }

    /// <summary>
    /// Requires selDatas to be non-null; QnsModel checks this before calling. For ids 3, 7 and 9 it
    /// returns "3,7,9", and for an empty list it returns "".
    /// </summary>
    public static string eraids(){
        string theIds = string.Empty;
        foreach(var item in selDatas){
            if (theIds.Length == 0)
                theIds += item.id + string.Empty;
            else
                theIds += "," + item.id;
        }
        return theIds;
    }

    /// <summary>
    /// Joins names with ", " and puts " &amp; " before the last one. A, B, C gives "A, B &amp; C",
    /// two give "A &amp; B", one gives "A", and null or empty gives "".
    /// </summary>
    public static string selErasText(){
        if (selDatas != null && selDatas.Count > 0){
            var js = string.Empty;
            var i = 0;
            foreach(var era in selDatas){
                if (i == 0){
                    js = selDatas[i].value;
                } else if (selDatas.Count == i + 1) {
                    js = js + " & " + selDatas[i].value;
                } else {
                    js = js + ", " + selDatas[i].value;
                }
                i++;
            }
            return js;
        }
        return string.Empty;
    }
}
