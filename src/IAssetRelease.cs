/// <summary>
/// Getかける時にログで取ってアドレスから解放したい時用
/// </summary>
public interface IAssetRelease
{
	/// <summary> 解放漏れ時の強制リリース時 </summary>
	void Release();
}
