/*
 * Forwards a message to Unity's Debug.Log.
 */
using UnityEngine;

/// <summary>
/// 调试输出
/// </summary>
public static class DebugShow
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
