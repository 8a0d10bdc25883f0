// Stand-in for the Google Analytics V3 plugin's GoogleAnalyticsV3: prints each hit it is given, sends nothing.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    /// <summary>The tracker in the scene; null until one has woken (hits are then dropped by the caller).</summary>
    public static GoogleAnalyticsV3 instance;

    void Awake()
    {
        instance = this;
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA screen: " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GA event: " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Debug.Log("GA exception: " + exceptionDescription + (isFatal ? " (fatal)" : string.Empty));
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        Debug.Log("GA transaction: " + builder.GetTransactionID() + "/" + builder.GetAffiliation() + "/" + builder.GetRevenue()
                  + "/" + builder.GetTax() + "/" + builder.GetShipping() + "/" + builder.GetCurrencyCode());
    }

    public void LogItem(ItemHitBuilder builder)
    {
        Debug.Log("GA item: " + builder.GetTransactionID() + "/" + builder.GetName() + "/" + builder.GetSKU() + "/" + builder.GetCategory()
                  + "/" + builder.GetPrice() + "/" + builder.GetCurrencyCode() + "/" + builder.GetQuantity());
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Debug.Log("GA timing: " + timingCategory + "/" + timingInterval + "/" + timingName + "/" + timingLabel);
    }
}
