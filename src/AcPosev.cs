/*
 * Sends counted events to POSEV through AvsEa3. Report(type) sends a count of 1, and Report(type,
 * count) maps the type to a path through s_PathMap. The string overload sends and logs only when
 * CynebexInstance.isEa3Boot is true and otherwise does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CYNEBEX;


public static class AcPosev
{
	/// <summary>
	/// POSEVにデータを送る
	/// </summary>
	/// <param name="type">データタイプ</param>
	public static void Report( AcPosevType type )
	{
		Report( type, 1 );
	}
	/// <summary>
	/// POSEVにデータを送る
	/// </summary>
	/// <param name="type">データタイプ</param>
	/// <param name="count">データ数</param>
	public static void Report( AcPosevType type, int count )
	{
		if( s_PathMap.ContainsKey(type) )
		{
			Report( s_PathMap[type], count );
			return;
		}
		// A type missing from s_PathMap throws ArgumentException, and it does so even when
		// isEa3Boot is false and nothing would be sent.
		throw new ArgumentException();
	}

	/// <summary>
	/// POSEVにデータを送る
	/// </summary>
	/// <param name="path">パス名</param>
	/// <param name="count">データ数</param>
	public static void Report( string path, int count )
	{
		if( CynebexInstance.isEa3Boot)
		{
			AvsEa3.Ea3PosevReportWithNum( path, count );
			Debug.Log($"<color=green>AcPosev.Report {path} {count}</color>");
		}
	}

	/// <summary>
	/// Every AcPosevType that gets reported needs an entry here, or Report throws. Example:
	/// Report(AcPosevType.TestIn) sends "/coin/test_mode" with a count of 1.
	/// </summary>
	static Dictionary<AcPosevType, string> s_PathMap = new Dictionary<AcPosevType, string>()
	{
		{  AcPosevType.Coin					, "/coin/slot1" },
		{  AcPosevType.Service				, "/coin/service" },
		{  AcPosevType.GameIn				, "/coin/game_mode" },
		{  AcPosevType.TestIn				, "/coin/test_mode" },
		{  AcPosevType.GameStart			, "/coin/start" },
		{  AcPosevType.GameStartFree		, "/coin/sfree" },
		{  AcPosevType.GameEnd				, "/coin/end" },
		{  AcPosevType.Continuation			, "/coin/start_c" },
		{  AcPosevType.ContinuationFree		, "/coin/sfree_c" },
		{  AcPosevType.DressGacha			, "/coin/dress_gacha" },
		{  AcPosevType.DressGacha5			, "/coin/dress_gacha5" },
		{  AcPosevType.EntryIn				, "/coin/ujk_entry_in" },
		{  AcPosevType.PlayerDataCreate		, "/coin/pdata_create" },
		{  AcPosevType.PlayerDataRead		, "/coin/pdata_read" },
		{  AcPosevType.PlayerDataWrite		, "/coin/pdata_write" },
		{  AcPosevType.MathingComplete		, "/coin/match" },
		{  AcPosevType.UpdateReady			, "/coin/update_r" },
		{  AcPosevType.UpdateDownloaded		, "/coin/update_d" },
		{  AcPosevType.PpPlay				, "/coin/pp_play" },
		{  AcPosevType.PpDressGacha			, "/coin/pp_dress_gacha" },
		{  AcPosevType.PpDressGacha5		, "/coin/pp_dress_gacha5" },
	};
}
