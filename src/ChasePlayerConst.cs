/// <summary>
/// プレイヤーの移動に関する定数
/// </summary>
public static class ChasePlayerConst
{
	/// <summary> 走る速さ </summary>
	public const float RUNNING_SPEED = 5f;

	/// <summary> 重力 </summary>
	public const float GRAVITY = 20f;

	/// <summary> ジャンプ速度の割合 </summary>
	public const float JUMP_SPEED_RATE = 0.85f;

	/// <summary> スライディングの再使用までの時間 </summary>
	public const float DEFAULT_SLIDING_RECAST_TIME = 0.25f;
}
