using CYNEBEX;
using System;
using System.Collections;
using System.Linq;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModuleTypes;
using UnityEngine;


/// <summary>
/// ランキングのデータを管理するクラス
/// </summary>
public class RankingDataManager : MonoBehaviour
{
	static RankingDataManager _instance;

	Coroutine coGet;
	Action<SystemDataManager.Result> finishCallback;

	/// <summary>
	/// MinValue makes LsatRanking huge until the first successful fetch.
	/// </summary>
	DateTimeOffset timestamp = DateTimeOffset.MinValue;
	GetRankingResponse rankingData;

	/// <summary>最新のランキングデータを取得してからの経過時間</summary>
	public TimeSpan LsatRanking =>
		DateTimeOffset.UtcNow - timestamp;
	/// <summary>表示するランキングデータ</summary>
	public PlayScoreRanking OpenRanking
	{
		get => rankingData == null ? null :
			new PlayScoreRanking(rankingData?.contents?.Select(e => new PlayerScore(e.player_name, e.player_title, e.score, e.rank, e.character)), rankingData?.name, rankingData?.ranking_id);
	}




	public static RankingDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject(nameof(RankingDataManager), typeof(RankingDataManager));
				DontDestroyOnLoad(go);
				_instance = go.GetComponent<RankingDataManager>();
				// Starts with an empty response, so OpenRanking is non-null until Clear.
				_instance.rankingData = new GetRankingResponse();
			}
			return _instance;
		}
	}



	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}




	/// <summary>
	/// ランキングのデータを読み込みます。
	/// </summary>
	/// <param name="ranking_id">表示するランキングのID</param>
	/// <param name="finish">結果(読み込みに成功したか)</param>
	public void GetRankingData(string ranking_id, Action<SystemDataManager.Result> finish)
	{
		Debug.Log($"{GetType()} GetRankingData");
		finishCallback += finish;
		// Only one fetch runs at a time. A call made while one is pending just adds its callback,
		// and its ranking_id is ignored.
		coGet ??= StartCoroutine(coGetRankingData(ranking_id));
	}

	/// <summary>
	/// ランキングのデータを読み込みます。
	/// </summary>
	/// <param name="ranking_id">表示するランキングのID</param>
	IEnumerator coGetRankingData(string ranking_id)
	{
		// Defer one frame so the handle is stored before coGet is reset below.
		yield return null;
		var res = SystemDataManager.Result.Failed;
		// When offline, the result stays Failed and callbacks still fire.
		if (CynebexInstance.isEa3Boot)
		{
			var netSysData = new NetSystemData();
			yield return netSysData.CoGetRankingData(ranking_id, (_data) =>
			{
				if (!netSysData.isError)
				{
					rankingData = _data;
					res = SystemDataManager.Result.Success;
				}
			});
		}
		// Callbacks fire after coGet is cleared and before the timestamp update, so LsatRanking
		// read inside them still measures from the previous refresh.
		Action<SystemDataManager.Result> callbacks = finishCallback;
		finishCallback = null;
		coGet = null;
		CallbackUtil.InvokeSafety(callbacks, res);
		if (res == SystemDataManager.Result.Success)
		{
			timestamp = DateTimeOffset.UtcNow;
		}
	}

	public void Clear()
	{
		rankingData = null;
	}
}
