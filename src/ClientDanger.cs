/*
 * Tracks, for every team member, whether an opposing player is within 9 units on the horizontal
 * plane, turns that into debounced danger or target-near events for the local client, and builds
 * up a danger score. Positions come in through ServerCollectedUpdate(int, Vector3) or
 * ClientApply(int, Vector3), which only store them. The parameterless overloads then run
 * applyDanger for each member and raise distance-band events, so position updates must come before
 * that tick to count. Phase changes from the store turn tracking on only in Normal, OverTime and
 * SuddenDeath, and RoleChanging resets flags and events. Every per-member array is indexed by
 * entry number and sized once from the member count.
 */
using ChaseGame;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class ClientDanger : IClientDanger
{
	public Action<bool> OnClientDanger { get; set; }
	public Action<bool> OnTargetNear { get; set; }
	/// <summary>
	/// Receives an entry number and its horizontal distance to the client when that member enters a
	/// new distance band, or float.MaxValue for each member on RoleChanging.
	/// </summary>
	public Action<int, float> OnChangeDistanceBwClientAndTarget { get; set; }

	private const float dangerRange = 9f;
	/// <summary>
	/// Squared once so range tests compare against sqrMagnitude without a square root: 9 * 9 = 81.
	/// </summary>
	private const float dangerRangeSqrMag = dangerRange * dangerRange;
	/// <summary>
	/// Edges of the distance bands used by FireEventOnChangeDistanceBwClientAndTarget: [0,20],
	/// (20,30] and (30,200].
	/// </summary>
	private readonly float[] ThresholdDistanceList = { 20f, 30f };
	/// <summary>
	/// Seconds a member stays flagged after the last tick with an opponent in range before the flag
	/// clears.
	/// </summary>
	private const float dangerSecMax = 3f;
	private bool enabledPhase = false;
	private DateTime lastUpdateDT;
	private Vector3[] positions;
	/// <summary>
	/// Last tick an opponent was in range, or the moment the flag cleared; the 3-second clear
	/// countdown runs from here.
	/// </summary>
	private DateTime[] dangerDT;
	/// <summary>
	/// Last tick the member was down; a new danger flag is held off until one second after this.
	/// </summary>
	private DateTime[] ndangerDT;
	/// <summary>
	/// Debounced per-member state; events fire only when it flips.
	/// </summary>
	private bool[] lastIsDanger;
	private IGameMainPhaseStore gameMainPhaseStore;
	private IBattleTeamStore battleTeamStore;
	private IMasterKeyStore masterKeyStore;

	/// <summary>
	/// Set only for members in the Getter role, and gates score accrual in applyDanger.
	/// </summary>
	private bool[] isDangerFlag;
	/// <summary>
	/// Raw score, scaled by 0.001 and capped in GetDangerPoint.
	/// </summary>
	private float[] dangerTimeCount;

	private float MultipleDangerPointRate = 1.5f;

	public ClientDanger(IGameMainPhaseStore iGMPS,
		IBattleTeamStore iBTS,
		IMasterKeyStore iMKS)
	{
		gameMainPhaseStore = iGMPS;
		gameMainPhaseStore.OnChange += onChangePhase;

		battleTeamStore = iBTS;
		masterKeyStore = iMKS;

		positions = new Vector3[battleTeamStore.Members.Length];
		dangerDT = new DateTime[battleTeamStore.Members.Length];
		ndangerDT = new DateTime[battleTeamStore.Members.Length];
		lastIsDanger = new bool[battleTeamStore.Members.Length];

		isDangerFlag = new bool[battleTeamStore.Members.Length];
		dangerTimeCount = new float[battleTeamStore.Members.Length];
		// Starting at float.MaxValue makes the first tick look like a move from far away, so it
		// fires once for the band the current distance falls in.
		beforeSqrDistances = Enumerable.Repeat(float.MaxValue, battleTeamStore.Members.Length).ToArray();

		MultipleDangerPointRate = SystemDataManager.Instance.GameConfigContribution.MultipleDangerPointRate;
	}

	public void Dispose()
	{
		gameMainPhaseStore.OnChange -= onChangePhase;
		gameMainPhaseStore = null;

		battleTeamStore = null;

		positions = null;
		dangerDT = null;
		ndangerDT = null;
		lastIsDanger = null;

		isDangerFlag = null;
		dangerTimeCount = null;

		beforeSqrDistances = null;
	}

	public void ServerCollectedUpdate(int entryNumber, Vector3 position)
	{
		applyPosition(entryNumber, position);
	}

	public void ServerCollectedUpdate()
	{
		// Only the Milliseconds part (0–999) of the elapsed span is passed on as the score weight.
		TimeSpan timeSpan = DateTime.Now - lastUpdateDT;

		for (int i = 0; i < battleTeamStore.Members.Length; i++)
		{
			// isClient is true only for the local player, so events fire for that player alone
			// while every member's state and score still update.
			applyDanger(i, timeSpan.Milliseconds, battleTeamStore.ClientPlayerEntryNumber == i);
		}

		FireEventOnChangeDistanceBwClientAndTarget();
		
		// Stamped after processing so the next tick measures from the end of this one.
		lastUpdateDT = DateTime.Now;
	}

	public void ClientApply(int entryNumber, Vector3 position)
	{
		applyPosition(entryNumber, position);
	}

	public void ClientApply()
	{
		TimeSpan timeSpan = DateTime.Now - lastUpdateDT;

		for (int i = 0; i < battleTeamStore.Members.Length; i++)
		{
			applyDanger(i, timeSpan.Milliseconds, battleTeamStore.ClientPlayerEntryNumber == i);
		}

		FireEventOnChangeDistanceBwClientAndTarget();

		lastUpdateDT = DateTime.Now;
	}

	public float GetDangerPoint(int entryNumber)
	{
		// For example, a raw count of 40000 gives 40; the result is capped at 150, reached at
		// 150000 raw.
		return Mathf.Min(dangerTimeCount[entryNumber] * 0.001f, 150f);
	}

	public float[] GetRawDangerPoint()
	{
		// Returns the live array rather than a copy, so writes by the caller change the stored
		// scores.
		return dangerTimeCount;
	}

	/// <summary>
	/// Logs each old and new value, then copies; a points array longer than the member count throws
	/// when the log loop indexes dangerTimeCount.
	/// </summary>
	public void SetRawDangerPoint(float[] points)
	{
		var sb = new StringBuilder();
		sb.AppendLine($"{this.GetType()} SetRawDangerPoint");
		for( int i = 0; i < points.Length; i ++ )
		{
			sb.AppendLine($"{i}: {dangerTimeCount[i]} => {points[i]}");
		}
		Debug.Log(sb.ToString());

		Array.Copy(points, dangerTimeCount, points.Length);
	}
	/// <summary>
	/// フェーズ変更時イベント
	/// </summary>
	private void onChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
	{
		enabledPhase =
			toP == GameMainPhaseDefine.Phase.Normal
			|| toP == GameMainPhaseDefine.Phase.OverTime
			|| toP == GameMainPhaseDefine.Phase.SuddenDeath;

		// Clears the client's events and every isDangerFlag and reports float.MaxValue for each
		// member; lastIsDanger and beforeSqrDistances are left as they are.
		if (toP == GameMainPhaseDefine.Phase.RoleChanging)
		{
			OnClientDanger?.Invoke(false);
			OnTargetNear?.Invoke(false);
			for (int i = 0; i < battleTeamStore.Members.Length; i++)
			{
				isDangerFlag[i] = false;
				OnChangeDistanceBwClientAndTarget?.Invoke(i, float.MaxValue);
			}
		}
	}

	private void applyPosition(int entryNumber, Vector3 position)
	{
		positions[entryNumber] = position;
	}

	/// <summary>
	/// 危険度を更新する
	/// </summary>
	/// <param name="score">変化数</param>
	/// <param name="isClient">entryNumberがMTVPの場合: ハンター側の危険度か</param>
	private void applyDanger(int entryNumber, int score = 0, bool isClient = true)
	{
		bool isDanger = false;
		// list counts opponents within range; sqrMagnitude stays float.MaxValue and only appears
		// in the log lines.
		int mine = entryNumber;
		var me = battleTeamStore.Member(mine);
		float sqrMagnitude = float.MaxValue;
		var list = 0;

		if (enabledPhase
			&& !me.IsDown)
		{
			for (int i = 0; i < battleTeamStore.Members.Length; i++)
			{
				// Opponents are the members whose IsFriend result differs from this member's.
				if (mine != i
					&& battleTeamStore.IsFriend(mine) != battleTeamStore.IsFriend(i))
				{
					Vector3 dis = positions[i] - positions[mine];
					// Height is ignored, so only horizontal distance decides danger.
					dis.y = 0.0f;
					if (dis.sqrMagnitude < dangerRangeSqrMag)
					{
						isDanger = true;
						++list;
					}
				}
			}
		}

		// Stamped on every tick spent down, so after getting up the one-second hold below runs
		// from the last down tick.
		if (me.IsDown)
		{
			ndangerDT[mine] = DateTime.Now;
		}

		if (enabledPhase)
		{
			if (isDanger)
			{
				// Rising edge: fires only when the state flips and the member has not been down
				// within the last second.
				if (lastIsDanger[mine] != isDanger)
				{
					if((DateTime.Now - ndangerDT[mine]).TotalSeconds > 1.0)// 3人がいたところから2人離れても、瞬間的に3人が表示されるバグを、安直に解消
					{
						Debug.Log($"{this.GetType()} Danger:{isDanger} {sqrMagnitude}<{dangerRangeSqrMag}");
						lastIsDanger[mine] = true;
						if (me.Role == GameConstants.Role.Getter)
						{
							if (isClient)
							{
								OnClientDanger?.Invoke(true);
							}
							isDangerFlag[mine] = true;
						}
						else
						{
							if (isClient)
							{
								OnTargetNear?.Invoke(true);
							}
						}
					}
				}
				// Refreshed on every in-range tick, even when already flagged, so the 3-second
				// clear countdown restarts.
				dangerDT[mine] = DateTime.Now;
			}
			else
			{
				if (lastIsDanger[mine])
				{
					// Falling edge: clears after more than 3 seconds with no opponent in range, or
					// at once when the member is down.
					if ((DateTime.Now - dangerDT[mine]).TotalSeconds > dangerSecMax || me.IsDown)
					{
						Debug.Log($"{this.GetType()} Danger:{isDanger} {sqrMagnitude}<{dangerRangeSqrMag}　IsDown:{me.IsDown}");
						lastIsDanger[mine] = false;
						if (me.Role == GameConstants.Role.Getter)
						{
							if (isClient)
							{
								OnClientDanger?.Invoke(false);
							}
							isDangerFlag[mine] = false;
						}
						else
						{
							if (isClient)
							{
								OnTargetNear?.Invoke(false);
							}
						}
						dangerDT[mine] = DateTime.Now;
					}
				}
			}
		}

		// Score grows only while a Getter is flagged and its team's key store is not full,
		// weighted by list^rate. With score 500, two opponents and a rate of 1.5, the gain is 500
		// * 2.83 ≈ 1414. During the grace period list is 0, and Pow(0, 1.5) = 0 adds nothing.
		if (enabledPhase && isDangerFlag[entryNumber]
			&& !masterKeyStore.IsFull(me.Team))
		{
			dangerTimeCount[entryNumber] += score * Mathf.Pow(list, MultipleDangerPointRate);
		}
	}

	/// <summary>
	/// プレイヤー間の距離変更時にイベントを送出する
	/// </summary>
	void FireEventOnChangeDistanceBwClientAndTarget()
	{
		// Measures the horizontal distance from the client to every other member, teammates
		// included, and fires when that member enters a new band.
		int clientEntryNumber = battleTeamStore.ClientPlayerEntryNumber;
		var me = battleTeamStore.Member(clientEntryNumber);
		if (!enabledPhase)
		{
			return;
		}

		if (me.IsDown)
		{
			return;
		}

		if (clientEntryNumber < 0)
		{
			return;
		}

		for (int i = 0; i < battleTeamStore.Members.Length; i++)
		{
			if (clientEntryNumber != i)
			{
				float beforeSqrDis = beforeSqrDistances[i];

				Vector3 dis = positions[i] - positions[clientEntryNumber];
				dis.y = 0.0f;
				float afterSqrDis = dis.sqrMagnitude;

				// Runs one step past the edge count, building three bands: [0,20], (20,30] and
				// (30,200].
				for (int idx = 0; idx <= ThresholdDistanceList.Length; idx++)
				{
					float before = 0 < idx ? ThresholdDistanceList[idx - 1] : 0f;
					float after = ThresholdDistanceList.Length <= idx ? 200f : ThresholdDistanceList[idx];
					// 前回
					float beforeThreshold1Sq = before * before;
					float beforeThreshold2Sq = after * after;

					// Compares squared distance with squared edges, like the test below.
					if (beforeSqrDis <= beforeThreshold1Sq || beforeThreshold2Sq < beforeSqrDis)
					{
						// Fires when the previous distance lay outside this band and the new one
						// lies inside. For example, going from 25 (625) to 18 (324) fires for the
						// band [0,400] with 18. The break limits it to one event per member per
						// tick.
						if (beforeThreshold1Sq < afterSqrDis && afterSqrDis <= beforeThreshold2Sq)
						{
							OnChangeDistanceBwClientAndTarget?.Invoke(i, dis.magnitude);
							break;
						}
					}
				}


				// Stored whether or not an event fired; distances beyond 200 match no band and
				// raise nothing.
				beforeSqrDistances[i] = afterSqrDis;
			}
		}
	}

	float[] beforeSqrDistances;
}
