namespace DalriNo
{
    /// <summary>Holds the online top-score lists; Globals keeps one.</summary>
    public class TopScoreListContainer
    {
    }

    /// <summary>Synchronises IOnlineSyncTarget data online; Globals keeps one.</summary>
    public class OnlineDataSyncManager
    {
    }
}
