using UnityEngine;

/// <summary>
/// A pending warp target: set it, read IsWarp, move the unit, then call Warped.
/// </summary>
public interface IBattlePlayerUnitWarp
{
	/// <summary> このオブジェクトが Warpさせるかどうか。 </summary>
	bool IsWarp { get; }
	/// <summary>
	/// Only meaningful while IsWarp is true.
	/// </summary>
	Vector3 WarpPosition { get; }
	/// <summary>
	/// Taken from the transform passed in.
	/// </summary>
	Quaternion WarpRotation { get; }
	/// <summary> 瞬間移動位置の渡し用 </summary>
	void SetPositionAndRotation(Transform warpTransform);

	/// <summary> Warp済みにする。 </summary>
	void Warped();
}
