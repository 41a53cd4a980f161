/*
 * Tracks which team members are briefly invincible after respawning, counting down on the server
 * and mirroring the flag on clients. OnRespawn starts a one-second timer that OnServerFixedUpdate
 * counts down only during Normal, OverTime or SuddenDeath. Both paths go through apply, which
 * raises OnChange only when an entry's flag flips.
 */
using UnityEngine;

public class InvincibleTimeStore : IInvincibleTimeStore, System.IDisposable
{
	private IBattleTeamStore battleTeamStore;
	private IGameMainPhaseStore gameMainPhaseStore;
	private GameMainPhaseDefine.Phase lastPhase;
	private InvincibleByEntry[] invincibleByEntry;

	public InvincibleTimeStore(IBattleTeamStore iBTS, IGameMainPhaseStore iGMPS)
	{
		battleTeamStore = iBTS;
		gameMainPhaseStore = iGMPS;
		// One entry per team member, indexed by entry number.
		invincibleByEntry = new InvincibleByEntry[battleTeamStore.Members.Length];
		for(int ii = 0; ii < invincibleByEntry.Length; ii++)
		{
			invincibleByEntry[ii] = new InvincibleByEntry(){ Timer = 0 };
		}
		gameMainPhaseStore.OnChange += onChangePhase;
	}
	public void Dispose()
	{
		if(battleTeamStore != null)
		{
			battleTeamStore = null;
		}
		if(gameMainPhaseStore != null)
		{
			gameMainPhaseStore.OnChange -= onChangePhase;
			gameMainPhaseStore = null;
		}
	}

	public bool ServerGetEnabled(int entryNumber)
	{
		return invincibleByEntry[entryNumber].IsInvincible;
	}

	public void OnServerFixedUpdate()
	{
		// lastPhase holds the enum default until the first phase change; in any other phase,
		// timers stay frozen.
		if(lastPhase == GameMainPhaseDefine.Phase.Normal || lastPhase == GameMainPhaseDefine.Phase.OverTime || lastPhase == GameMainPhaseDefine.Phase.SuddenDeath)
		{
			for(int ii = 0; ii < invincibleByEntry.Length; ii++)
			{
				InvincibleByEntry byEntry = invincibleByEntry[ii];
				if(0 < byEntry.Timer)
				{
					byEntry.Timer -= Time.fixedDeltaTime;
					// Clamps overshoot: a timer at 0.01 with a 0.02 step reaches -0.01, then 0.
					if(byEntry.Timer < 0)
					{
						byEntry.Timer = 0;
					}
				}
				// Runs every tick, but OnChange fires only on a transition.
				apply(ii, 0 < byEntry.Timer);
			}
		}
	}

	public void ClientApply(int entryNumber, bool enabled)
	{
		apply(entryNumber, enabled);
	}

	private void apply(int entryNumber, bool enabled)
	{
		InvincibleByEntry byEntry = invincibleByEntry[entryNumber];
		if(byEntry.IsInvincible != enabled)
		{
			byEntry.IsInvincible = enabled;
			OnChange?.Invoke(entryNumber, enabled);
		}
	}

	public bool IsInvincible(int entryNumber)
	{
		return invincibleByEntry[entryNumber].IsInvincible;
	}

	private void onChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
	{
		// Leaving these phases clears every timer and flag at once.
		if(toP == GameMainPhaseDefine.Phase.EntryDemoExit || toP == GameMainPhaseDefine.Phase.RoleChangeExit)
		{
			for(int ii = 0; ii < invincibleByEntry.Length; ii++)
			{
				InvincibleByEntry byEntry = invincibleByEntry[ii];
				byEntry.Timer = 0;
				apply(ii, 0 < byEntry.Timer);
			}
		}
		lastPhase = toP;
	}

	public void OnRespawn(int entryNumber)
	{
		// IsInvincible turns on at the next counting fixed update, not here.
		invincibleByEntry[entryNumber].Timer = 1.0f;
	}

	public System.Action<int, bool> OnChange { get; set; }

	private class InvincibleByEntry
	{
		public bool IsInvincible;
		public float Timer;
	}
}
