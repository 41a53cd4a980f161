using System;
using static ISakasamaDataStore;

/// <summary>
/// ダッシュゲージ操作インターフェース
/// </summary>
public interface IDashGauge : IDisposable
{
	/// <summary>
	/// サーバー：稼働側Update
	/// </summary>
	void OnServerFixedUpdate();
	/// <summary>
	/// プレイヤーのダッシュゲージの状態を反映する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <param name="isDashActivate">ダッシュ可能な状態か</param>
	/// <param name="gaugeRate">ダッシュゲージのエネルギー量(0～100)</param>
	void ClientApply(int entryNumber, bool isDashActivate, int gaugeRate);
	/// <summary>
	/// サーバのみ：プレイヤーがダッシュ発動可能かを返す
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <returns>true:可能／ false:ゲージないためNG</returns>
	bool ServerIsDashable(int entryNumber);
	/// <summary>
	/// サーバのみ：ダッシュを発動する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	void ServerActivate(int entryNumber);
	/// <summary>
	/// サーバのみ：ダッシュを停止する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	void ServerDeactivate(int entryNumber);
	/// <summary>
	/// サーバのみ：ダッシュゲージを回復する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <param name="recoveryVal">回復する量</param>
	/// <returns>true:回復完了／ false:回復中</returns>
	bool ServerRecoverDashGauge(int entryNumber, float recoveryVal);
	/// <summary>
	/// サーバのみ：ダッシュゲージを消費する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <param name="consumeVal">消費する量</param>
	/// <returns>true:消費完了／ false:消費中</returns>
	bool ServerConsumeDashGauge(int entryNumber, float consumeVal);

	/// <summary>
	/// ゲージ回復指定のエリアの効果を開始する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <param name="area">到達したエフェクトエリアクラス</param>
	void ActivateAreaEffect(int entryNumber, ISkillEffectArea area);
	/// <summary>
	/// ゲージ回復指定のエリアの効果を終了する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <param name="area">到達したエフェクトエリアクラス</param>
	void DeactivateAreaEffect(int entryNumber, ISkillEffectArea area);
	/// <summary>
	/// 回復中かどうかの情報を返す
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <returns>true:回復中／false:回復していない（停止状態）</returns>
	bool IsActivating(int entryNumber);
	/// <summary>
	/// ゲージの残量の百分率で取得する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	/// <returns>0～100の百分率のゲージ量</returns>
	int GaugeRate(int entryNumber);
	/// <summary>
	/// 現在のダッシュ回数の情報を返す
	/// 
	/// 敵陣最後尾のゲートのブロックを初めて開いたタイミングで
	/// ローカルとペアのダッシュ回数を+1する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	int DashCount(int entryNumber);
	/// <summary>
	/// 変更時に実行されるメソッド登録／解除
	/// </summary>
	Action<int, float> OnChangeGaugeEnergy { get; set; }
	float GetRecoveryRate(int entryNumber);
	float GetConsumeRate(int entryNumber);
	/// <summary>
	/// 逆さまルールの回復レートを変更する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate);
	/// <summary>
	/// 逆さまルールの消費レートを変更する
	/// </summary>
	/// <param name="entryNumber">プレイヤーの番号</param>
	void SakasamaRuleChangeConsumeRate(int entryNumber, float rate);
    void SakasamaRuleWhenUserUpStun(int entryNumber, float rate);
}
