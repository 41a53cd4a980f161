/// <summary>
/// Holds the entry team enum that tags the two sides of a match.
/// </summary>
public class BattleTeamDefs
{
    /// <summary>入場チーム</summary>
    public enum EntryTeam
    {
        TeamA = 0,
        TeamB = 1,
    }
}
