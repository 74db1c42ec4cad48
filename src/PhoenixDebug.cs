/*
 * Logging facade whose every overload has an empty body. All calls, including every
 * PhoenixDebug.Log in IAPManager, produce no output, and the message arguments are still evaluated
 * by the caller before each call. Each method takes an optional calledClass tag and mirrors a
 * Unity Debug method, with or without a context object or format arguments.
 */
using System;
using UnityEngine;


public static class PhoenixDebug
{

    public static void Log(object message, UnityEngine.Object context, string calledClass = "")
    {
    }

    public static void Log(object message, string calledClass = "")
    {
    }

    /// <summary>
    /// The string parameter comes before params. A call such as LogFormat("x {0}", "a") can
    /// therefore resolve either to this overload, with "a" as the calledClass, or to the
    /// params-only one, depending on C# overload resolution.
    /// </summary>
    public static void LogFormat(string format, string CalledClass = "", params object[] args)
    {
    }

    public static void LogFormat(string format, params object[] args)
    {
    }

    public static void LogError(object message, UnityEngine.Object context, string calledClass = "")
    {
    }

    public static void LogError(object message, string calledClass = "")
    {
    }

    public static void LogErrorFormat(string format, string calledClass = "", params object[] args)
    {
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
    }

    public static void LogWarning(object message, UnityEngine.Object context, string calledClass = "")
    {
    }

    public static void LogWarning(object message, string calledClass = "")
    {
    }

    public static void LogWarningFormat(string format, string calledClass = "", params object[] args)
    {
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
    }
}
