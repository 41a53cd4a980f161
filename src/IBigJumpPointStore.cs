/*
 * Owns the big-jump points and per-player jump counts; ServerCheck takes an entry number and
 * point, and ClientApply sets a point's usability by index.
 */
using System;

/// <summary>
/// ビッグジャンプポイントの管理クラス用Interface
/// </summary>
public interface IBigJumpPointStore : IDisposable
{
	IBigJumpPoint[] BigJumpPoints { get; }

	void OnServerFixedUpdate();

	int ServerBigJumpCount(int entryNumber);
	void ClientSetBigJumpCount(int entryNumber, int count);

	void ServerCheck(int entryNumber, IBigJumpPoint iBJP);
	void ClientApply(int index, bool canUse);
	Action<int> BigJump { get; set; }
}
