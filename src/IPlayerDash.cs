/// <summary>
/// Lets callers ask whether a dash is possible, start or stop a dash, and check whether one is
/// running.
/// </summary>
public interface IPlayerDash
{
    bool IsDashable();
    void ActivateDash();
    void DeactivateDash();
    bool IsActivatingDash();
}
