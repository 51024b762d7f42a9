/*
 * Passes messages on to Debug. PopException logs only the formatted text and does not use obj.
 */
using UnityEngine;

public static class Debuger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    // 记录格式化后的错误
    public static void PopException<T>(T obj, string format, params object[] args)
    {
        Debug.LogError(string.Format(format, args));
    }
}
