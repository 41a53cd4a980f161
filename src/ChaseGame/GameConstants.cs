/*
 * Holds the game's fixed tuning numbers and the enums that name players, roles, results, items,
 * skills, abilities, ranks and tower floors, all nested in one static class that is never
 * instantiated. The only behaviour is two helpers: one turns a Character into its integer ID by
 * casting, and one checks a ChatCategory against the enum's declared members. Many enums give
 * explicit or implicit numbers, so the stored integer, not the member name, is what a value
 * carries.
 */
using System;

namespace ChaseGame
{
	public static class GameConstants
	{
		/// <summary>
		/// These are const fields, so their values are compiled into every caller; a change only
		/// reaches other assemblies once they are rebuilt. Numerically, TEAM_PLAYER_MAX times
		/// TEAM_MAX (3 × 2) equals PLAYER_MAX (6), as does HUMAN_COUNT plus COM_COUNT (6 + 0).
		/// </summary>
		public const int TEAM_PLAYER_MAX = 3;
		public const int TEAM_MAX = 2;
		public const int PLAYER_MAX = 6;
		public const int HUMAN_COUNT = 6;
		public const int COM_COUNT = 0;
		public const int SINGLE_PLAYER = 1;
		public const int LOBBY_HARRY_UP_TIME = 30;
		public const float MAINTIMER_MAX = 300f;
		public const float OVER_TIME = 20f;
		public const float SUDDEN_DEATH_TIME = 30f;
		public const float DANGER_POINT_MAX = 150f;
		public const float ESCAPE_POSSIBLE_SCORE = 1000f;
		public const int SKILLCHARGER_SLEEPTIME = 30;
		public const float SKILLENERGY_MAX = 100f;
		/// <summary>
		/// SKILL_MAX (2) has the same value as Skill.MAX below.
		/// </summary>
		public const int SKILL_MAX = 2;
		public const int SKILL_LEVEL_MAX = 7;
		public const int SKILL_LEVEL_UP_MAX = 6;
		public const int SKILL_CURSE_CANCEL_COUNT_MAX = 60;
		public const float SKILL_PINE_BOMB_STUN_TIME = 4f;
		public const float SKILL_KUREHA_ISSEN_STUN_TIME = 2.5f;
		public const float SKILL_AILES_MAUDITAS_STUN_TIME = 1.5f;
		public const float SKILL_TSUBAKI_INVIDE_STUN_TIME = 1.5f;
		public const float SKILL_SAKURA_MOCHI_STUN_TIME = 1f;
		public const float ITEM_POISON_BOTTLE_STUN_TIME = 1.5f;
		public const int ABILITY_SET_MAX = 3;
		public const int ABILITY_LEVEL_MAX = 6;
		public const int ABILITY_LEVEL_UP_MAX = 5;
		public const int RELATIVE_ABIRITY_MAX = 8;
		public const float CHARACTER_BASIC_HEIGHT = 1f;
		public const int DASH_MAX = 3;
		public const int DEFAULT_DASH_MAX = 2;
		/// <summary>
		/// DASH_ENERGY_MAX (150) is 1.5 times DASH_ENERGY_NEED (100).
		/// </summary>
		public const float DASH_ENERGY_NEED = 100f;
		public const float DASH_ENERGY_MAX = 150f;
		public const float DASH_ENERGY_CONTINUOUS_CONSUMPTION = 33.3f;
		public const float DASH_ENERGY_CONTINUOUS_RECOVERY = 26f;
		public const float DASH_ENERGY_CONTINUOUS_RECOVERY_BOOST = 2f;
		public const float DASH_ENERGY_CONTINUOUS_PENALTY_TIME = 2f;
		public const float DASH_SPEED_MULTIPLAY_VALUE = 1.3f;
		public const float DASH_ENERGY_RATE = 3.3f;
		public const int EXP_1PLAY_MAX = 999;
		public const int EXP_SAKASAMA_1PLAY_MAX = 250;
		public const int LV_UP_BONUS_MAX = 23;
		public const int CHECKPOINT_HP_MAX = 1;
		public const float CHECKPOINT_HALF_LIFE = 60f;
		public const float CHAIN_TIME_MAX = 5f;
		public const int CHAIN_COMBO_MAX = 10;
		public const int CHAIN_COMBO_BONUS = 1;
		public const int ASSIT_POINT_UNIT = 10;
		public const int KEY_POWER_UNIT = 10;
		/// <summary>
		/// KEY_POWER_MAX (90) is nine times KEY_POWER_UNIT (10).
		/// </summary>
		public const int KEY_POWER_MAX = 90;
		public const int KEY_POWER_CHARGE_VALUE = 1;
		public const float KEY_POWER_CHARGE_CONVERT_RATE = 3.5f;
		public const int KEY_POWER_CHARGE_COMPLETE = 1000;
		public const int KEY_POWER_GAUGE_ONE = 30;
		public const float WARP_STAY_KEEP_TIME = 1.5f;
		public const float WARP_LOCK_KEEP_TIME = 10f;
		public const int SHUTTER_DAMAGE_MAX = 2;
		public const float SHUTTER_SHOCK_TIME = 2.5f;
		public const int ITEM_BOX_MAX_NUM = 32;
		public const int ITEM_LIST_MAX = 8;
		public const int SYNC_SWITCH_MAX = 8;
		public const float NEAR_BUFF_RANGE = 9f;
		public const float DANGER_RANGE = 9f;
		public const float NEAR_ENEMY_RANGE_FOR_MAGICALSTICK = 20f;
		public const float NEAR_ENEMY_RANGE_FOR_MARARIYA_RELATION_ABILITY = 30f;
		public const float ChaserMoveSpeed = 1.15f;
		public const float SpeedShoesRate = 0.05f;
		public const int DEFAULT_TEAM_HIT_POINT = 3;
		public const int DEFAULT_BARRICADE_HIT_POINT = 2;
		public const float DEFAULT_BARRICADE_REMAIN_TIME = 10f;
		public const float DEFAULT_BOMB_REMAIN_TIME = 30f;
		public const int EFFECT_AREA_MAX_NUN = 8;
		public const int CHARACTER_LEVEL_MAX = 500;
		public const int CPU_HITS_FEVER = 20;
		public const float CHARASEL_WAIT_INPUT_SECOND = 0.4f;
		public const int PLAYCOUNT_UNLOCK_PINE = 1;
		public const int CHAT_SET_MAX = 8;
		public const float CHAT_BLOCK_TIME = 1f;
		/// <summary>
		/// Has the same value as ItemType.NoItem.
		/// </summary>
		public const int NO_ITEM_ID = 0;
		public const string HidePlayerName = "プレーヤー";
		public const string HidePlayerTitle = "新人チェイサー";
		public const int HidePlayerTitleID = 1;
		public const int SAKASAMA_PLAYER_MAX = 3;
		public const int SAKASAMA_TOWER_RULE_NONE = 0;
		public const int SAKASAMA_TOWER_RULE_COUNT_MAX = 7;
		public const int SAKASAMA_TOWER_OPEN_RULE_COUNT_MAX = 3;
		public const int SAKASAMA_DEFAULT_TOWER_ID = 1;
		public const int SAKASAMA_NO_CHALLENGE_FLOOR_NUMBER = 0;
		public const int SAKASAMA_DEFAULT_FLOOR_NUMBER = 1;
		public const int SAKASAMA_MAX_FLOOR_NUMBER = 99;
		public const int SAKASAMA_DEFAULT_FLOOR_ID = 1;
		public const int SAKASAMA_NO_CHALLENGE_FLOOR_ID = 0;
		public const float SAKASAMA_TOWER_DIFFICULTY_MAX = 10f;

		public enum Mode
		{
			None,
			Local,
			Zenkoku,
			Tutorial,
			Shop,
			Sakasama,
			Practice
		}

		public enum VsMode
		{
			vs3x3,
			vs4x4
		}

		/// <summary>
		/// DEFAULT shares value 0 with HUMAN, so it is an alias, not a new member; MAX is 2, the
		/// count of the real members before it.
		/// </summary>
		public enum PLAYERTYPE
		{
			HUMAN,
			COM,
			MAX,
			DEFAULT = 0
		}

		/// <summary>
		/// Chaser is 0 and Getter 1, so DEFAULT (0) means Chaser; NONE is -1, and LIBERO is
		/// computed as MAX + 1, which is 3, so renumbering MAX moves LIBERO with it.
		/// </summary>
		public enum Role
		{
			Chaser,
			Getter,
			MAX,
			DEFAULT = 0,
			NONE = -1,
			LIBERO = MAX + 1
		}

		/// <summary>
		/// WIN through DRAW number 0 to 2, MAX is 3, and NONE sits outside that range at -1.
		/// </summary>
		public enum WINTYPE
		{
			WIN,
			LOSE,
			DRAW,
			MAX,
			NONE = -1
		}

		/// <summary>
		/// The five settle kinds take 0 to 4, which puts MAX at 5 and leaves NONE at -1.
		/// </summary>
		public enum SETTLETYPE
		{
			NORMAL,
			DECISION,
			OVERTIME,
			OVERTIME_DRAW,
			OVERTIME_TIMEUP,
			MAX,
			NONE = -1
		}

		public enum Skill
		{
			Unique,
			Common,
			MAX,
			NONE = -1
		}

		/// <summary>
		/// Numbers are given out of declaration order, so Sorry (3) comes after Ok (4); Special1 is
		/// set to 90 and each later Special counts up by one, ending with Special15 at 104, which
		/// leaves 9 to 89 undefined.
		/// </summary>
		public enum ChatCategory
		{
			Invalid = 0,
			Hello = 1,
			Nice = 2,
			Ok = 4,
			Sorry = 3,
			Thank = 5,
			Comeon = 8,
			Defense = 7,
			Letsgo = 6,
			Special1 = 90,
			Special2,
			Special3,
			Special4,
			Special5,
			Special6,
			Special7,
			Special8,
			Special9,
			Special10,
			Special11,
			Special12,
			Special13,
			Special14,
			Special15
		}

		/// <summary>
		/// A plain cast with no check: AKAGI_KAGIKO gives 1 and JASUI gives 14, and a Character
		/// holding an undeclared number is returned unchanged.
		/// </summary>
		public static int GetCharacterID(Character character)
		{
			return (int)character;
		}

		/// <summary>
		/// Enum.IsDefined is true only for a declared number, so 5 (Thank) or 97 (Special8) pass,
		/// while 9 or 105 fail; Invalid is a declared member, so 0 also returns true.
		/// </summary>
		public static bool ChatCategoryIsValid(ChatCategory category)
		{
			return Enum.IsDefined(typeof(ChatCategory), category);
		}

		/// <summary>
		/// Normal starts at 1, so default(Gear), which is 0, names no member.
		/// </summary>
		public enum Gear
		{
			Normal = 1
		}

		/// <summary>
		/// Numbering starts at 1, so AKAGI_KAGIKO is 1 and each later member adds one up to JASUI
		/// at 14; 0, the default value, is not a character.
		/// </summary>
		public enum Character
		{
			AKAGI_KAGIKO = 1,
			AQUA_CHINON,
			SINAZU_MIYOMI,
			PINE,
			SADAKO,
			KUREHA,
			KUBIDUKA_BOTAN,
			ATOBE_KURURU,
			KABARAI_MIROKU,
			MOA_CHIAMO,
			MALARIYA,
			KUBIDUKA_TSUBAKI,
			KAGAJOU_JOUKA,
			JASUI
		}

		/// <summary>
		/// Only the listed numbers are named; any other layer number is valid in the type but
		/// undefined.
		/// </summary>
		public enum GameObjectLayer
		{
			Default = 0,
			Water = 4,
			StageObject = 9,
			Destructible = 22,
			ControlCpu = 24
		}

		/// <summary>
		/// With [Flags] and one bit per member, values combine with |, so PowerItem | ControlFinish
		/// gives 12, and NonAppear takes bit 128 to leave the bits between free.
		/// </summary>
		[Flags]
		public enum ItemAttribute
		{
			InCollectPhaseOnly = 1,
			SelectionConfirmed = 2,
			PowerItem = 4,
			ControlFinish = 8,
			NonAppear = 128
		}

		/// <summary>
		/// DashDrink starts at 1 and PoisonBottle is 9, so Max is 10; NoItem is placed last but is
		/// explicitly 0, the type's default value.
		/// </summary>
		public enum ItemType
		{
			DashDrink = 1,
			SpeedupShoes,
			KeyPowerBox,
			HiJumpFeather,
			SmokeGenerator,
			PortableWall,
			StealthPoncho,
			MagicalStick,
			PoisonBottle,
			Max,
			NoItem = 0
		}

		public enum ItemSetIndex
		{
			Local,
			Normal_Low,
			Normal_High,
			Max
		}

		public enum MatchingGroup
		{
			TeamA,
			TeamB
		}

		public enum BalloonTipsType
		{
			None,
			Shutter,
			WarpPoint,
			JumpPoint
		}

		public enum AreaEffectType
		{
			Attack,
			Confuse,
			CosumeDashGauge,
			SpeedUp,
			AddPower,
			ForceHiJump,
			ForceDisplayMiniMap
		}

		/// <summary>
		/// Ranks count up from Invalid at 0 through D3 at 1 to S1 at 14, so a higher number is a
		/// higher rank and ordinary integer comparison orders them.
		/// </summary>
		public enum MatchingRank
		{
			Invalid,
			D3,
			D2,
			D1,
			C3,
			C2,
			C1,
			B3,
			B2,
			B1,
			A3,
			A2,
			A1,
			S2,
			S1
		}

		public enum GimmickMotionType
		{
			None,
			Cannon,
			Parasol
		}

		public enum SkillEffectType
		{
			Attack,
			Confuse,
			ChangeDashGaugeRecoveryRate,
			StunDisable
		}

		public enum ConsumeItemID
		{
			Invalid,
			YochanBall
		}

		/// <summary>
		/// All members are numbered implicitly from None at 0 to BotanBomb at 35, so inserting a
		/// member in the middle shifts every number after it, and any integer already stored would
		/// then name a different skill.
		/// </summary>
		public enum SkillType
		{
			None,
			Chokurei,
			ChinonAilesMaudites,
			PineBomb,
			KagikoRashoGan,
			Enki,
			OniSearch,
			DashGaugeKaifukuUp,
			HiJump,
			SpeedUp,
			EquipGhosts,
			KurehaIssen,
			Camouflage,
			ChiamoHeavenWings,
			ReturnBase,
			FastStep,
			ChargeMainSkillGauge,
			TsubakiInvide,
			RecoveryDashGauge,
			ThrowSakuraMochi,
			MarariyaWakuwakuAlchemy,
			KururuAmoreOverdose,
			KillerSliding,
			WaterMelonLandMine,
			JoukaSlash,
			ZoomOut,
			MirokuThunderbolt,
			KennRyuukyakuwari,
			SaiUchigiri,
			IzanamiBolt,
			Harukami,
			KousetsuSlash,
			KousetsuWind,
			GinrinkoPierce,
			GinrinkoFusuma,
			BotanBomb
		}

		public enum AbilityCategory
		{
			None,
			Unique,
			Common,
			OnlyRelative
		}

		/// <summary>
		/// Relative is 4, not the next number 3, and None is -1.
		/// </summary>
		public enum AbilitySetPosition
		{
			Unique = 0,
			Common1 = 1,
			Common2 = 2,
			Relative = 4,
			None = -1
		}

		/// <summary>
		/// The unique entries count from 1 to 13, and the later groups start at explicit numbers
		/// such as 41, 51, 61 and 91; members without a number continue from the previous one, so
		/// SpeedUp_PullDownShutter is 42 and Resist_UniqueCondition is 92.
		/// </summary>
		public enum AbilityType
		{
			None,
			KagikoUnique,
			ChinonUnique,
			MiyomiUnique,
			PineUnique,
			SadakoUnique,
			KurehaUnique,
			BotanUnique,
			KururuUnique,
			MirokuUnique,
			ChiamoUnique,
			MarariyaUnique,
			TsubakiUnique,
			JoukaUnique,
			SpeedUp_Always = 41,
			SpeedUp_PullDownShutter,
			SpeedUp_Jumping,
			SpeedUp_InCrisis,
			SpeedDown_NearEnemy = 46,
			DGRecoverySpeedUp = 51,
			DGRecoverySpeedUp_NotNearEnemy,
			DGRecoverySpeedUp_UnderHarfDG,
			DGRecoverySpeedUp_ForNearFriend = 56,
			DGConsumeSpeedDown_NearEnmey,
			SGRecoverySpeedUp_Allways = 61,
			SGRecoverySpeedUp_NearEnemy,
			RecoverySG_Sliding = 66,
			RecoverySG_OpenGate,
			RecoverySG_Kill,
			RecoverySG_GameStart,
			GainKeyPowerPoint_Kill = 83,
			Resist_Stun = 91,
			Resist_UniqueCondition,
			Gimmick_ShutterDurabilityUp = 101,
			Gimmick_ShutterPowerUp,
			Gimmick_BreakShutter,
			Gimmick_WarpPointBootSpeedUp,
			TargetNaviTimeExtension = 111,
			GainAP_Allways = 202,
			GainAP_GameStart = 210,
			GainAP_RoleChange = 211
		}

		/// <summary>
		/// All members are numbered implicitly from None at 0, so adding or reordering one changes
		/// the number of every member after it.
		/// </summary>
		public enum AbilityRequirement
		{
			None,
			Always,
			Dash,
			Fall,
			InRange,
			OutRange,
			Crisis,
			NearEnemy,
			NearFriend,
			NotNearEnemy,
			NotNearFriend,
			ThroughJumpPoint,
			ThroughSlidingPoint,
			ThroughJPSP,
			Landing,
			RoleChange,
			RoleChangeProbability,
			DefeatEnemy,
			Defeated,
			OpenGoal,
			GameStart,
			EnterChargePoint,
			LeaveChargePoint,
			GetKeyPower,
			CloseShutter,
			CrushShutter,
			DefeatFriend,
			DefeatHito,
			Revive,
			WaitWarp,
			ExecWarp,
			ExecWarpPoint,
			ExecGimmik,
			BootRelativeAbility,
			OverCertainValOfDashGauge,
			UnderCertainValOfDashGauge,
			OverCertainValOfAbilityPoint,
			OverCertainValOfParentAbilityPoint,
			OverCertainValOfKeyPower,
			SoulCount,
			ErapseTime,
			PossessingBattleItem,
			UseBattleItem,
			UseSkill,
			TeamScoreWin,
			TeamScoreLose,
			TeamScoreEqual,
			UnderCertainValOfRemainTime,
			SameRequirement1
		}

		public enum AbilityEffectTargetPlayer
		{
			Myself,
			MyTeam,
			Friend,
			Enemy,
			Gimmick
		}

		public enum AbilityEffectTargetParam
		{
			None,
			BaseSpeedRate,
			BaseSpeedRateNonAdditive,
			DashSpeedDelta,
			DashSpeedDeltaPerAp,
			DashGaugeRecoveryRate,
			DashGaugeConsumeRate,
			DashGaugeRecoveryFixed,
			DashGaugeRecoveryPenaltyRate,
			SkillGaugeRecoveryRate,
			SkillGaugeConsumeRate,
			SkillGaugeChangedFixedVal,
			SkillGaugeStealFixed,
			KeyPowerGainFixed,
			KeyPowerRate,
			CaptureKeyPowerRate,
			LoseKeyPowerRate,
			ChainKeyPowerRate,
			ChargeRate,
			Stealth,
			HideMiniMap,
			HideNamePlate,
			ReviveStealthTime,
			SearchEnemy,
			StunRate,
			GimmickShutterStunTime,
			JumpableOnWall,
			DashableInAction,
			GravitationalAcceleration,
			FallVelocityMin,
			ExtraShowTargetArrowTime,
			AutoChargeKeyPower,
			GimmickShutterBreak,
			GimmickWarpUsetimeRate,
			GetItem,
			ChainTime,
			ChangeAbilityPointByRelativeAbilities,
			AbilityPointAdditive,
			AbilityPointAdditivePerSecond,
			AbilityPointMultiple,
			DashAttackDelayRate,
			DashAttackDelayFixed
		}

		public enum AbilityEffectRequirementInput
		{
			None,
			Stick,
			ActionButton,
			JumpButton,
			SlidingButton,
			DashButton
		}

		public enum AbilityCharaMotionRequirement
		{
			None,
			InIdle,
			InNormalJump,
			InHighJump,
			InSpecialJump,
			InAllJump,
			InNormalSliding,
			InNormalParkour,
			InParkour,
			InChargingKeyPower,
			InNotChargingKeyPower
		}

		/// <summary>
		/// None is declared last, so here it is 2 rather than 0, and default(AbilityCostTiming) is
		/// JumpOnJumpObject.
		/// </summary>
		public enum AbilityCostTiming
		{
			JumpOnJumpObject,
			SameAbilityRequirement,
			None
		}

		/// <summary>
		/// As with the cost timing enum, None is last at 7, so the default value 0 is DashGauge.
		/// </summary>
		public enum AbilityCostType
		{
			DashGauge,
			MainSkillGauge,
			SubSkillGauge,
			AbilityPoint,
			ParentsAbilityPoint,
			AbilityPointPerTime,
			Unique,
			None
		}

		/// <summary>
		/// Statuses run from NO_CHALLENGE at 0 to CLEAR at 4, so default(SakasamaFloorStatus) is
		/// NO_CHALLENGE.
		/// </summary>
		public enum SakasamaFloorStatus
		{
			NO_CHALLENGE,
			PLAY,
			SINGLE_CLEAR,
			MULTI_CLEAR,
			CLEAR
		}
	}
}
