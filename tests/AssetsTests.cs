// Tests of the loading layer and the shared services: the asset loader's queue, master data, audio, screen wipes, character models.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AssetsTests
{
	[Fact]
	public void QueuedLoadCompletesAndReleases()
	{
		// Every load below goes through the scene that Run.Scene sets up; the returned log is
		// searched for a message after the release.
		var log = Run.Scene("AssetsTest");
		var op = ContentsAssetLoader.LoadMasterData<MasterSet>("MasterSet");
		// The operation is polled as an enumerator: it finishes when MoveNext returns false, which
		// must happen within the 10 passed to RunUntil.
		Assert.True(Engine.RunUntil(() => ((System.Collections.IEnumerator)op).MoveNext() == false, 10));
		Assert.NotNull(op.resource);
		// Once the single load has completed, the loader's queue must be empty again.
		Assert.False(AssetLoader.Instance.IsBusy);
		// The request is kept before Release, because Release clears op.request (checked next) and
		// the request could not be reached afterwards.
		var req = (SimpleLoadRequest<MasterSet>)op.request;
		op.Release();
		Assert.Null(op.request);
		// After release the kept request no longer yields its resource, and the loader logs that
		// its operation handle is invalid.
		Assert.Null(req.Result); // its handle is no longer valid
		Assert.True(log.Has("m_aop is invalid"));
	}

	[Fact]
	public void ExclusiveRequestRunsAloneAfterItsPause()
	{
		Run.Scene("AssetsTest");
		var done = new List<(string, int)>();
		int start = Time.frameCount;
		// Every request loads the same clip, so only the queue decides the order; each callback
		// records its name and the frames since start when it completed.
		void Add(string name, bool exclusive) => AssetLoader.Instance.AddRequest(new SimpleLoadRequest<AudioClip>("audio/bgm/BGM_STAGE1_H1", exclusive, (k, r) => done.Add((name, Time.frameCount - start))));
		Add("normal1", false);
		// Stepping once lets normal1 start before the others are queued, so the exclusive request
		// must wait for a load already in progress rather than jump ahead of it.
		Engine.Step(); // normal1 is loading when the exclusive one arrives
		Add("exclusive", true);
		Add("normal2", false);
		Assert.True(Engine.RunUntil(() => done.Count == 3, 200));
		Assert.Equal(new[] { "normal1", "exclusive", "normal2" }, done.Select(d => d.Item1));
		int ex = done[1].Item2;
		// normal1 finishes within 3 frames of start, while the exclusive request completes no
		// sooner than 30 frames, after its pause.
		Assert.True(done[0].Item2 <= 3 && ex >= 30, $"normal1 at {done[0].Item2}, exclusive at {ex}"); // 0.5 s pause
		// normal2, queued after the exclusive request, completes only after it, since the
		// exclusive one runs alone.
		Assert.True(done[2].Item2 > ex);
	}

	[Fact]
	public void MasterDataRowsAreFoundById()
	{
		Run.Scene("AssetsTest");
		var md = MasterDataManager.LoadMasterData();
		// LoadMasterData returns the same object that GetInstance later hands out, and it opens
		// the MasterDataLayer scene.
		Assert.Same(md, MasterDataManager.GetInstance());
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("MasterDataLayer").IsValid());
		Assert.Equal("Chara 2", md.CharaData.param.Find(p => p.charaID == 2).name);
		Assert.Equal("Stage 1", md.StageData.Find("Shibuya01").name);
		// GetItemName picks the table by the id's prefix: SKIL ids resolve to skills, CHAT ids to
		// chat lines and ABIL ids to abilities.
		Assert.Equal("Skill 2", md.GetItemName("SKIL00000002"));
		Assert.Equal("Let's go", md.GetItemName("CHAT00000003"));
		Assert.Equal("Ability 2", md.GetItemName("ABIL00000002"));
		Assert.Equal("Ability 1", md.AbilityData.GetAbilityData(99).name); // unknown ids fall back to ability 1 (NONE_ABILITY_ID)
		// An unknown skill id gives null, unlike the ability lookup above, which falls back to
		// ability 1.
		Assert.Null(md.GetItemName("SKIL00000099"));
	}

	[Fact]
	public void AudioIsInitialisedAtStartAndPlaysStopsAndSetsVolumesByCategory()
	{
		var log = Run.Boot();
		// Start-up is only finished when the initial load flag is set and the log shows both the
		// system SFX load and the VOX_000 voice clips being added.
		bool ok = Engine.RunUntil(() => UJKAudio.isInitialLoaded && log.Has("LoadSfx System") && log.Has("AddLoaded(IList<AudioClip>) id : VOX_000"), 300);
		Assert.True(ok);
		// Booting must leave exactly one audio object in the scene.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<UJKAudio>());
		int id = UJKAudio.PlaySfx("SFX_SYS_INPUT1");
		Assert.True(UJKAudio.IsPlaying(id));
		Engine.RunFrames(40); // the 0.5 s clip has ended
		Assert.False(UJKAudio.IsPlaying(id));
		Assert.Equal(USnd.AudioDefine.INSTANCE_ID_ERROR, UJKAudio.PlaySfx("SFX_BTL_ITEM1")); // battle sounds are not loaded

		// System voice plays straight away, and StopAllVox stops it at once without waiting for
		// frames.
		int vox = UJKAudio.PlaySysVox("W_READYGO1");
		Assert.True(UJKAudio.IsPlaying(vox));
		UJKAudio.StopAllVox();
		Assert.False(UJKAudio.IsPlaying(vox));

		bool loaded = false;
		// BGM is loaded on demand; PlayBgm is only called after the load callback has run.
		UJKAudio.LoadBgm("BGM_STAGE1_H1", () => loaded = true);
		Assert.True(Engine.RunUntil(() => loaded, 100));
		int bgm = UJKAudio.PlayBgm("BGM_STAGE1_H1");
		Engine.RunFrames(90);
		Assert.True(UJKAudio.IsPlaying(bgm)); // a looping label plays until stopped
		UJKAudio.StopBgm("BGM_STAGE1_H1");
		Assert.False(UJKAudio.IsPlaying(bgm));

		// The three asserted values are the category volumes that result from this setting,
		// checked to three decimals; COIN comes out differently from SE and VOICE.
		UJKAudio.SetVolume(15, 50);
		Assert.Equal(0.240f, USnd.AudioManager.GetCategoryVolume("COIN"), 3);
		Assert.Equal(0.086f, USnd.AudioManager.GetCategoryVolume("SE"), 3);
		Assert.Equal(0.086f, USnd.AudioManager.GetCategoryVolume("VOICE"), 3);
		// 31 is outside the range SetVolume accepts, so it throws instead of clamping.
		Assert.Throws<ArgumentOutOfRangeException>(() => UJKAudio.SetVolume(31, 100));
	}

	[Fact]
	public void WipesFromCommonEndOnTheErrorScreenAndRunInAndOut()
	{
		var log = Run.Boot();
		// A boot with no further input ends on the AcFrameError scene; the 3 extra frames let that
		// screen's forced wipe-out finish.
		Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("AcFrameError").IsValid(), 600));
		Engine.RunFrames(3);
		var wm = WipeManager.Instance;
		Assert.StartsWith("common", wm.transform.parent.name);
		// The wipe manager sits under an object whose name starts with "common", and no wipe is
		// running yet.
		Assert.True(wm.IsEnd()); // the error screen's forced wipe-out has ended

		var black = wm.transform.Find("Main/Black").gameObject;
		var img = black.GetComponentInChildren<UnityEngine.UI.Image>(true);
		// Wiping in turns the Black object on at once, and the wipe runs until its image is fully
		// opaque.
		wm.WipeIn(WipeType.Black);
		Assert.True(black.activeSelf);
		Assert.False(wm.IsEnd());
		Assert.True(Engine.RunUntil(() => wm.IsEnd(), 60));
		Assert.Equal(1f, img.color.a);
		// Wiping out fades the image to alpha 0 and then deactivates Black; the wait covers both.
		wm.WipeOut();
		Assert.True(Engine.RunUntil(() => wm.IsEnd() && !black.activeSelf, 60));
		Assert.Equal(0f, img.color.a);

		wm.WipeIn(WipeType.Matching, WipeManager.ScreenFlag.Main); // an animator wipe ends when its state has played
		Assert.True(Engine.RunUntil(() => wm.IsEnd(WipeManager.ScreenFlag.Main), 200));
		// A forced wipe-out turns off the Matching screen within 2 frames without waiting for its
		// animation.
		wm.ForceWipeOut();
		Engine.RunFrames(2);
		Assert.False(wm.transform.Find("Main/Matching").gameObject.activeSelf);
	}

	[Fact]
	public void CharacterLoaderBuildsBothFormsWithTheirParts()
	{
		Run.Scene("AssetsTest");
		var loader = CharacterLoader.CreateInstance();
		// The loader is usable as soon as it is created, with no frames run.
		Assert.True(loader.isReady);
		CharacterModels models = null;
		// The callback receives both models of slot 1's character 1 together; the test waits up to
		// 300 for it.
		loader.LoadAsync(CharacterSlot.Slot1, 1, null, m => models = m);
		Assert.True(Engine.RunUntil(() => models != null, 300));
		Assert.Equal("CharacterLayer", models.HitoModel.scene.name);

		var hito = models.HitoModel.GetComponent<CharacterBuilder>();
		// Parts carry the form in their suffix: _h for the hito model, _o for the oni model.
		Assert.Equal("body_001_h", hito.Body.name);
		Assert.NotNull(hito.Body.transform.Find("Hips/Head/head_default_001_h"));
		Assert.NotNull(hito.Body.transform.Find("shoes_001_h"));
		Assert.Equal("DamagePoint", models.HitoModel.GetComponentInChildren<PlayerCharaDamagePoint>().tag);
		Assert.NotNull(models.HitoModel.GetComponentInChildren<ChaseGame.PlayerCharaAnimEvent>());
		Assert.NotNull(models.HitoModel.transform.Find("ADObject"));

		var oni = models.OniModel.GetComponent<CharacterBuilder>();
		Assert.Equal("body_001_o", oni.Body.name);
		Assert.NotNull(oni.Body.transform.Find("Hips/Hand_R/weapon_001/Blade"));
		Assert.NotNull(oni.Body.transform.Find("Hips/Head/head_default_001_o"));
		Assert.NotNull(models.OniModel.GetComponentInChildren<ChaseGame.PlayerCharaWeapon>());
		// The oni model has an attack effect instance attached as a clone at its root.
		Assert.NotNull(models.OniModel.transform.Find("eff_000_attack(Clone)"));

		// Dispose destroys both models, so two frames later Unity's null comparison reports them
		// as null.
		models.Dispose();
		Engine.RunFrames(2);
		Assert.True(models.IsDisposed);
		Assert.True(models.HitoModel == null && models.OniModel == null);
	}
}
