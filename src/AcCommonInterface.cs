/// <summary>
///  AC共通部分各種シーン のinterface
/// </summary>
public interface AcCommonInterface
{
	/// <summary>
	/// 変更要求へ進む前
	/// </summary>
	/// <param name="now">現在のシーン</param>
	/// <param name="next">次に遷移するシーン</param>
	void OnModePreChange(AcSceneMode now, AcSceneMode next);

	/// <summary>
	/// 変更要求完了
	/// </summary>
	/// <param name="pre">変更前のシーン</param>
	/// <param name="now">変更後のシーン</param>
	void OnModeChanged(AcSceneMode pre, AcSceneMode now);
}
