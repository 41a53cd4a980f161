/// <summary>
/// Sight states: the target is in or out of sight, or a search is under way.
/// </summary>
public enum SightState
{
    TargetInSight,
    TargetOutSight,
    SearchTarget,
    SearchTargetInWalking,
}
