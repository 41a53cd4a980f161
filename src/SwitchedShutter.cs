/*
 * Runs a shutter gimmick with three states, Show (open), Closed and Crashed, and a damage level
 * from 0 to 2 mirrored into animator bools. Server calls change state directly. Clients get a
 * packed NetState plus a hit count through ClientApply and replay the same force methods only when
 * the state or entry number differs. Each state change fires OnStateChange with the old state, the
 * new state and the entry number of the player who closed or crashed it. Closing passes the reuse
 * base a callback that reopens the shutter, and FixedUpdate advances the base's timer.
 */
using System;
using UnityEngine;

public class SwitchedShutter : AReuseGimmick, ISwitchedShutter
{
	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private ShutterCloseShock m_CloseShock;

	private const string closeParameter = "closed";
	private const string trgCrashParameter = "trgCrash";
	private const string crashedParameter = "crashed";

	public int Id { get; set; } = int.MinValue;

	/// <summary>ダメージ段階[0-2]</summary>
	public int Damage { get { return this._damage; } }
	public IShutterCloseShock CloseShock { get { return this.m_CloseShock; } }

	/// <summary>閉じた時のプレイヤーエントリ番号</summary>
	private int _closeEntryNumber = -1;
	/// <summary>シャッターの状態</summary>
	private ISwitchedShutter.State _state;
	/// <summary>以下は誰かに乗られている処理用メンバー変数</summary>
	private bool _stayCalled;
	/// <summary>
	/// ServerStay latches _stayCalled during a physics step; updateStay copies it into _lastStay
	/// and clears it each FixedUpdate.
	/// </summary>
	private bool _lastStay;

	/// <summary>ダメージ段階</summary>
	private int _damage;
	public override AReuseGimmick.ReuseSetting Setting => AReuseGimmick.ReuseSetting.ByRoleChange;

	public System.Action<ISwitchedShutter, Collider> OnTriggerStayPlayer { get; set; }
	public System.Action<ISwitchedShutter, Collider> OnTriggerExitPlayer { get; set; }

	public System.Action<ISwitchedShutter, ISwitchedShutter.State, ISwitchedShutter.State, int> OnStateChange { get; set; }

	public ISwitchedShutter.State ShutterState
	{
		get
		{
			return this._state;
		}
		// Fires before storing, so handlers still read the old state, and it passes
		// _closeEntryNumber, which is why forceClose and forceCrash set the entry number first.
		protected set
		{
			if (this._state != value)
			{
				OnStateChange?.Invoke(this, this._state, value, this._closeEntryNumber);
			}
			this._state = value;
		}
	}

	/// <summary>
	/// Reports -1 while in Show, whatever value is stored.
	/// </summary>
	public int CloseCrashEntryNumver
	{
		get
		{
			if (this._state == ISwitchedShutter.State.Closed
				|| this._state == ISwitchedShutter.State.Crashed)
			{
				return this._closeEntryNumber;
			}
			return -1;
		}
		protected set
		{
			this._closeEntryNumber = value;
		}
	}

	public void ServerStay()
	{
		bool couldLand = true;
		// ORs in true, so the flag stays set until the next updateStay clears it.
		this._stayCalled |= couldLand;
	}

	public void ServerClose(int wakeupEntryNumber)
	{
		this.m_CloseShock.ServerWakeupeer(wakeupEntryNumber);
		this.forceClose(wakeupEntryNumber);
	}

	/// <summary>
	/// From damage 0, one hit gives 1 and returns false, and a second hit gives 2, crashes and
	/// returns true. forceBreak jumps straight to 2. At 2 nothing changes and the result is false.
	/// </summary>
	public bool ServerAddDamage(int attackEn, bool forceBreak = false)
	{
		bool crashed = false;
		if (this.Damage < 2)
		{
			int dm = forceBreak ? 2 : this.Damage + 1;
			this.updateDamage(dm);

			// 破壊テスト
			if (2 <= this.Damage)
			{
				this.forceCrash(attackEn);
				crashed = true;
			}
		}
		return crashed;
	}

	/// <summary>
	/// The hit count is applied first. Crashed0..Crashed5 become Crashed, with the entry number as
	/// the offset, so Crashed3 gives 3. Any other non-Show value is read as Closed relative to
	/// Closed0. Show gives -1, which matches what CloseCrashEntryNumver reports in Show.
	/// </summary>
	public void ClientApply(ISwitchedShutter.NetState state, int hitCount)
	{
		this.updateDamage(hitCount);

		ISwitchedShutter.State cls;
		int cen = -1;
		if (ISwitchedShutter.NetState.Show == state)
		{
			cls = ISwitchedShutter.State.Show;
		}
		else if (ISwitchedShutter.NetState.Crashed0 <= state
				&& state <= ISwitchedShutter.NetState.Crashed5)
		{
			cls = ISwitchedShutter.State.Crashed;
			cen = state - ISwitchedShutter.NetState.Crashed0;
		}
		else
		{
			cls = ISwitchedShutter.State.Closed;
			cen = state - ISwitchedShutter.NetState.Closed0;
		}

		if (this.ShutterState != cls || this.CloseCrashEntryNumver != cen)
		{
			switch (cls)
			{
				case ISwitchedShutter.State.Show:
					this.forceShow();
					break;
				case ISwitchedShutter.State.Closed:
					this.forceClose(cen);
					break;
				case ISwitchedShutter.State.Crashed:
					this.forceCrash(cen);
					break;
			}
		}
	}

	private void forceShow()
	{
		this.ShutterState = ISwitchedShutter.State.Show;
		// Reopening always resets damage to 0, clearing both crash bools.
		this.updateDamage(0);

		this.m_animator.SetBool(closeParameter, false);	// 開くアニメーション
		// Plays the Open state at once rather than waiting for the bool transition.
		this.m_animator.Play("Open");

		this.m_CloseShock.Reset();
		this.CloseCrashEntryNumver = -1;
	}

	private void forceClose(int closeEn)
	{
		// While the base reports CanUse, closing marks it used; the callback logs and reopens the
		// shutter when the base invokes it.
		if (this.CanUse)
		{
			this.Used(() =>
			{
				Debug.Log($"{this.GetType()} shutter can use");
				this.forceShow();
			});
		}

		this.CloseCrashEntryNumver = closeEn;
		this.ShutterState = ISwitchedShutter.State.Closed;
		// A freshly closed shutter starts undamaged.
		this.updateDamage(0);
		this.m_animator.SetBool(closeParameter, true);
	}

	private void forceCrash(int crashEn)
	{
		// Damage is set to 2 before the state changes, so the crashed animator bool is already
		// true when OnStateChange fires.
		this.updateDamage(2);

		this.CloseCrashEntryNumver = crashEn;
		this.ShutterState = ISwitchedShutter.State.Crashed;
		this.m_animator.SetBool(closeParameter, true);
	}

	public void RoleChange()
	{
		this.RoleChanged();
	}

	private void Awake()
	{

	}

	void OnEnable()
	{
		// Each enable resets to Show; OnStateChange fires only if the previous state differed.
		this.forceShow();
	}

	void FixedUpdate()
	{
		this.TimeUpdated(Time.fixedDeltaTime);

		this.updateStay();
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}

		OnTriggerStayPlayer?.Invoke(this, other);
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}

		// Exit events are dropped while the base reports CanUse as false.
		if (!this.CanUse)
		{
			return;
		}

		OnTriggerExitPlayer?.Invoke(this, other);
	}

	private void updateStay()
	{
		if (this._lastStay != this._stayCalled)
		{
			this._lastStay = this._stayCalled;
		}
		this._stayCalled = false;
	}

	/// <summary>ダメージ段階を更新</summary>
	private void updateDamage(int damage)
	{
		// Only increases log and play the hit sound; decreases just update the animator bools.
		if (this._damage != damage)
		{
			// デバッグ表示
			if (this._damage < damage)
			{
				Debug.Log($"Id:{this.Id} dm:{this._damage}->{damage}");
				UJKAudio.Play3DSfx("SFX_BTL_SHUTTER2", gameObject);
			}
			// アニメーション更新
			this.m_animator.SetBool(trgCrashParameter, (1 <= damage));
			this.m_animator.SetBool(crashedParameter, (2 <= damage));
			// クラスにも保存しておく
			this._damage = damage;
		}
	}

	public Transform Transform
	{
		get
		{
			return this.transform;
		}
	}
}
