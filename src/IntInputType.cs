/// <summary>
/// Integer inputs read from the cabinet, separate from button bools.
/// </summary>
public enum IntInputType
{
    Coin,
    StickX,
    StickY,
    TrackBallX,
    TrackBallY,
    TrackBallClickX,
    TrackBallClickY
}
