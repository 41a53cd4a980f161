using System.Collections.Generic;
using UnityEngine;
using static ChaseGame.GameConstants;

/// <summary>
/// The battle items placed in the world (the portable wall, the smoke), under this object of the stage. Each
/// activation of a type is numbered from 0; Deactivate takes that number back.
/// </summary>
public class SyncBattleItemObject : MonoBehaviour, ISyncBattleItemObject
{
	IGameMainDataStores gameMainDataStores;
	readonly Dictionary<(ItemType, int), GameObject> items = new Dictionary<(ItemType, int), GameObject>();
	readonly Dictionary<ItemType, int> counts = new Dictionary<ItemType, int>();

	public void Init(IGameMainDataStores iGMDS)
	{
		this.gameMainDataStores = iGMDS;
	}

	/// <summary>
	/// The wall stands 2 ahead of the player, facing the way the player faces; the smoke is where the player is.
	/// </summary>
	public void Activate(int actEntryNum, ItemType itemType)
	{
		var player = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(actEntryNum).GameObject.transform;
		this.counts.TryGetValue(itemType, out int id);
		this.counts[itemType] = id + 1;
		var go = new GameObject($"{itemType}{id}");
		go.transform.SetParent(this.transform);
		go.transform.SetPositionAndRotation(player.position, player.rotation);
		if (itemType == ItemType.PortableWall)
		{
			go.transform.position += player.forward * 2f;
			var wall = go.AddComponent<BoxCollider>();
			wall.size = new Vector3(4f, 3f, 0.5f);
			wall.center = new Vector3(0f, 1.5f, 0f);
		}
		this.items[(itemType, id)] = go;
	}

	public void Deactivate(ItemType itemType, int itemId)
	{
		if (this.items.Remove((itemType, itemId), out var go)) Destroy(go);
	}
}
