/*
 * Records the current UTC time as the last ad time in player prefs, in round-trip ISO 8601 form,
 * and saves at once.
 */
using System;
using UnityEngine;

public static class LCAdsPreferences {

    private const string keyLastAdDate = "lcads.lastaddate";

    public static void UpdateLastAdDateToCurrent() {
        PlayerPrefs.SetString(keyLastAdDate, DateTime.UtcNow.ToString("o"));
        PlayerPrefs.Save();
    }
}
