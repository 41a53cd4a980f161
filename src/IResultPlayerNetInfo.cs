/*
 * Holds the per-player result counters that are sent between server and client; IResultPlayerInfo
 * inherits these and adds the name, team and other identity fields, along with the collect, apply
 * and fix steps.
 */
using UnityEngine;

/// <summary>
/// Every counter has a setter, so both the server-side fix and the client-side apply can write it.
/// </summary>
public interface IResultPlayerNetInfo
{
    //見つけている間にキーパワーを貯めた量
    int ChargedKeyPower { get; set; }
    //見つけている間に奪った最大のキーパワー
    int MaxStealKeyPower { get; set; }
    //逃げている間に逃げ切った時間
    float MaxSurviveTime { get; set; }
    // 見つけた人数
    int KillGetterCount { get; set; }
    // アシストの人数
    int AssistKillCount { get; set; }
    // ギャラクシーコンボの回数
    int KillGetter3ComboCount {get; set;}
    // 連鎖ボーナス
    int ChainCount {get; set;}
    // シャッターに当てた回数
    int ShutterHitCount {get; set; }
    // シャッターを破壊した回数
    int ShutterDestroyedCount {get; set; }
    // 見つけプレイ中に壁に当たった回数
    int DownCount {get; set;}
    // フルチャージ以外の状態で壁に当たった回数
    int DownCountNonFullCharge {get; set;}
    // 大ジャンプ台に乗った回数
    int JumpPointCount {get; set;}
    // スキルが敵に当たった回数
    int HitSkillCount {get; set;}
}
