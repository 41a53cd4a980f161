// The battle's HUD (scene "GameUI" with the events that GameUIMain raises from the stores), its announcer and the result view.
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;
using Xunit;

public class BattleHudTests
{
	static T Part<T>(string name) => GameObject.Find(name).GetComponent<T>();

	/// <summary>The voices that start playing until the condition holds.</summary>
	static List<string> Voices(System.Func<bool> until, int frames)
	{
		var heard = new List<string>();
		Engine.RunUntil(() =>
		{
			heard.AddRange(USnd.AudioManager.Playing.Select(i => i.label.name).Where(n => n.StartsWith("VOX_") && !heard.Contains(n)));
			return until();
		}, frames);
		return heard;
	}

	[Fact]
	public void TimerAndScoreShownFollowTheStores()
	{
		var s = BattleTests.Battle().Stores;
		s.BattleTimerStore.SetSakasamaTimer(42);
		Assert.Equal("４２", Part<TMPro.TextMeshProUGUI>("timeCountText").text);
		Engine.RunUntil(() => s.BattleTimerStore.TimeLeft == 41, 90);
		Assert.Equal("４１", Part<TMPro.TextMeshProUGUI>("timeCountText").text);
		s.MasterKeyStore.ServerCharge(BattleTeamDefs.EntryTeam.TeamA, 0, 30f);
		int power = s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
		Assert.True(power > 0);
		Assert.Equal(power / 10, Part<SpriteNumberRenderer>("m_yourScoreInteger").Number);
		Assert.Equal(power % 10, Part<SpriteNumberRenderer>("m_yourScoreDecimal").Number);
		Assert.Equal(0, Part<SpriteNumberRenderer>("m_enemyScoreInteger").Number);
	}

	[Fact]
	public void ADownShowsOnThePlayerPanelAndPlaysItsVoice()
	{
		var main = BattleTests.Battle();
		main.Stores.RespawnStore.ServerEntried(3, 0);	// a chaser downs the cabinet player
		var down = Part<Animator>("downAnimator");
		var voices = Voices(() => down.GetCurrentAnimatorStateInfo(0).IsName("in"), 120);
		Assert.True(down.GetCurrentAnimatorStateInfo(0).IsName("in"));
		Assert.NotNull(Part<CharacterImage>("downImage").Dataset);
		Assert.Contains($"VOX_{main.Root.BattlePlayerUnits[0].CharaId:000}_H_DOWN1", voices);
	}

	[Fact]
	public void TheGoPlaysAtTheStartAndAfterARoleChange()
	{
		var main = BattleTests.Battle(GameMainPhaseDefine.Phase.EntryDemoKeep);
		var s = main.Stores;
		bool Normal() => s.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal;
		var ready = new[] { "VOX_SYS_W_READYGO1", "VOX_SYS_W_READYGO2" };
		Assert.Equal(ready, Voices(Normal, 300).Where(v => v.Contains("READYGO")));
		for (int en = 0; en < 3; en++) s.RespawnStore.ServerEntried(3, en);	// the runners downed out
		Assert.True(Engine.RunUntil(() => s.PhaseStore.Phase == GameMainPhaseDefine.Phase.RoleChanging, 120));	// the first go has ended
		Assert.Equal(ready, Voices(Normal, 400).Where(v => v.Contains("READYGO")));
	}

	[Fact]
	public void ThreeDownsInARowShowThreeNotices()
	{
		var main = BattleTests.Battle();
		var down = Part<Animator>("downAnimator");
		int notices = 0;
		bool shown = false;
		foreach (var en in new[] { 0, 1, 2 })	// the cabinet player's team downed one after another
		{
			main.Stores.RespawnStore.ServerEntried(3, en);
			Engine.RunUntil(() =>
			{
				if (down.GetCurrentAnimatorStateInfo(0).IsName("in") != shown && (shown = !shown)) notices++;
				return notices > en;
			}, 600);
		}
		Assert.Equal(3, notices);
	}

	[Fact]
	public void AChatPressShowsItsBalloonAndPlaysItsVoiceAndASecondPressInsideTheLockIsRefused()
	{
		var main = BattleTests.Battle();
		var chats = new List<int>();
		main.Stores.ChatStore.OnBattleChat += (en, id) => chats.Add(id);
		var button = GameObject.Find("ChatButton0").GetComponentInChildren<UnityEngine.UI.Button>();
		int taken = 0;
		button.onClick.AddListener(() => taken++);
		var click = new UnityEngine.EventSystems.PointerEventData(null);	// a touch on the button, as the event system hands it on
		button.OnPointerClick(click);
		var voices = Voices(() => false, 20);
		button.OnPointerClick(click);	// inside the chat's lock of 1 s
		Engine.RunFrames(20);
		int id = main.Stores.MatchingStore.Players[0].PlayerData.GetterChatIds[0];	// the cabinet player runs: its runner's chat
		Assert.Equal(1, taken);
		Assert.Equal(new[] { id }, chats);
		Assert.Contains(MasterDataManager.GetInstance().ChatData.Find(id).callLabel, voices);
		Assert.True(Part<Animator>("Balloon0").GetBool("in"));
	}

	[Fact]
	public void TheCountdownVoicesPlayAtTheEndOfTime()
	{
		var main = BattleTests.Battle();
		Engine.RunFrames(60);	// the announcer's "go" has ended (a call does not cut into another)
		main.Stores.BattleTimerStore.SetSakasamaTimer(3);
		var voices = Voices(() => main.IsFinished, 400);
		Assert.Equal(new[] { "VOX_SYS_W_COUNT3", "VOX_SYS_W_COUNT2", "VOX_SYS_W_COUNT1", "VOX_SYS_W_COUNT0" }, voices.Where(v => v.Contains("COUNT")));
	}

	[Fact]
	public void TheResultsContributionScoresAndMedalsFollowTheirRulesInTheResultView()
	{
		var main = BattleTests.Battle();
		main.Stores.RespawnStore.ServerEntried(3, 1);	// one kill for the chaser 3, one down for the runner 1
		main.Stores.PlayerSurviveTimeStore.ClientSetTime(0, 7.5f);	// the cabinet player's longest escape
		main.Stores.BattleTimerStore.SetSakasamaTimer(1);
		Assert.True(Engine.RunUntil(() => main.IsFinished, 300));
		// The only point of the battle is the kill: its chaser takes the 1000, the others at least 50, ranked below.
		var rows = GameObject.Find("RankingContent").GetComponentsInChildren<PlayScoreView>(true);
		Assert.Equal(6, rows.Length);
		Assert.Equal((main.Stores.BattlePlayerForUIDataStore.BattlePlayerForUI(3).PlayerName, 1000, 1), (rows[0].PlayerName, rows[0].Score, rows[0].Rank));
		Assert.All(rows.Skip(1), r => Assert.Equal((50, 2), (r.Score, r.Rank)));
		// The cabinet player, never downed and with no kill: the medal for no down, not the one for more kills than downs.
		var medals = Object.FindObjectOfType<CharacterAchievementView>();
		Assert.True(medals.Get("超人").IsMarked);
		Assert.False(medals.Get("巧者").IsMarked);
		Assert.Equal("０", Part<TMPro.TMP_Text>("m_downCountLabel").text);
		Assert.Equal("７", Part<TMPro.TMP_Text>("m_escapeDurationLabel").text);
	}
}
