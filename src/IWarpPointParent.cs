/// <summary>
/// Groups warp points under an Id and returns them as arrays.
/// </summary>
public interface IWarpPointParent
{
	int Id { get; set; }
	IWarpPointMlapi[] SetWarpPointMlapis();
	IWarpPointMlapi[] GetWarpPointMlapis();
}
