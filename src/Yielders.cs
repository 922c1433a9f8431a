using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines that wait the same time do not allocate a new one on
/// every wait.
/// </summary>
public static class Yielders
{
    private static readonly Dictionary<float, WaitForSeconds> waitForSeconds = new Dictionary<float, WaitForSeconds>();

    /// <summary>
    /// A WaitForSeconds for the duration, made once per distinct duration.
    /// </summary>
    public static WaitForSeconds WaitFor(float seconds)
    {
        WaitForSeconds wait;
        if (!waitForSeconds.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waitForSeconds.Add(seconds, wait);
        }
        return wait;
    }
}
