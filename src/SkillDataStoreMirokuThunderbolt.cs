/*
 * On the server, picks a target transform for the thunderbolt and passes it, with the activator's
 * transform, to MirokuThunderboltDataStore on SyncStageObjects. Live opponents are ranked by
 * distance. The target is the nearest one that is closer than 8 units or within
 * PRIORITY_TARGET_ANGLE degrees of the activator's forward direction; failing that, the nearest
 * overall. With no opponents the activator itself is the target. Deactivate and DeactivateAll end
 * instances by AID.
 */
using System;
using System.Linq;
using UnityEngine;


/// <summary>未来予知の塔へのデータストア</summary>
public class SkillDataStoreMirokuThunderbolt : System.IDisposable
{
    /// <summary>前方の優先ターゲットとする角度</summary>
    const float PRIORITY_TARGET_ANGLE = 30;

    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreMirokuThunderbolt(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        gameMainDataStores.SyncStageObjects.MirokuThunderboltDataStore.Init(iGMDS);
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }

    /// <summary>コア発動開始:serverのみ実行されます</summary>
    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        // Clients do nothing; playerSkill is not used.
        if (isServer)
        {
            // 発動者のユニット
            IBattlePlayerUnit actUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == actEntryNumber);

            var transP = SearchForwardPlayer(actEntryNumber);

            gameMainDataStores.SyncStageObjects.MirokuThunderboltDataStore.Activate(actEntryNumber, actUnit.Rigidbody.transform, transP, 4);
        }
    }

    /// <summary>前方ターゲットを検素する</summary>
    private Transform SearchForwardPlayer(int actEntryNumber)
    {
        // 発動者のユニット
        IBattlePlayerUnit[] unitRoot = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        IBattlePlayerUnit actor = unitRoot.FirstOrDefault(x => x != null && x.EntryNumber == actEntryNumber);
        Transform actTrans = actor.Rigidbody.transform;
        var enemies = unitRoot.Where(x => x != null && x.TeamMember.Team != actor.TeamMember.Team && !x.TeamMember.IsDown)
            .Select(x =>
	    {
		var temp = x;
		Vector3 vec = x.Rigidbody.position - actTrans.position;
		float d = Vector3.Magnitude(vec);
		// Vector3.Angle is unsigned, from 0 to 180, and includes vertical offset.
		float theta = Vector3.Angle(actTrans.forward, vec);
		return (temp, d, theta);
	    })
            .OrderBy(x => x.d);

	    // The query is never null; with no opponents the activator's own transform is returned.
	    if (enemies == null || enemies.Count() <= 0)
	    {
		return actor.Rigidbody.transform;
	    }

	    // Example: enemy A is at 10 units and 90 degrees, enemy B at 15 units and 20 degrees. A
	    // fails both tests, so B is chosen. If no enemy passes, the nearest one is returned.
	    foreach (var enemy in enemies)
	    {
		// とても近いか、目前
		if (enemy.d < 8f || enemy.theta <= PRIORITY_TARGET_ANGLE)
		{
		    return enemy.Item1.Rigidbody.transform;
		}
	    }

	    // 最も近い位置にいる敵
	    return enemies.First().Item1.Rigidbody.transform;
    }

    /// <summary>コア発動終了</summary>
    /// <param name="aId">スキルのAID</param>
    public void Deactivate(int aId)
    {
        // Ends only the instance with this AID; DeactivateAll ends every instance.
        gameMainDataStores.SyncStageObjects.MirokuThunderboltDataStore.Deactivate(aId);
    }

    /// <summary>全てのコア発動終了</summary>
    public void DeactivateAll()
    {
        gameMainDataStores.SyncStageObjects.MirokuThunderboltDataStore.DeactivateAll();
    }
}
