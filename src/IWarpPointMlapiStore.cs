/*
 * Holds every warp point and parent and exposes the server and client warp steps.
 * ServerCollectWorldSnapshot fills locks, player states, stay and successCount, and
 * ServerCollectedWorldSnapshot and ClientApply take values of that same shape. Enter, stay and
 * exit calls take a player entry number, and two callbacks report warps and state changes.
 */
using UnityEngine;
using System;

public interface IWarpPointMlapiStore
{
	IWarpPointParent[] WarpPointParents { get; }
	IWarpPointMlapi[] WarpPoints { get; }
	System.Action<int, Transform> ExecWarp { get; set; }
	System.Action<int, IWarpPointPlayer.State> OnChangePlayerWarpState { get; set; }
	void OnServerFixedUpdate();
	void ServerCollectWorldSnapshot(int indexWP, bool[] locks, IWarpPointPlayer[] outPlayerWarpCounts, out bool stay, out int successCount);
	void ServerCollectedWorldSnapshot(int indexWPP, bool[] locks, IWarpPointPlayer[] applyPlayerWarpCounts, bool stay, int successCount);
	void ClientApply(int indexWPP, bool[] locks, IWarpPointPlayer[] applyPlayerWarpCounts, bool stay, int successCount);
	void WarpPointEnter(int entryNumber, IWarpPointMlapi iWP);
	void WarpPointStay(int entryNumber, IWarpPointMlapi iWP);
	void WarpPointExit(int entryNumber, IWarpPointMlapi iWP);
	void ServerWarped(int entryNumber);
	void ClientWarped(int entryNumber);
	int WarpedCount(int entryNumber);
	bool IsPlayerKeepOnWarpPoint(int entryNumber);
}
