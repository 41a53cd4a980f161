/*
 * Holds consumable items for the mini game, each with an id, a name and an info text; the model
 * adds no lookups.
 */
using System;
using UnityEngine;

namespace ChaseGame
{

	/// <summary>
	/// マスタ：ミニゲーム用消費アイテムデータ
	/// </summary>
	[Serializable]
	public class ConsumeItemParam
	{
		public int consumeItemID;
		public string name;
		public string infoText;
	}

	/// <summary>
	/// ScriptableObject：ミニゲーム消費アイテムデータ
	/// </summary>
	public class ConsumeItemModel : MasterModelBase<ConsumeItemParam>
	{
	}
}
