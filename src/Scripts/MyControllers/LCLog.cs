using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

public static class LCLog {

    public static void DebugMsg(object message) {
#if DEVELOPMENT_BUILD
        UnityEngine.Debug.Log(message);
#endif
    }

    public static void DebugMsg(object message, UnityEngine.Object context) {
#if DEVELOPMENT_BUILD
        UnityEngine.Debug.Log(message, context);
#endif
    }

    public static void ErrorMsg(object message) {
#if DEVELOPMENT_BUILD
        UnityEngine.Debug.LogError(message);
#endif
    }

    public static void ErrorMsg(object message, UnityEngine.Object context) {
#if DEVELOPMENT_BUILD
        UnityEngine.Debug.LogError(message, context);
#endif
    }

    public static void ExceptionMsg(Exception exception) {
#if DEVELOPMENT_BUILD
        UnityEngine.Debug.LogException(exception);
#endif
    }

    public static void ExceptionMsg(Exception exception, UnityEngine.Object context) {
#if DEVELOPMENT_BUILD
        UnityEngine.Debug.LogException(exception, context);
#endif
    }
}
