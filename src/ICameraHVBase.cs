using UnityEngine;

/// <summary>
/// Camera that follows a target player.
/// </summary>
public interface ICameraHVBase
{
	/// <summary> 例外的にキャストしないでPlayerを取得したい  </summary>
	IBattlePlayerUnit TargetPlayer { get; set; }

	/// <summary> カメラの向いている方向 </summary>
	Vector3 Forword { get; }

	/// <summary> プレイヤーが操作可能か？ </summary>
	bool IsControllableByPlayer { get; set; }

	/// <summary> カメラを構築する。（初めて参照を使うタイミングが良い） </summary>
	void Build(IChaseBattleCameraInput input);

	/// <summary> プレイヤーの向いている方向にカメラを合わせる。 </summary>
	void LookCharacterForward();
}
