/*
 * Works out which shogo entries the current player has newly reached, records them as owned and
 * returns them. A lazily created singleton caches the shogo master data, the ids of enabled
 * characters, and the distinct stage and medal targets taken from the master's GameWin and Medal
 * entries. Three entry points, for the general check, mode select and the result scene, return an
 * empty list without a card entry. Otherwise each gathers candidates from small checkers that pass
 * a stat from XrpcDataManager to GetReachShogo. Each entry point then drops entries already owned,
 * marks the rest as owned and returns them.
 */
using ChaseGame.UserData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CYNEBEX;
using JALTEDOR;

public class ShogoDataManager
{
    /// <summary>
    /// The shared instance is null until Instance or CreateInstance runs, and null again after
    /// DeleteInstance. Every instance method reads its data through m_instance rather than this, so
    /// it needs this field to be set.
    /// </summary>
    private static ShogoDataManager m_instance;
    private ChaseGame.ShogoModel m_Shogo;
    /// <summary>
    /// Holds the distinct targetStr values of the master's GameWin entries, in first-seen order.
    /// Both win-count loops go over this list.
    /// </summary>
    private List<string> m_StageIds;
    /// <summary>
    /// Holds the charaID of each CharaData row with isEnable set. The general check runs the level,
    /// ability and skill checkers once per id.
    /// </summary>
    private List<int> m_EnableCharaIds;
    /// <summary>
    /// Holds the distinct targetStr values of the master's Medal entries. Both medal loops go over
    /// this list.
    /// </summary>
    private List<string> m_MedalIds;

    /// <summary>
    /// データ初期化
    /// </summary>
    /// <returns></returns>
    public static ShogoDataManager Instance
    {
        get
        {
            // The first access builds the instance. Later accesses reuse it until DeleteInstance
            // clears it.
            if (m_instance == null) CreateInstance();
            return m_instance;
        }
    }

    public static void CreateInstance()
    {
        // Calling this again discards the old instance and rebuilds every cache from the data
        // MasterDataManager holds at that moment.
        m_instance = new ShogoDataManager();
        m_instance.m_Shogo = MasterDataManager.GetInstance().Shogo;
        // The instance was constructed on the line above, so this list and the two below are still
        // null and each block runs.
        if (m_instance.m_EnableCharaIds == null)
        {
            m_instance.m_EnableCharaIds = new List<int>();
            var charaList = MasterDataManager.GetInstance().CharaData.param;
            foreach (ChaseGame.CharaDataParam param in charaList)
                if (param.isEnable)
                    m_instance.m_EnableCharaIds.Add(param.charaID);
        }
        if (m_instance.m_StageIds == null)
        {
            m_instance.m_StageIds = new List<string>();
            var dicShogoMaster = MasterDataManager.GetInstance().Shogo;
            //今はゲームステージに到達してくれ！の条件IDを全て持ってくる
            var shogoParamList = dicShogoMaster.MatchShogoActionType(ChaseGame.ShogoActionType.GameWin);
            // Several GameWin entries can share one targetStr, for example the win counts 1, 10
            // and 50 for the same stage. The Contains check keeps one id per target, so each
            // stage's win count is looked up once.
            foreach (var list in shogoParamList)
                if (!m_instance.m_StageIds.Contains(list.targetStr))
                    m_instance.m_StageIds.Add(list.targetStr);
        }

        if (m_instance.m_MedalIds == null)
        {
            m_instance.m_MedalIds = new List<string>();
            var dicShogoMaster = MasterDataManager.GetInstance().Shogo;
            var shogoParamList = dicShogoMaster.MatchShogoActionType(ChaseGame.ShogoActionType.Medal);
            foreach (var list in shogoParamList)
                if (!m_instance.m_MedalIds.Contains(list.targetStr))
                    m_instance.m_MedalIds.Add(list.targetStr);
        }
    }

    /// <summary>
    /// インスタンスデリート
    /// </summary>
    public static void DeleteInstance()
    {
        // The next Instance access calls CreateInstance, which rebuilds every cache from
        // MasterDataManager.
        m_instance = null;
    }

    private const int PRACTICING_SHOGO_ID = 547;
    /// <summary>
    /// This evaluates to 547 + 473 = 1020.
    /// </summary>
    private const int TALBETOR11TH_SHOGO_ID = PRACTICING_SHOGO_ID + 473;

    /// <summary>
    /// カードIN中かを判別
    /// </summary>
    /// <returns></returns>
    private bool DontGetCondition()
    {
        // Returns true when the session has no card entry. The entry points then return an empty
        // list without checking or recording anything.
        return !UJKPlaySession.Instance.isCardEntry;
    }

    /// <summary>
    /// ゲーム中以外に獲得可能な照合をXRPCManagerで算出して返す
    /// </summary>
    public List<ChaseGame.ShogoParam> AllUpdataAchieveShogo()
    {
        var manager = XrpcDataManager.Instance;
        var shogos = new List<ChaseGame.ShogoParam>();

        //カードIN をしていないプレースタッフは照合受け取れないので飛ばす
        if (DontGetCondition()) return shogos;

        // The total is summed over enabled characters only, using a long, and is checked once
        // against the Mvp type after the loop.
        long totalMvp = 0;
        foreach (var charaId in m_instance.m_EnableCharaIds)
        {
            // Each enabled character is checked for level, ability count and skill-kill count, and
            // its id is passed along with its own counts.
            shogos.AddRange(GetCharacterLv(charaId, manager.CharaCustomize.GetLevel(charaId)));
            shogos.AddRange(GetAbilityCount(charaId, Convert.ToInt32(manager.StatsData.AbilityCount(charaId))));
            shogos.AddRange(GetSkillCount(charaId, Convert.ToInt32(manager.StatsData.SkillToKillCount(charaId))));
            totalMvp += manager.StatsData.MvpCountSliceChara(charaId);
        }
        shogos.AddRange(GetTotalMvpCount(totalMvp));

        foreach (var stageId in m_instance.m_StageIds)
        {
            // Each distinct stage target gets its own win count, which is matched with the stage
            // id as the target string.
            shogos.AddRange(GetWinStageCount(stageId, Convert.ToInt32(manager.StatsData.WinCount(stageId, true))));
        }

        shogos.AddRange(GetAccessaryCount(manager.PossessionData.GetAccessaryPossesionCount()));
        shogos.AddRange(GetLoginCount(Convert.ToInt32(manager.UserPlay.GetLoginCount())));
        shogos.AddRange(GetLoginContinueCount(Convert.ToInt32(manager.UserPlay.GetMaxContinueLoginCount())));
        // A failure while reading the facility id or checking it is logged as a warning. Only the
        // place check is skipped, and the checks after it still run.
        try
        {
            var placeId = JALTEDOR.OblazaXrpcModule.XrpcMethodPcbBoot.GetFacilityString(AvsEa3.FACILITY_PATH_STRING.TENPO_FACILITY_ID);
            shogos.AddRange(GetPlayPlace(placeId));
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
        }
        shogos.AddRange(GetKillCount(Convert.ToInt32(manager.StatsData.KillCount())));
        shogos.AddRange(GetChatCount(Convert.ToInt32(manager.StatsData.ChatBattleCount())));
        shogos.AddRange(GetSameChara(Convert.ToInt32(manager.StatsData.AllSameCharaMatchCount())));
        shogos.AddRange(GetChainCount(Convert.ToInt32(manager.StatsData.ChainCount())));
        shogos.AddRange(GetShutterHit(Convert.ToInt32(manager.StatsData.ShutterAttackHitCount())));
        shogos.AddRange(GetKill3Combo(Convert.ToInt32(manager.StatsData.Kill3ComboCount())));
        shogos.AddRange(GetEscapeBlock(Convert.ToInt32(manager.StatsData.EscapeBlockCount())));
        shogos.AddRange(GetDestroyShutter(Convert.ToInt32(manager.StatsData.ShutterDestroyCount())));
        shogos.AddRange(GetWarpCount(Convert.ToInt32(manager.StatsData.WarpCount())));
        shogos.AddRange(GetJumpCount(Convert.ToInt32(manager.StatsData.JumpPointCount())));
        shogos.AddRange(GetAssistCount(Convert.ToInt32(manager.StatsData.AssistKillCount())));

        foreach (var medalId in m_instance.m_MedalIds)
        {
            shogos.AddRange(GetMedalCount(medalId, Convert.ToInt32(manager.StatsData.MedalCount(medalId))));
        }

        // Adds shogo 1020 only when the event id matches.
        shogos.AddRange(GetTALBETOR11THShogo());

        // The result is taken before any possession is written, so it still holds the new entries.
        // SetAchieveShogo gets its own filtered copy, made before that write, so the same entries
        // are the ones marked as owned.
        var result = RemoveGotShogo(manager, shogos);
        SetAchieveShogo(manager, RemoveGotShogo(manager, shogos));
        return result;
    }

    /// <summary>
    /// モードセレクターで取得可能になった照合を返す
    /// </summary>
    public List<ChaseGame.ShogoParam> UpdateAchieveShogoInModeSelect()
    {
        // This path checks only the login, consecutive-login, accessory, place and event entries.
        // Battle counters are not looked at here.
        var manager = XrpcDataManager.Instance;
        var shogos = new List<ChaseGame.ShogoParam>();

        //カードIN をしていないプレースタッフは照合受け取れないので飛ばす
        if (DontGetCondition()) return shogos;

        shogos.AddRange(GetLoginCount(Convert.ToInt32(manager.UserPlay.GetLoginCount())));
        shogos.AddRange(GetLoginContinueCount(Convert.ToInt32(manager.UserPlay.GetMaxContinueLoginCount())));
        shogos.AddRange(GetAccessaryCount(manager.PossessionData.GetAccessaryPossesionCount()));

        // The place lookup is skipped when CynebexInstance is inactive, and it is not wrapped in
        // try/catch here.
        if (CynebexInstance.isActive)
        {
            var placeId = JALTEDOR.OblazaXrpcModule.XrpcMethodPcbBoot.GetFacilityString(AvsEa3.FACILITY_PATH_STRING.TENPO_FACILITY_ID);
            shogos.AddRange(GetPlayPlace(placeId));
        }

        shogos.AddRange(GetTALBETOR11THShogo());

        var result = RemoveGotShogo(manager, shogos);
        SetAchieveShogo(manager, RemoveGotShogo(manager, shogos));
        return result;
    }

    /// <summary>
    /// Unlike the other entry points, this one does no card-entry check. It offers shogo 547 every
    /// time, returns it only if it is not owned yet, and in that case records it as owned.
    /// </summary>
    public List<ChaseGame.ShogoParam> GetPracticingShogo()
    {
        var manager = XrpcDataManager.Instance;
        var shogos = new List<ChaseGame.ShogoParam>();
        shogos.Add(m_instance.m_Shogo.GetShogoData(PRACTICING_SHOGO_ID));

        var result = RemoveGotShogo(manager, shogos);
        SetAchieveShogo(manager, RemoveGotShogo(manager, shogos));
        return result;
    }

    /// <summary>
    /// Returns either an empty list or a single entry. It does no possession or card-entry check
    /// itself, and every caller that uses it checks card entry first.
    /// </summary>
    private List<ChaseGame.ShogoParam> GetTALBETOR11THShogo()
    {
        var manager = XrpcDataManager.Instance;
        var shogos = new List<ChaseGame.ShogoParam>();
        // The event title is granted only while TALBETORId equals "TALBETOR11TH" exactly.
        if(manager.TALBETORData.TALBETORId == "TALBETOR11TH")
        {
            shogos.Add(m_instance.m_Shogo.GetShogoData(TALBETOR11TH_SHOGO_ID));
        }
        return shogos;
    }

    /// <summary>
    /// リザルトで取得可能になった照合を返す
    /// </summary>
    public List<ChaseGame.ShogoParam> UpdataAchieveShogoInResult()
    {
        // This runs when the result scene opens. It checks only the selected character plus the
        // battle counters, stage wins, medals and the event entry.
        var manager = XrpcDataManager.Instance;
        var shogos = new List<ChaseGame.ShogoParam>();

        //カードIN をしていないプレースタッフは照合受け取れないので飛ばす
        if (DontGetCondition()) return shogos;

        //リザルトシーンに入った時点で最終的なMvp数を算出してもらう
        long totalMvp = manager.StatsData.MvpCount();
        // The total comes from the overall MvpCount, not from a per-character sum as in the
        // general check.
        shogos.AddRange(GetTotalMvpCount(totalMvp));

        //自身のキャラの情報だけを調べるように
        int charaId = manager.UserCustomize.SelectCharacterID;
        shogos.AddRange(GetCharacterLv(charaId, manager.CharaCustomize.GetLevel(charaId)));
        shogos.AddRange(GetAbilityCount(charaId, Convert.ToInt32(manager.StatsData.AbilityCount(charaId))));
        shogos.AddRange(GetSkillCount(charaId, Convert.ToInt32(manager.StatsData.SkillToKillCount(charaId))));

        // The stage and medal loops still cover every target from the master, not only the match
        // just played.
        foreach (var stageId in m_instance.m_StageIds)
        {
            shogos.AddRange(GetWinStageCount(stageId, Convert.ToInt32(manager.StatsData.WinCount(stageId, true))));
        }

        foreach (var medalId in m_instance.m_MedalIds)
        {
            shogos.AddRange(GetMedalCount(medalId, Convert.ToInt32(manager.StatsData.MedalCount(medalId))));
        }

        shogos.AddRange(GetKillCount(Convert.ToInt32(manager.StatsData.KillCount())));
        shogos.AddRange(GetAssistCount(Convert.ToInt32(manager.StatsData.AssistKillCount())));
        shogos.AddRange(GetChatCount(Convert.ToInt32(manager.StatsData.ChatBattleCount())));
        shogos.AddRange(GetSameChara(Convert.ToInt32(manager.StatsData.AllSameCharaMatchCount())));

        shogos.AddRange(GetChainCount(Convert.ToInt32(manager.StatsData.ChainCount())));
        shogos.AddRange(GetShutterHit(Convert.ToInt32(manager.StatsData.ShutterAttackHitCount())));
        shogos.AddRange(GetKill3Combo(Convert.ToInt32(manager.StatsData.Kill3ComboCount())));
        shogos.AddRange(GetEscapeBlock(Convert.ToInt32(manager.StatsData.EscapeBlockCount())));
        shogos.AddRange(GetDestroyShutter(Convert.ToInt32(manager.StatsData.ShutterDestroyCount())));
        shogos.AddRange(GetWarpCount(Convert.ToInt32(manager.StatsData.WarpCount())));
        shogos.AddRange(GetJumpCount(Convert.ToInt32(manager.StatsData.JumpPointCount())));
        shogos.AddRange(GetTALBETOR11THShogo());

        var result = RemoveGotShogo(manager, shogos);
        SetAchieveShogo(manager, RemoveGotShogo(manager, shogos));
        return result;
    }

    /// <summary>
    /// 対象のキャラレベルに到達してたら該当する照合を返す
    /// </summary>
    private List<ChaseGame.ShogoParam> GetCharacterLv(int charaId, int level)
    {
        // Every checker below makes one GetReachShogo call. Its arguments are the action type, a
        // character id (0 unless the check is per character), the reached count, and a target
        // string ("" unless it is a stage, medal or place).
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.CharacterLevel, charaId, level, "");
    }

    /// <summary>
    /// 対象のステージをクリアしてなら該当する照合を返す
    /// </summary>
    private List<ChaseGame.ShogoParam> GetWinStageCount(string stageId, int winCount)
    {
        // Stage win entries pass id 0 and use the stage id as the target string.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.GameWin, 0, winCount, stageId);
    }

    /// <summary>
    /// 対象の対戦回数に到達してたら該当する照合を返す
    /// </summary>
    private List<ChaseGame.ShogoParam> GetChatCount(int chatCount)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Chat, 0, chatCount, "");
    }

    /// <summary>
    /// ゴレゴレリスペクト！のバトル数
    /// </summary>
    /// <param name="matchCount"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetSameChara(int matchCount)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.SameChara6Match, 0, matchCount, "");
    }

    /// <summary>
    /// 討ち取ったおかげでつながった
    /// </summary>
    /// <param name="chainCount"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetChainCount(int chainCount)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Chain, 0, chainCount, "");
    }

    /// <summary>
    /// シャッターにアタック中にいのちだいじに
    /// </summary>
    /// <param name="hitCount"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetShutterHit(int hitCount)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.ShutterAttack, 0, hitCount, "");
    }

    /// <summary>
    /// ターンエンドをせずに３人キル
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetKill3Combo(int count)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.OneTurnKill3, 0, count, "");
    }

    /// <summary>
    /// なんとかブロック差でのがれる
    /// </summary>
    /// <param name="blockCount"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetEscapeBlock(int blockCount)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.EscapeBlockTurn, 0, blockCount, "");
    }

    /// <summary>
    /// シャッター破壊数
    /// </summary>
    /// <param name="breakCount"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetDestroyShutter(int breakCount)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.ShutterDestroy, 0, breakCount, "");
    }

    /// <summary>
    /// これだけ良い所を見せてしまったぞ
    /// </summary>
    /// <param name="totalMvp"></param>
    /// <returns></returns>
    private List<ChaseGame.ShogoParam> GetTotalMvpCount(long totalMvp)
    {
        // Convert.ToInt32 on a long throws OverflowException once the total passes int.MaxValue.
        // The exception is not caught here, so it escapes the calling entry point.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Mvp, 0, Convert.ToInt32(totalMvp), "");
    }

    private List<ChaseGame.ShogoParam> GetMedalCount(string medalId, int medalCount)
    {
        // The medal id is the target string, and the count is that medal's own tally.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Medal, 0, medalCount, medalId);
    }

    private List<ChaseGame.ShogoParam> GetAccessaryCount(int count)
    {
        // The count comes straight from the accessory possession count, with no conversion.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Dressup, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetPlayPlace(string playPlace)
    {
        // The count is fixed at 1 and the facility id is the target string, so only the place
        // itself is matched.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.PlayPlace, 0, 1, playPlace);
    }

    private List<ChaseGame.ShogoParam> GetLoginCount(int count)
    {
        // PlayDayCount is fed the total login count, while the checker below feeds
        // PlayDayCountContinue the longest run of consecutive logins.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.PlayDayCount, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetLoginContinueCount(int count)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.PlayDayCountContinue, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetKillCount(int count)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Kill, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetWarpCount(int count)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Warp, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetJumpCount(int count)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.BigJump, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetAssistCount(int count)
    {
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Assist, 0, count, "");
    }

    private List<ChaseGame.ShogoParam> GetAbilityCount(int charaId,int count)
    {
        // The ability count is per character, so the character id is passed in the id slot.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Ability, charaId, count, "");
    }

    private List<ChaseGame.ShogoParam> GetSkillCount(int charaId, int count)
    {
        // The skill-kill count is per character and is matched together with its character id.
        return m_instance.m_Shogo.GetReachShogo(ChaseGame.ShogoActionType.Skill, charaId, count, "");
    }

    private List<ChaseGame.ShogoParam> RemoveGotShogo(XrpcDataManager manager, List<ChaseGame.ShogoParam> lsit)
    {
        // Keeps each entry whose possession flag is false. FindAll returns a new list in the
        // original order and leaves the input as it is. An entry that appears twice in the input
        // appears twice in the output.
        return lsit.FindAll(x => { return !manager.PossessionData.GetShogoPossession(x.id); });
    }

    /// <summary>
    /// 該当の照合を獲得済みにする。
    /// </summary>
    /// <param name="manager"></param>
    /// <param name="shogos"></param>
    private void SetAchieveShogo(XrpcDataManager manager, List<ChaseGame.ShogoParam> shogos)
    {
        foreach (var shogo in shogos)
        {
            // Possession is written once for each entry in the list, always with 0 as the second
            // argument.
            manager.PossessionData.SetShogoPossession(shogo.id, 0);
        }
    }
}
