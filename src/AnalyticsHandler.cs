/*
 * Stores itself as the shared instance when it wakes, and turns each call into a Debug.Log line
 * that joins its arguments with " / ".
 */
using UnityEngine;

/// <summary>
/// No analytics service is referenced; each call writes one log line.
/// </summary>
public class AnalyticsHandler : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Callers such as AdManager reach it through this property, so it is null until
	/// the Managers object wakes.
	/// </summary>
	public static AnalyticsHandler instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void LogEvent(string category, string action, string label, int value)
	{
		Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
	}

	public void LogIAP(string transactionId, string productId, string productName, string productType, float price, int quantity)
	{
		Debug.Log("Analytics IAP: " + transactionId + " / " + productId + " / " + productName + " / " + productType + " / " + price + " / " + quantity);
	}

	public void LogScreen(string name)
	{
		Debug.Log("Analytics screen: " + name);
	}
}
