/// <summary>
/// Hands the shared phase store to every start point passed in.
/// </summary>
public class StartPointStore : IStartPointStore
{
    public StartPointStore(IStartPoint[] iSPs, IGameMainPhaseStore iGMPS)
    {
        foreach (var sp in iSPs)
        {
            sp.GameMainPhaseStore = iGMPS;
        }
    }
}
