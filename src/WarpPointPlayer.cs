/// <summary>
/// One player's warp state in a world snapshot, written and read by WarpPointMlapiStore.
/// </summary>
public class WarpPointPlayer : IWarpPointPlayer
{
	public IWarpPointPlayer.State WarpState { get; set; }
}
