/*
 * Holds the player character's Animator identifiers: trigger and parameter names with their
 * Animator.StringToHash values, full-path state hashes, and lookup tables built from them.
 * TriggerHash2Name and FullPathHash2Name turn hashes back into readable strings, returning
 * "unknown" on a miss. GetAnimePriority gives each listed state a number from 0 to 6, and
 * IsAnimationHashHasItem tests membership in a fixed set of eight states. All tables are filled
 * once during static initialization.
 */
using ChaseGame;
using System.Collections.Generic;
using UnityEngine;

public static class PlayerCharaStateKey
{
	/// <summary>
	/// String forms of the animator triggers. Each TRIGGER_HASH below is computed from its own
	/// literal, not from this constant, so a rename must change both.
	/// </summary>
	public const string TRIGGER_NAME_IDLE = "Idle";

	public const string TRIGGER_NAME_JUMP = "Jump";

	public const string TRIGGER_NAME_BIGJUMP = "BigJump";

	public const string TRIGGER_NAME_HIJUMP = "HiJump";

	public const string TRIGGER_NAME_SLIDING = "Sliding";

	public const string TRIGGER_NAME_MOVEATTACK1 = "MoveAttack1";

	public const string TRIGGER_NAME_MOVEATTACK2 = "MoveAttack2";

	public const string TRIGGER_NAME_STANDATTACK1 = "StandAttack1";

	public const string TRIGGER_NAME_STANDATTACK2 = "StandAttack2";

	public const string TRIGGER_NAME_JUMPATTACK = "JumpAttack";

	public const string TRIGGER_NAME_SKILL = "Skill";

	public const string TRIGGER_NAME_DOWN = "Down";

	public const string TRIGGER_NAME_STUN = "Stun";

	public const string TRIGGER_NAME_UNIQUESKILL = "UniqueSkill";

	/// <summary>
	/// These constant names and their strings differ: the trigger is "Skill003Idle". The matching
	/// hash is built from that string.
	/// </summary>
	public const string TRIGGER_NAME_UNIQUESKILL003IDLE = "Skill003Idle";

	public const string TRIGGER_NAME_UNIQUESKILL003JUMP = "Skill003Jump";

	public const string TRIGGER_NAME_UNIQUESKILL002 = "Skill002";

	public const string TRIGGER_NAME_START = "Start";

	public const string TRIGGER_NAME_SELECT = "Select";

	public const string TRIGGER_NAME_DISAP = "Disap";

	public const string TRIGGER_NAME_WIN = "Win";

	public const string TRIGGER_NAME_KEYPOWERCHARGE = "KeyPowerCharge";

	public const string TRIGGER_NAME_UNIQUESKILL006START = "Skill006Start";

	public const string TRIGGER_NAME_UNIQUESKILL006FIRE = "Skill006Fire";

	/// <summary>
	/// Non-trigger animator parameters. Neither name map has an entry for them, so TriggerHash2Name
	/// gives "unknown".
	/// </summary>
	public static readonly int PARAM_NAME_RUN = Animator.StringToHash("Run");

	public static readonly int PARAM_NAME_DASH = Animator.StringToHash("Dash");

	/// <summary>
	/// Computed once at type initialization, so callers such as SetTrigger can pass an int instead
	/// of hashing a string on every call.
	/// </summary>
	public static readonly int TRIGGER_HASH_IDLE = Animator.StringToHash("Idle");

	public static readonly int TRIGGER_HASH_JUMP = Animator.StringToHash("Jump");

	public static readonly int TRIGGER_HASH_BIGJUMP = Animator.StringToHash("BigJump");

	public static readonly int TRIGGER_HASH_HIJUMP = Animator.StringToHash("HiJump");

	public static readonly int TRIGGER_HASH_SLIDING = Animator.StringToHash("Sliding");

	public static readonly int TRIGGER_HASH_MOVEATTACK1 = Animator.StringToHash("MoveAttack1");

	public static readonly int TRIGGER_HASH_MOVEATTACK2 = Animator.StringToHash("MoveAttack2");

	public static readonly int TRIGGER_HASH_STANDATTACK1 = Animator.StringToHash("StandAttack1");

	public static readonly int TRIGGER_HASH_STANDATTACK2 = Animator.StringToHash("StandAttack2");

	public static readonly int TRIGGER_HASH_JUMPATTACK = Animator.StringToHash("JumpAttack");

	public static readonly int TRIGGER_HASH_SKILL = Animator.StringToHash("Skill");

	public static readonly int TRIGGER_HASH_DOWN = Animator.StringToHash("Down");

	public static readonly int TRIGGER_HASH_STUN = Animator.StringToHash("Stun");

	public static readonly int TRIGGER_HASH_UNIQUESKILL = Animator.StringToHash("UniqueSkill");

	public static readonly int TRIGGER_HASH_UNIQUESKILL003IDLE = Animator.StringToHash("Skill003Idle");

	public static readonly int TRIGGER_HASH_UNIQUESKILL003JUMP = Animator.StringToHash("Skill003Jump");

	public static readonly int TRIGGER_HASH_UNIQUESKILL002 = Animator.StringToHash("Skill002");

	public static readonly int TRIGGER_HASH_START = Animator.StringToHash("Start");

	public static readonly int TRIGGER_HASH_SELECT = Animator.StringToHash("Select");

	public static readonly int TRIGGER_HASH_DISAP = Animator.StringToHash("Disap");

	public static readonly int TRIGGER_HASH_WIN = Animator.StringToHash("Win");

	public static readonly int TRIGGER_HASH_KEYPOWERCHARGE = Animator.StringToHash("KeyPowerCharge");

	public static readonly int TRIGGER_HASH_UNIQUESKILL006START = Animator.StringToHash("Skill006Start");

	public static readonly int TRIGGER_HASH_UNIQUESKILL006FIRE = Animator.StringToHash("Skill006Fire");

	/// <summary>
	/// Reverse lookup for the 24 trigger hashes, read by TriggerHash2Name. Static field
	/// initializers run in textual order, so this map must stay below the TRIGGER_HASH fields.
	/// Moved above them, it would read every hash as 0, and the second Add of key 0 would throw
	/// during type initialization.
	/// </summary>
	private static readonly Dictionary<int, string> TriggerHash2NameMap = new Dictionary<int, string>
	{
		{
			TRIGGER_HASH_IDLE,
			"Idle"
		},
		{
			TRIGGER_HASH_JUMP,
			"Jump"
		},
		{
			TRIGGER_HASH_BIGJUMP,
			"BigJump"
		},
		{
			TRIGGER_HASH_HIJUMP,
			"HiJump"
		},
		{
			TRIGGER_HASH_SLIDING,
			"Sliding"
		},
		{
			TRIGGER_HASH_MOVEATTACK1,
			"MoveAttack1"
		},
		{
			TRIGGER_HASH_MOVEATTACK2,
			"MoveAttack2"
		},
		{
			TRIGGER_HASH_STANDATTACK1,
			"StandAttack1"
		},
		{
			TRIGGER_HASH_STANDATTACK2,
			"StandAttack2"
		},
		{
			TRIGGER_HASH_JUMPATTACK,
			"JumpAttack"
		},
		{
			TRIGGER_HASH_SKILL,
			"Skill"
		},
		{
			TRIGGER_HASH_DOWN,
			"Down"
		},
		{
			TRIGGER_HASH_STUN,
			"Stun"
		},
		{
			TRIGGER_HASH_UNIQUESKILL,
			"UniqueSkill"
		},
		{
			TRIGGER_HASH_UNIQUESKILL003IDLE,
			"Skill003Idle"
		},
		{
			TRIGGER_HASH_UNIQUESKILL003JUMP,
			"Skill003Jump"
		},
		{
			TRIGGER_HASH_UNIQUESKILL002,
			"Skill002"
		},
		{
			TRIGGER_HASH_START,
			"Start"
		},
		{
			TRIGGER_HASH_SELECT,
			"Select"
		},
		{
			TRIGGER_HASH_DISAP,
			"Disap"
		},
		{
			TRIGGER_HASH_WIN,
			"Win"
		},
		{
			TRIGGER_HASH_KEYPOWERCHARGE,
			"KeyPowerCharge"
		},
		{
			TRIGGER_HASH_UNIQUESKILL006START,
			"Skill006Start"
		},
		{
			TRIGGER_HASH_UNIQUESKILL006FIRE,
			"Skill006Fire"
		}
	};

	/// <summary>
	/// Full state paths: layer name, then any sub-state machine (Attack, Skill003, Emote), then the
	/// state, joined by dots. The STATE_HASH fields hash the same literals again, so a changed path
	/// must also be changed there and in the map below.
	/// </summary>
	private const string STATE_NAME_IDLE = "Base Layer.Idle";

	private const string STATE_NAME_DASH = "Base Layer.Dash";

	private const string STATE_NAME_DISAP = "Base Layer.Disap";

	private const string STATE_NAME_MOVEATTACK1 = "Base Layer.Attack.MoveAttack1";

	private const string STATE_NAME_MOVEATTACK2 = "Base Layer.Attack.MoveAttack2";

	private const string STATE_NAME_STANDATTACK1 = "Base Layer.Attack.StandAttack1";

	private const string STATE_NAME_STANDATTACK2 = "Base Layer.Attack.StandAttack2";

	private const string STATE_NAME_JUMP = "Base Layer.Jump";

	private const string STATE_NAME_BIGJUMP = "Base Layer.BigJump";

	private const string STATE_NAME_HIJUMP = "Base Layer.HiJump";

	private const string STATE_NAME_JUMPATTACK = "Base Layer.JumpAttack";

	private const string STATE_NAME_SLIDING = "Base Layer.Sliding";

	private const string STATE_NAME_DOWN = "Base Layer.Down";

	private const string STATE_NAME_STUN = "Base Layer.Stun";

	private const string STATE_NAME_START = "Base Layer.Start";

	private const string STATE_NAME_SELECT = "Base Layer.Select";

	private const string STATE_NAME_SKILL = "Base Layer.Skill";

	private const string STATE_NAME_UNIQUESKILL = "Base Layer.UniqueSkill";

	private const string STATE_NAME_UNIQUESKILL003JUMP = "Base Layer.Skill003.Skill003Jump";

	private const string STATE_NAME_UNIQUESKILL003IDLE = "Base Layer.Skill003.Skill003Idle";

	private const string STATE_NAME_UNIQUESKILL002 = "Base Layer.Skill002";

	private const string STATE_NAME_KEYPOWERCHARGE = "Base Layer.KeyPowerCharge";

	private const string STATE_NAME_WIN = "Base Layer.Win";

	private const string STATE_NAME_EMOTE1 = "Base Layer.Emote.Emote1";

	private const string STATE_NAME_EMOTE2 = "Base Layer.Emote.Emote2";

	private const string STATE_NAME_EMOTE1_LOOP = "Base Layer.Emote.Emote1_loop";

	private const string STATE_NAME_EMOTE2_LOOP = "Base Layer.Emote.Emote2_loop";

	private const string STATE_NAME_DRAW = "Base Layer.Draw";

	private const string STATE_NAME_LOSE = "Base Layer.Lose";

	private const string STATE_NAME_UNIQUESKILL006START = "Base Layer.Skill006Start";

	private const string STATE_NAME_UNIQUESKILL006FIRE = "Base Layer.Skill006Fire";

	private const string STATE_NAME_GATEOPEN = "Base Layer.GateOpen";

	/// <summary>
	/// These hashes are compared with full-path state hashes, so STATE_HASH_IDLE hashes "Base
	/// Layer.Idle" while TRIGGER_HASH_IDLE hashes "Idle". For that reason, trigger hashes are not
	/// meant for FullPathHash2Name or GetAnimePriority. The path map below holds all 32 state
	/// hashes and, like the trigger map, must stay after them.
	/// </summary>
	public static readonly int STATE_HASH_IDLE = Animator.StringToHash("Base Layer.Idle");

	public static readonly int STATE_HASH_DASH = Animator.StringToHash("Base Layer.Dash");

	public static readonly int STATE_HASH_DISAP = Animator.StringToHash("Base Layer.Disap");

	public static readonly int STATE_HASH_MOVEATTACK1 = Animator.StringToHash("Base Layer.Attack.MoveAttack1");

	public static readonly int STATE_HASH_MOVEATTACK2 = Animator.StringToHash("Base Layer.Attack.MoveAttack2");

	public static readonly int STATE_HASH_STANDATTACK1 = Animator.StringToHash("Base Layer.Attack.StandAttack1");

	public static readonly int STATE_HASH_STANDATTACK2 = Animator.StringToHash("Base Layer.Attack.StandAttack2");

	public static readonly int STATE_HASH_JUMP = Animator.StringToHash("Base Layer.Jump");

	public static readonly int STATE_HASH_BIGJUMP = Animator.StringToHash("Base Layer.BigJump");

	public static readonly int STATE_HASH_HIJUMP = Animator.StringToHash("Base Layer.HiJump");

	public static readonly int STATE_HASH_JUMPATTACK = Animator.StringToHash("Base Layer.JumpAttack");

	public static readonly int STATE_HASH_SLIDING = Animator.StringToHash("Base Layer.Sliding");

	public static readonly int STATE_HASH_DOWN = Animator.StringToHash("Base Layer.Down");

	public static readonly int STATE_HASH_STUN = Animator.StringToHash("Base Layer.Stun");

	public static readonly int STATE_HASH_START = Animator.StringToHash("Base Layer.Start");

	public static readonly int STATE_HASH_SELECT = Animator.StringToHash("Base Layer.Select");

	public static readonly int STATE_HASH_SKILL = Animator.StringToHash("Base Layer.Skill");

	public static readonly int STATE_HASH_UNIQUESKILL = Animator.StringToHash("Base Layer.UniqueSkill");

	public static readonly int STATE_HASH_UNIQUESKILL003IDLE = Animator.StringToHash("Base Layer.Skill003.Skill003Idle");

	public static readonly int STATE_HASH_UNIQUESKILL003JUMP = Animator.StringToHash("Base Layer.Skill003.Skill003Jump");

	public static readonly int STATE_HASH_UNIQUESKILL002 = Animator.StringToHash("Base Layer.Skill002");

	public static readonly int STATE_HASH_KEYPOWERCHARGE = Animator.StringToHash("Base Layer.KeyPowerCharge");

	public static readonly int STATE_HASH_WIN = Animator.StringToHash("Base Layer.Win");

	public static readonly int STATE_HASH_EMOTE1 = Animator.StringToHash("Base Layer.Emote.Emote1");

	public static readonly int STATE_HASH_EMOTE2 = Animator.StringToHash("Base Layer.Emote.Emote2");

	public static readonly int STATE_HASH_EMOTE1_LOOP = Animator.StringToHash("Base Layer.Emote.Emote1_loop");

	public static readonly int STATE_HASH_EMOTE2_LOOP = Animator.StringToHash("Base Layer.Emote.Emote2_loop");

	public static readonly int STATE_HASH_DRAW = Animator.StringToHash("Base Layer.Draw");

	public static readonly int STATE_HASH_LOSE = Animator.StringToHash("Base Layer.Lose");

	public static readonly int STATE_HASH_UNIQUESKILL006START = Animator.StringToHash("Base Layer.Skill006Start");

	public static readonly int STATE_HASH_UNIQUESKILL006FIRE = Animator.StringToHash("Base Layer.Skill006Fire");

	public static readonly int STATE_HASH_GATEOPEN = Animator.StringToHash("Base Layer.GateOpen");

	/// <summary>
	/// Maps a full-path hash back to the state path string.
	/// </summary>
	private static readonly Dictionary<int, string> FullPathHash2NameMap = new Dictionary<int, string>
	{
		{
			STATE_HASH_IDLE,
			"Base Layer.Idle"
		},
		{
			STATE_HASH_DASH,
			"Base Layer.Dash"
		},
		{
			STATE_HASH_MOVEATTACK1,
			"Base Layer.Attack.MoveAttack1"
		},
		{
			STATE_HASH_MOVEATTACK2,
			"Base Layer.Attack.MoveAttack2"
		},
		{
			STATE_HASH_STANDATTACK1,
			"Base Layer.Attack.StandAttack1"
		},
		{
			STATE_HASH_STANDATTACK2,
			"Base Layer.Attack.StandAttack2"
		},
		{
			STATE_HASH_JUMPATTACK,
			"Base Layer.JumpAttack"
		},
		{
			STATE_HASH_JUMP,
			"Base Layer.Jump"
		},
		{
			STATE_HASH_BIGJUMP,
			"Base Layer.BigJump"
		},
		{
			STATE_HASH_HIJUMP,
			"Base Layer.HiJump"
		},
		{
			STATE_HASH_SLIDING,
			"Base Layer.Sliding"
		},
		{
			STATE_HASH_SKILL,
			"Base Layer.Skill"
		},
		{
			STATE_HASH_UNIQUESKILL,
			"Base Layer.UniqueSkill"
		},
		{
			STATE_HASH_UNIQUESKILL002,
			"Base Layer.Skill002"
		},
		{
			STATE_HASH_UNIQUESKILL006START,
			"Base Layer.Skill006Start"
		},
		{
			STATE_HASH_UNIQUESKILL006FIRE,
			"Base Layer.Skill006Fire"
		},
		{
			STATE_HASH_KEYPOWERCHARGE,
			"Base Layer.KeyPowerCharge"
		},
		{
			STATE_HASH_DOWN,
			"Base Layer.Down"
		},
		{
			STATE_HASH_STUN,
			"Base Layer.Stun"
		},
		{
			STATE_HASH_UNIQUESKILL003IDLE,
			"Base Layer.Skill003.Skill003Idle"
		},
		{
			STATE_HASH_UNIQUESKILL003JUMP,
			"Base Layer.Skill003.Skill003Jump"
		},
		{
			STATE_HASH_START,
			"Base Layer.Start"
		},
		{
			STATE_HASH_SELECT,
			"Base Layer.Select"
		},
		{
			STATE_HASH_GATEOPEN,
			"Base Layer.GateOpen"
		},
		{
			STATE_HASH_DISAP,
			"Base Layer.Disap"
		},
		{
			STATE_HASH_WIN,
			"Base Layer.Win"
		},
		{
			STATE_HASH_LOSE,
			"Base Layer.Lose"
		},
		{
			STATE_HASH_DRAW,
			"Base Layer.Draw"
		},
		{
			STATE_HASH_EMOTE1,
			"Base Layer.Emote.Emote1"
		},
		{
			STATE_HASH_EMOTE2,
			"Base Layer.Emote.Emote2"
		},
		{
			STATE_HASH_EMOTE1_LOOP,
			"Base Layer.Emote.Emote1_loop"
		},
		{
			STATE_HASH_EMOTE2_LOOP,
			"Base Layer.Emote.Emote2_loop"
		}
	};

	/// <summary>
	/// Filled in the static constructor, which runs after every field initializer, so its entries
	/// may use any STATE_HASH field wherever it is declared. Because it is public, other code can
	/// read it directly instead of through GetAnimePriority.
	/// </summary>
	public static readonly Dictionary<int, int> AnimePriority;

	/// <summary>
	/// The eight state hashes for which IsAnimationHashHasItem answers true. It is built in the
	/// static constructor.
	/// </summary>
	private static readonly HashSet<int> itemDispHashList;

	/// <summary>
	/// Returns the trigger name for a hash, or the literal "unknown" for any hash not in the map,
	/// such as PARAM_NAME_RUN or a full-path state hash.
	/// </summary>
	public static string TriggerHash2Name(int hash)
	{
		if (TriggerHash2NameMap.ContainsKey(hash))
		{
			return TriggerHash2NameMap[hash];
		}
		return "unknown";
	}

	/// <summary>
	/// Works the same way for state hashes: STATE_HASH_SLIDING gives "Base Layer.Sliding", and any
	/// unlisted hash gives "unknown".
	/// </summary>
	public static string FullPathHash2Name(int hash)
	{
		if (FullPathHash2NameMap.ContainsKey(hash))
		{
			return FullPathHash2NameMap[hash];
		}
		return "unknown";
	}

	/// <summary>
	/// An unknown hash yields 0, the same as Idle, so a state missing from the table ranks with
	/// locomotion and attacks instead of failing. For example, STATE_HASH_STUN gives 4,
	/// STATE_HASH_DOWN gives 5 and STATE_HASH_WIN gives 6.
	/// </summary>
	public static int GetAnimePriority(int fullpathHash)
	{
		if (AnimePriority.ContainsKey(fullpathHash))
		{
			return AnimePriority[fullpathHash];
		}
		return 0;
	}

	/// <summary>
	/// True only for the eight hashes added in the static constructor. STATE_HASH_SLIDING is in the
	/// set; STATE_HASH_JUMPATTACK, the attack states and the skill states are not.
	/// </summary>
	public static bool IsAnimationHashHasItem(int hash)
	{
		return itemDispHashList.Contains(hash);
	}

	/// <summary>
	/// Runs once, after all static field initializers above and before any member is first used, so
	/// both tables are complete before any lookup method runs.
	/// </summary>
	static PlayerCharaStateKey()
	{
		// Priorities run from 0 to 6. Idle, dash, jumps, sliding and attacks get 0; Skill,
		// UniqueSkill, Skill002 and both Skill006 states get 1; KeyPowerCharge gets 2; the
		// Skill003 pair gets 3; Stun gets 4; Down gets 5. Start, Select, GateOpen, Disap, Win,
		// Lose, Draw and all four emotes get 6. Adding a key that is already present throws, and
		// the whole type then fails to initialize.
		AnimePriority = new Dictionary<int, int>
		{
			{
				STATE_HASH_IDLE,
				0
			},
			{
				STATE_HASH_DASH,
				0
			},
			{
				STATE_HASH_MOVEATTACK1,
				0
			},
			{
				STATE_HASH_MOVEATTACK2,
				0
			},
			{
				STATE_HASH_STANDATTACK1,
				0
			},
			{
				STATE_HASH_STANDATTACK2,
				0
			},
			{
				STATE_HASH_JUMPATTACK,
				0
			},
			{
				STATE_HASH_JUMP,
				0
			},
			{
				STATE_HASH_BIGJUMP,
				0
			},
			{
				STATE_HASH_HIJUMP,
				0
			},
			{
				STATE_HASH_SLIDING,
				0
			},
			{
				STATE_HASH_SKILL,
				1
			},
			{
				STATE_HASH_UNIQUESKILL,
				1
			},
			{
				STATE_HASH_UNIQUESKILL002,
				1
			},
			{
				STATE_HASH_UNIQUESKILL006START,
				1
			},
			{
				STATE_HASH_UNIQUESKILL006FIRE,
				1
			},
			{
				STATE_HASH_KEYPOWERCHARGE,
				2
			},
			{
				STATE_HASH_UNIQUESKILL003IDLE,
				3
			},
			{
				STATE_HASH_UNIQUESKILL003JUMP,
				3
			},
			{
				STATE_HASH_STUN,
				4
			},
			{
				STATE_HASH_DOWN,
				5
			},
			{
				STATE_HASH_START,
				6
			},
			{
				STATE_HASH_SELECT,
				6
			},
			{
				STATE_HASH_GATEOPEN,
				6
			},
			{
				STATE_HASH_DISAP,
				6
			},
			{
				STATE_HASH_WIN,
				6
			},
			{
				STATE_HASH_LOSE,
				6
			},
			{
				STATE_HASH_DRAW,
				6
			},
			{
				STATE_HASH_EMOTE1,
				6
			},
			{
				STATE_HASH_EMOTE2,
				6
			},
			{
				STATE_HASH_EMOTE1_LOOP,
				6
			},
			{
				STATE_HASH_EMOTE2_LOOP,
				6
			}
		};
		// Idle, Dash, the three jump variants, Sliding, Stun and KeyPowerCharge. The set is built
		// in a local and assigned to the field once at the end.
		HashSet<int> hashSet = new HashSet<int>();
		hashSet.Add(STATE_HASH_IDLE);
		hashSet.Add(STATE_HASH_DASH);
		hashSet.Add(STATE_HASH_JUMP);
		hashSet.Add(STATE_HASH_BIGJUMP);
		hashSet.Add(STATE_HASH_HIJUMP);
		hashSet.Add(STATE_HASH_SLIDING);
		hashSet.Add(STATE_HASH_STUN);
		hashSet.Add(STATE_HASH_KEYPOWERCHARGE);
		itemDispHashList = hashSet;
	}
}
