/// <summary>
/// Start point that only accepts the phase store, through a write-only property.
/// </summary>
public interface IStartPoint
{
    IGameMainPhaseStore GameMainPhaseStore { set; }
}
