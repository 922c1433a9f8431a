// Stands in for the services' own network threads: the service stand-ins (sign-in, PlayFab, GameSparks, ads, store,
// Tapjoy) answer through their callbacks on a later engine frame, as the real SDKs do, never inside the call itself.
// A small hidden MonoBehaviour (kept across scene loads) runs the callbacks from its Update, after a delay counted in
// unscaled engine time. EngineHost.Reset destroys it together with its pending callbacks; the next call makes a new one.
//
// Test hook: ServiceStandIns.Reset() puts every service stand-in back to its defaults (signed out, nothing connected
// or initialized, hooks cleared) and drops pending callbacks. The files the stand-ins keep beside the PlayerPrefs
// (playfab.json, gamesparks.json) are left alone: delete them, or point PlayerPrefs.Folder elsewhere, for a fresh cloud.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ServiceStandIns
{
    /// <summary>Every service stand-in back to its defaults; pending callbacks dropped.</summary>
    public static void Reset()
    {
        ServiceCalls.DropPending();
        SignInStandIn.Reset();
        PlayFabStandIn.Reset();
        GameSparksStandIn.Reset();
        AdsStandIn.Reset();
        StoreStandIn.Reset();
        TapjoyStandIn.Reset();
    }
}

internal static class ServiceCalls
{
    static ServiceCallRunner runner;

    /// <summary>Runs the action on a later engine frame.</summary>
    public static void Later(Action action)
    {
        After(0f, action);
    }

    /// <summary>Runs the action once this many seconds of unscaled engine time have passed (at the earliest next frame).</summary>
    public static void After(float seconds, Action action)
    {
        if (runner == null) {
            var go = new GameObject("Service stand-ins");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<ServiceCallRunner>();
        }
        runner.Add(seconds, action);
    }

    public static void DropPending()
    {
        if (runner != null) runner.Clear();
    }
}

/// <summary>Runs the service stand-ins' callbacks from its Update (see ServiceCalls).</summary>
public sealed class ServiceCallRunner : MonoBehaviour
{
    class Pending
    {
        public float Remaining;
        public Action Action;
    }

    readonly List<Pending> pending = new List<Pending>();

    internal void Add(float seconds, Action action)
    {
        pending.Add(new Pending { Remaining = seconds, Action = action });
    }

    internal void Clear()
    {
        pending.Clear();
    }

    void Update()
    {
        if (pending.Count == 0) return;
        float dt = Time.unscaledDeltaTime;
        // Callbacks added while these run wait for the next frame.
        var due = new List<Pending>();
        foreach (var p in pending.ToArray()) {
            p.Remaining -= dt;
            if (p.Remaining <= 0f) {
                due.Add(p);
                pending.Remove(p);
            }
        }
        foreach (var p in due) {
            try {
                p.Action();
            } catch (Exception e) {
                // As in the engine: an exception in a callback is logged (and kept for tests), and the frame goes on.
                Debug.LogException(e);
                EngineHost.Exceptions.Add(e);
            }
        }
    }
}
