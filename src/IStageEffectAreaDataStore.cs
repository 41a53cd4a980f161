using System;

/// <summary>
/// Tracks who is inside stage and skill effect areas.
/// </summary>
public interface IStageEffectAreaDataStore : IDisposable
{
    /// <summary>
    /// 各Assetが生成された時に発火するイベント
    /// param1:entryNumber
    /// param2:StageEffectArea情報
    /// </summary>
    Action<int, IStageEffectArea> OnStartStageAreaEffect { get; set; }

    /// <summary>
    /// 各Assetが破棄された時に発火するイベント
    /// param1:entryNumber
    /// param2:StageEffectArea情報
    /// </summary>
    Action<int, IStageEffectArea> OnEndStageAreaEffect { get; set; }
    
    /// <summary>
    /// 各Assetが生成された時に発火するイベント
    /// param1:entryNumber
    /// param2:SkillEffectArea情報
    /// </summary>
    Action<int, ISkillEffectArea> OnStartSkillAreaEffect { get; set; }

    /// <summary>
    /// 各Assetが破棄された時に発火するイベント
    /// param1:entryNumber
    /// param2:SkillEffectArea情報
    /// </summary>
    Action<int, ISkillEffectArea> OnEndSkillAreaEffect { get; set; }
    
    /// <summary>
    /// Server fixed-step update.
    /// </summary>
    void FixedUpdateOnServer();
    
    /// <summary>
    /// Writes the per-player entered state into the buffer.
    /// </summary>
    void ServerCollectWorldSnapshot(byte[] enterdPlayer);
    
    /// <summary>
    /// Applies that buffer on clients, using the same layout.
    /// </summary>
    void ClientApplyWorldSnapShot(byte[] enterdPlayer);
    
    /// <summary>
    /// Clears effects after a defeat: killer, target and remaining count.
    /// </summary>
    void ResetEffect(int killer, int target, int remain);
    
    /// <summary>
    /// 有効無効を設定する
    /// </summary>
    void SetInvalidStageAreaEffectState(int entryNumber, bool enable);
}
