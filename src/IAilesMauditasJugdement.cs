using System;

/// <summary>
/// Decides whether a weapon hit from one entry lands on another.
/// </summary>
public interface IAilesMauditasJugdement : IDisposable
{
	/// <summary> 起動した武器の攻撃対象の判定 </summary>
	/// <param name="actEntryNumber">起動するプレイヤーのエントリー番号</param>
	/// <param name="entryNumber">判定の対象のプレイヤーのエントリー番号</param>
	bool CheckHit(int actEntryNumber, int entryNumber);
}
