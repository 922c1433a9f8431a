/*
 * Sends custom analytics events through Unity Analytics and logs a warning instead of letting a
 * UnityException escape. The overloads that take no parameters or a single name and value both
 * route into the dictionary overload. For a non-null dictionary, that overload first replaces
 * anticheat obscured values with their plain int, float, double or string values and then sends
 * the event.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;

public class AnalyticsHelper : MonoBehaviour
{

	public static void LogEvent(string eventName)
	{
		try 
		{
			// A null dictionary makes the dictionary overload send the event with no parameters.
			LogEvent(eventName, (Dictionary<string, object>) null);
		}
		catch (UnityException ex)
		{
			Debug.LogWarning("Analytics exception for event " + eventName + ": " + ex.Message);
		}
	}

	public static void LogEvent(string eventName, string paramName, object paramValue)
	{
		LogEvent(eventName, new Dictionary<string, object>()
		{
			{paramName, paramValue}
		});
	}

	public static void LogEvent(string eventName, Dictionary<string, object> parameters)
	{
		try
		{
			if (parameters == null)
			{
				Analytics.CustomEvent(eventName);
			}
			else
			{
				// Convert anticheat types to primitive of the same type
				foreach (var key in parameters.Keys.ToList())
				{
					var currentValue = parameters[key];
					// The caller's dictionary is changed in place, so after this call it holds the
					// plain values rather than the obscured ones.
					if (currentValue is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)
						parameters[key] = (int) (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt) currentValue;
					else if (currentValue is CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)
						parameters[key] = (float) (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat) currentValue;
					else if (currentValue is CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble)
						parameters[key] = (double) (CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble) currentValue;
					else if (currentValue is CodeStage.AntiCheat.ObscuredTypes.ObscuredString)
						parameters[key] = (string) (CodeStage.AntiCheat.ObscuredTypes.ObscuredString) currentValue;
				}

				Analytics.CustomEvent(eventName, parameters);
			}
		}
		catch (UnityException ex)
		{
			Debug.LogWarning("Analytics exception for event " + eventName + ": " + ex.Message);
		}
	}
}
