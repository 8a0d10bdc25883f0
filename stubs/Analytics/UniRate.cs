// Stand-in for the UniRate rating plugin: counts the "significant events" it is told of and prints them; never prompts.
using UnityEngine;

public class UniRate
{
    public static readonly UniRate Instance = new UniRate();

    private int eventCount;

    public void LogEvent(bool canPromptForRating)
    {
        eventCount++;
        Debug.Log("UniRate event " + eventCount + " (may prompt: " + canPromptForRating + ")");
    }
}
