/*
 * Holds the latest movement and animation result for a player unit. Each SetUpdateResult
 * overwrites the fields but adds velocity while SetCount is above zero, so the consumer calls
 * ClearSetCount after applying to restart summing. SetMsTime stores Time.time in seconds;
 * PathedTime is the time elapsed since.
 */
using UnityEngine;

public class BattlePlayerUnitResult {

    public int stateNumber { get; private set; }
	public int stateSequenceNumber { get; private set; }
	public int emoteId { get; private set; }
	public Vector3 velocity { get; set; } = Vector3.zero;
	public Quaternion rotation { get; private set; } = Quaternion.identity;
	public float run { get; private set; }
	public float height { get; private set; } = 1.0f;

	public bool IsPhysicsInvalid { get; private set; }
	public int SetCount { get; private set; }
	public void ClearSetCount() {
		SetCount = 0;
	}
	public float SetMsTime { get; private set; }
	public float PathedTime {
		get {
			return Time.time - SetMsTime;
		}
	}

	public Vector3 AppliedPosition { get; set; } = Vector3.zero;

	public void SetUpdateResult( 
		int stateNumber, 
		int stateSequenceNumber, 
		int emoteId, 
		Vector3 velocity, 
		Quaternion rotation, 
		float run, 
		float height,
		bool isPhysicsInvalid) {

		this.stateNumber = stateNumber;
		this.stateSequenceNumber = stateSequenceNumber;
		this.emoteId = emoteId;
		// Example: sets of (1,0,0) then (0,0,2) before a clear leave velocity (1,0,2).
		if (0 < SetCount) {
			this.velocity += velocity;
		}
		else {
			this.velocity = velocity;
		}
		this.rotation = rotation;
		this.run = run;
		this.height = height;
		IsPhysicsInvalid = isPhysicsInvalid;

		SetCount++;
		SetMsTime = Time.time;
	}

	/// <summary>
	/// The copy goes through the same path, so it also adds velocity and counts as a set.
	/// </summary>
	public void SetUpdateResult( BattlePlayerUnitResult rs) {
		SetUpdateResult( 
			rs.stateNumber,
			rs.stateSequenceNumber,
			rs.emoteId,
			rs.velocity,
			rs.rotation,
			rs.run,
			rs.height,
			rs.IsPhysicsInvalid);
	}
}
