/*
 * Tracks a knockback window for one player unit. ImpactGhost records the attacker and starts a 1.5
 * second timer that OnFixedUpdate counts down. TrgImpact reports each hit once.
 */
using UnityEngine;

/// <summary>
/// プレイヤー用吹っ飛びクラス
/// BattlePlayerUnit が保持する
/// </summary>
public class BattlePlayerUnitImpactFly {
	private BattlePlayerUnit battlePlayerUnit;
	private BattlePlayerUnit impactGhostAttacker;
	private const float impactTimeMax = 1.5f;
	private float impactTimer;

	public BattlePlayerUnitImpactFly( BattlePlayerUnit bpu ){
		battlePlayerUnit = bpu;
	}

	public Vector3 Velocity{
		get{
			// Aims at the world origin, tilted upward: a unit at (10,0,0) gets
			// ((-1,0,0)+(0,0.5,0))*30 = (-30,15,0).
			return ((Vector3.zero - battlePlayerUnit.Rigidbody.position).normalized + Vector3.up*0.5f)*30f;
		}
	}

	public bool IsImpactFling {
		get {
			return 0f < impactTimer;
		}
	}

	public void OnFixedUpdate(){
		if (0f < impactTimer) {
			impactTimer -= Time.fixedDeltaTime;
		}


	}

	public void ImpactGhost( BattlePlayerUnit attacker ){
		impactGhostAttacker = attacker;
		impactTimer = impactTimeMax;
	}

	public bool TrgImpact(){
		if (impactGhostAttacker != null) {
			impactGhostAttacker = null;
			return true;
		} else {
			return false;
		}
	}
}
