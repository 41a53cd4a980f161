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
    TrackBallClickY,
    /// <summary>
    /// Value of an attached peripheral; the aging run passes it through from the real IO.
    /// </summary>
    Peripheral
}
