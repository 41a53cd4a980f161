using System;
using ChaseGame;

/// <summary>
/// アシストキル判定
/// </summary>
public interface IAssistKillJudgement : IDisposable
{
	/// <summary>
	/// プレイヤー・パスコの死亡時間計測処理
	/// </summary>
	void OnServerFixiedUpdate();

	/// <summary>
	/// 引数から判定した時間でアシストポイントを返す
	/// （プレイヤー・パスコが1人ダウンした場合）
	/// </summary>
	/// <param name="killTargetEntryNumber">殺された敵のエントリー番号</param>
	/// <param name="killerEntryNumber">殺した敵のエントリー番号</param>
	/// <returns>獲得するAP数</returns>
	int CalculateAssistKillPoint(int targetEntryNumber, int killerEntryNumber, int killTargetEntryNumber);

	/// <summary>
	/// プレイヤー・パスコが1人ダウンした場合にアシストする他プレイヤーが乗る
	/// ブートスキルの処理
	/// </summary>
	void SetActivateingSkill(int entryNumber, GameConstants.SkillType type);

	/// <summary>
	/// プレイヤー・パスコが1人ダウンした場合にアシストする他プレイヤーが
	/// ブートスキルを使用している場合のポイントを返す
	/// </summary>
	int CalculateBootSkillAssistPoint(int entryNumber, GameConstants.SkillType type);
}
