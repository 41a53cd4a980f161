/*
 * Wraps the stage's switchable shutters for network sync and for per-entry result counts. The
 * server packs each shutter's state and damage into arrays for the world snapshot, and clients
 * unpack them through each shutter's ClientApply. Destroy and hit counts per entry number grow on
 * the server only from the Normal phase onward in enum order; clients receive them for results. A
 * phase change that starts play or ends a role change makes every shutter run RoleChange.
 */
using ChaseGame;

public class ShutterStore : IShutterStore
	{
		#region フィールド
		private IGameMainDataStores gameMainDataStores;
		private IGameMainPhaseStore gameMainPhaseStore;

		private ISwitchedShutter[] switchedShutters;
		#endregion

		#region プロパティ
		public ISwitchedShutter[] SwitchedShutters { get { return switchedShutters; } }


		/// <summary>
		/// Per entry number: the number of shutters that entry destroyed.
		/// </summary>
		private int[] _destroyedCount;

		private int[] _resultHitCount;
		#endregion

		/// <summary>
		/// Last action-button state per entry number, updated from server input.
		/// </summary>
		public bool[] IsActionbuttonOns { get; private set; }

		#region プライベート メソッド
		private ISwitchedShutter.NetState ConvertNetState(ISwitchedShutter.State state, int CloseCrashEntryNumber)
		{
			ISwitchedShutter.NetState netState = ISwitchedShutter.NetState.Show;
			switch (state)
			{
				case ISwitchedShutter.State.Show:
					netState = ISwitchedShutter.NetState.Show;
					break;
				case ISwitchedShutter.State.Crashed:
					// The entry number is added as an offset, so a shutter crashed by entry 2
					// sends Crashed0 + 2. Any state other than Show or Crashed is sent as Closed
					// with the same offset.
					netState = ISwitchedShutter.NetState.Crashed0 + CloseCrashEntryNumber;
					break;
				default:
				case ISwitchedShutter.State.Closed:
					netState = ISwitchedShutter.NetState.Closed0 + CloseCrashEntryNumber;
					break;
			}
			return netState;
		}

		#endregion

		public ShutterStore(ISwitchedShutter[] switchedShutters, IGameMainDataStores iGMDS)
		{
			this.switchedShutters = switchedShutters;

			_destroyedCount = new int[iGMDS.BattleTeamStore.Members.Length];
			_resultHitCount = new int[iGMDS.BattleTeamStore.Members.Length];

			gameMainDataStores = iGMDS;
			gameMainPhaseStore = gameMainDataStores.PhaseStore;
			gameMainPhaseStore.OnChange += onChangePhase;

			IsActionbuttonOns = new bool[iGMDS.BattleTeamStore.Members.Length];
		}

		public void Dispose()
		{
			_destroyedCount = null;
			_resultHitCount = null;

			if (gameMainPhaseStore != null)
			{
				gameMainPhaseStore.OnChange -= onChangePhase;
				gameMainPhaseStore = null;
			}
			IsActionbuttonOns = null;
		}

		#region サーバ専用
		public void OnServerInputUpdate(int entryNumber, IChaseBattleInput input)
		{
			IsActionbuttonOns[entryNumber] = input.IsActionButtonOn();
		}
		#endregion

		#region SnapShootを使った送受信
		public void ServerCollectWorldSnapshot(ISwitchedShutter.NetState[] states, int[] hitCounts)
		{
			// Both arrays must hold at least one element per shutter, in the order of the shutter
			// array.
			for (int i = 0; i < switchedShutters.Length; i++)
			{
				states[i] = this.ConvertNetState(switchedShutters[i].ShutterState, switchedShutters[i].CloseCrashEntryNumver);
				hitCounts[i] = switchedShutters[i].Damage;
			}
		}

		public void ClientApply(ISwitchedShutter.NetState[] states, int[] hitCounts)
		{
			for (int i = 0; i < switchedShutters.Length; i++)
			{
				switchedShutters[i].ClientApply(states[i], hitCounts[i]);
			}
		}
		#endregion

		public void ServerAddDestroyCount(int attackerEntryNumber)
		{
			// Relies on the phase enum's order: phases declared before Normal are not counted.
			if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal)
			{
				_destroyedCount[attackerEntryNumber]++;
			}
		}

		public void ServerAddHitCount(int wakeupEntryNumber)
		{
			if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal)
			{
				_resultHitCount[wakeupEntryNumber]++;
			}
		}

		public int ServerResultHitCount(int entryNumber)
		{
			return _resultHitCount[entryNumber];
		}

		public void ClientSetResultHitCount(int entryNumber, int count)
		{
			_resultHitCount[entryNumber] = count;
		}

		public int ServerResultDestroyedCount(int entryNumber)
		{
			return _destroyedCount[entryNumber];
		}

		public void ClientSetResultDestroyedCount(int entryNumber, int count)
		{
			_destroyedCount[entryNumber] = count;
		}

		private void onChangePhase(GameMainPhaseDefine.Phase befoP, GameMainPhaseDefine.Phase afteP)
		{
			// Fires when play starts straight from the entry demo, and at the end of each role
			// change.
			if ((befoP == GameMainPhaseDefine.Phase.EntryDemoExit && afteP == GameMainPhaseDefine.Phase.Normal)
				|| afteP == GameMainPhaseDefine.Phase.RoleChangeExit)
			{
				if (SwitchedShutters != null)
				{
					foreach (var shutter in switchedShutters)
					{
						shutter.RoleChange();
					}
				}
			}
		}

		/// <summary>
		/// デバッグ用シャッター加速
		/// </summary>
		public void DebugAllShutterClose()
		{
			foreach (var shutter in switchedShutters)
			{
				// Only shutters that are still shown are closed, passing 0 to ServerClose.
				if (shutter.ShutterState == ISwitchedShutter.State.Show)
				{
					shutter.ServerClose(0);
				}
			}
		}
	}
