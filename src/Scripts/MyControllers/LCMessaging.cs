/*
 * Static helper with a single entry point that takes the calling MonoBehaviour.
 */
using UnityEngine;

public static class LCMessaging {

    public static void tryTestInvite(MonoBehaviour sender) {

    }
}
