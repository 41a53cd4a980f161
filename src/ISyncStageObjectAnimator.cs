using System;
using UnityEngine;

/// <summary>
/// Stage animator that stays in step with the server.
/// </summary>
public interface ISyncStageObjectAnimator : IDisposable
{
    /// <summary>
    /// 同期状態に入った時間
    /// </summary>
    float StartTime { get; }

    /// <summary>
    /// AnimatorSetリストのどの要素を使用させて良いか決定するのに必要な
    /// </summary>
    int Id { get; set; }
    
    /// <summary>
    /// 登録されているAnimatorSetの配列の要素数を返す
    /// </summary>
    int AnimatorSetCount { get; }
    
    /// <summary>
	/// 指定したanimatorIndex内のAnimatorSet内のAnimatorが再生しているモーションのハッシュ値を返す
    /// </summary>
    /// <param name="animatorIndex"></param>
    /// <returns></returns>
    int CurrentAnimationHash(int animatorIndex);

    /// <summary>
	/// 起動時の生成したアニメーションが経過した時間からスタートできるように、
	/// サーバーサイドから受け取った秒数経過させていることを伝える
    /// </summary>
    /// <param name="erapsedTime"></param>
    /// <param name="isServer"></param>
    void OnChangeErapseTime(float erapsedTime, bool isServer);


    /// <summary>
    /// Must run before other calls.
    /// </summary>
    void Initialize(IGameMainDataStores iGMDS);
    
    /// <summary>
    /// Animation重複用  スタート位置を上書きする
    /// </summary>
    /// <param name="startTime"></param>
    void SetStartTime(float startTime);
    
    /// <summary>
    /// Animation用  スタートタイムをこの時間で上書きする
    /// </summary>
    void ResetStartTime();

    /// <summary>
    /// Forces the animation with this hash onto the animator at the index.
    /// </summary>
    void ForceSetAnimation(int index, int hash);
}
