/*
 * Drives one player character that switches between a Getter (human) model and a Chaser (oni)
 * model. It runs a StateBehaviourControllerChasePlayer state machine and turns its state changes,
 * weapon hits and incoming skill, item and ability notifications into public events, visual
 * effects and voice or sound cues. Setup must run right after construction: until then
 * StateBehaviour is null, so even the Logger setter would throw. Setup builds and registers every
 * state, hooks the weapon and animation events, and finishes by activating the Getter model. Each
 * frame, Update first flushes the hit flags raised by the weapon callbacks, then advances the
 * state machine and reports its output through Parameter.events. ChangeHito and ChangeOni swap the
 * active model and reset the item, key power, weapon collider and pending request; Dispose unhooks
 * the handlers attached to StateBehaviour and releases it and the models.
 */
using System;
using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.Scripting;
using Cinemachine;

/// <summary>
/// Plain C# class rather than a component. Most of its public void methods are notifications
/// received through IChasePlayerStateObserver, and each one forwards to the state machine, the
/// effect object or the audio interface.
/// </summary>
public class ChasePlayer : IChasePlayerStateObserver, IDisposable
{
	/// <summary>
	/// Set only by ChangeHito and ChangeOni to the model of the current role. It is null until
	/// Setup calls ChangeHito, and ResetState, PlayEmote and the animator lookups all dereference
	/// it.
	/// </summary>
	public GameObject ActiveModel { get; protected set; }

	/// <summary>
	/// The model of the role that is not active: the Chaser model while the Getter is active, and
	/// the reverse.
	/// </summary>
	public GameObject DeactiveModel { get; protected set; }

	/// <summary>
	/// Picks the pet object from m_currentRole, which is assigned last in ChangeHito/ChangeOni. Any
	/// role value other than Chaser or Getter yields null.
	/// </summary>
	public GameObject ActivePetModel
	{
		get
		{
			switch (m_currentRole)
			{
			case GameConstants.Role.Chaser:
				return m_model.OniPet;
			case GameConstants.Role.Getter:
				return m_model.HitoPet;
			default:
				return null;
			}
		}
	}

	/// <summary>
	/// Both role models are always reachable through these properties, whichever one is active.
	/// </summary>
	public GameObject OniModel => m_model.OniModel;

	public GameObject HumanModel => m_model.HitoModel;

	public CharacterModels CharacterModels => m_model;

	public StateBehaviourControllerChasePlayer StateBehaviour { get; protected set; }

	/// <summary>
	/// Backing delegate for HitPlayerFunc. The explicit accessors below only combine or remove
	/// delegates on it. When several handlers are attached, the bool that HitPlayerCallback sees is
	/// the return value of the last one invoked.
	/// </summary>
	private event Func<BattlePlayerUnit, bool> m_HitPlayerFunc;

	/// <summary>
	/// Subscribers judge whether a weapon contact with a player counts. Returning true sets
	/// m_SetAttackIdPlayer, and the next Update tells the weapon the hit is over.
	/// </summary>
	public event Func<BattlePlayerUnit, bool> HitPlayerFunc
	{
		add
		{
			m_HitPlayerFunc = (Func<BattlePlayerUnit, bool>)Delegate.Combine(m_HitPlayerFunc, value);
		}
		remove
		{
			m_HitPlayerFunc = (Func<BattlePlayerUnit, bool>)Delegate.Remove(m_HitPlayerFunc, value);
		}
	}

	/// <summary>
	/// Same pattern as the player hit, for shutters; a true result sets m_SetAttackIdShutter.
	/// </summary>
	private event Func<ISwitchedShutter, bool> m_HitShutterFunc;

	public event Func<ISwitchedShutter, bool> HitShutterFunc
	{
		add
		{
			m_HitShutterFunc = (Func<ISwitchedShutter, bool>)Delegate.Combine(m_HitShutterFunc, value);
		}
		remove
		{
			m_HitShutterFunc = (Func<ISwitchedShutter, bool>)Delegate.Remove(m_HitShutterFunc, value);
		}
	}

	/// <summary>
	/// Same pattern for breakable objects; a true result sets m_SetAttackIdBreakableObject.
	/// </summary>
	private event Func<IBreakableObject, bool> m_HitBreakableObjectFunc;

	public event Func<IBreakableObject, bool> HitBreakableObjectFunc
	{
		add
		{
			m_HitBreakableObjectFunc = (Func<IBreakableObject, bool>)Delegate.Combine(m_HitBreakableObjectFunc, value);
		}
		remove
		{
			m_HitBreakableObjectFunc = (Func<IBreakableObject, bool>)Delegate.Remove(m_HitBreakableObjectFunc, value);
		}
	}

	/// <summary>
	/// Raised only by UpdatePos, through CallbackUtil.InvokeSafety.
	/// </summary>
	public event Action OnUpdatePos;

	/// <summary>
	/// OnChangeState raises this when the state machine enters the jump state, and raises OnEndJump
	/// when it leaves it.
	/// </summary>
	public event Action OnBeginJump;

	public event Action OnEndJump;

	/// <summary>
	/// OnChangeState raises the big-jump pair on entering and leaving the big-jump state. The high
	/// jump has no matching events.
	/// </summary>
	public event Action OnBeginBigJump;

	public event Action OnEndBigJump;

	/// <summary>
	/// Raised by OnWarp when respawn is false; a respawn raises OnSpawn instead.
	/// </summary>
	public event Action OnWarpPosition;

	/// <summary>
	/// OnChangeState raises the sliding pair on entering and leaving the sliding state.
	/// </summary>
	public event Action OnBeginSliding;

	public event Action OnEndSliding;

	/// <summary>
	/// OnChangeState raises this when any of the five attack states is left, not when one is
	/// entered, so handlers run after the attack motion.
	/// </summary>
	public event Action OnAttack;

	/// <summary>
	/// OnChangeState raises the charge pair on entering and leaving the key-power charge state.
	/// </summary>
	public event Action OnBeginCharge;

	public event Action OnEndCharge;

	/// <summary>
	/// Raised by SkillActivated with the skill data, before that skill's effects and voice are
	/// played.
	/// </summary>
	public event Action<SkillDataParam> OnTriggerSkill;

	/// <summary>
	/// Raised when the dash state key is entered or left. That key uses the same behaviour class as
	/// idle.
	/// </summary>
	public event Action OnBeginDash;

	public event Action OnEndDash;

	/// <summary>
	/// Raised by the CurrentRole setter, which runs last in ChangeHito and ChangeOni, so handlers
	/// already see the new ActiveModel.
	/// </summary>
	public event Action<GameConstants.Role> OnChangeRole;

	/// <summary>
	/// Raised by OnPlayerDown with its self flag; the remain count is not passed on.
	/// </summary>
	public event Action<bool> OnDown;

	public event Action OnSpawn;

	/// <summary>
	/// Raised only by RequestReady; the state machine is not touched.
	/// </summary>
	public event Action OnReadyBattle;

	// コンストラクタ
	public ChasePlayer( IBattlePlayerUnit unit )
	{
		// Only the unit is stored here. It is later handed to damage points in ModelSetup and
		// supplies the NamePlate used for stun and curse effects.
		m_Unit = unit;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup(int idChara, IBattlePlayerUnitUseCase events, IChasePlayerEffect effect, CharacterModels models, PlayerCharaItem item)
	{
		// A new controller is built on each Setup call. Everything below, including the Logger
		// setter, depends on this instance.
		StateBehaviour = new StateBehaviourControllerChasePlayer();

		// モデルを記憶
		m_model = models;
		m_item = item;
		// A single owner object is shared by every pet under both pet models, so the pets resolve
		// their owner through this player.
		petOwner = new ChasePetOwner(this);

		//Request変更通知
		StateBehaviour.Request.setReequestEvent += onSetRequestCallback;

		// ペット設定
		if(m_model.HitoPet != null)
		{
			// Every CharacterPet under the Getter pet object gets the shared owner, including pets
			// nested deeper in the hierarchy.
			CharacterPet[] pets = m_model.HitoPet.GetComponentsInChildren<CharacterPet>();
			if(pets != null && pets.Length > 0)
			{
				foreach( var pet in pets )
				{
					pet.Owner = petOwner;
				}
			}
		}
		// The Chaser pet object gets the same treatment, so pets follow the player whichever role
		// is active.
		if(m_model.OniPet != null)
		{
			CharacterPet[] pets = m_model.OniPet.GetComponentsInChildren<CharacterPet>();
			if(pets != null && pets.Length > 0)
			{
				foreach(var pet in pets)
				{
					pet.Owner = petOwner;
				}
			}
		}

		// パラメータ入力
		StateBehaviour.Parameter.idChara = idChara;
		// This must come before any state is used, because states read Parameter.events. It also
		// subscribes SyncStateChange for remote state syncs.
		SetNewEvents(events);
		StateBehaviour.Parameter.effect = effect;

		// ステート追加
		StateBehaviour.AddStateBehaviour<PlayerCharaStateIdle>(PlayerCharaStateKey.STATE_HASH_IDLE);
		// The dash key reuses the idle behaviour class. Only the key differs, which is what lets
		// OnChangeState raise the dash events separately from idle.
		StateBehaviour.AddStateBehaviour<PlayerCharaStateIdle>(PlayerCharaStateKey.STATE_HASH_DASH);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateStart>(PlayerCharaStateKey.STATE_HASH_START);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateMoveAttack1>(PlayerCharaStateKey.STATE_HASH_MOVEATTACK1);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateMoveAttack2>(PlayerCharaStateKey.STATE_HASH_MOVEATTACK2);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateStandAttack1>(PlayerCharaStateKey.STATE_HASH_STANDATTACK1);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateStandAttack2>(PlayerCharaStateKey.STATE_HASH_STANDATTACK2);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateJump>(PlayerCharaStateKey.STATE_HASH_JUMP);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateBigJump>(PlayerCharaStateKey.STATE_HASH_BIGJUMP);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateHiJump>(PlayerCharaStateKey.STATE_HASH_HIJUMP);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateJumpAttack>(PlayerCharaStateKey.STATE_HASH_JUMPATTACK);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateSliding>(PlayerCharaStateKey.STATE_HASH_SLIDING);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateDown>(PlayerCharaStateKey.STATE_HASH_DOWN);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateStun>(PlayerCharaStateKey.STATE_HASH_STUN);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkill003Idle>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003IDLE);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkill003Jump>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP);
		StateBehaviour.AddStateBehaviour<PlayerCharaKeypowerCharge>(PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkill002>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL002);

		// Character ids 7, 9, 11 and 12 get the movable variant of the unique-skill state, and
		// every other id gets the standard one under the same key.
		switch(idChara)
		{
			case 7:
			case 12:
			case 11:
			case 9:
				StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkillCharacterMovable>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL);
				break;
			default:
				StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkill>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL);
				break;
		}

		// 006はキャラにより動きが違うため
		if( idChara == 13 )
			StateBehaviour.AddStateBehaviour<PlayerCharaStateChargingUniqueSkillCharacterMovable>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START);
		else
			StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkill006Start>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START);

		// Every character shares one behaviour for the fire phase; only the start phase differs,
		// for id 13.
		StateBehaviour.AddStateBehaviour<PlayerCharaStateUniqueSkill006Fire>(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006FIRE);

		// Both emote keys share one behaviour class, and both loop keys share another;
		// SyncStateChange treats all four keys as emotes.
		StateBehaviour.AddStateBehaviour<PlayerCharaStateEmote>(PlayerCharaStateKey.STATE_HASH_EMOTE1);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateEmote>(PlayerCharaStateKey.STATE_HASH_EMOTE2);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateEmoteLoop>(PlayerCharaStateKey.STATE_HASH_EMOTE1_LOOP);
		StateBehaviour.AddStateBehaviour<PlayerCharaStateEmoteLoop>(PlayerCharaStateKey.STATE_HASH_EMOTE2_LOOP);

		// 動きの状態通知を受け取る
		StateBehaviour.OnChangeState += OnChangeState;

		// 武器を取得
		m_Weapon = m_model.OniModel.GetComponentInChildren<PlayerCharaWeapon>();
		// The weapon is looked up on the Chaser model only, so that model must contain a
		// PlayerCharaWeapon; the Getter model is never searched for one.
		m_Weapon.Init(m_model.OniModel);
		// Weapon contacts go through these callbacks, which ask the public Func events whether
		// each hit counts.
		m_Weapon.HitPlayerDelegate += HitPlayerCallback;
		m_Weapon.HitShutterDelegate += HitShutterCallback;
		m_Weapon.HitBreakableObjectDelegate += HitBreakableObjectCallback;

		// とりあえず攻撃は無効
		m_Weapon.SetColliderEnable(false);

		// States reach the weapon through Parameter instead of through this class.
		StateBehaviour.Parameter.weapon = m_Weapon;

		// アニメーターにイベント登録
		{
			// Animation events are bound on the Chaser model, the only one carrying the weapon. If
			// it has no PlayerCharaAnimEvent, attacks never toggle the collider.
			PlayerCharaAnimEvent animEvent = m_model.OniModel.GetComponentInChildren<PlayerCharaAnimEvent>();
			if(animEvent != null)
			{
				animEvent.attackColliderEvent += ( PlayerCharaAnimEvent.Status _status ) =>
				{
					// A Start status enables the hit collider; any other status disables it, so
					// the collider is live only during the window the animation marks.
					m_Weapon.SetColliderEnable(_status == PlayerCharaAnimEvent.Status.Start);
					return;
				};

				animEvent.attackEffect += ( string _name ) =>
				{
					// The effect component is searched each time the event fires, and the effect
					// name comes straight from the animation event.
					ChasePlayerAttackEffect attackEffect = m_model.OniModel.GetComponentInChildren<ChasePlayerAttackEffect>();
					if(attackEffect != null)
					{
						attackEffect.PlayEffect(_name);
					}
					return;
				};
			}
		}

		// モデルをセットアップ
		ModelSetup(m_model.HitoModel);                                                                                                   
		// ModelSetup dereferences each model's PlayerCharaAnimEvent without a check, so both
		// models must carry one.
		ModelSetup(m_model.OniModel);

		// モデル以外の各影響下設定
		{
			// エフェクトのスポーン位置
			m_weaponEffectAttachPoint = Array.Find<Transform>(m_model.OniModel.gameObject.GetComponentsInChildren<Transform>(true), (_item) =>
			{ return _item.name.CompareTo("EffectPos") == 0; });

			// アイテムのスポーン位置
			m_ItemAttachPoint = Array.Find<Transform>(m_model.HitoModel.gameObject.GetComponentsInChildren<Transform>(true), (_item) =>
			{ return _item.name.CompareTo("GameItem") == 0; });
		}

		// ActiveModel is still null here, so the already-active check in ChangeHito does not
		// return early. This call must come after m_ItemAttachPoint is found, because UpdateItem
		// uses it.
		ChangeHito( true );
	}

	/// <summary>
	/// モデル設定
	/// </summary>
	private void ModelSetup(GameObject obj)
	{
		// ダメージポイントが登録されているか確認
		PlayerCharaDamagePoint damage = obj.GetComponentInChildren<PlayerCharaDamagePoint>();
		// Damage points are optional on a model; when present they are bound to the unit passed to
		// the constructor.
		if(damage != null)
		{
			// user設定
			damage.Init(m_Unit);
		}

		// アニメーションイベントが登録されているかどうか？
		PlayerCharaAnimEvent anim = obj.GetComponentInChildren<PlayerCharaAnimEvent>();
		// The skill event of both models goes to OnSkillActivate, so a skill animation on either
		// role can forward the pending activation id.
		anim.skillEvent += OnSkillActivate;
	}

	public void SetNewEvents(IBattlePlayerUnitUseCase events)
	{
		// Removing the handler before adding it keeps a single subscription when the same events
		// object is passed again.
		events.SyncStateChange -= SyncStateChange;
		StateBehaviour.Parameter.events = events;
		events.SyncStateChange += SyncStateChange;
	}

	/// <summary>
	/// Applies a state received from sync. Emote hashes are handled apart from all other states,
	/// which are forced into the state machine together with their sequence number.
	/// </summary>
	private void SyncStateChange(int hash, int emote, int seq )
	{
		if( hash == PlayerCharaStateKey.STATE_HASH_EMOTE1 || hash == PlayerCharaStateKey.STATE_HASH_EMOTE2 || hash == PlayerCharaStateKey.STATE_HASH_EMOTE1_LOOP || hash == PlayerCharaStateKey.STATE_HASH_EMOTE2_LOOP )
		{
			// エモートの場合は特別扱い
			if(emoteSeq != seq)
			{
				// Emotes are deduplicated by sequence number. If seq 5 arrives twice, only the
				// first plays. emoteSeq starts at 0, so a first synced emote carrying seq 0 is
				// also skipped.
				emoteSeq = seq;
				Logger?.Log("SyncStateChange emote");
				playEmote(emote, seq);
			}

			return;
		}

		StateBehaviour.ForceChangeState(hash, seq);
	}

	// Getter側を有効にする
	public void ChangeHito(bool resetState)
	{
		// Returns when the Getter model is already active, so a repeated call does not reset the
		// animator, the item or the request.
		if (ActiveModel == m_model.HitoModel)
		{
            Logger?.Log("already changed hito");
            return;
		}
		Logger?.Log("changed hito");

		// 盗賊
		CharacterModelsSupport.Activate(m_model, GameConstants.Role.Getter, !resetState);
		// The Getter renderer is switched back on here because MetamorphKeyPower may have hidden
		// it.
		m_model.SetHitoRendererEnabled(true);

		// ActiveModel still points at the outgoing model at this point, so its animation events
		// are the ones cleared.
		ClearEvent();
		ActiveModel = m_model.HitoModel;
		DeactiveModel = m_model.OniModel;

		// アニメーター設定
		Animator animator = ActiveModel.GetComponentInChildren<Animator>();
		// With resetState false, the animator keeps its current triggers and state, and Activate
		// receives true.
		if (resetState)
		{
			ResetAnimator(animator);
		}

		// 動きに反映
		StateBehaviour.SetTargetAnimator(animator);
		// Parameter.role must be set before UpdateItem, which decides from it whether to attach
		// the held item.
		StateBehaviour.Parameter.role = GameConstants.Role.Getter;

		// 鍵の力切り替え
		m_item.SetMetamorphKeyPower(null);
		// Switching role always ends key-power metamorphosis; both the item link and the local
		// flag are cleared.
		m_MetamorphKeyPower = false;

		// 当たり判定無効
		m_Weapon.SetColliderEnable(false);

		// ダメージポイント取得
		m_ActiveDamagePoint = ActiveModel.GetComponentInChildren<PlayerCharaDamagePoint>();

		// Leaving the Chaser role stops its effect; ChangeOni starts it.
		StateBehaviour.Parameter.effect?.StopOniEffect();

		// アイテム確認
		UpdateItem();

		// request クリア
		StateBehaviour.Request.ClearRequest();

		// Assigned last so OnChangeRole handlers see the fully switched model, animator and item.
		CurrentRole = GameConstants.Role.Getter;
	}

	// Chaser側を有効にする
	public void ChangeOni(bool resetState)
	{
		// Mirror of ChangeHito. It returns when the Chaser model is already active.
		if (ActiveModel == m_model.OniModel)
		{
            Logger?.Log("already changed oni");
            return;
		}
        Logger?.Log("changed oni");

		// 鬼
		CharacterModelsSupport.Activate(m_model, GameConstants.Role.Chaser, !resetState);
		m_model.SetOniRendererEnabled(true);

		// Clears the animation events of the outgoing Getter model, before ActiveModel is
		// reassigned.
		ClearEvent();
		ActiveModel = m_model.OniModel;
		DeactiveModel = m_model.HitoModel;

		// アニメーター設定
		Animator animator = ActiveModel.GetComponentInChildren<Animator>();
		if (resetState)
		{
			ResetAnimator(animator);
		}

		// 動きに反映
		StateBehaviour.SetTargetAnimator(animator);
		// With the role set to Chaser, UpdateItem below detaches the held item, while m_ItemId is
		// kept.
		StateBehaviour.Parameter.role = GameConstants.Role.Chaser;

		// 鍵の力切り替え
		m_item.SetMetamorphKeyPower(null);
		m_MetamorphKeyPower = false;

		// 当たり判定無効
		m_Weapon.SetColliderEnable(false);

		// ダメージポイント取得
		m_ActiveDamagePoint = ActiveModel.GetComponentInChildren<PlayerCharaDamagePoint>();

		// Starts the Chaser effect that ChangeHito stops.
		StateBehaviour.Parameter.effect?.StartOniEffect();

		// アイテム確認
		UpdateItem();

		// request クリア
		StateBehaviour.Request.ClearRequest();

		// Raises OnChangeRole after the switch is complete.
		CurrentRole = GameConstants.Role.Chaser;
	}

	public void MetamorphKeyPower(bool isMetamorph, bool isOnlyMetamorphKeyPower)
	{
		// When on, the key power is attached to the Getter model's transform; when off, it is
		// detached with null.
		m_item.SetMetamorphKeyPower(isMetamorph ? m_model.HitoModel.gameObject.transform : null);
		if (isOnlyMetamorphKeyPower)
		{
			// Only when isOnlyMetamorphKeyPower is true, the Getter renderer is hidden while
			// metamorphosed and shown again when turned off.
			m_model.SetHitoRendererEnabled(isMetamorph ? false : true);
		}
		// While this flag is set, RequestStun, CursedSadako and ActivateUniqueSkill003 ignore
		// incoming effects.
		m_MetamorphKeyPower = isMetamorph;
	}

	public bool IsMetamorphKeyPower
	{
		get { return m_MetamorphKeyPower; }
	}

	private void ClearEvent()
	{
		// ActiveModel is null on the first role switch from Setup, so there is nothing to clear
		// then.
		if (ActiveModel != null)
		{
			PlayerCharaAnimEvent animEvent = ActiveModel.GetComponentInChildren<PlayerCharaAnimEvent>();
			if (animEvent != null)
			{
				animEvent.ClearEvent();
			}
		}
	}

	// 各状態をクリアする
	private void ResetAnimator(Animator animator)
	{
		Logger?.Log("ResetAnimator");

		// Every trigger parameter is reset so a trigger set before the switch cannot fire on the
		// newly active model.
		foreach (var p in animator.parameters)
		{
			if (p.type == AnimatorControllerParameterType.Trigger)
			{
				animator.ResetTrigger(p.nameHash);
			}
		}

		// 走る強さを 0 にする
		animator.SetFloat("Run", 0.0f);

		// The animator controller must contain a state named Idle.
		animator.Play("Idle");
	}

	// プレイヤーヒットコールバック
	private void HitPlayerCallback(object obj)
	{
		// Without a subscriber the hit is ignored, and no hit-end flag is set.
		if(m_HitPlayerFunc != null)
		{
			// The direct cast throws if the weapon reports anything other than a BattlePlayerUnit.
			BattlePlayerUnit player = (BattlePlayerUnit)obj;

			// 相手にダメージを与えるリクエストを送る
			if(m_HitPlayerFunc(player))
			{
				// The hit end is not reported here; Update reports it to the weapon on its next
				// run.
				m_SetAttackIdPlayer = true;
			}
		}
	}

	// シャッターヒットコールバック
	private void HitShutterCallback(ISwitchedShutter shutter)
	{
		if(m_HitShutterFunc != null)
		{
			// シャッターに攻撃リクエストを送る
			if(m_HitShutterFunc(shutter))
			{
				// Deferred to Update in the same way as the player hit.
				m_SetAttackIdShutter = true;
			}
		}
	}

	// 壊せる障害物ヒットコールバック
	private void HitBreakableObjectCallback(IBreakableObject iBO)
	{
		if(m_HitBreakableObjectFunc != null)
		{
			// 壊せる障害物に攻撃リクエストを送る
			if(m_HitBreakableObjectFunc(iBO))
			{
				// Deferred to Update in the same way as the player hit.
				m_SetAttackIdBreakableObject = true;
			}
		}
	}

	// 更新
	public void Update( float deltaTime )
	{
		// 攻撃側処理
		if(m_SetAttackIdPlayer)
		{
			// Hit ends are flushed before the state update, so a hit reported between frames is
			// closed out exactly once.
			m_Weapon.SetHitEndPlayer();
			m_SetAttackIdPlayer = false;
		}

		if(m_SetAttackIdShutter)
		{
			m_Weapon.SetHitEndShutter();
			m_SetAttackIdShutter = false;
		}

		if(m_SetAttackIdBreakableObject)
		{
			m_Weapon.SetHitEndBreakableObject();
			m_SetAttackIdBreakableObject = false;
		}

		// Advances the current state. Its Output then feeds the damage point and the result sent
		// to Parameter.events.
		StateBehaviour.Update(deltaTime);
		// m_ActiveDamagePoint comes from the active model in ChangeHito/ChangeOni, so Update must
		// not run before Setup. The sliding output can turn obstacle hits off on that damage
		// point.
		m_ActiveDamagePoint.SetObstacleDisable(StateBehaviour.Output.slidingObstacleDisable);

		// 入力の状態に反映
		StateBehaviour.Parameter.events.SetUpdateResult(StateBehaviour.Output.animationState, StateBehaviour.SequenceNo, lastPlayEmoteId, StateBehaviour.Output.velocity, StateBehaviour.Output.rotation, StateBehaviour.Output.runParameter, StateBehaviour.Output.collosionHeightRate,StateBehaviour.Output.isPhysicsInvalid);
	}

	public void UpdatePos()
	{
		CallbackUtil.InvokeSafety(OnUpdatePos);
	}

	// スライディングに遷移するリクエスト
	public void RequestNormalSliding()
	{
		// This and the following Request methods only queue a request type for the state machine.
		// onSetRequestCallback is hooked to the request object's set-request event.
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.NormalSliding);
	}

	// Normalジャンプに遷移するリクエスト
	public void RequestNormalJump()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.NormalJump);
	}

	// Bigジャンプに遷移するリクエスト
	public void RequestBigJump()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.BigJump);
	}

	// HiJumpに遷移するリクエスト
	public void RequestHiJump()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.HiJump);
	}

	// ダウンするリクエスト
	public void RequestDown()
	{
		Logger?.Log("RequestDown");
		// A down request also zeroes the shared wall-move timer, as the start and select requests
		// do.
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Down);
		StateBehaviour.ShareData.wallMoveTimer = 0.0f;
	}

	// 気絶リクエスト
	public void RequestStun(float time)
	{
		// Stun is ignored entirely while key-power metamorphosis is active.
		if (m_MetamorphKeyPower) { return; }

		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Stun);
		// stunTime is written even though the result of SetRequest is not checked here.
		StateBehaviour.Request.stunTime = time;
	}

	// スタートモーションに入る
	public void RequestStart()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Start);
		StateBehaviour.ShareData.wallMoveTimer = 0.0f;
	}

	// 待機モーションに遷移するリクエスト
	public void RequestReady()
	{
		// Only raises OnReadyBattle; no state request is queued.
		CallbackUtil.InvokeSafety(OnReadyBattle);
	}

	// ゲームスタート時ボイス
	public void RequestGo()
	{
		// The label prefix follows Parameter.role: Getter plays an H_ label, any other role an O_
		// label.
		StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, StateBehaviour.Parameter.role == GameConstants.Role.Getter ? "H_START2" : "O_START2", IChasePlayerAudio.Priority.High);
	}

	// 今のモードのスタートボイス再生
	public void RequestRoleGo()
	{
		StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, StateBehaviour.Parameter.role == GameConstants.Role.Getter ? "H_CHANGE1" : "O_CHANGE1", IChasePlayerAudio.Priority.High);
	}

	// 選択に必要なモーションに遷移するリクエスト
	public void RequestSelect()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Select);
		StateBehaviour.ShareData.wallMoveTimer = 0.0f;
	}

	// プレイヤー非表示に遷移
	public void RequestDisap()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Disap);
	}

	// ハイタッチに遷移
	public void RequestYay()
	{
		StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Yay);
	}

	// 内部状態の初期化
	public void ResetState()
	{
		// Clears the active model's animation events and resets its animator; role, request and
		// item are left as they are.
		ClearEvent();
		Animator animator = ActiveModel.GetComponentInChildren<Animator>();
		ResetAnimator(animator);
	}

	// スピードシューズの取得
	public void GetSpeedShoesEffect(float a, float after)
	{
		// Only the after rate reaches the effect and m_SpeedShoesRate; the pickup sound plays only
		// when shoes are gained.
		StateBehaviour.Parameter.effect?.GetSpeedShoesEffect(after);
		SpeedShoesEffect(after);

		StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_ITEM1");
	}

	// スピードシューズの喪失
	public void LoseSpeedShoesEffect(float a, float after)
	{
		StateBehaviour.Parameter.effect?.LoseSpeedShoesEffect(after);
		SpeedShoesEffect(after);
	}

	// スピードシューズのワープ演出ON/OFF
	private void SpeedShoesEffect(float rate)
	{
		m_SpeedShoesRate = rate;
	}

	// ワープ処理
	public void OnWarp(bool respawn)
	{
		// True raises OnSpawn and false raises OnWarpPosition, never both.
		if(respawn)
		{
			CallbackUtil.InvokeSafety(OnSpawn);
		}
		else
		{
			CallbackUtil.InvokeSafety(OnWarpPosition);
		}
	}

	public void CheckPointGet()
	{
	}

	public void DemoAction(CutSceneSignalPlayerMarker.TargetFlag flag, string eventName)
	{
		// Nothing happens unless the Voice flag is set. The character type for the voice follows
		// the current role.
		if (flag.HasFlag(CutSceneSignalPlayerMarker.TargetFlag.Voice))
		{
			UJKAudio.CharaType charaType = (StateBehaviour.Parameter.role == GameConstants.Role.Getter)
					? UJKAudio.CharaType.Hito : UJKAudio.CharaType.Oni;

			switch (eventName)
			{
				case "GateOpen":
					break;
				case "Start":
					StateBehaviour.Parameter.events.GetAudio()?.PlayDemoVox(charaType, "START1", IChasePlayerAudio.Priority.Normal);
					break;
				case "Change":
					StateBehaviour.Parameter.events.GetAudio()?.PlayDemoVox(charaType, "CHANGE1", IChasePlayerAudio.Priority.Normal);
					break;
				case "Win":
					// Win and Lose always use fixed labels, whatever the current role; Draw and
					// the change events use the role-based character type.
					StateBehaviour.Parameter.events.GetAudio()?.PlayDemoVox("H_WIN1", IChasePlayerAudio.Priority.Normal);
					break;
				case "Lose":
					StateBehaviour.Parameter.events.GetAudio()?.PlayDemoVox("O_LOSE1", IChasePlayerAudio.Priority.Normal);
					break;
				case "Draw":
					StateBehaviour.Parameter.events.GetAudio()?.PlayDemoVox(charaType, "DRAW1", IChasePlayerAudio.Priority.Normal);
					break;
				case "RoleChangeHito":
				case "RoleChangeOni":
					StateBehaviour.Parameter.events.GetAudio()?.PlayDemoVox(charaType, "CHANGE1", IChasePlayerAudio.Priority.Normal);
					break;
				default:
					// GateOpen is deliberately silent; any other unlisted name only logs a
					// warning.
					Debug.LogWarning("unknow event name " + eventName);
					break;
			}
		}
	}

	// スキル
	public void SkillGaugeUsed(int activateId, SkillDataParam skillData, int skillLevel)
	{
		Debug.Log(string.Format("{0} SkillGaugeUsed aId:{1} {2}", GetType(), activateId, skillData.name));
		// Without a skill use case nothing happens, not even the effects below.
		if(StateBehaviour.Parameter.events.PlayerSkill == null)
		{
			return;
		}

		// Immediate skills are activated at once, and the return skips the per-skill effects in
		// the switch below.
		if(skillData.IsActivateImmediate())
		{
			StateBehaviour.Parameter.events.PlayerSkill?.Activate(activateId);
			return;
		}
		else
		{
			// Deferred skills wait in the Skill state. The skill data and activation id are stored
			// only if the request is accepted; OnSkillActivate later sends that id when the
			// animation fires its skill event.
			if(StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Skill))
			{
				StateBehaviour.Request.skill = skillData;
				StateBehaviour.Request.skillActivateId = activateId;
			}
		}

		// These effects play even when SetRequest refused the Skill request.
		switch(skillData.SkillType)
		{
			case GameConstants.SkillType.KurehaIssen:
				{
					StateBehaviour.Parameter.effect?.Start006WaitEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;

			case GameConstants.SkillType.EquipGhosts:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;

			case GameConstants.SkillType.ReturnBase:
				{
					//暗転エフェクト再生
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_WARP1");
					StateBehaviour.Parameter.effect?.StartTeleportEffect();
				}
				break;

			case GameConstants.SkillType.KururuAmoreOverdose:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_008_SKILL1");
					StateBehaviour.Parameter.effect?.Start008ActivateEffect();
				}
				break;

			case GameConstants.SkillType.MirokuThunderbolt:
				{
					StateBehaviour.Parameter.effect?.Start009ActivateEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_009_SKILL1");
				}
				break;

			case GameConstants.SkillType.JoukaSlash:
				{
					// True picks a new random voice letter; SkillActivated later plays the
					// matching second line.
					string voxLabel = CreateJoukaSkillVoxLabel(true);
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, voxLabel, IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.Camouflage:
			case GameConstants.SkillType.ChiamoHeavenWings:
				break;
		}
	}

	public void UseItem(int activateId, int itemID)
	{
		Debug.Log(string.Format("{0} SkillGaugeUsed aId:{1} itemID {2}", GetType(), activateId, itemID));
		if(StateBehaviour.Parameter.events.PlayerItem == null)
		{
			return;
		}
		// itemID is only logged; activation goes by activateId alone.
		StateBehaviour.Parameter.events.PlayerItem?.Activate(activateId);
	}

	public void PlayItemEffect(int itemID)
	{
		// The int id is cast straight to the enum; ids with no matching case reach default and log
		// an error.
		ChaseGame.GameConstants.ItemType itemType = (ChaseGame.GameConstants.ItemType)itemID;
		IChasePlayerAudio audio = StateBehaviour.Parameter.events.GetAudio();
		switch(itemType)
		{

			case GameConstants.ItemType.DashDrink:
				{
					audio.PlayVox(false, "H_USE_DASH", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.ItemType.SpeedupShoes:
				{
					audio.PlayVox(false, "H_USE_SPEED", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.ItemType.KeyPowerBox:
				{
					audio.PlayVox(false, "H_USE_KEY", IChasePlayerAudio.Priority.Normal);
				}
				break;

			case GameConstants.ItemType.HiJumpFeather:
				{
					audio.PlayVox(false, "H_USE_JUMP", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.ItemType.SmokeGenerator:
				{

					audio.PlayVox(false, "H_USE_SMOKE", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.ItemType.PortableWall:
				{
					audio.PlayVox(false, "H_USE_WALL", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.ItemType.StealthPoncho:
				{
					audio.PlayVox(false, "H_USE_STEALTH", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.ItemType.MagicalStick:
				{
					audio.PlayVox(false, "H_USE_CHANGE", IChasePlayerAudio.Priority.Normal);
				}
				break;
			// PoisonBottle is a known item with no voice.
			case GameConstants.ItemType.PoisonBottle:
				break;
			default:
				UnityEngine.Debug.LogError(string.Format("対応していないアイテムID:{0}", itemID));
				break;
		}

	}

	/// <summary>スキルボタンのアニメーションイベントから発火する関数</summary>
	private void OnSkillActivate()
	{
		//サーバーに条件化確認を投げる
		Debug.Log(string.Format("{0} OnSkillActivate aId:{1}", GetType(), StateBehaviour.Request.skillActivateId));

		// An id of 0 means nothing is pending.
		if( StateBehaviour.Request.skillActivateId != 0 )
		{
			// サーバー側に発動条件チェック依頼
			StateBehaviour.Parameter.events.PlayerSkill?.Activate(StateBehaviour.Request.skillActivateId);
			// Cleared after forwarding, so a second skill event from the same animation does not
			// activate the skill again.
			StateBehaviour.Request.skillActivateId = 0;
		}
	}

	public void SkillActivated(int activateId, SkillDataParam skillData, int skillLevel)
	{
		// 続きの処理の記録
		SkillActivation act = new SkillActivation();
		act.activateId = activateId;
		act.skillData = skillData;
		act.level = skillLevel;
		// Recorded under its activation id so SkillFinished can remove it, and so ExistsSkill can
		// tell whether another activation of the same type is still running.
		StateBehaviour.ShareData.AddSkill(activateId, act);

		// スキルが発動したので通知
		OnTriggerSkill?.Invoke(skillData);

		switch(skillData.SkillType)
		{
			case GameConstants.SkillType.Chokurei:
				StateBehaviour.Parameter.events.GetAudio().PlaySfx(false, "SFX_BTL_003_SKILL1");
				break;
			case GameConstants.SkillType.PineBomb:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;

			case GameConstants.SkillType.SpeedUp:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
					StateBehaviour.Parameter.effect?.StartBuffEffect();
				}
				break;
			case GameConstants.SkillType.ChinonAilesMaudites:
				{
					StateBehaviour.Parameter.effect?.Start002Effect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_002_SKILL1");
				}
				break;

			case GameConstants.SkillType.Enki:
				{
					StateBehaviour.Parameter.effect?.Skill005SenderEffect();
				}
				break;
			case GameConstants.SkillType.KurehaIssen:
				{
					StateBehaviour.Parameter.effect?.Stop006WaitEffect();
					StateBehaviour.Parameter.effect?.Start006FireEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP2", IChasePlayerAudio.Priority.Normal);
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_006_ATTACK1");
				}
				break;
			case GameConstants.SkillType.HiJump:
				{
					// ハイジャンプ状態に遷移
					RequestHiJump();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.DashGaugeKaifukuUp:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.OniSearch:
				{
					StateBehaviour.Parameter.effect?.SkillSearchEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.Camouflage:
				{
					StateBehaviour.Parameter.effect?.StartStealthBuffEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.ChiamoHeavenWings:
				{
					// The wings skill reuses the big-jump state.
					RequestBigJump();
					StateBehaviour.Parameter.effect?.StartSkill010ReadyEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.ReturnBase:
				{
					StateBehaviour.Parameter.effect?.StartTeleportEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_WARP2");
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.FastStep:
				{
					StateBehaviour.Parameter.effect?.StartTeleportEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.ChargeMainSkillGauge:
				{
					StateBehaviour.Parameter.effect?.ItemDashDrink();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_ITEM1");
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.RecoveryDashGauge:
				{
					StateBehaviour.Parameter.effect?.ItemDashDrink();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_ITEM1");
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.ThrowSakuraMochi:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
				}
				break;

			case GameConstants.SkillType.TsubakiInvide:
				{
					StateBehaviour.Parameter.effect?.Start012ActivateEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_012_SKILL1");
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.MarariyaWakuwakuAlchemy:
				{
					StateBehaviour.Parameter.effect?.Start011ActivateEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_011_SKILL1");
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.KururuAmoreOverdose:
				{
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_SP1", IChasePlayerAudio.Priority.Normal);
				}
				break;
			case GameConstants.SkillType.KillerSliding:
				{
					// Killer sliding reuses the normal sliding state and adds its own effect.
					RequestNormalSliding();
					StateBehaviour.Parameter.effect?.ItemDashDrink();
					StateBehaviour.Parameter.effect?.StartKillerSlidingEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SKILL_CM1", IChasePlayerAudio.Priority.Normal);
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_SKILL4");
				}
				break;
			case GameConstants.SkillType.JoukaSlash:
				{
					// False keeps the letter chosen at the ready stage, so the fire line matches
					// it. A ready of "C" gives O_SKILL_SP1C_1, then O_SKILL_SP1C_2.
					string voxLabel = CreateJoukaSkillVoxLabel(false);
					StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, voxLabel, IChasePlayerAudio.Priority.Normal);
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_013_SKILL2");
					StateBehaviour.Parameter.effect?.Start013FireEffect();
				}
				break;
			case GameConstants.SkillType.KagikoRashoGan:
			case GameConstants.SkillType.EquipGhosts:
			case GameConstants.SkillType.WaterMelonLandMine:
				break;
		}
	}

	public void EffeectedSkillBuff(SkillDataParam skillData, bool enable)
	{
		// Only this one skill type has a buff effect here; every other type is ignored.
		if(skillData.SkillType == GameConstants.SkillType.KururuAmoreOverdose)
		{
			if(enable)
			{
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_008_SKILL2");
				StateBehaviour.Parameter.effect?.Start008StartEffect();
				StateBehaviour.Parameter.effect?.Start008LoopEffect();
				m_Unit.NamePlate?.OnEffectCursedKururuAmoreOverdose();
			}
			else
			{
				// Turning off stops only the loop effect; the start effect is not stopped.
				StateBehaviour.Parameter.effect?.Stop008LoopEffect();
				m_Unit.NamePlate?.OffEffectCursedKururuAmoreOverdose();
			}
		}
	}

	public void SkillFinished(int activateId, SkillDataParam skillData, int skillLevel, bool cancel)
	{
		// A cancelled skill stays in ShareData, so the ExistsSkill checks below still count it.
		if(!cancel)
		{
			StateBehaviour.ShareData.RemoveSkill(activateId);
		}

		switch(skillData.SkillType)
		{
			case GameConstants.SkillType.SpeedUp:
				// The buff effect stops only when no other SpeedUp activation remains. With two
				// overlapping SpeedUps, the first to finish leaves the effect on.
				if(!StateBehaviour.ShareData.ExistsSkill(GameConstants.SkillType.SpeedUp))
				{
					StateBehaviour.Parameter.effect?.StopBuffEffect();
				}
				break;
			case GameConstants.SkillType.ChinonAilesMaudites:
				if(!StateBehaviour.ShareData.ExistsSkill(GameConstants.SkillType.ChinonAilesMaudites))
				{
					StateBehaviour.Parameter.effect?.Stop002Effect();
				}
				break;
			case GameConstants.SkillType.Camouflage:
				if(!StateBehaviour.ShareData.ExistsSkill(GameConstants.SkillType.Camouflage))
				{
					StateBehaviour.Parameter.effect?.StopStealthBuffEffect();
				}
				break;
			case GameConstants.SkillType.KurehaIssen:
				// The wait effect stops unconditionally, with no ExistsSkill check.
				StateBehaviour.Parameter.effect?.Stop006WaitEffect();
				break;

			case GameConstants.SkillType.ChiamoHeavenWings:
				if(!StateBehaviour.ShareData.ExistsSkill(GameConstants.SkillType.ChiamoHeavenWings))
				{
					StateBehaviour.Parameter.effect?.StopSkill010ReadyEffect();
				}
				break;

			case GameConstants.SkillType.EquipGhosts:
				break;
		}
	}

	public void ActivateAreaEffect(ChaseGame.GameConstants.AreaEffectType type)
	{
		// Only the SpeedUp area has start and stop effects; other area types are ignored.
		if(type == GameConstants.AreaEffectType.SpeedUp)
		{
			StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_BOOST1");
			StateBehaviour.Parameter.effect?.StartBuffEffect();
		}
	}

	public void DeactivateAreaEffect(ChaseGame.GameConstants.AreaEffectType type)
	{
		if(type == GameConstants.AreaEffectType.SpeedUp)
		{
			StateBehaviour.Parameter.effect?.StopBuffEffect();
		}
	}

	// サダコカース
	public void CursedSadako(int actorEntryNumber, bool effectEnable)
	{
		// 盗賊の場合の処理
		if(effectEnable && !m_MetamorphKeyPower)
		{
			StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber = actorEntryNumber;
			StateBehaviour.Parameter.effect?.StartCursedSadakoEffect();
			StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "H_DAMAGE1", IChasePlayerAudio.Priority.Normal);
		}
		else
		{
			StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber = -1;
			StateBehaviour.Parameter.effect?.StopCursedSadakoEffect();
		}
	}

	//レベル3スキル
	public void ActivateUniqueSkill003(int actEntryNumber, bool enable)
	{
		// Same gating as CursedSadako. An enable during metamorphosis falls into the branch below.
		if(enable && !m_MetamorphKeyPower)
		{
			// 動きをかえるリクエスト
			StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber = actEntryNumber;
			StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Skill003);
		}
		else
		{
			// 動きを戻す本人なら受け取る
			if(StateBehaviour.Request.GetRequest() == ChaseGamePlayerCharaState.Request.Type.Skill003)
			{
				// Only a pending Skill003 request is cleared, so a different queued request
				// survives a disable.
				StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber = -1;
				StateBehaviour.Request.ClearRequest();
			}
		}
		// Set on every call, whichever branch ran.
		StateBehaviour.ShareData.skill003Call = true;
	}

	//アビリティ
	public void ActivateAbility(bool enable, IAbilityDataSet dataSet)
	{
		Debug.Log(string.Format("{0} effect1 trigger se {1} if {2}", GetType(), enable, dataSet.Parameter.abilityID));

		// 前提条件を満たしていない場合はスルー
		if( (dataSet.Parameter.category != GameConstants.AbilityCategory.Unique) && !checkRequirement(dataSet.Parameter.requirement, dataSet.Parameter.targetParam) )
			return;

		if(enable)
		{
			// Recorded in ShareData before effects start; the disable path removes it only after
			// the effects stop.
			StateBehaviour.ShareData.AddAbility(new AbilityActivation(dataSet.Parameter.abilityID));

			switch(dataSet.Parameter.category)
			{
				case GameConstants.AbilityCategory.Unique:
					// Categories other than Unique and Common are recorded but start no effect.
					activateUniqueAbilityEffect(dataSet.Parameter.abilityID);
					break;
				case GameConstants.AbilityCategory.Common:
					activateCommonAbilityEffect(dataSet.Parameter.targetParam, dataSet.GetEffectVal());
					break;
			}
		}
		else
		{
			switch(dataSet.Parameter.category)
			{
				case GameConstants.AbilityCategory.Unique:
					deactivateUniqueAbilityEffect(dataSet.Parameter.abilityID);
					break;
				case GameConstants.AbilityCategory.Common:
					deactivateCommonAbilityEffect(dataSet.Parameter.targetParam);
					break;
			}

			// Removed after the effects stop, which keeps the record in place while they are torn
			// down.
			StateBehaviour.ShareData.RemoveAbility(dataSet.Parameter.abilityID);
		}
	}

	private void activateUniqueAbilityEffect(int abilityId)
	{
		switch(abilityId)
		{
			// Ids 1 and 6 play the same speed-up effect and sound. Ids 5 and 12 share a name-plate
			// effect. Ids 2, 4, 7 and 11, and any unlisted id, show nothing.
			case 1:
				StateBehaviour.Parameter.effect?.AbilitySpeedUp();
				StateBehaviour.Parameter.effect?.StartBuffEffect();
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_001_ABILITY1");
				break;

			case 3:
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_003_ABILITY1");
				m_Unit.NamePlate?.OnEffectMiyomiUniqueAbility();
				break;

			case 5:
			case 12:
				m_Unit.NamePlate?.OnEffectCursedSadakoUniqueAbility();
				break;

			case 6:
				StateBehaviour.Parameter.effect?.AbilitySpeedUp();
				StateBehaviour.Parameter.effect?.StartBuffEffect();
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_001_ABILITY1");
				break;
			case 8:
				StateBehaviour.Parameter.effect?.StartKururuAbilityEffect();
				break;
			case 10:
				{
					StateBehaviour.Parameter.effect?.StartChiamoAbilityEffect();
					// The returned sound instance id is null when there is no audio. It is stored
					// so deactivateUniqueAbilityEffect can stop this sound.
					int? sfxInstanceId = StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_010_ABILITY1");
					StateBehaviour.ShareData.SetAbilitySFXInstanceId(abilityId, sfxInstanceId);
				}
				break;
			case 9:
				{
					StateBehaviour.Parameter.effect?.StartMirokuAbilityEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_009_ABILITY1");
				}
				break;
			case 2:
			case 4:
			case 7:
			case 11:
				//上記ユニークアビリティは対象ではない
				break;
		}
	}

	private void activateCommonAbilityEffect(GameConstants.AbilityEffectTargetParam target, float val)
	{
		switch(target)
		{
			case GameConstants.AbilityEffectTargetParam.BaseSpeedRate:
				// Effects play only for a positive value; a zero or negative rate stays silent.
				if(val > 0.0f)
				{
					StateBehaviour.Parameter.effect?.AbilitySpeedUp();
					StateBehaviour.Parameter.effect?.StartBuffEffect();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_BOOST1");
				}
				break;
			case GameConstants.AbilityEffectTargetParam.DashSpeedDelta:
				if(val > 0.0f)
				{
					StateBehaviour.Parameter.effect?.AbilitySpeedUp();
					StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_BOOST1");
				}
				break;
			// Played whatever the value is.
			case GameConstants.AbilityEffectTargetParam.DashGaugeRecoveryFixed:
				m_Unit.NamePlate?.OnEffectMiyomiUniqueAbility();
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_003_ABILITY1");
				break;
		}
	}

	private bool checkRequirement(GameConstants.AbilityRequirement requirement, GameConstants.AbilityEffectTargetParam targetParam)
	{
		// Returns true only when the requirement is not Always and the target is one of the six
		// listed. With Always it returns false, so ActivateAbility skips non-unique abilities
		// whose requirement is Always.
		if(requirement != GameConstants.AbilityRequirement.Always)
		{
			// 条件がある
			switch(targetParam)
			{
				case GameConstants.AbilityEffectTargetParam.BaseSpeedRate:
				case GameConstants.AbilityEffectTargetParam.DashSpeedDelta:
				case GameConstants.AbilityEffectTargetParam.DashGaugeConsumeRate:
				case GameConstants.AbilityEffectTargetParam.DashGaugeRecoveryFixed:
				case GameConstants.AbilityEffectTargetParam.DashAttackDelayRate:
				case GameConstants.AbilityEffectTargetParam.DashAttackDelayFixed:
					return true;
			}
		}
		return false;
	}

	private void deactivateUniqueAbilityEffect(int abilityId)
	{
		switch(abilityId)
		{
			case 1:
				StateBehaviour.Parameter.effect?.StopBuffEffect();
				break;
			case 3:
				break;
			case 5:
			case 12:
				m_Unit.NamePlate?.OffEffectCursedSadakoUniqueAbility();
				break;
			case 6:
				StateBehaviour.Parameter.effect?.StopBuffEffect();
				break;
			case 8:
				StateBehaviour.Parameter.effect?.StopKururuAbilityEffect();
				break;
			case 10:
				{
					// Uses the sound instance id stored on activation; with no stored id only the
					// visual effect is stopped.
					int? handle = StateBehaviour.ShareData.GetAbilitySFXInstanceId(abilityId);
					if(handle != null)
					{
						// The sound handle is stopped with a 0.5f argument.
						UJKAudio.Stop(handle.Value, 0.5f);
					}
					StateBehaviour.Parameter.effect?.StopChiamoAbilityEffect();
				}
				break;
			case 9:
				StateBehaviour.Parameter.effect?.StopMirokuAbilityEffect();
				break;

			case 2:
			case 4:
			case 7:
			case 11:
				break;
		}
	}

	private void deactivateCommonAbilityEffect(GameConstants.AbilityEffectTargetParam target)
	{
		// Only BaseSpeedRate started a buff effect that needs stopping.
		if(target == GameConstants.AbilityEffectTargetParam.BaseSpeedRate)
		{
			StateBehaviour.Parameter.effect?.StopBuffEffect();
		}
	}

	public void ActivateJumpableOnWall(bool enable)
	{
		// These ShareData values are read by the states, not by this class.
		StateBehaviour.ShareData.abilityJumpableOnWall = enable;
	}

	public void ActivateDashableInAction(bool enable)
	{
		StateBehaviour.ShareData.abilityDashableInAction = enable;
	}

	public void AddJumpPower(float val)
	{
		StateBehaviour.ShareData.addJumpPower = val;
	}

	public void SetTargetNaviAdditiveTime(float val)
	{
		// ShowTargetArrow adds this to its duration.
		m_extraTargetNaviTime = val;
	}

	public void SetKeyPower(int power)
	{
		// The integer power is divided by 10 as a float, so 25 becomes 2.5f.
		StateBehaviour.Parameter.effect?.SetKeyPower(power / 10.0f);
	}

	public void OnGetKeyPower()
	{
		StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_CHECK1");
	}

	public void KeyPowerCharging(bool enable)
	{
		// Disabling clears only a pending Charge request, and leaves any other request alone.
		if(enable)
		{
			StateBehaviour.Request.SetRequest(ChaseGamePlayerCharaState.Request.Type.Charge);
		}
		else
		{
			if(StateBehaviour.Request.GetRequest() == ChaseGamePlayerCharaState.Request.Type.Charge)
			{
				StateBehaviour.Request.ClearRequest();
			}
		}

		Logger?.Log(String.Format("KeyPowerCharging({0})", enable));
	}

	public void OnSkillGaugeMax(GameConstants.Skill[] skill)
	{
		// Only the Getter role plays a voice. O_SKILL_OK1 plays when any entry is Unique;
		// otherwise, including for an empty array, O_SKILL_OK2 plays.
		if(StateBehaviour.Parameter.role == GameConstants.Role.Getter)
		{
			if(skill.Any(s => s == GameConstants.Skill.Unique))
			{
				StateBehaviour.Parameter.events.GetAudio().PlayVox(true, "O_SKILL_OK1", IChasePlayerAudio.Priority.Normal);
			}
			else
			{
				StateBehaviour.Parameter.events.GetAudio().PlayVox(true, "O_SKILL_OK2", IChasePlayerAudio.Priority.Normal);
			}

		}
	}

	public void OnDanger(bool danger)
	{
	}

	public void OnNear(bool near)
	{
	}

	public void OnPlayerDown(bool self, int remain)
	{
		// Only the self flag is forwarded; remain is ignored.
		CallbackUtil.InvokeSafety(OnDown, self);
	}

	public void OnPlayerKill(bool self, int remain)
	{
	}

	public void SetTarget(IBattlePlayerUnit unit)
	{
		targetUnit = unit;
	}

	public void ShowTargetArrow(float sec)
	{
		if(targetUnit != null)
		{
			// The extra time from SetTargetNaviAdditiveTime lengthens the arrow: 3 seconds plus
			// 1.5 gives 4.5. With no target set, nothing is shown.
			float calcSec = sec + m_extraTargetNaviTime;
			StateBehaviour.Parameter.effect?.ShowArrow(targetUnit.GameObject.transform, PlayerCharaEffects.ArrowDisplayType.TO_ENEMY, calcSec);
		}
	}

	public void ShowArrow(Transform targetRef, PlayerCharaEffects.ArrowDisplayType type = PlayerCharaEffects.ArrowDisplayType.TO_ENEMY)
	{
		StateBehaviour.Parameter.effect?.ShowArrow(targetRef, type);
	}

	public void DisableArrow()
	{
		StateBehaviour.Parameter.effect?.DisableArrow();
	}

	public void SetItem(int idItem)
	{
		// The pickup voice plays only for a positive id that differs from the held one, and only
		// while the Getter role is active.
		if(idItem > 0 && m_ItemId != idItem && StateBehaviour.Parameter.role == GameConstants.Role.Getter)
		{
			StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "H_GET1", IChasePlayerAudio.Priority.Normal);
		}
		// The id is stored in either role, so a Chaser keeps it until ChangeHito's UpdateItem
		// attaches it again.
		m_ItemId = idItem;
		UpdateItem();
	}

	private void UpdateItem()
	{
		// Only the Getter shows the item, at the GameItem transform found in Setup; the Chaser
		// always gets id 0 and no attach point.
		if(StateBehaviour.Parameter.role == GameConstants.Role.Getter)
		{
			StateBehaviour.SetItem(m_ItemId > 0);
			m_item.SetItem(m_ItemId, m_ItemAttachPoint);
		}
		else
		{
			StateBehaviour.SetItem(false);
			m_item.SetItem(0, null);
		}
	}

	public void ActivateAbility(ChaseGame.GameConstants.AbilityType type)
	{
		// Only SpeedUp_Always has an effect; other types are ignored.
		if(type == GameConstants.AbilityType.SpeedUp_Always)
		{
			StateBehaviour.Parameter.effect?.AbilitySpeedUp();
		}
	}

	// 動きの状態変更通知
	private void OnChangeState(int previous, int current)
	{
		// イベント
		if(previous == PlayerCharaStateKey.STATE_HASH_IDLE)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_DASH)
		{
			// Exit events for the previous state are dispatched first.
			OnEndDash?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_START)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_MOVEATTACK1)
		{
			OnAttack?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_MOVEATTACK2)
		{
			OnAttack?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_STANDATTACK1)
		{
			OnAttack?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_STANDATTACK2)
		{
			OnAttack?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_JUMP)
		{
			OnEndJump?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_BIGJUMP)
		{
			OnEndBigJump?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_HIJUMP)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_JUMPATTACK)
		{
			OnAttack?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_SLIDING)
		{
			OnEndSliding?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_DOWN)
		{
			// The arrow is hidden while down and shown again on leaving the down state.
			StateBehaviour.Parameter.effect?.HideArrow(false);
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_STUN)
		{
			// Leaving stun turns off the name-plate stun mark that entering stun turned on.
			m_Unit.NamePlate?.OnEffectStun(false);
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003IDLE)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE)
		{
			OnEndCharge?.Invoke();
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL002)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL)
		{
			// なし
		}
		else if(previous == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START)
		{
			// なし
		}

		// Entry events for the new state follow the exit events. On every change, item visibility
		// is then recomputed from the new state's hash.
		if(current == PlayerCharaStateKey.STATE_HASH_IDLE)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_DASH)
		{
			OnBeginDash?.Invoke();
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_START)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_MOVEATTACK1)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_MOVEATTACK2)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_STANDATTACK1)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_STANDATTACK2)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_JUMP)
		{
			OnBeginJump?.Invoke();
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_BIGJUMP)
		{
			OnBeginBigJump?.Invoke();
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_HIJUMP)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_JUMPATTACK)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_SLIDING)
		{
			OnBeginSliding?.Invoke();
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_DOWN)
		{
			StateBehaviour.Parameter.effect?.HideArrow(true);
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_STUN)
		{
			m_Unit.NamePlate?.OnEffectStun(true);
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003IDLE)
		{
			// 前の状態が003の待機、ジャンプでない場合
			if(previous != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003IDLE && previous != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP)
			{
				// The hit voice and effects play only when coming from outside the two 003 states,
				// so moving between the 003 idle and jump states does not replay them.
				StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "H_DAMAGE1", IChasePlayerAudio.Priority.Normal);
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_003_SKILL2");
				StateBehaviour.Parameter.effect?.Skill003ReceiverEffect();
			}
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP)
		{
			// 前の状態が003の待機、ジャンプでない場合
			if(previous != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003IDLE && previous != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP)
			{
				StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "H_DAMAGE1", IChasePlayerAudio.Priority.Normal);
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_003_SKILL2");
				StateBehaviour.Parameter.effect?.Skill003ReceiverEffect();
			}
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE)
		{
			OnBeginCharge?.Invoke();
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL002)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START)
		{
			// なし
		}
		else if(current == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006FIRE)
		{
			// なし
		}

		// アイテム表示変更
		m_item.Disp = PlayerCharaStateKey.IsAnimationHashHasItem(current);
	}

	// 破棄する
	public void Dispose()
	{
		// Dispose unhooks the request and state-change handlers from StateBehaviour before
		// releasing it; a null model is tolerated.
		m_ItemAttachPoint = null;

		StateBehaviour.Request.setReequestEvent -= onSetRequestCallback;
		StateBehaviour.OnChangeState -= OnChangeState;
		StateBehaviour.Release();
		m_model?.Dispose();
	}
	/// <summary>
	/// Last voice letter chosen by CreateJoukaSkillVoxLabel, reused by the fire line.
	/// </summary>
	private string preVoxType = string.Empty;

	private CharacterModels m_model;
	private PlayerCharaItem m_item;
	/// <summary>
	/// Key-power metamorphosis flag; it is cleared on each role switch.
	/// </summary>
	private bool m_MetamorphKeyPower;
	/// <summary>
	/// Extra seconds added to each target arrow shown by ShowTargetArrow.
	/// </summary>
	private float m_extraTargetNaviTime;
	private PlayerCharaWeapon m_Weapon;
	private IBattlePlayerUnit m_Unit;
	/// <summary>
	/// Damage point of the active model, refreshed on each role switch and updated by every Update.
	/// </summary>
	private PlayerCharaDamagePoint m_ActiveDamagePoint;
	private float m_SpeedShoesRate;
	private int m_ItemId;
	/// <summary>
	/// Written only through CurrentRole so that every change raises OnChangeRole.
	/// </summary>
	private GameConstants.Role m_currentRole;
	private ChasePetOwner petOwner;
	private UnityEngine.Logger m_Logger;
	/// <summary>
	/// The setter pushes the logger into the controller, its Parameter and its Request, so it works
	/// only after Setup.
	/// </summary>
	public UnityEngine.Logger Logger
	{
		get { return m_Logger; }
		set
		{
			m_Logger = value;
			StateBehaviour.Logger = m_Logger;
			StateBehaviour.Parameter.logger = m_Logger;
			StateBehaviour.Request.Logger = m_Logger;
		}
	}

	/// <summary>
	/// Set by the hit callbacks and cleared by Update after the weapon is told that the hit has
	/// ended.
	/// </summary>
	[SerializeField]
	private bool m_SetAttackIdPlayer = false;
	[SerializeField]
	private bool m_SetAttackIdShutter = false;
	[SerializeField]
	private bool m_SetAttackIdBreakableObject = false;

	/// <summary>
	/// The GameItem transform under the Getter model, searched including inactive children; it
	/// stays null if there is no match.
	/// </summary>
	private Transform m_ItemAttachPoint;
	/// <summary>
	/// The EffectPos transform under the Chaser model, found the same way.
	/// </summary>
	private Transform m_weaponEffectAttachPoint;

	public Transform WeaponEffectAttachPoint
	{
		get { return m_weaponEffectAttachPoint; }
	}

	public GameConstants.Role CurrentRole
	{
		get { return m_currentRole; }
		private set
		{
			m_currentRole = value;
			// Raised on every assignment; ChangeHito and ChangeOni return early on a repeat
			// switch, so the role is not assigned again.
			CallbackUtil.InvokeSafety(OnChangeRole, value);
		}
	}

	/// <summary>
	/// Sequence number of the last synced emote, compared in SyncStateChange.
	/// </summary>
	private int emoteSeq = 0;

	private IBattlePlayerUnit targetUnit;

	private void onSetRequestCallback(ChaseGamePlayerCharaState.Request request, ChaseGamePlayerCharaState.Request.Type type)
	{
		// ダッシュ状態なら解除しておく
		if(StateBehaviour.Parameter.events.Dash.IsActivatingDash())
		{
			StateBehaviour.Parameter.events.Dash.DeactivateDash();
			StateBehaviour.ShareData.dashBtnEnable = true;
			StateBehaviour.ShareData.dashing = false;
		}
	}

	// プレイヤーが使用可能かチェック
	private bool checkPlayableEmote()
	{ 
		// スライディング中 空中ジャンプキー力チェック不可
		if(StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_SLIDING
			|| StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_BIGJUMP
			|| StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_HIJUMP
			|| StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_JUMP
			|| StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE)
			return false;

		// Emotes are also refused when no model is active yet.
		if(ActiveModel == null)
			return false;

		return true;
	}

	// エモート再生リクエスト
	int lastPlayEmoteId;
	/// <summary>
	/// A local emote plays without a callback; lastPlayEmoteId is then reported through
	/// SetUpdateResult in each Update.
	/// </summary>
	public void PlayEmote(int idEmote)
	{
		Logger?.Log($"PlayEmote {idEmote}");

		// プレイ可能かをチェック
		if(!checkPlayableEmote())
		{
			Logger?.Log($"エモートをキャンセル {idEmote}");

			return;
		}

		// The emote component is taken from the active model's root object, not from its children.
		PlayerCharaEmote emote = ActiveModel.GetComponent<PlayerCharaEmote>();
		emote.Logger = Logger;
		emote.PlayEmote(idEmote, null);
		lastPlayEmoteId = idEmote;
	}

	private void playEmote(int idEmote, int seq)
	{
		Logger?.Log($"PlayEmote {idEmote}");

		// プレイ可能かをチェック
		if( !checkPlayableEmote() )
		{
			Logger?.Log( $"エモートをキャンセル {idEmote}" );

			return;
		}

		PlayerCharaEmote emote = ActiveModel.GetComponent<PlayerCharaEmote>();
		emote.Logger = Logger;
		// When the emote invokes the callback, the state machine is stepped with zero time and
		// then forced to the synced sequence, so the local sequence matches the sender's.
		emote.PlayEmote( idEmote, () =>
		 {
			 StateBehaviour.Update( 0.0f );
			 StateBehaviour.ForceChangeSequence( seq );
		 } );
		lastPlayEmoteId = idEmote;
	}

	public void OnEscapeButtonEnter()
	{
		StateBehaviour.Parameter.events.GetAudio()?.PlayVox(false, "H_GOAL1", IChasePlayerAudio.Priority.Normal);
	}

	public void OnChangeEnableTeamBuff(int entryNumber, float buffRate)
	{
		// A rate of 1.0 or below stops the team buff effect, and anything above starts it: 1.2
		// starts it, 1.0 stops it.
		if(buffRate <= 1.0f)
		{
			StateBehaviour.Parameter.effect?.StopTeamBuffEffect();
		}
		else
		{
			StateBehaviour.Parameter.effect?.StartTeamBuffEffect();
		}
	}

	public void PlaySkillHitEffect(ChaseGame.GameConstants.SkillType type)
	{
		// Only these three skill types have hit feedback; others play nothing.
		switch(type)
		{
			case GameConstants.SkillType.ChiamoHeavenWings:
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_DEBUFF1");
				break;
			case GameConstants.SkillType.MarariyaWakuwakuAlchemy:
				StateBehaviour.Parameter.effect?.Start011HitEffect();
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_011_SKILL2");
				break;
			case GameConstants.SkillType.TsubakiInvide:
				StateBehaviour.Parameter.effect?.Start012HitEffect();
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_DAMAGE3");
				break;
		}
	}

	public void PlayEffectExitSkillArea(ChaseGame.GameConstants.AreaEffectType type)
	{
		// 現状エフェクトが無い
	}

	public void PlayEnterAreaEffect(ChaseGame.GameConstants.AreaEffectType type)
	{
		// Confuse plays a hit effect and sound; SpeedUp only a sound.
		switch(type)
		{
			case GameConstants.AreaEffectType.Confuse:
				StateBehaviour.Parameter.effect?.StartMoaiRingHitEffect();
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_DAMAGE4");
				break;
			case GameConstants.AreaEffectType.SpeedUp:
				StateBehaviour.Parameter.events.GetAudio()?.PlaySfx(true, "SFX_BTL_WARP1");
				break;
		}
	}

	// 会話シーン中に発生するイベント
	public void OnCustomize(bool inCustomizeOpen)
	{
		// ミュート
		StateBehaviour.Parameter.events.GetAudio()?.SetMute(inCustomizeOpen);
	}

	public void OnCloseShutter()
	{
		StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "H_SHUTTER1", IChasePlayerAudio.Priority.Normal);
	}

	public void OnDestroyShutter()
	{
		// Closing a shutter plays an H_ voice at normal priority; destroying one plays an O_ voice
		// at high priority.
		StateBehaviour.Parameter.events.GetAudio()?.PlayVox(true, "O_SHUTTER1", IChasePlayerAudio.Priority.High);
	}



	public string CreateJoukaSkillVoxLabel(bool isReady)
	{
		string type = preVoxType;
		if(isReady)
		{
			// Random.Range with integer bounds excludes the maximum, so this yields 0 to 3 and
			// picks one of A to D.
			switch(UnityEngine.Random.Range(0, 4))
			{
				case 0:
					type = "A";
					break;
				case 1:
					type = "B";
					break;
				case 2:
					type = "C";
					break;
				case 3:
					type = "D";
					break;
				default:
					type = "A";
					break;
			}
		}
		preVoxType = type;
		// A ready call that picks "B" returns O_SKILL_SP1B_1, and the following fire call returns
		// O_SKILL_SP1B_2.
		return "O_SKILL_SP1" + type + "_" + (isReady ? "1" : "2");
	}
}
