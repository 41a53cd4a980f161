using ChaseGame;

/// <summary>
/// Upside-down tower result. RuleStatus holds one status per rule slot.
/// </summary>
public interface IResultSakasamaTower
{
    /// <summary> 確定したリザルトの収集 </summary>
    void CollectResultFix(ISakasamaDataStore data);
    
    /// <summary> 試合結果の判定を行う </summary>
    void JudgeResult(bool isWin);
    
    /// <summary> 戦ったサカサマ塔のフロアID </summary>
    int FloorID { get; set; }
    /// <summary> フロア挑戦を成功したか </summary>
    RESULT Result { get; set; }
    /// <summary> 使用したルール _RULE_IDと言う感じ </summary>
    ISakasamaDataStore.RULE_STATUS[] RuleStatus { get; set; }
    /// <summary> スペシャルフロアの発生状況 デイリーか逆襲か</summary>
    GameConstants.SakasamaFloorStatus FloorStatus { get; set; }
    
    /// <summary>
    /// The numeric values may be stored or sent, so keep them stable.
    /// </summary>
    public enum RESULT
    {
        /// <summary>
        /// Floor challenge failed.
        /// </summary>
        FAILED = 0,
        /// <summary>
        /// Floor challenge succeeded.
        /// </summary>
        SUCCESS = 1,
    }
}
