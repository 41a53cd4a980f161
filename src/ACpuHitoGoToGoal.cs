/// <summary>
/// Abstract base for CPU goal-seeking behaviours; it adds no members to ACpuThinkAction.
/// </summary>
public abstract class ACpuHitoGoToGoal : ACpuThinkAction
{

}
