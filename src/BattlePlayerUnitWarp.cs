/// <summary>
/// プレイヤーのワープを制御するクラス
/// </summary>
public class BattlePlayerUnitWarp : IBattlePlayerUnitWarp
{
    /// <summary>
    /// Set true by SetPositionAndRotation and stays true until Warped is called, so it marks a
    /// stored target that has not yet been consumed.
    /// </summary>
    public bool IsWarp { get; private set; }

    /// <summary>
    /// ワープ位置を保持する変数
    /// </summary>
    public UnityEngine.Vector3 WarpPosition { get; private set; }

    /// <summary>
    /// ワープ時の回転値を保持する変数
    /// </summary>
    public UnityEngine.Quaternion WarpRotation { get; private set; }

    /// <summary>
    /// Position and rotation are value types, so later movement of warpTransform does not change
    /// the stored target.
    /// </summary>
    public void SetPositionAndRotation(UnityEngine.Transform warpTransform)
    {
        this.IsWarp = true;
        this.WarpPosition = warpTransform.position;
        this.WarpRotation = warpTransform.rotation;
    }

    public void Warped() { this.IsWarp = false; }
}
