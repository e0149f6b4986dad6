/*
 * Sends one named event to several analytics services at once. Every Event and ApiEvent overload
 * ends in the five-argument Event, which joins category, action and label into a name and logs it
 * through LCLog. It then sends the event to Unity Analytics, to Facebook outside the editor while
 * isFBActive is set, to GoogleAnalyticsV4 when its instance exists, and to LCFirebase. Page views
 * and API calls are just Event with the Screen or Api category fixed.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine;

public static class LCAnalytics {

    public static string catPopUp  = "PopUp"; // To track all pop ups shows on the screen 

    public static string catApi = "Api";  // to track all api calls

    public static string catPageView = "Screen";

    public static string acClick = "Click";  // To track all clicks

    private static bool _isFBActive;
    /// <summary>
    /// Setting false only clears the flag. Each set to true calls FB.ActivateApp again on Android
    /// and iOS.
    /// </summary>
    public static bool isFBActive {
        get {
            return _isFBActive;
        }
        set {
            _isFBActive = value;
            if (_isFBActive) {
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                    FB.ActivateApp();
                }
            } 
        }  
    }

    public static void initSDKs() {
    }

    public static void PageViewEvent(string pageName) {
        Event(catPageView, pageName);
    }

    /// <summary>
    /// Only the leading non-null parts are used, so ("Api", "Login", null) gives "Api: Login". A
    /// null action drops the label as well, so ("Api", null, "x") gives "Api". A null category
    /// gives null, and Event then sends nothing.
    /// </summary>
    private static string EventName(string category, string action, string label) {
        if (category != null) {
            if (action != null) {
                if (label != null) {
                    return category + ": " + action + ": " + label;
                } else {
                    return category + ": " + action;
                }
            } else {
                return category;
            }
        } else {
            return null;
        }
    }

    public static void ApiEvent(string action) {
        Event(catApi, action);
    }

    public static void ApiEvent(string action, string label) {
        Event(catApi, action, label);
    }

    public static void ApiEvent(string action, string label, int value) {
        Event(catApi, action, label, value);
    }

    public static void ApiEvent(string action, string label, Dictionary<string, object> eventParams) {
        Event(catApi, action, label, 0, eventParams);
    }

    public static void ApiEvent(string action, string label, int value, Dictionary<string, object> eventParams) {
        Event(catApi, action, label, value, eventParams);
    }

    public static void Event(string category, string action) {
        Event(category, action, null, 0, null);
    }

    public static void Event(string category, string action, Dictionary<string, object> eventParams) {
        Event(category, action, null, 0, eventParams);
    }

    public static void Event(string category, string action, int value) {
        Event(category, action, null, value, null);
    }

    public static void Event(string category, string action, string label) {
        Event(category, action, label, 0, null);
    }

    public static void Event(string category, string action, string label, int value) {
        Event(category, action, label, value, null);
    }

    public static void Event(string category, string action, string label, Dictionary<string, object> eventParams) {
        Event(category, action, label, 0, eventParams);
    }

    public static void Event(string category, string action, string label, int value, Dictionary<string, object> eventParams) {
        string eventName = EventName(category,action,label);

        if (eventName == null) {
            return;
        }

        LCLog.DebugMsg(eventName);
        
        //UnityAnalytics built-in event send does int value as part of the paramter dictionary
        if (value != 0) {
            if (eventParams == null) {
                eventParams = new Dictionary<string, object>();
            } else {
                eventParams = new Dictionary<string, object>(eventParams); // the caller's stays as it was
            }
            // With value 5 and no dictionary, the parameters sent are just {"value": "5"}. A value
            // of 0 adds nothing.
            eventParams["value"] = value.ToString();
        }

        if (eventParams == null) {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        } else {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParams);
        }

        //FB: 40 chars - not clue why but FB limit is 40, used to work in 1.5?!
        if (!Application.isEditor && isFBActive) {
            // Facebook gets value twice when it is non-zero: once as the numeric argument and once
            // inside the dictionary.
            FB.LogAppEvent(CleanFBEventName(eventName), value, eventParams);
        }
        

        if (GoogleAnalyticsV4.instance != null) {
            // Screen events pass only the action as the screen name, so category and label are
            // dropped for this service.
            if (category == catPageView) {//screen
                GoogleAnalyticsV4.instance.LogScreen(action);
            } else {//event
                GoogleAnalyticsV4.instance.LogEvent(category, action, label, value);
            }
        }

        // Firebase is called regardless of the Facebook and Google checks above.
        LCFirebase.LogEvent(eventName, eventParams);
    }

    public static void TransactionTest() {
    }

    public static void ProfileTest() {
    }

    /// <summary>
    /// Each run of characters other than ASCII letters and digits becomes one space, and the result
    /// is then cut to 40 characters. For example, "Api: Login" becomes "Api Login".
    /// </summary>
    public static string CleanFBEventName(string str) {
        //replace non alpha-numeric characters
        string temp = Regex.Replace(str, "[^0-9a-zA-Z]+", " ");

        //max 40 characters
        if (temp.Length > 40) {
            temp = temp.Substring(0 , 40);
        }

        return temp;
    }
}
