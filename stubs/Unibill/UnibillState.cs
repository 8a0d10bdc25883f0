// Stand-in for Unibill's UnibillState: the outcome handed to Unibiller.onBillerReady.
public enum UnibillState
{
    SUCCESS,
    CRITICAL_ERROR,
}
