using System;

/// <summary>
/// Key-power state for every player, split into Server methods that hold the authoritative values
/// and Client methods that apply the values the server syncs out. A Client setter must not be used
/// on the server, or it overwrites the authoritative state. ServerGetterEnterChargePoint,
/// ServerGetterStayChargePoint and ServerGetterLeaveChargePoint only record where the player
/// stands. Charging begins only through ServerStartCharge or ServerStartAutoCharge, called once
/// ServerCanCharge confirms the player is in range. IsGetTrigger is a one-frame pulse and should
/// not be treated as held state. ServerGetChargeTimeRate is a float progress rate, not a count.
/// OnChangingKeyPower fires before the change with the old and new amounts, so handlers can still
/// see the prior value. In OnAutoCharging, the bool is true when auto charge is off, which is the
/// inverse of what the name suggests. The rate arguments of the Sakasama rule setters are float
/// multipliers or percentages taken from tower rules.
/// </summary>
public interface IPlayerKeyPowerStore : IDisposable
{
    /// <summary>
    /// サーバー管理のチェインカウントを取る
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    int ServerChainCount(int entryNumber);

    /// <summary>
    /// クライアント側でチェインカウントをセットする
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="count"></param>
    void ClientSetChainCount(int entryNumber, int count);

    /// <summary>
    /// チャージが可能かどうか
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool EnableCharge(int entryNumber);

    /// <summary>
    /// チャージを行っているかどうか
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool IsCharging(int entryNumber);
    
    /// <summary>
    /// オートチャージかどうか
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool IsAutoCharging(int entryNumber);

    /// <summary>
    /// 範囲内に入っているかどうか(こちらは1フレームのみtrueで、もう1フレーム経つと消えて欲しい)
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool IsGetTrigger(int entryNumber);
    
    /// <summary>
    /// サーバーサイドで、入力を読み取った際に実行　チャージエリアに入った時に呼ぶ
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="cp"></param>
    void ServerGetterEnterChargePoint(int entryNumber, IChargePoint cp);
    
    /// <summary>
    /// サーバーサイドで、入力を読み取った際に実行　チャージエリアに滞在している時に呼ぶ
    /// </summary>
    /// <param name="entryNumber"></param>
    void ServerGetterStayChargePoint(int entryNumber, IChargePoint cp);
    
    /// <summary>
    /// サーバーサイドで、入力を読み取った際に実行　チャージエリアから出た時に呼ぶ
    /// </summary>
    /// <param name="entryNumber"></param>
    void ServerGetterLeaveChargePoint(int entryNumber);

    /// <summary>
    /// サーバーサイドで、チャージが可能かどうか
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool ServerCanCharge(int entryNumber);
    
    /// <summary>
	/// ServerGetterStayChargePointで範囲ないかどうか分からないので、確定してから呼び出す
    /// </summary>
    void ServerStartCharge(int entryNumber, BattleTeamDefs.EntryTeam team);
    
    /// <summary>
    /// ServerGetterStayChargePointで範囲ないかどうか分からないので、確定してから呼び出す
    /// </summary>
    /// <param name="entryNumber"></param>
    void ServerStartAutoCharge(int entryNumber, BattleTeamDefs.EntryTeam team);

    /// <summary>
    /// サーバーサイドで、キーパワーのチャージを終了する
    /// </summary>
    /// <param name="entryNumber"></param>
    void ServerStopCharge(int entryNumber);

    /// <summary>
    /// サーバーサイドで、キーパワーのオートチャージを終了する
    /// </summary>
    /// <param name="entryNumber"></param>
    void ServerStopAutoCharge(int entryNumber);
    
    /// <summary>
    /// サーバー管理のキーパワーを取る
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    int ServerGetKeyPower(int entryNumber);
    
    /// <summary>
    /// キーパワーチャージの進捗度を取得
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    float ServerGetChargeTimeRate(int entryNumber);
    
    /// <summary>
    /// クライアント側でキーパワーの状態をセットする
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="keyPower"></param>
    /// <param name="enableCharge"></param>
    /// <param name="isCharging"></param>
    /// <param name="getTrigger"></param>
    void ClientSetKeyPower(int entryNumber, int keyPower, bool enableCharge, bool isCharging, bool getTrigger);

    /// <summary>
    /// 奪える最大キーパワーをサーバから受信する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    int ServerGetMaxStealKeyPower(int entryNumber);

    /// <summary>
    /// 奪える最大キーパワーをクライアント側で受信する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    void ClientSetMaxStealKeyPower(int entryNumber, int keyPower);

    /// <summary>
    /// キーパワーを奪うロジック
    /// </summary>
    void ServerStealPlayerKeyPower(int stealEntryNumber, int targetEntryNumber);
    
    /// <summary>
    /// キーパワーを取得する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="keyPower"></param>
    /// <param name="getSelf"></param>
    void ServerGainPlayerKeyPower(int entryNumber, int keyPower, bool getSelf);

    /// <summary>
    /// チャージスキルのチャージスピードを直接変える
    /// </summary>
    /// <param name="rate"></param>
    void DirectChangeChargeTimeRate(int entryNumber, float rate);
    
    /// <summary>
    /// キーパワーを減らす
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="power"></param>
    void DirectSubKeyPower(int entryNumber, int power);

    /// <summary>
    /// キーパワー獲得量を変更する
    /// </summary>
    /// <param name="rate"></param>
    void SakasamaRuleGetKeypowerRate(int entryNumber, float rate);

    /// <summary>
	/// キーパワー最小チャージ数を変更する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="rate"></param>
    void SakasamaRuleChargeMinimumRequireKeyPower(int entryNumber, float rate);
    
    /// <summary>
	/// キーパワーチャージキャンセり禁止の有効無効を設定する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="rate"></param>
    void SakasamaRuleChargeNotAllowedCancel(int entryNumber, float rate);

    /// <summary>
	/// オートキーがキーパワーを獲得しているかどうかを変更する
    /// </summary>
    /// <param name="entryNumber"></param>
    void ChangeStateAutoChange(int entryNumber, bool enable);

    /// <summary>
    /// キーパワー量変更前に実行されるイベント param1=entryNumber, param2=変更前のキーパワー,param3=変更後のキーパワー
    /// </summary>
    /// <returns></returns>
    Action<int, int, int> OnChangingKeyPower { get; set; }
    
    /// <summary>
    /// キーパワーをゲットした時に実行するイベント param1=entryNumber
    /// </summary>
    /// <returns></returns>
    Action<int> OnGetKeyPower { get; set; }
    
    /// <summary>
    /// チャージキーのエリア内外に入った時に実行するイベント param1=entryNumber param2=ontriggerか
    /// </summary>
    /// <returns></returns>
    Action<int, bool> OnChargeEnabled { get; set; }
    
    /// <summary>
    /// オートキー更新が行われた時に実行するイベント param1=entryNumber param2=action
    /// </summary>
    /// <returns></returns>
    Action<int, bool> OnChangeStateChargeKey { get; set; }

    /// <summary>
    /// オートチャージのオンオフを切り替えた際に実行されるイベント
    /// param1=entryNumber param2=オートチャージがオフだったらtrue
    /// </summary>
    Action<int, bool> OnAutoCharging { get; set; } 
}
