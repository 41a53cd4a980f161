/// <summary>
/// Player warp state: none, staying on a point, or warp success.
/// </summary>
public interface IWarpPointPlayer
{
	public enum State
	{
		None = 0,
		Stay,
		Success
	}

	State WarpState { get; set; }
}
