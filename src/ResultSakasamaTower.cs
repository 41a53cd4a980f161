/*
 * Computes the result of a Sakasama Tower floor and the floor status to record. CollectResultFix
 * must run first: it copies the floor ID, the seven rule statuses and whether the team has more
 * than one member from the data store. JudgeResult then decides success or failure and merges that
 * with the floor status stored in XrpcDataManager's user play data.
 */
using ChaseGame;
using ChaseGame.UserData;

/// <summary>
/// サカサ回廊リザルト達成データ
/// </summary>
public class ResultSakasamaTower : IResultSakasamaTower
{
	// インスタンス変数

	/// <summary>
	/// マルチかのフラグ
	/// </summary>
	private bool IsMulti = false;

	// インスタンスプロパティ

	/// <summary>
	/// 取得結果。
	/// </summary>
	public IResultSakasamaTower.RESULT Result { get; set; }

	/// <summary>
	/// 階の達成状況。
	/// </summary>
	public GameConstants.SakasamaFloorStatus FloorStatus { get; set; }


	/// <summary>
	/// 階ID。
	/// </summary>
	public int FloorID { get; set; } = 1;

	/// <summary>
	/// ルールの状況
	/// </summary>
	public ISakasamaDataStore.RULE_STATUS[] RuleStatus { get; set; } = new ISakasamaDataStore.RULE_STATUS[7];


	/// <summary>
	/// サカサ回廊の結果を集計し直す。
	/// </summary>
	/// <param name="data"></param>
	public void CollectResultFix(ISakasamaDataStore data)
	{
		this.FloorID = data.SakasamaFloorID;
		for( int i = 0; i < this.RuleStatus.Length; ++i )
		{
			// Reads rule indices 0 through 6, one per RuleStatus slot.
			this.RuleStatus[i] = data.GetRuleStatus(i);
		}
		// A team size of 0 or 1 counts as solo play.
		this.IsMulti = (data.TeamMemberNum > 1);
	}

	/// <summary>
	/// リザルトの勝敗を求める。
	/// </summary>
	/// <param name="isWin"></param>
	public void JudgeResult(bool isWin)
	{
		bool isFailedExist = false;
		for( int i = 0; i < this.RuleStatus.Length; ++i )
		{
			// A single FAILED rule is enough to make the floor fail, even when the game was won.
			isFailedExist = isFailedExist || this.RuleStatus[i] == ISakasamaDataStore.RULE_STATUS.FAILED;
		}

		// サカサ回廊の結果は、「ゲームクリア時、かつ、どれも失敗していない時は勝利扱い」
		this.Result = isWin && isFailedExist == false ? IResultSakasamaTower.RESULT.SUCCESS : IResultSakasamaTower.RESULT.FAILED;
		// Any stored status other than the four checked, such as CLEAR, yields CLEAR in both
		// branches.
		if( this.Result == IResultSakasamaTower.RESULT.SUCCESS )
		{
			// A win merges with the stored status: clearing solo after a multiplayer clear, or the
			// reverse, becomes CLEAR.
			GameConstants.SakasamaFloorStatus beforeStatus = XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(this.FloorID);
			if( beforeStatus == GameConstants.SakasamaFloorStatus.NO_CHALLENGE || beforeStatus == GameConstants.SakasamaFloorStatus.PLAY )
			{
				// 未クリアだった時。
				this.FloorStatus = this.IsMulti == false ? GameConstants.SakasamaFloorStatus.SINGLE_CLEAR : GameConstants.SakasamaFloorStatus.MULTI_CLEAR;
			}else if( beforeStatus == GameConstants.SakasamaFloorStatus.SINGLE_CLEAR )
			{
				// シングルプレイでのクリア済みの時。
				this.FloorStatus = this.IsMulti == false ? GameConstants.SakasamaFloorStatus.SINGLE_CLEAR : GameConstants.SakasamaFloorStatus.CLEAR;
			}else if( beforeStatus == GameConstants.SakasamaFloorStatus.MULTI_CLEAR )
			{
				// マルチプレイでのクリア済みの時。
				this.FloorStatus = this.IsMulti == false ? GameConstants.SakasamaFloorStatus.CLEAR : GameConstants.SakasamaFloorStatus.MULTI_CLEAR;
			}else
			{
				// それ以外。
				this.FloorStatus = GameConstants.SakasamaFloorStatus.CLEAR;
			}
		}else
		{
			// A loss never lowers the stored status: an uncleared floor becomes PLAY and a cleared
			// one keeps its clear status, so a solo loss on a MULTI_CLEAR floor stays MULTI_CLEAR.
			GameConstants.SakasamaFloorStatus beforeStatus = XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(this.FloorID);
			if( beforeStatus == GameConstants.SakasamaFloorStatus.NO_CHALLENGE || beforeStatus == GameConstants.SakasamaFloorStatus.PLAY )
			{
				// 未クリアだった時。
				this.FloorStatus = GameConstants.SakasamaFloorStatus.PLAY;
			}else if( beforeStatus == GameConstants.SakasamaFloorStatus.SINGLE_CLEAR )
			{
				// シングルプレイでのクリア済みの時。
				this.FloorStatus = GameConstants.SakasamaFloorStatus.SINGLE_CLEAR;
			}else if( beforeStatus == GameConstants.SakasamaFloorStatus.MULTI_CLEAR )
			{
				// マルチプレイでのクリア済みの時。
				this.FloorStatus = GameConstants.SakasamaFloorStatus.MULTI_CLEAR;
			}else
			{
				// それ以外。
				this.FloorStatus = GameConstants.SakasamaFloorStatus.CLEAR;
			}
		}
	}
}
