/*
 * A single check point with an id, point value and checked state. It is checked or reset by entry
 * number, clients mirror server state through ClientApply, and callbacks report player contact and
 * changes.
 */
using UnityEngine;
using System;

public interface ICheckPoint
{
	int CheckPointID { get; }
	int SetId {set;}
	Transform GetTransform { get; }
	bool Checked { get; }
	void Check(int checkerEntryNumber, bool isEnemy);
	int Point { get; }
	int CheckerEntryNumber { get; }

	/// <summary>
	/// クライアント用の外部から更新する
	/// サーバー上では使わない
	/// </summary>
	void ClientApply(bool isChecked, int checkerEntryNumber, bool isEnemy);
	void Reset(int attackerEntryNumber);
	Action<ICheckPoint, Collider> OnTriggerEnteredPlayer { get; set; }
	Action<ICheckPoint> OnChangeCheckPoint { get; set; }

}
