/*
 * Counts, per entry number, skill hits made during the Normal, OverTime and SuddenDeath phases,
 * but only on an instance built where IsServer was true. Hits arrive from four paths: the public
 * OnHitSkill for a fixed set of skill types, the Enki curse event when it turns on, the Marariya
 * alchemy hit event, and the play event for three skill types that count when played. The
 * constructor hooks OnSetup and OnDispose, and the other subscriptions are made in the setup
 * handler. On a client the counts never increase here and change only through
 * ClientSetHitSkillCount.
 */
using ChaseGame;

/// <summary>
/// 技を当てた回数を記録する
/// </summary>
public class ResultInfoStoreSkillHitCountUp
{
    private IGameMainDataStores gameMainDataStores;
    private IResultInfo resultInfo;
    /// <summary>
    /// Six slots indexed by entry number; an entry number outside 0 to 5 throws
    /// IndexOutOfRangeException in every accessor and handler.
    /// </summary>
    private int[] hitSkillCountUpList;
    private bool isRecordingPhase;
    /// <summary>
    /// Read once in the constructor, so a later change to IsServer is not seen.
    /// </summary>
    private bool isServer;

    private bool IsRecording
    {
        get
        {
            // Both conditions must hold; the phase flag starts false, so nothing counts before the
            // first change into a recording phase.
            return isRecordingPhase && isServer;
        }
    }

    public ResultInfoStoreSkillHitCountUp(IGameMainDataStores iGMDS, IResultInfo iRI)
    {
        // 参照用変数に入れる
        gameMainDataStores = iGMDS;
        resultInfo = iRI;

        // 初期値セット
        hitSkillCountUpList = new int[6];
        for (int ii = 0; ii < hitSkillCountUpList.Length; ++ii)
        {
            hitSkillCountUpList[ii] = 0;
        }


        //IGameMainDataStoresのフック対象の登録
        IGameMainDataStores iGMDS_local;
        iGMDS_local = gameMainDataStores;
        iGMDS_local.OnSetup += onSetUpGameMainDataStore;
        iGMDS_local.OnDispose += onDisposeGameMainDataStore;

        // サーバー判定
        isServer = gameMainDataStores.IsServer;
    }

    /// <summary>
    /// IGameMainDataStores eventの登録
    /// </summary>
    void onSetUpGameMainDataStore()
    {
        IGameMainPhaseStore iGMPS1 = gameMainDataStores.PhaseStore;
        iGMPS1.OnChange += onChangePhase;
        IGameMainPhaseStore iGMPS2 = gameMainDataStores.PhaseStore;
        iGMPS2.OnChange += onChangePhase;

        ISkillDataStore iSDS1 = gameMainDataStores.SkillDataStore;
        iSDS1.OnPlaySkill += onPlaySkill;

        SkillDataStoreEnki skillDataStoreEnki = gameMainDataStores.SkillDataStore.SkillEnki;
        skillDataStoreEnki.OnCurse += OnCurse;

        SkillDataStoreMarariyaWakuwakuAlchemy skillMarariaWakuwakuAlchemy = gameMainDataStores.SkillDataStore.SKillMarariyaWakuwakuAlchemy;
        skillMarariaWakuwakuAlchemy.OnHit += OnMarariyaSkillHit;
    }
    /// <summary>
    /// IGameMainDataStores event remove
    /// </summary>
    void onDisposeGameMainDataStore()
    {
        IGameMainPhaseStore iGMPS1 = gameMainDataStores.PhaseStore;
        iGMPS1.OnChange -= onChangePhase;

        SkillDataStoreEnki skillDataStoreEnki = gameMainDataStores.SkillDataStore.SkillEnki;
        skillDataStoreEnki.OnCurse -= OnCurse;

        SkillDataStoreMarariyaWakuwakuAlchemy skillMarariaWakuwakuAlchemy = gameMainDataStores.SkillDataStore.SKillMarariyaWakuwakuAlchemy;
        skillMarariaWakuwakuAlchemy.OnHit -= OnMarariyaSkillHit;

        ISkillDataStore iSDS1 = gameMainDataStores.SkillDataStore;
        iSDS1.OnPlaySkill -= onPlaySkill;

        IGameMainDataStores iGMDS;
        iGMDS = gameMainDataStores;
        iGMDS.OnSetup -= onSetUpGameMainDataStore;
        iGMDS.OnDispose -= onDisposeGameMainDataStore;

        gameMainDataStores = null;
        resultInfo = null;
    }

    /// <summary>
    /// 当てた技の回数を取得する
    /// </summary>
    /// <param name="entryNumber">プレイヤー</param>
    /// <returns>回数</returns>
    public int GetHitSkillCount(int entryNumber)
    {
        // 初期値 = 0 設定済み
        return hitSkillCountUpList[entryNumber];
    }

    /// <summary>
    /// Overwrites the slot outright with the received value, with no check against the local count
    /// or the recording state.
    /// </summary>
    public void ClientSetHitSkillCount(int entryNumber, int count)
    {
        hitSkillCountUpList[entryNumber] = count;
    }

    /// <summary>
    /// 技がヒットした時の処理
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="skillType"></param>
    public void OnHitSkill(int actEntryNumber, GameConstants.SkillType skillType)
    {
        // Skill types not listed are ignored; listed ones add one per call, and the caller decides
        // what counts as a hit.
        switch (skillType)
        {
            case GameConstants.SkillType.KennRyuukyakuwari:
            case GameConstants.SkillType.SaiUchigiri:
            case GameConstants.SkillType.IzanamiBolt:
            case GameConstants.SkillType.Harukami:
            case GameConstants.SkillType.KousetsuSlash:
            case GameConstants.SkillType.KousetsuWind:
            case GameConstants.SkillType.TsubakiInvide:
            case GameConstants.SkillType.JoukaSlash:
                if (IsRecording)
                {
                    hitSkillCountUpList[actEntryNumber]++;
                    UnityEngine.Debug.Log(string.Format("{0} entryNumber {1} skill hit count {2}", GetType(), actEntryNumber, hitSkillCountUpList[actEntryNumber]));
                }

                break;
        }
    }

    // エンキ覚醒 残留ダメージ発生時に回数を計測します
    private void OnCurse(int actEntryNumber, bool enable)
    {
        // 何も変わらない
        if (enable == false)
        {
            // Only the curse turning on counts; each enable notification adds one and turning off
            // adds nothing.
            return;
        }

        if (IsRecording)
        {
            hitSkillCountUpList[actEntryNumber]++;
            UnityEngine.Debug.Log(string.Format("{0} entryNumber {1} skill hit count {2}", GetType(), actEntryNumber, hitSkillCountUpList[actEntryNumber]));
        }
    }

    // マラリヤ覚醒ヒット
    private void OnMarariyaSkillHit(int actEntryNumber, int effectEntryNumber)
    {
        // Each Marariya hit notification adds one to the acting entry.
        if (IsRecording)
        {
            hitSkillCountUpList[actEntryNumber]++;
            UnityEngine.Debug.Log(string.Format("{0} entryNumber {1} skill hit count {2}", GetType(), actEntryNumber, hitSkillCountUpList[actEntryNumber]));
        }

    }
    private void onPlaySkill(int actEntryNumber, int skillType)
    {
        if (IsRecording)
        {
            // skillType arrives as an int and is compared with enum values cast to int; these
            // three types are counted when played, not from a separate hit event.
            switch (skillType)
            {
                case (int)GameConstants.SkillType.GinrinkoPierce:
                case (int)GameConstants.SkillType.GinrinkoFusuma:
                case (int)GameConstants.SkillType.BotanBomb:
                    hitSkillCountUpList[actEntryNumber]++;
                    UnityEngine.Debug.Log(string.Format("{0} entryNumber {1} skill hit count {2}", GetType(), actEntryNumber, hitSkillCountUpList[actEntryNumber]));
                    break;
            }
        }
    }

    /// <summary>
    /// フェイズが変更された際の処理
    /// </summary>
    /// <param name="currnetPhase">変更前</param>
    /// <param name="nextPhase">変更後</param>
    private void onChangePhase(GameMainPhaseDefine.Phase currnetPhase, GameMainPhaseDefine.Phase nextPhase)
    {
        // Any phase other than the three listed turns recording off; the previous phase is not
        // consulted.
        switch (nextPhase)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                // 記録期間です
                isRecordingPhase = true;
                break;
            default:
                //期間外です
                isRecordingPhase = false;
                break;
        }
    }
}
