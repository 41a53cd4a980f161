using System;
using System.Collections.Generic;
using ChaseGame;

/// <summary>
/// サカサマ塔用のデータを格納する
/// </summary>
public interface ISakasamaDataStore : IDisposable
{
    /// <summary>
    /// サカサマ塔のモードかどうか
    /// </summary>
    bool IsSakasamaMode { get; }

    /// <summary>
    /// ルールの有効状態
    /// </summary>
    public enum RULE_STATUS : byte
    {
        /// <summary>
        /// The rule is not in use.
        /// </summary>
        DISABLE,
        /// <summary>
        /// The rule is in effect.
        /// </summary>
        ACTIVE,
        /// <summary>
        /// The rule has failed.
        /// </summary>
        FAILED,
        /// <summary>
        /// The rule succeeded. This is a byte enum synced as a byte via the snapshot methods, so
        /// the order must not change.
        /// </summary>
        SUCCESS
    }

    /// <summary>
    /// ルールの有効状態の変更処理
    /// param1=ruleIndex(0~4) param2=ruleRate param3=status
    /// </summary>
    Action<int, float, RULE_STATUS> OnChangeRuleStatus { get; set; }

    /// <summary>
    /// フロアのチーム人数
    /// </summary>
    int TeamMemberNum { get; set; }

    /// <summary>
    /// サカサマ塔のフロアID
    /// </summary>
    int SakasamaFloorID { get; set; }

    /// <summary>
    /// 参加プレイヤー
    /// </summary>
    int JoinPlayer { get; set; }

    /// <summary>
    /// サカサマ塔のスペシャルモードの種類
    /// </summary>
    SakasamaTowerParam.SPECIAL_TYPE SakasamaSpecialMode { get; set; }

    /// <summary>
    /// ルールIDを取得する
    /// </summary>
    /// <returns></returns>
    int GetRuleID(int index);

    /// <summary>
    /// ルールの効果値を取得する　マイナススキル改造用
    /// </summary>
    /// <param name="index">整理番号</param>
    /// <returns></returns>
    float GetRuleRate(int index);

    /// <summary>
    /// ルールが有効かどうかの状態を取得する
    /// </summary>
    /// <param name="index">整理番号</param>
    /// <returns></returns>
    RULE_STATUS GetRuleStatus(int index);

    /// <summary>
    /// ルールを設定する
    /// </summary>
    /// <param name="index">整理番号</param>
    /// <param name="id">_RULE_XXXXX で定義されているルールに適応するID値</param>
    /// <param name="rate">マイナススキルを使うのに必要な最大チャージから増減するパーセンテージ ex 10% なら 0.10f</param>
    void SetRule(int index, int id, float rate);

    /// <summary>
    /// ルールが有効かどうかの状態を取得する
    /// </summary>
    /// <param name="index">整理番号</param>
    /// <param name="status">success 成功 failed 失敗</param>
    void SetRuleStatus(int index, RULE_STATUS status);

    /// <summary>
    /// スキルが有効かどうか
    /// </summary>
    bool IsSetRule(int id);

    /// <summary>
    /// スキルが定義されていて有効かどうか
    /// </summary>
    bool IsCheckRuleActive(int id);

    /// <summary>
    /// スキルの効果値を取得 改造でスキルエネルギーを減らさないのに使う
    /// </summary>
    float CheckRuleRate(int id);

    /// <summary>
    /// CPUのレベルを定義し直す
    /// </summary>
    /// <param name="FriendsCPULv"></param>
    /// <param name="EnemyCPULv"></param>
    /// <param name="EnemyIDSet"></param>
    void SetCpuLv(int FriendsCPULv, int EnemyCPULv, string EnemyIDSet);

    /// <summary>
    /// 味方CPULvを取得する
    /// </summary>
    /// <returns></returns>
    int GetFriendsCpuLv();

    /// <summary>
    /// 敵CPULvを取得する
    /// </summary>
    /// <returns></returns>
    int GetEnemyCpuLv();

    /// <summary>
    /// 敵CPUのIDセットを取得する MM:CONFIG/enemy_list.csv内のNo
    /// </summary>
    /// <returns></returns>
    List<int> GetEnemySet(int entryNumber);

    /// <summary>
    /// ルールの状態を各クライアントで同期させる
    /// param1:index
    /// param2:status
    /// </summary>
    void ClientApplyWorldSnapShot(int index, byte status);
	
	/// <summary>
    /// 各クライアントのルール情報状態を取得する
    /// </summary>
    /// <param name="index">リストの順番</param>
    /// <returns></returns>
    byte ServerCollectWorldSnapShot(int index);
}
