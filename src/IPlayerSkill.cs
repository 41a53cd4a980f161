using System;
using ChaseGame;

/// <summary>
/// A single running skill instance. Activate takes the callback the skill calls when it finishes.
/// OnUpdateTime advances the skill by dt seconds. ForceFinishTime ends it regardless of time left,
/// and Cancel runs the end processing. ActivatedId ties ActiveState to the activation that produced
/// it, and actions on that state need this id.
/// </summary>
public interface IPlayerSkill : IDisposable
{
    /// <summary>
    /// 使用しているスキルのデータパラメーター
    /// </summary>
    SkillDataParam SkillParam { get; }

    /// <summary>
    /// スキルのレベル
    /// </summary>
    int SkillLevel { get; }

    /// <summary>
    /// 発動中かどうか
    /// </summary>
    bool IsActivated { get; }
    
	/// <summary>
    /// スキル使用中のスキルが持っているステートを返す
    /// </summary>
    PlayerSkillState.State ActiveState { get; }
    
    /// <summary>
    /// 現在ActiveStateを発動させた発動Idが登録されている
    /// アクションを動かしたい場合にIdの持ち合わせが必要
    /// </summary>
    int ActivatedId { get; }
    
    /// <summary>
    /// 時間更新
    /// </summary>
    /// <param name="dt"></param>
    void OnUpdateTime(float dt);

    /// <summary>
    /// 時間経過関係なく終了させる
    /// </summary>
    void ForceFinishTime();

    /// <summary>
    /// スキル起動
    /// </summary>
    /// <param name="endCall">スキル終了処理を行ってもらうメソッド</param>
    void Activate(Action endCall);

    /// <summary>
    /// 終了処理
    /// </summary>
    void Cancel();
}
