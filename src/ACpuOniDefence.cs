/// <summary>
/// Chaser think action that also reports, through IsDefence, whether defending applies.
/// </summary>
public abstract class ACpuOniDefence : ACpuThinkAction {
    public abstract bool IsDefence();
}
