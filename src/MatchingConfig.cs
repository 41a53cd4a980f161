/// <summary>
/// マッチングの設定。マッチした人数（自分を含む）はマッチング確定時に設定する。
/// </summary>
public static class MatchingConfig
{
    /// <summary>
    /// Starts at 1, counting only this player, until SetMatchMemberCount stores a count as given.
    /// </summary>
    private static int matchMemberCount = 1;

    public static void SetMatchMemberCount(int count)
    {
        matchMemberCount = count;
    }

    public static int GetMatchMemberCount()
    {
        return matchMemberCount;
    }
}
