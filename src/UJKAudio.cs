/*
 * Wraps the USnd AudioManager in a singleton that persists across scenes. It loads audio settings
 * and clips through ContentsAssetLoader, records them, and plays, stops and unloads them by label.
 * Every entry lives in the loaded dictionary under a string id: the clips under a data id (a
 * SfxKind name, a BGM label or a VOX_ key) and the loader request under the same id prefixed with
 * LD_, so a repeated load can join or wait instead of starting again. Initialize must run first;
 * it loads the settings tables, starts the System SFX and character 0 voice loads, and builds
 * clip2Label so an unloaded clip can be unlinked from every label using it. Menu BGM, battle BGM,
 * a battle sub BGM, six character voice slots and one system voice each keep the instance id they
 * last played, so the next request can stop, replace or skip it.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using USnd;

/// <summary>
/// UJK用サウンド処理
/// </summary>
public class UJKAudio : SingletonBehaviour<UJKAudio>{
    /// <summary>
    /// Log helpers prefix every message with the runtime type name; the overloads taking a context
    /// pass it on to Unity so the console can point at that object.
    /// </summary>
    void Log(string message){Debug.Log($"{base.GetType()} : {message}");}
    void Log(string message, UnityEngine.Object context){Debug.Log($"{base.GetType()} : {message}", context);}
    void LogWarning(string message){Debug.LogWarning($"{base.GetType()} : {message}");}
    void LogWarning(string message, UnityEngine.Object context){Debug.LogWarning($"{base.GetType()} : {message}", context);}
    void LogError(string message){Debug.LogError($"{base.GetType()} : {message}");}
    void LogError(string message, UnityEngine.Object context){Debug.LogError($"{base.GetType()} : {message}", context);}
    /// <summary>
    /// Optional veto for BGM playback: playBgm calls it with the label and refuses to play when it
    /// returns false. With several subscribers only the last handler's result counts, since
    /// invoking a multicast Func returns the last return value.
    /// </summary>
    public static event Func<string, bool> BgmPlayCheck;

    /// <summary>
    /// Runs the base singleton Awake, then marks this object to survive scene loads, so loaded
    /// clips and tracked instance ids are kept across scene changes.
    /// </summary>
    void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this);
    }


    public static bool isInitialized => SingletonBehaviour<UJKAudio>.isInstanceExists && SingletonBehaviour<UJKAudio>.Instance.bInitialized;
    /// <summary>
    /// Both flags read Instance only after isInstanceExists; isInitialLoaded turns true once the
    /// settings callback in Initialize has run, whether it loaded the tables or only logged an
    /// error.
    /// </summary>
    public static bool isInitialLoaded => SingletonBehaviour<UJKAudio>.isInstanceExists && SingletonBehaviour<UJKAudio>.Instance.initialLoadedd;
    /// <summary>
    /// Guards almost every instance method; it is set as soon as the settings request is issued,
    /// before the tables are in.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Set at the end of the settings callback on success and on failure alike.
    /// </summary>
    bool initialLoadedd;

    MultiLoadRequest<UnityEngine.Object> settngLoadReq;

    /// <summary>
    /// Registry of everything loaded, keyed by id. Values are an AudioClip, an AudioClip[], an
    /// IList&lt;AudioClip&gt;, or a Simple, Multi or MultiLabel load request; Unload dispatches on
    /// this runtime type and throws for anything else. Clips sit under the data id and the request
    /// that produced them under LD_ plus that id.
    /// </summary>
    Dictionary<string, object> loaded = new Dictionary<string, object>();
    /// <summary>
    /// Maps each clip name to every label that references it, built once from the label settings;
    /// RemoveReferenceAudioClip uses it to unlink a clip from all its labels when the clip is
    /// unloaded.
    /// </summary>
    Dictionary<string, List<string>> clip2Label = new Dictionary<string, List<string>>();

    /// <summary>
    /// Newest menu BGM label asked for. coPlayMenuBgm keeps looping until the label it just handled
    /// equals this, so a request made during a load is picked up; an empty value means stop and
    /// unload.
    /// </summary>
    string menu_bgm_label_req = "";

    /// <summary>
    /// Callbacks of every playMenuBgm call since the coroutine started; they are combined with +=
    /// and fired once when it settles, then cleared.
    /// </summary>
    System.Action menu_loaded_callback = null;
    /// <summary>
    /// Non-null while coPlayMenuBgm runs; playMenuBgm starts a coroutine only when this is null, so
    /// at most one runs at a time.
    /// </summary>
    Coroutine co_menu_bgm_load = null;


    /// <summary>
    /// Label set last passed to loadBattleBgm; playBattleBgm reads a label from it and
    /// unloadBattleBgm unloads all its labels and clears it.
    /// </summary>
    BattleBgmParameter m_BattleBgmParameter = null;

    /// <summary>
    /// SFX種類
    /// </summary>
    public enum SfxKind
    {
        /// <summary>
        /// The lower-cased name picks the asset group to load and the name as written is the data
        /// id, e.g. Battle loads "battle" and is stored under "Battle" with the request under
        /// "LD_Battle".
        /// </summary>
        System = 0,
        Testmode = 1,
        Demo = 2,
        Battle = 3,
    }

    /// <summary>
    /// バトルBGMタイプ
    /// </summary>
    public enum BattleBgmType
    {
        /// <summary>
        /// Invalid (0) means no battle track; the rest count up from 1 in declared order.
        /// playBattleBgm compares these values with &gt; while a Goal or Last track plays, so
        /// reordering members changes which requests are ignored.
        /// </summary>
        Invalid = 0,

        IntroHito,
        IntroOni,
        NormalHito,
        NormalOni,
        ShortHito,
        Last,
        FullChargeHito,
        FullChargeOni,
        Change,
        GoalHito,
        GoalOni,
        Win,
        Lose,
        Draw,
    }


    /// <summary>
    /// バトルBGMパラメーター
    /// </summary>
    public class BattleBgmParameter
    {
        /// <summary>
        /// One label per BattleBgmType other than Invalid; loadBattleBgm loads all fourteen and
        /// playBattleBgm picks one through its switch.
        /// </summary>
        public string introHitoLabel;
        public string introOniLabel;
        public string mainHitoLabel;
        public string mainOniLabel;
        public string shortHitoLabel;
        public string lastOneLabel;
        public string fullChargeHitoLabel;
        public string fullChargeOniLabel;
        public string roleChangeLabel;
        public string goalHitoLabel;
        public string goalOniLabel;
        public string winLabel;
        public string loseLabel;
        public string drawLabel;


        /// <summary>
        /// Parameter order differs from field order: fullChargeHito and fullChargeOni come before
        /// lastOne here, so positional arguments must follow this list, not the fields.
        /// </summary>
        public BattleBgmParameter(string introHito, string introOni,
            string mainHito, string mainOni, string shortHito,
            string fullChargeHito, string fullChargeOni,
            string lastOne, string roleChange, string goalHito, string goalOni,
            string winLabel, string loseLabel, string drawLabel)
        {
            introHitoLabel = introHito;
            introOniLabel = introOni;
            mainHitoLabel = mainHito;
            mainOniLabel = mainOni;
            shortHitoLabel = shortHito;
            fullChargeHitoLabel = fullChargeHito;
            fullChargeOniLabel = fullChargeOni;
            lastOneLabel = lastOne;
            roleChangeLabel = roleChange;
            goalHitoLabel = goalHito;
            goalOniLabel = goalOni;
            this.winLabel = winLabel;
            this.loseLabel = loseLabel;
            this.drawLabel = drawLabel;
        }


        /// <summary>
        /// One label per line, used by the log written in loadBattleBgm.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("intro(hito) : " + introHitoLabel);
            sb.AppendLine("intro(oni) : " + introOniLabel);
            sb.AppendLine("main(hito) : " + mainHitoLabel);
            sb.AppendLine("main(oni) : " + mainOniLabel);
            sb.AppendLine("short(hito) : " + shortHitoLabel);
            sb.AppendLine("fullcharge(hito) : " + fullChargeHitoLabel);
            sb.AppendLine("fullcharge(oni) : " + fullChargeOniLabel);
            sb.AppendLine("lastone : " + lastOneLabel);
            sb.AppendLine("rolechange : " + roleChangeLabel);
            sb.AppendLine("goal(hito) : " + goalHitoLabel);
            sb.AppendLine("goal(oni) : " + goalOniLabel);
            sb.AppendLine("win : " + winLabel);
            sb.AppendLine("lose : " + loseLabel);
            sb.AppendLine("draw : " + drawLabel);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Type of the battle track started last; Invalid until the first playBattleBgm and again after
    /// unloadBattleBgm.
    /// </summary>
    BattleBgmType m_bgmType = BattleBgmType.Invalid;

    /// <summary>
    /// Instance id of the battle track now tracked, or INSTANCE_ID_ERROR; stopBattleBgm fades it
    /// out and resets it.
    /// </summary>
    int m_BattleBgmStreamId = AudioDefine.INSTANCE_ID_ERROR;
    /// <summary>
    /// Instance id of the battle sub BGM, which is started as a 2D SFX; stopBattleSubBgm fades it
    /// out over 0.5 s.
    /// </summary>
    int m_BattleSubBgmId = AudioDefine.INSTANCE_ID_ERROR;



    /// <summary>
    /// 待機画面BGM
    /// </summary>
    string menu_bgm_label = "";
    /// <summary>
    /// Instance id of the menu track named by menu_bgm_label, or INSTANCE_ID_ERROR; coPlayMenuBgm
    /// and stopMenuBgm stop it before unloading that label.
    /// </summary>
    int menuBgm = AudioDefine.INSTANCE_ID_ERROR;

    /// <summary>
    /// Suffix for battle voice ids: character 12 gives data id VOX_012_BATTLE and request id
    /// LD_VOX_012_BATTLE; UnloadVoxBattleAll removes every voice id ending with it.
    /// </summary>
    const string VOX_BATTLE_TAG = "_BATTLE";

    /// <summary>
    /// A second call returns at once. AudioManager is initialized, then the loader is asked for the
    /// settings assets; everything else happens in the callback, so isInitialLoaded, not
    /// initialized, tells callers the tables are in.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }

        AudioManager.Initialize();

        //settings load
        settngLoadReq = ContentsAssetLoader.LoadAudioSettings((_address, _list) =>
        {
            // An empty or missing list only logs; initialLoadedd is still set below, so code
            // polling isInitialLoaded is not left waiting.
            if (_list == null || _list.Count == 0)
            {
                LogError("settings load error");
            }
            else
            {
                // Indexes the assets by name. The lookups below need entries named MasterSettings,
                // CategorySettings, LabelSettings and Audio3DSettings; a missing one makes the
                // indexer throw KeyNotFoundException, and two assets sharing a name make Add
                // throw.
                Dictionary<string, UnityEngine.Object> _settings = new Dictionary<string, UnityEngine.Object>();
                foreach (var item in _list)
                {
                    _settings.Add(item.name, item);
                }

                // The three tables load in this order; a failed one is logged and the next is
                // still tried.
                if (!AudioManager.LoadBinaryTable((_settings["MasterSettings"] as TextAsset).bytes))
                {
                    LogError("AudioManager.LoadBinaryTable failed : MasterSettings");
                }

                if (!AudioManager.LoadBinaryTable((_settings["CategorySettings"] as TextAsset).bytes))
                {
                    LogError("AudioManager.LoadBinaryTable failed : CategorySettings");
                }

                if (!AudioManager.LoadBinaryTable((_settings["LabelSettings"] as TextAsset).bytes))
                {
                    LogError("AudioManager.LoadBinaryTable failed : LabelSettings");
                }

                AudioManager.SetAudio3DSettings(_settings["Audio3DSettings"] as Audio3DSettings);


                // Loads the System SFX and the voices of character 0 as soon as the tables are in;
                // unloadAll keeps exactly these ids (System, LD_System and keys starting with
                // VOX_000 or LD_VOX_000).
                LoadSfx(SfxKind.System);
                LoadVox(0);

                // Builds clip2Label from every label's clip names: a clip used by labels A and B
                // ends up as clip -> [A, B].
                var names = AudioManager.GetLabelNameList();
                for (int ii = 0; ii < names.Length; ii++)
                {
                    var label = names[ii];

                    var clips = AudioManager.GetAudioClipNames(label);
                    foreach (var clip in clips)
                    {
                        if (!clip2Label.ContainsKey(clip))
                        {
                            clip2Label.Add(clip, new List<string>() { label });
                        }
                        else
                        {
                            var list = clip2Label[clip];

                            //ちゃんとリンクを解除せずに繰り返すと、label衝突が起こるらしく・・・
                            if (list.FindIndex(_item => _item.CompareTo(label) == 0) < 0)
                            {
                                list.Add(label);
                            }
                        }
                    }
                }
            }
            initialLoadedd = true;
        });

        // Set before the asynchronous settings load ends, so calls made in between pass the
        // initialized checks while tables may still be missing.
        initialized = true;
    }


    /// <summary>
    /// SFXロード
    /// </summary>
    public static void LoadSfx(SfxKind kind, System.Action callback = null)
    {
        // Static entry points like this forward to the singleton Instance; the lower-case instance
        // methods hold the logic.
        SingletonBehaviour<UJKAudio>.Instance.loadSfx(kind, callback);
    }
    /// <summary>
    /// SFXロード
    /// </summary>
    public void loadSfx(SfxKind kind, System.Action callback = null)
    {
        // Before Initialize nothing loads, but the callback still runs so callers waiting on it go
        // on.
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        // data_id is the enum name (e.g. "System") and holds the clips; multi_req_id ("LD_System")
        // holds the loader request.
        var data_id = kind.ToString();
        var multi_req_id = "LD_" + data_id;
        if (IsExistsId(data_id))
        {
            Callback(callback);
            return;
        }
        // A load still running answers this caller when it ends; a finished one that stored no
        // clips failed, so it is dropped and loaded again.
        if (IsExistsId(multi_req_id))
        {
            var request = loaded[multi_req_id] as MultiLoadRequest<AudioClip>;
            if (!request.IsFinish)
            {
                request.Callback += (_address, _list) => Callback(callback);
                return;
            }
            Unload(multi_req_id);
        }

        // The loader gets the lower-cased name while the ids keep the enum's casing.
        var load = ContentsAssetLoader.LoadAudioSfx(kind.ToString().ToLower(), (_address, _list) =>
        {
            // A failed load logs and still answers the caller; its request stays under
            // multi_req_id.
            if (_list == null || _list.Count == 0)
            {
                LogError("sfx load error " + data_id);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("LoadSfx {0}", kind));
                foreach (var item in _list)
                {
                    sb.AppendLine("  " + item.name);
                }
                Log(sb.ToString());

                // Registers each clip with AudioManager and relinks labels before storing the list
                // under data_id.
                AddLoaded(data_id, _list);
            }
            Callback(callback);
        });

        // The request is recorded under multi_req_id so later calls can find a running or finished
        // load.
        AddLoaded(multi_req_id, load);

    }

    /// <summary>
    /// SFXアンロード
    /// </summary>
    public static void UnloadSfx(SfxKind kind, System.Action callback = null)
    {
        // Unlike the load wrappers, this reads the instance field and, when it is null, only
        // answers the callback instead of going through Instance.
        if (UJKAudio.instance == null)
        {
            Callback(callback);
            return;
        }

        UJKAudio.Instance.unloadSfx(kind, callback);
    }
    /// <summary>
    /// SFXアンロード
    /// </summary>
    public void unloadSfx(SfxKind kind, System.Action callback = null)
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        var data_id = kind.ToString();
        var multi_req_id = "LD_" + data_id;
        // Clips are removed first, then the request is disposed; Unload only logs a warning for an
        // id that is absent.
        Unload(data_id);
        Unload(multi_req_id);
        Callback(callback);
    }

    /// <summary>
    /// SFX再生
    /// </summary>
    public static int PlaySfx(string label)
    {
        return SingletonBehaviour<UJKAudio>.Instance.playSfx(label);
    }
    /// <summary>
    /// SFX再生
    /// </summary>
    public int playSfx(string label)
    {
        // Returns INSTANCE_ID_ERROR before Initialize; otherwise the AudioManager instance id,
        // which callers can pass to Stop or IsPlaying.
        if (!initialized)
        {
            return AudioDefine.INSTANCE_ID_ERROR;
        }

        // Plays without a position; failure is only logged and the error id is returned.
        int ret = AudioManager.Play2D(label);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning(string.Format("playSfx error label={0} ret={1}", label, ret));
        }
        else
        {
            Log(string.Format("playSfx abel={0} ret={1}", label, ret));
        }
        return ret;
    }


    /// <summary>
    /// 3DSFX再生
    /// </summary>
    public static int Play3DSfx(string label, GameObject target)
    {
        return SingletonBehaviour<UJKAudio>.Instance.play3DSfx(label, target);
    }
    /// <summary>
    /// 3DSFX再生
    /// </summary>
    public int play3DSfx(string label, GameObject target)
    {
        if (!initialized)
        {
            return AudioDefine.INSTANCE_ID_ERROR;
        }

        // Play3D takes the target GameObject for the sound's position; failure is logged and the
        // error id returned.
        int ret = AudioManager.Play3D(label, target);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning(string.Format("play3DSfx error label={0} ret={1}", label, ret));
        }
        else
        {
            Log(string.Format("play3DSfx abel={0} ret={1}", label, ret));
        }
        return ret;
    }

    /// <summary>
    /// BGMロード
    /// </summary>
    public static void LoadBgm(string label, System.Action callback = null)
    {
        SingletonBehaviour<UJKAudio>.Instance.loadBgm(label, callback);
    }
    /// <summary>
    /// BGMロード
    /// </summary>
    public void loadBgm(string label, System.Action callback = null)
    {
        // Unlike SFX and voice loads, a BGM label is resolved to one clip name through the label
        // settings, loaded as a single clip, and stored as a one-element AudioClip[] under the
        // label.
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        Log("loadBgm label=" + label);
        if (IsExistsId(label))
        {   //ロード済み

            Log("loadBgm exists label=" + label);
            Callback(callback);
            return;

        }

        //ラベルから名前取得
        var clip_name = AudioManager.GetAudioClipName(label);

        // The label doubles as data id: label X gives data id X and request id LD_X. loadBattleBgm
        // passes fourteen labels, so two equal labels share one entry.
        var data_id = label;
        var multi_req_id = "LD_" + label;
        // A failed load drops its request below, so one still held here is running: this caller
        // is answered when it ends.
        if (IsExistsId(multi_req_id))
        {
            StartCoroutine(coWaitLoad(data_id, multi_req_id, callback));
            return;
        }
        var load = ContentsAssetLoader.LoadAudioBgm(clip_name, (address, ac) =>
            {
                // A null clip means failure: the request is dropped so the next loadBgm starts
                // over, and any coWaitLoad sees it gone and releases its caller.
                if (ac != null)
                {
                    AddLoaded(data_id, new AudioClip[] { ac });
                }
                else
                {
                    LogError("bgm load error " + label);
                    Unload(multi_req_id);
                }
                Callback(callback);
            });
        // Recorded after the loader call; the failure path above removes this same id.
        AddLoaded(multi_req_id, load);
    }

    /// <summary>
    /// Answers a caller once the running load of data_id has stored its clips or failed.
    /// </summary>
    IEnumerator coWaitLoad(string data_id, string multi_req_id, System.Action callback)
    {
        // Polls once per frame until clips appear under data_id or the request under multi_req_id
        // is removed by a failure or an unload; the callback runs either way and does not say
        // which happened.
        while (!IsExistsId(data_id) && IsExistsId(multi_req_id))
        {
            yield return null;
        }
        Callback(callback);
    }

    /// <summary>
    /// BGMアンロード
    /// </summary>
    public static void UnloadBgm(string label, System.Action callback = null)
    {
        if (UJKAudio.instance == null)
        {
            Callback(callback);
            return;
        }

        UJKAudio.Instance.unloadBgm(label, callback);
    }
    /// <summary>
    /// BGMアンロード
    /// </summary>
    public void unloadBgm(string label, System.Action callback = null)
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        Log("unloadBgm label=" + label);
        //ラベルから名前取得
        var clip_name = AudioManager.GetAudioClipName(label);

        //despose
        var data_id = label;
        var multi_req_id = "LD_" + label;
        // Clips and request are both keyed by the label; each missing one only logs a warning.
        Unload(data_id);
        Unload(multi_req_id);
        Callback(callback);
    }

    /// <summary>
    /// BGM再生
    /// </summary>
    public static int PlayBgm(string label, float delay = -1)
    {
        return SingletonBehaviour<UJKAudio>.Instance.playBgm(label, delay);
    }
    /// <summary>
    /// BGM再生
    /// </summary>
    public int playBgm(string label, float delay = -1)
    {
        // delay is passed straight to AudioManager.Play; playBattleBgm passes -1 unless it wants a
        // 3.5 s or 0.7 s delay.
        if (!initialized)
        {
            return AudioDefine.INSTANCE_ID_ERROR;
        }

        // With no handler the check is skipped; a false answer returns INSTANCE_ID_ERROR without
        // logging.
        if (BgmPlayCheck != null)
        {
            if (BgmPlayCheck(label) == false) return AudioDefine.INSTANCE_ID_ERROR;
        }

        int ret = AudioManager.Play(label, delay);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning("playBgm error " + label);
        }
        else
        {
            Log(string.Format("playBgm label={0} ret={1}", label, ret));
        }
        return ret;
    }

    /// <summary>
    /// Stops every instance of the label through AudioManager.StopLabel; fadeTime defaults to -1.
    /// </summary>
    public static void StopBgm(string label, float fadeTime = -1)
    {
        UJKAudio.Instance.stopBgm(label, fadeTime);
    }
    public void stopBgm(string label, float fadeTime = -1)
    {
        if (!initialized)
        {
            return;
        }

        AudioManager.StopLabel(label, fadeTime);

        Log("stopBgm label=" + label);
    }

    /// <summary>
    /// 待機画面BGM
    /// </summary>
    public static void PlayMenuBgm(string label, System.Action callback = null)
    {
        SingletonBehaviour<UJKAudio>.Instance.playMenuBgm(label, callback);
    }
    /// <summary>
    /// 待機画面BGM
    /// </summary>
    public void playMenuBgm(string label, System.Action callback = null)
    {
        // Even before Initialize the callback runs, so a caller waiting for menu BGM goes on.
        if (!initialized)
        {
            CallbackUtil.InvokeSafety(callback);
            return;
        }
        Log("playMenuBgm " + label);

        // Only the newest label is kept while callbacks pile up: calls for A then B in quick
        // succession end with only B playing and both callbacks firing once B settles.
        menu_bgm_label_req = label;
        menu_loaded_callback += callback;

        // A running coroutine sees the new request at its next loop check, so no second coroutine
        // is started.
        if (co_menu_bgm_load == null) co_menu_bgm_load = StartCoroutine(coPlayMenuBgm());
    }

    /// <summary>
    /// Handles menu BGM changes one at a time. Each pass takes the current request, loads it unless
    /// it is already playing, stops and unloads the old track, and plays the new one only if the
    /// request has not changed meanwhile; otherwise it loops. Example: A playing, B requested, C
    /// requested during B's load: B loads, A stops and unloads, B is not played; next pass unloads
    /// B, loads and plays C. An empty request just stops and unloads the current track.
    /// </summary>
    IEnumerator coPlayMenuBgm()
    {
        string label = null;

        do
        {
            // From the second pass on, unloads the label the previous pass handled before the new
            // request is taken.
            if (!string.IsNullOrEmpty(label))
            {
                var lock0 = new CallbackReceiver();
                UnloadBgm(label, lock0.Callback);
                yield return lock0;
            }

            label = menu_bgm_label_req;
            Log("coPlayMenuBgm label:" + label);


            bool playing = false;//再生済みかどうか

            //ロード済みならスキップ
            if (menu_bgm_label.CompareTo(label) == 0)
            {
                Log("再生済み " + label);
                // An equal label means it is already playing: this pass loads, stops and plays
                // nothing.
                playing = true;
            }
            else if (!string.IsNullOrEmpty(label))
            {
                var lock0 = new CallbackReceiver();
                // Waits for the load through a CallbackReceiver yielded to the coroutine; a failed
                // load also resumes here because loadBgm answers on failure.
                LoadBgm(label, lock0.Callback);
                yield return lock0;
            }

            // The old track is stopped and its label unloaded before the new one plays;
            // menu_bgm_label is cleared so a later pass does not unload it a second time.
            if (!playing)
            {
                //停止
                if (menuBgm != AudioDefine.INSTANCE_ID_ERROR)
                {
                    AudioManager.Stop(menuBgm);
                    menuBgm = AudioDefine.INSTANCE_ID_ERROR;
                }

                //前回のラベルアンロード
                if (!string.IsNullOrEmpty(menu_bgm_label))
                {
                    var lock0 = new CallbackReceiver();
                    UnloadBgm(menu_bgm_label, lock0.Callback);
                    yield return lock0;
                }
                menu_bgm_label = "";
            }

            // Plays only if no newer request came in during the waits above; otherwise the loaded
            // label is left for the next pass to unload.
            if (menu_bgm_label_req.CompareTo(label) == 0)
            {
                if (!playing)
                {
                    if (!string.IsNullOrEmpty(label))
                    {   //play
                        menuBgm = UJKAudio.PlayBgm(label);
                    }
                }
            }
            else
            {
                Log("coPlayMenuBgm 再ロード req:" + menu_bgm_label_req + " label:" + label);
            }
        } while (menu_bgm_label_req.CompareTo(label) != 0);


        // Records what now plays and clears the request, fires all gathered callbacks once, and
        // clears co_menu_bgm_load last so the next playMenuBgm starts a fresh coroutine.
        menu_bgm_label = label;
        menu_bgm_label_req = "";

        CallbackUtil.InvokeSafety(menu_loaded_callback);
        menu_loaded_callback = null;

        co_menu_bgm_load = null;
    }

    /// <summary>
    /// 待機画面BGM
    /// </summary>
    public static void StopMenuBgm()
    {
        SingletonBehaviour<UJKAudio>.Instance.stopMenuBgm();
    }
    /// <summary>
    /// 待機画面BGM
    /// </summary>
    public void stopMenuBgm()
    {
        if (!initialized)
        {
            return;
        }
        Log("stopMenuBgm");
        // While the coroutine runs, clearing the request makes it loop once more and tear the
        // track down itself; otherwise the track is stopped and its label unloaded here without
        // waiting.
        if (co_menu_bgm_load != null)
        {
            menu_bgm_label_req = "";
        }
        else
        {
            if (menuBgm != AudioDefine.INSTANCE_ID_ERROR)
            {
                AudioManager.Stop(menuBgm);
                menuBgm = AudioDefine.INSTANCE_ID_ERROR;
            }
            if (!string.IsNullOrEmpty(menu_bgm_label))
            {
                UnloadBgm(menu_bgm_label);
            }
            menu_bgm_label = "";
            menu_bgm_label_req = "";
        }
    }

    /// <summary>
    /// バトルBGMロード
    /// </summary>
    public static void LoadBattleBgm(BattleBgmParameter parameter, System.Action callback)
    {
        // The previous battle set is stopped and unloaded first, so only one set is loaded at a
        // time.
        UnloadBattleBgm();

        SingletonBehaviour<UJKAudio>.Instance.loadBattleBgm(parameter, callback);
    }
    /// <summary>
    /// バトルBGMロード
    /// </summary>
    public void loadBattleBgm(BattleBgmParameter parameter, System.Action callback)
    {
        if (!initialized)
        {
            CallbackUtil.InvokeSafety(callback);
            return;
        }
        Log(string.Format("loadBattleBgm {0}", parameter));

        // Stored before loading so playBattleBgm and unloadBattleBgm see the new labels at once.
        m_BattleBgmParameter = parameter;
        // Counts answers from the fourteen LoadBgm calls below; the callback fires on the
        // fourteenth, whether each load stored its clip, failed or was already present. A label
        // given twice is answered twice, once through coWaitLoad, so the count still reaches
        // fourteen.
        int loadCnt = 0;
        System.Action cb = () =>
        {
            if (++loadCnt == 14)
            {
                Log("loadBattleBgm finish");
                CallbackUtil.InvokeSafety(callback);
            }
        };

        LoadBgm(m_BattleBgmParameter.introHitoLabel, cb);
        LoadBgm(m_BattleBgmParameter.introOniLabel, cb);
        LoadBgm(m_BattleBgmParameter.mainHitoLabel, cb);
        LoadBgm(m_BattleBgmParameter.mainOniLabel, cb);
        LoadBgm(m_BattleBgmParameter.shortHitoLabel, cb);
        LoadBgm(m_BattleBgmParameter.lastOneLabel, cb);
        LoadBgm(m_BattleBgmParameter.fullChargeHitoLabel, cb);
        LoadBgm(m_BattleBgmParameter.fullChargeOniLabel, cb);
        LoadBgm(m_BattleBgmParameter.roleChangeLabel, cb);
        LoadBgm(m_BattleBgmParameter.goalHitoLabel, cb);
        LoadBgm(m_BattleBgmParameter.goalOniLabel, cb);
        LoadBgm(m_BattleBgmParameter.winLabel, cb);
        LoadBgm(m_BattleBgmParameter.loseLabel, cb);
        LoadBgm(m_BattleBgmParameter.drawLabel, cb);
    }

    /// <summary>
    /// バトルBGM再生
    /// </summary>
    public static void PlayBattleBgm(BattleBgmType bgmType)
    {
        SingletonBehaviour<UJKAudio>.Instance.playBattleBgm(bgmType);
    }
    /// <summary>
    /// バトルBGM再生
    /// </summary>
    public void playBattleBgm(BattleBgmType bgmType)
    {
        if (!initialized)
        {
            return;
        }

        Log(string.Format("playBattleBgm bgmType={0}", bgmType));

        // Any battle request stops menu BGM first, even one skipped below.
        StopMenuBgm();

        // Asking for the type already playing leaves the track as it is.
        if (m_bgmType == bgmType)
        {
            return;
        }

        //ゴールBGM再生中なら、ひとかおに戻るまで再生をスキップ
        if (m_bgmType == BattleBgmType.GoalHito || m_bgmType == BattleBgmType.GoalOni)
        {
            // Goal values follow every type but Win, Lose and Draw, so while a Goal track plays
            // only a higher value replaces it: GoalHito gives way to GoalOni, Win, Lose or Draw,
            // while GoalOni does not give way to GoalHito.
            if (m_bgmType > bgmType)
            {
                Log(string.Format("playBattleBgm cancel(playing Goal) bgmType={0}", bgmType));
                return;
            }
        }

        //最後の一人再生中なら、再生をスキップ
        if (m_bgmType == BattleBgmType.Last && (int)m_bgmType > (int)bgmType)
        {
            Log(string.Format("playBattleBgm cancel(playing Last) bgmType={0}", bgmType));
            return;
        }

        // Full charge requests fade the old track over 2.5 s instead of 0.5 s.
        float stopFadeTime = 0.5f;
        if (bgmType == BattleBgmType.FullChargeHito || bgmType == BattleBgmType.FullChargeOni) stopFadeTime = 2.5f;
        stopBattleBgm(stopFadeTime);

        //役割交代時にリズム音を停止する
        if (bgmType == BattleBgmType.Change) stopBattleSubBgm();

        string label;
        switch (bgmType)
        {
            case BattleBgmType.IntroHito: label = m_BattleBgmParameter.introHitoLabel; break;
            case BattleBgmType.IntroOni: label = m_BattleBgmParameter.introOniLabel; break;
            case BattleBgmType.NormalHito: label = m_BattleBgmParameter.mainHitoLabel; break;
            case BattleBgmType.NormalOni: label = m_BattleBgmParameter.mainOniLabel; break;
            case BattleBgmType.ShortHito: label = m_BattleBgmParameter.shortHitoLabel; break;
            case BattleBgmType.FullChargeHito: label = m_BattleBgmParameter.fullChargeHitoLabel; break;
            case BattleBgmType.FullChargeOni: label = m_BattleBgmParameter.fullChargeOniLabel; break;
            case BattleBgmType.Last: label = m_BattleBgmParameter.lastOneLabel; break;
            case BattleBgmType.Change: label = m_BattleBgmParameter.roleChangeLabel; break;
            case BattleBgmType.GoalHito: label = m_BattleBgmParameter.goalHitoLabel; break;
            case BattleBgmType.GoalOni: label = m_BattleBgmParameter.goalOniLabel; break;
            case BattleBgmType.Win: label = m_BattleBgmParameter.winLabel; break;
            case BattleBgmType.Lose: label = m_BattleBgmParameter.loseLabel; break;
            case BattleBgmType.Draw: label = m_BattleBgmParameter.drawLabel; break;
            // Invalid or an unlisted value throws ArgumentException after the current track has
            // been stopped. The lookups need loadBattleBgm first; with m_BattleBgmParameter null
            // they throw NullReferenceException.
            default: throw new ArgumentException();
        }

        // Full charge waits 3.5 s unless it follows Change, in which case it passes -1 like other
        // types; Last waits 0.7 s.
        float playDelay = -1;
        if (m_bgmType != BattleBgmType.Change && (bgmType == BattleBgmType.FullChargeHito || bgmType == BattleBgmType.FullChargeOni)) playDelay = 3.5f;
        else if (bgmType == BattleBgmType.Last) playDelay = 0.7f;

        // m_bgmType changes even when playBgm fails or BgmPlayCheck refuses, so a repeat of the
        // same type is then ignored.
        m_BattleBgmStreamId = playBgm(label, playDelay);
        m_bgmType = bgmType;
    }

    /// <summary>
    /// バトルBGM停止
    /// </summary>
    public static void StopBattleBgm(float fadeTime = 0.5f)
    {
        SingletonBehaviour<UJKAudio>.Instance.stopBattleBgm(fadeTime);
    }
    /// <summary>
    /// バトルBGM停止
    /// </summary>
    public void stopBattleBgm(float fadeTime = 0.5f)
    {
        if (!initialized)
        {
            return;
        }

        Log("stopBattleBgm");
        // Only the tracked instance is stopped; other BGM started through PlayBgm keeps playing.
        if (m_BattleBgmStreamId != AudioDefine.INSTANCE_ID_ERROR)
        {
            AudioManager.Stop(m_BattleBgmStreamId, fadeTime);
            m_BattleBgmStreamId = AudioDefine.INSTANCE_ID_ERROR;
        }
    }


    /// <summary>
    /// バトル用サブBGMの種類
    /// </summary>
    public enum SubBgm
    {
        /// <summary>
        /// Each value maps to an SFX label in s_SubBgmLabels; a value missing there is logged and
        /// ignored by playBattleSubBgm.
        /// </summary>
        SadakoSkill = 0,
    }

    /// <summary>
    /// バトル用サブBGMラベルリスト
    /// </summary>
    static readonly Dictionary<UJKAudio.SubBgm, string> s_SubBgmLabels = new Dictionary<SubBgm, string>()
    {
        { SubBgm.SadakoSkill, "SFX_BTL_005_SKILL1" },
    };

    /// <summary>
    /// バトル用サブBGMを再生
    /// </summary>
    public static void PlayBattleSubBgm(SubBgm sbgm)
    {
        SingletonBehaviour<UJKAudio>.Instance.playBattleSubBgm(sbgm);
    }
    /// <summary>
    /// バトル用サブBGMを再生
    /// </summary>
    public void playBattleSubBgm(SubBgm sbgm)
    {
        if (!initialized)
        {
            return;
        }

        // The current sub BGM is faded out first, even when the new type is then rejected.
        stopBattleSubBgm();

        if (!s_SubBgmLabels.ContainsKey(sbgm))
        {
            LogWarning(string.Format("invalid sub bgm type {0}", sbgm));
            return;
        }

        Log(string.Format("playBattleSubBgm {0}", sbgm));
        // Played through PlaySfx as a 2D sound; its id is kept for stopBattleSubBgm.
        m_BattleSubBgmId = UJKAudio.PlaySfx(s_SubBgmLabels[sbgm]);
    }

    /// <summary>
    /// サブBGM停止
    /// </summary>
    public static void StopBattleSubBgm()
    {
        SingletonBehaviour<UJKAudio>.Instance.stopBattleSubBgm();
    }

    /// <summary>
    /// サブBGM停止
    /// </summary>
    public void stopBattleSubBgm()
    {
        if (!initialized)
        {
            return;
        }

        if (m_BattleSubBgmId != AudioDefine.INSTANCE_ID_ERROR)
        {
            AudioManager.Stop(m_BattleSubBgmId, 0.5f);
            m_BattleSubBgmId = AudioDefine.INSTANCE_ID_ERROR;
        }
    }

    /// <summary>
    /// バトルBGM アンロード
    /// </summary>
    public static void UnloadBattleBgm()
    {
        if (UJKAudio.instance == null)
        {
            return;
        }
        UJKAudio.Instance.unloadBattleBgm();
    }
    /// <summary>
    /// バトルBGM アンロード
    /// </summary>
    public void unloadBattleBgm()
    {
        if (!initialized)
        {
            return;
        }
        Log("unloadBattleBgm");

        // Both tracks are stopped before their clips go; with no set loaded the unload block is
        // skipped.
        stopBattleSubBgm();
        stopBattleBgm();

        if (m_BattleBgmParameter != null)
        {
            UnloadBgm(m_BattleBgmParameter.introHitoLabel);
            UnloadBgm(m_BattleBgmParameter.introOniLabel);
            UnloadBgm(m_BattleBgmParameter.mainHitoLabel);
            UnloadBgm(m_BattleBgmParameter.mainOniLabel);
            UnloadBgm(m_BattleBgmParameter.shortHitoLabel);
            UnloadBgm(m_BattleBgmParameter.lastOneLabel);
            UnloadBgm(m_BattleBgmParameter.fullChargeHitoLabel);
            UnloadBgm(m_BattleBgmParameter.fullChargeOniLabel);
            UnloadBgm(m_BattleBgmParameter.roleChangeLabel);
            UnloadBgm(m_BattleBgmParameter.goalHitoLabel);
            UnloadBgm(m_BattleBgmParameter.goalOniLabel);
            UnloadBgm(m_BattleBgmParameter.winLabel);
            UnloadBgm(m_BattleBgmParameter.loseLabel);
            UnloadBgm(m_BattleBgmParameter.drawLabel);

            m_BattleBgmParameter = null;
        }

        // Resets state so the next playBattleBgm of any type is not taken as a repeat and no Goal
        // or Last rule applies.
        m_bgmType = BattleBgmType.Invalid;

        m_BattleBgmStreamId = AudioDefine.INSTANCE_ID_ERROR;
        m_BattleSubBgmId = AudioDefine.INSTANCE_ID_ERROR;
    }




    /// <summary>
    /// ボイスロード
    /// </summary>
    public static void LoadVox(int idChara, System.Action callback = null, string tag = "")
    {
        SingletonBehaviour<UJKAudio>.Instance.loadVox(idChara, callback, tag);
    }
    /// <summary>
    /// ボイスロード
    /// </summary>
    public void loadVox(int idChara, System.Action callback = null, string tag = "")
    {
        // Ids join a three-digit character number and the tag: 7 with the battle tag gives
        // VOX_007_BATTLE and LD_VOX_007_BATTLE. The loader itself receives only idChara.
        if (!initialized)
        {
            Callback(callback);
            return;
        }
        Log(string.Format("loadVox idChara:{0} tag:{1}", idChara, tag));

        string data_id = "VOX_" + idChara.ToString("000") + tag;
        string multi_req_id = "LD_VOX_" + idChara.ToString("000") + tag;
        // Unlike loadSfx, only the request is checked: a finished one answers at once, even if it
        // stored no clips, and a running one adds the caller to its callback.
        if (IsExistsId(multi_req_id))
        {
            var load = loaded[multi_req_id] as MultiLoadRequest<AudioClip>;
            if (load.IsFinish)
            {
                //終了済み
                Callback(callback);
            }
            else
            {
                load.Callback += (_address, _list) =>
                {
                    Callback(callback);
                };
            }
            return;
        }

        var request = ContentsAssetLoader.LoadAudioVox(idChara, (_address, _list) =>
         {
             // On failure the request stays, so later loadVox calls for this id return at once
             // without loading again until unloadVox removes it.
             if (_list == null || _list.Count == 0)
             {
                 LogError("vox load error " + data_id);
             }
             else
             {
                 AddLoaded(data_id, _list);
             }
             Callback(callback);
         });

        AddLoaded(multi_req_id, request);
    }

    /// <summary>
    /// ボイスアンロード
    /// </summary>
    public static void UnloadVox(int idChara, System.Action callback = null, string tag = "")
    {
        if (UJKAudio.instance == null)
        {
            Callback(callback);
            return;
        }
        UJKAudio.Instance.unloadVox(idChara, callback, tag);
    }

    /// <summary>
    /// ボイスアンロード
    /// </summary>
    public void unloadVox(int idChara, System.Action callback = null, string tag = "")
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }
        Log(string.Format("unloadVox idChara:{0} tag:{1}", idChara, tag));

        string data_id = "VOX_" + idChara.ToString("000") + tag;
        string multi_req_id = "LD_VOX_" + idChara.ToString("000") + tag;
        // Each id is checked first, so unloading a set that is not there logs no warning.
        if (IsExistsId(data_id))
        {
            Unload(data_id);
        }

        if (IsExistsId(multi_req_id))
        {
            Unload(multi_req_id);
        }

        Callback(callback);
    }


    /// <summary>
    /// バトル用のボイスロード
    /// </summary>
    public static void LoadBattleVox(int idChara, System.Action callback = null)
    {
        LoadVox(idChara, callback, VOX_BATTLE_TAG);
    }
    /// <summary>
    /// バトル用のボイスアンロード
    /// </summary>
    public static void UnloadBattleVox(int idChara, System.Action callback = null)
    {
        UnloadVox(idChara, callback, VOX_BATTLE_TAG);
    }

    public static void UnloadVoxBattleAll(System.Action callback = null)
    {
        if (UJKAudio.instance == null)
        {
            Callback(callback);
            return;
        }
        UJKAudio.Instance.unloadVoxTagAll(VOX_BATTLE_TAG, callback);
    }

    /// <summary>
    /// Keys are collected first because a Dictionary cannot change while its Keys are enumerated,
    /// then clip entries are unloaded before request entries. Matching is by prefix and suffix:
    /// with _BATTLE both VOX_003_BATTLE and LD_VOX_003_BATTLE match, as would a label id from
    /// loadVoxLabel with that ending; an empty tag matches every voice id.
    /// </summary>
    public void unloadVoxTagAll(string tag, System.Action callback = null)
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        List<string> tags = new List<string>();



        foreach (var item in UJKAudio.Instance.loaded.Keys)
        {
            if ((item.StartsWith("VOX_") && item.EndsWith(tag))
                || (item.StartsWith("LD_VOX_") && item.EndsWith(tag)))
            {
                tags.Add(item);
            }
        }

        foreach (var item in tags)
        {
            if (!item.StartsWith("LD_"))
            {
                Unload(item);
            }
        }
        foreach (var item in tags)
        {
            if (item.StartsWith("LD_"))
            {
                Unload(item);
            }
        }
        Callback(callback);
    }

    /// <summary>
    /// ラベルのロード
    /// </summary>
    public static void LoadVoxLabel(string label, System.Action callback = null)
    {
        SingletonBehaviour<UJKAudio>.Instance.loadVoxLabel(label, callback);
    }
    /// <summary>
    /// ラベルのロード
    /// </summary>
    public void loadVoxLabel(string label, System.Action callback = null)
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        // Label voice ids are VOX_ plus the label. Unlike loadVox, stored clips are checked first
        // and a failure drops the request, so the next call loads again.
        string data_id = "VOX_" + label;
        string multi_req_id = "LD_VOX_" + label;
        if (IsExistsId(data_id))
        {
            Callback(callback);
            return;
        }
        if (IsExistsId(multi_req_id))
        {
            // A load of this label is running: coWaitLoad answers the caller when it ends or
            // fails.
            StartCoroutine(coWaitLoad(data_id, multi_req_id, callback));
            return;
        }

        var load = ContentsAssetLoader.LoadAudioVoxLabel(label, (_keys, _list) =>
        {
            if (_list == null || _list.Count == 0)
            {
                LogError("vox multi keys load error " + data_id);
                Unload(multi_req_id);
            }
            else
            {
                AddLoaded(data_id, _list);
            }
            Callback(callback);
        });

        AddLoaded(multi_req_id, load);
    }

    /// <summary>
    /// ラベルのアンロード
    /// </summary>
    public static void UnloadVoxLabel(string label, System.Action callback = null)
    {
        if (UJKAudio.instance == null)
        {
            Callback(callback);
            return;
        }
        UJKAudio.Instance.unloadVoxLabel(label, callback);

    }

    /// <summary>
    /// ラベルのアンロード
    /// </summary>
    public void unloadVoxLabel(string label, System.Action callback = null)
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }

        string data_id = "VOX_" + label;
        string multi_req_id = "LD_VOX_" + label;
        Unload(data_id);
        Unload(multi_req_id);
        Callback(callback);
    }

    /// <summary>
    /// ボイス再生
    /// </summary>
    public static int PlayVox(string label)
    {
        return SingletonBehaviour<UJKAudio>.Instance.playVox(label);
    }
    /// <summary>
    /// ボイス再生
    /// </summary>
    public int playVox(string label)
    {
        // Plays a 2D voice by label; unlike playSfx a failure is not logged here, leaving that to
        // the callers.
        if (!initialized)
        {
            return AudioDefine.INSTANCE_ID_ERROR;
        }

        Log("playVox " + label);
        int ret = AudioManager.Play2D(label);
        return ret;
    }



    /// <summary>
    /// Each slot from Slot1 to Slot6 has an entry in m_CharaVoicePlayStatusList; Invalid has none
    /// and is rejected by the play methods.
    /// </summary>
    public enum SLOT
    {
        Invalid = 0,
        Slot1 = 1,
        Slot2 = 2,
        Slot3 = 3,
        Slot4 = 4,
        Slot5 = 5,
        Slot6 = 6,
    }

    /// <summary>
    /// チャラ種類
    /// </summary>
    public enum CharaType
    {
        Invalid = 0,
        Hito = 1,
        Oni = 2,
    }

    /// <summary>
    /// チャラ種類一覧
    /// </summary>
    static String CharaTypeToString(CharaType type)
    {
        // Label part for a character type: H or O; Invalid throws ArgumentException.
        switch (type)
        {
            case CharaType.Hito: return "H";
            case CharaType.Oni: return "O";
            default:
                throw new ArgumentException();
        }
    }

    /// <summary>
    /// 再生状態
    /// </summary>
    class SlotStatus
    {
        /// <summary>
        /// Voice last started in a slot and its priority; both are replaced only when a new voice
        /// actually starts.
        /// </summary>
        public int instance_id;
        public int priority;

        public SlotStatus()
        {
            instance_id = AudioDefine.INSTANCE_ID_ERROR;
            priority = 0;
        }
    }

    /// <summary>
    /// One status per slot, created up front so lookups need no insertion; a voice in one slot
    /// never affects another slot.
    /// </summary>
    Dictionary<SLOT, SlotStatus> m_CharaVoicePlayStatusList = new Dictionary<SLOT, SlotStatus>()
    {
        { SLOT.Slot1, new SlotStatus() },
        { SLOT.Slot2, new SlotStatus() },
        { SLOT.Slot3, new SlotStatus() },
        { SLOT.Slot4, new SlotStatus() },
        { SLOT.Slot5, new SlotStatus() },
        { SLOT.Slot6, new SlotStatus() },
    };

    /// <summary>
    /// Instance id of the last system voice; each new system voice stops it first, so these methods
    /// keep at most one playing.
    /// </summary>
    int m_SysVoxPlayId = AudioDefine.INSTANCE_ID_ERROR;


    /// <summary>
    /// システム種類
    /// </summary>
    public enum SystemType
    {
        Invalid = 0,
        White = 1,
        Black = 2,
    }

    /// <summary>
    /// システム種類一覧
    /// </summary>
    public static String SystemTypeToString(SystemType type)
    {
        // Label part for a system type: W or B; Invalid throws ArgumentException.
        switch (type)
        {
            case SystemType.White: return "W";
            case SystemType.Black: return "B";
            default:
                throw new ArgumentException();
        }
    }

    /// <summary>
    /// チャラ用ボイス再生
    /// </summary>
    public static int PlayCharaVox(SLOT slot, int idChara, CharaType type, string name, int priority = 0)
    {
        // Builds VOX_ + three-digit id + _ + H or O + _ + name, e.g. idChara 5, Oni and "win" give
        // VOX_005_O_win.
        var label = "VOX_" + idChara.ToString("000") + "_" + CharaTypeToString(type) + "_" + name;
        return SingletonBehaviour<UJKAudio>.Instance.playCharaVox(slot, label, priority);
    }
    /// <summary>
    /// チャラ用ボイス再生
    /// </summary>
    public static int PlayCharaVox(SLOT slot, int idChara, string name, int priority = 0)
    {
        // Same without the type part: idChara 5 and "win" give VOX_005_win.
        var label = "VOX_" + idChara.ToString("000") + "_" + name;
        return SingletonBehaviour<UJKAudio>.Instance.playCharaVox(slot, label, priority);
    }
    /// <summary>
    /// チャラ用ボイス再生
    /// </summary>
    public static int PlayCharaVox(SLOT slot, string label, int priority = 0)
    {
        return SingletonBehaviour<UJKAudio>.Instance.playCharaVox(slot, label, priority);
    }


    /// <summary>
    /// チャラ用ボイス再生
    /// </summary>
    public int playCharaVox(SLOT slot, string label, int priority = 0)
    {
        // An unknown slot returns -1 without logging.
        if (!m_CharaVoicePlayStatusList.ContainsKey(slot))
        {
            //error
            return -1;
        }

        var status = m_CharaVoicePlayStatusList[slot];
        bool stop = false;
        if (status.instance_id != AudioDefine.INSTANCE_ID_ERROR)
        {
            // The slot's previous voice counts as active when its status is not the enum default.
            // An equal or higher new priority marks it to be stopped; a lower one cancels the new
            // voice only while the old one is Ready, otherwise the new voice plays alongside it
            // and takes over the slot.
            var state = AudioManager.GetInstanceStatus(status.instance_id);

            //再生状態
            if (state != default(AudioDefine.INSTANCE_STATUS))
            {
                Log(string.Format("playStatus={0}", state));

                //再生中
                if (status.priority <= priority)
                {
                    //停止 再生するので
                    stop = true;
                }
                else if (state == AudioDefine.INSTANCE_STATUS.Ready)
                {
                    //優先度で再生キャンセル
                    Log(string.Format("playCharaVox cancel(priority) label={0} priority={1},{2}", label, status.priority, priority));
                    return AudioDefine.INSTANCE_ID_ERROR;
                }
            }
        }


        // The old voice is stopped only after the new one started, so a failed play leaves the
        // slot and its voice as they were.
        int ret = PlayVox(label);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning(string.Format("playCharaVox error label={0} priority={1} ret={2}", label, priority, ret));
        }
        else
        {
            Log(string.Format("playCharaVox label={0} priority={1} ret={2}", label, priority, ret));

            if (stop)
            {
                AudioManager.Stop(status.instance_id);
                status.instance_id = AudioDefine.INSTANCE_ID_ERROR;
            }
            status.instance_id = ret;
            status.priority = priority;
        }
        return ret;
    }


    /// <summary>
    /// チャラ用3Dボイス再生
    /// </summary>
    public static int Play3DCharaVox(SLOT slot, int idChara, CharaType type, string name, GameObject target, int priority = 0)
    {
        var label = "VOX_" + idChara.ToString("000") + "_" + CharaTypeToString(type) + "_" + name;
        return SingletonBehaviour<UJKAudio>.Instance.play3DCharaVox(slot, label, target, priority);
    }
    /// <summary>
    /// チャラ用3Dボイス再生
    /// </summary>
    public static int Play3DCharaVox(SLOT slot, int idChara, string name, GameObject target, int priority = 0)
    {
        var label = "VOX_" + idChara.ToString("000") + "_" + name;
        return SingletonBehaviour<UJKAudio>.Instance.play3DCharaVox(slot, label, target, priority);
    }
    /// <summary>
    /// チャラ用3Dボイス再生
    /// </summary>
    public static int Play3DCharaVox(SLOT slot, string label, GameObject target, int priority = 0)
    {
        return SingletonBehaviour<UJKAudio>.Instance.play3DCharaVox(slot, label, target, priority);
    }


    /// <summary>
    /// チャラ用3Dボイス再生
    /// </summary>
    public int play3DCharaVox(SLOT slot, string label, GameObject target, int priority)
    {
        // Same slot and priority rules as playCharaVox, but the voice is placed on target and an
        // unknown slot logs an error and returns INSTANCE_ID_ERROR.
        if (!m_CharaVoicePlayStatusList.ContainsKey(slot))
        {
            //error
            LogError(string.Format("invalid slot id {0}", slot));
            return AudioDefine.INSTANCE_ID_ERROR;
        }

        var status = m_CharaVoicePlayStatusList[slot];
        bool stop = false;
        if (status.instance_id != AudioDefine.INSTANCE_ID_ERROR)
        {
            var state = AudioManager.GetInstanceStatus(status.instance_id);

            //再生状態
            if (state != default(AudioDefine.INSTANCE_STATUS))
            {
                //再生中
                if (status.priority <= priority)
                {
                    //停止 再生するので
                    stop = true;
                }
                else if (state == AudioDefine.INSTANCE_STATUS.Ready)
                {
                    //優先度で再生キャンセル
                    Log(string.Format("playCharaVox cancel(priority) label={0} priority={1},{2}", label, status.priority, priority));
                    return AudioDefine.INSTANCE_ID_ERROR;
                }
            }
        }


        int ret = AudioManager.Play3D(label, target);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning(string.Format("play3DCharaVox error label={0} ret={1}", label, ret));
        }
        else
        {
            // The success log reads target's name and position, so target must not be null here.
            Log(string.Format("play3DCharaVox label={0} ret={1} target={2}{3}", label, ret, target.name, target.transform.position));

            if (stop)
            {
                AudioManager.Stop(status.instance_id);
            }
            status.instance_id = ret;
            status.priority = priority;
        }
        return ret;
    }

    /// <summary>
    /// システム用ボイス再生
    /// </summary>
    public static int PlaySysVox(SystemType type, string name)
    {
        return SingletonBehaviour<UJKAudio>.Instance.playSysVox(type, name);
    }
    /// <summary>
    /// システム用ボイス再生
    /// </summary>
    public int playSysVox(SystemType type, string name)
    {
        // Label is VOX_SYS_ + W or B + _ + name, e.g. White and "start" give VOX_SYS_W_start.
        // There is no initialized check here; PlayVox returns the error id before Initialize.
        var label = "VOX_SYS_" + SystemTypeToString(type) + "_" + name;

        // The previous system voice is stopped even if the new one then fails, leaving
        // m_SysVoxPlayId at the error id.
        if (m_SysVoxPlayId != AudioDefine.INSTANCE_ID_ERROR)
        {
            AudioManager.Stop(m_SysVoxPlayId);
            m_SysVoxPlayId = AudioDefine.INSTANCE_ID_ERROR;
        }
        int ret = PlayVox(label);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning(string.Format("playSysVox error label={0} ret={1}", label, ret));
        }
        else
        {
            Log(string.Format("playSysVox label={0} ret={1}", label, ret));
        }
        m_SysVoxPlayId = ret;

        return ret;
    }



    /// <summary>
    /// システム用ボイス再生
    /// </summary>
    public static int PlaySysVox(string name)
    {
        return SingletonBehaviour<UJKAudio>.Instance.playSysVox(name);
    }
    /// <summary>
    /// システム用ボイス再生
    /// </summary>
    public int playSysVox(string name)
    {
        // Same as the typed overload, with label VOX_SYS_ + name.
        var label = "VOX_SYS_" + name;

        if (m_SysVoxPlayId != AudioDefine.INSTANCE_ID_ERROR)
        {
            AudioManager.Stop(m_SysVoxPlayId);
            m_SysVoxPlayId = AudioDefine.INSTANCE_ID_ERROR;
        }
        int ret = PlayVox(label);
        if (ret == AudioDefine.INSTANCE_ID_ERROR)
        {
            LogWarning(string.Format("playSysVox error label={0} ret={1}", label, ret));
        }
        else
        {
            Log(string.Format("playSysVox label={0} ret={1}", label, ret));
        }
        m_SysVoxPlayId = ret;

        return ret;
    }


    /// <summary>
    /// すべてアンロード
    /// </summary>
    public static void UnloadAll(System.Action callback = null)
    {
        if (UJKAudio.instance == null)
        {
            Callback(callback);
            return;
        }
        UJKAudio.Instance.unloadAll(callback);
    }
    /// <summary>
    /// すべてアンロード
    /// </summary>
    public void unloadAll(System.Action callback = null)
    {
        if (!initialized)
        {
            Callback(callback);
            return;
        }
        Log("unloadAll");

        // Stops and unloads battle and menu BGM, then unloads every entry except the System SFX
        // set and ids starting with VOX_000 or LD_VOX_000, the sets Initialize loads; that prefix
        // also keeps VOX_000_BATTLE. Keys are gathered first since the dictionary cannot change
        // during enumeration, and clip entries go before their requests.
        unloadBattleBgm();
        stopMenuBgm();


        List<string> tags = new List<string>();

        string sfxSys = SfxKind.System.ToString();
        string multi_req_sfx_sys = "LD_" + sfxSys;

        foreach (var item in UJKAudio.Instance.loaded.Keys)
        {
            if (item.CompareTo(sfxSys) != 0
                && item.CompareTo(multi_req_sfx_sys) != 0
                && !item.StartsWith("VOX_000")
                && !item.StartsWith("LD_VOX_000"))
            {
                tags.Add(item);
            }
        }

        foreach (var item in tags)
        {
            if (!item.StartsWith("LD_"))
            {
                Unload(item);
            }
        }
        foreach (var item in tags)
        {
            if (item.StartsWith("LD_"))
            {
                Unload(item);
            }
        }
        Callback(callback);
    }

    /// <summary>
    /// Every callback in this class runs through CallbackUtil.InvokeSafety, directly or via this
    /// helper.
    /// </summary>
    static void Callback(System.Action callback)
    {
        CallbackUtil.InvokeSafety(callback);
    }

    /// <summary>
    /// 再生中か
    /// </summary>
    public static bool IsPlaying(int instanceId)
    {
        return SingletonBehaviour<UJKAudio>.Instance.isPlaying(instanceId);
    }
    /// <summary>
    /// 再生中か
    /// </summary>
    public bool isPlaying(int instanceId)
    {
        // Before Initialize always false; afterwards true when the manager reports any status
        // other than the enum default for the id.
        if (!initialized)
        {
            return false;
        }
        var stat = AudioManager.GetInstanceStatus(instanceId);
        return stat != default(AudioDefine.INSTANCE_STATUS);
    }

    /// <summary>
    /// 停止
    /// </summary>
    public static void Stop(int instanceId, float fadeTime = -1)
    {
        SingletonBehaviour<UJKAudio>.Instance.stop(instanceId, fadeTime);
    }
    /// <summary>
    /// 停止
    /// </summary>
    public void stop(int instanceId, float fadeTime = -1)
    {
        if (!initialized)
        {
            return;
        }
        Log(string.Format("stop instanceId={0} fadeTime={1}", instanceId, fadeTime));

        AudioManager.Stop(instanceId, fadeTime);
    }



    /// <summary>
    /// ラベルで停止
    /// </summary>
    public static void StopLabel(string label, float fadeTime = -1)
    {
        SingletonBehaviour<UJKAudio>.Instance.stopLabel(label, fadeTime);
    }
    /// <summary>
    /// ラベルで停止
    /// </summary>
    public void stopLabel(string label, float fadeTime = -1)
    {
        if (!initialized)
        {
            return;
        }

        Log(string.Format("stopLabel label={0} fadeTime={1}", label, fadeTime));

        AudioManager.StopLabel(label, fadeTime);
    }


    /// <summary>
    /// 全ボイス停止
    /// </summary>
    public static void StopAllVox(float fadeTime = -1)
    {
        SingletonBehaviour<UJKAudio>.Instance.stopAllVox(fadeTime);
    }
    /// <summary>
    /// 全ボイス停止
    /// </summary>
    public void stopAllVox(float fadeTime = -1)
    {
        if (!initialized)
        {
            return;
        }

        // Stops every sound in the VOICE category, the same category name setVolume adjusts.
        AudioManager.StopCategory("VOICE", fadeTime);
    }

    /// <summary>
    /// 全停止
    /// </summary>
    public static void StopAll(float fadeTime = -1)
    {
        SingletonBehaviour<UJKAudio>.Instance.stopAll(fadeTime);
    }
    /// <summary>
    /// 全停止
    /// </summary>
    public void stopAll(float fadeTime = -1)
    {
        if (!initialized)
        {
            return;
        }

        // Stops every sound; the instance ids tracked in this class keep their values.
        AudioManager.StopAll(fadeTime);
    }

    /// <summary>
    /// アテンションに関係なくボリューム設定
    /// </summary>
    /// <param name="value">値</param>
    public static void SetVolume(int value, int attract)
    {
        SingletonBehaviour<UJKAudio>.Instance.setVolume(value, attract);
    }

    /// <summary>
    /// アテンションに関係なくボリューム設定
    /// </summary>
    /// <param name="value">値</param>
    public void setVolume(int value, int attract)
    {
        // value is a 0 to 30 level and attract a percentage applied to every category but COIN.
        // conv maps 0 to 0, 30 to 1, otherwise v/30, then applies GetVolumeCurve. Example: value
        // 15, attract 50 give value1 = curve(0.5) ≈ 0.24 and value2 = curve(7.5/30 = 0.25) ≈ 0.09.
        if (!initialized)
        {
            return;
        }
        if (value < 0 || value > 30)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (attract < 0 || value > 100)
        {
            throw new ArgumentOutOfRangeException();
        }

        Func<float, float> conv = v =>
        {
            float val = 0;
            if (v == 0)
            {
                val = 0f;
            }
            else if (v == 30)
            {
                val = 1f;
            }
            else
            {
                val = v / 30f;
                val = Mathf.Clamp(val, 0f, 1f);
            }

            return GetVolumeCurve(val);
        };

        var value1 = conv(value);
        // attract scales the level before the curve, not after: value * attract / 100 is a float,
        // so 15 at 50 becomes 7.5.
        var value2 = conv(value * attract / 100f);


        Log(string.Format("SetVolume({0},{1}) => {2},{3}", value, attract, value1, value2));
        // BGM, SE and VOICE take the attract-scaled value2; COIN takes value1 and so ignores
        // attract.
        AudioManager.SetCategoryVolume("BGM", value2);
        AudioManager.SetCategoryVolume("SE", value2);
        AudioManager.SetCategoryVolume("COIN", value1);
        AudioManager.SetCategoryVolume("VOICE", value2);
    }

    /// <summary>
    /// テストモードの値とアテンション状態からボリューム設定
    /// </summary>
    /// <param name="isAttract">アテンション中か</param>
	public static void SetVolumeViaTestModeValue(bool isAttract)
    {
        SingletonBehaviour<UJKAudio>.Instance.setVolumeViaTestModeValue(isAttract);
    }

    /// <summary>
    /// テストモードの値とアテンション状態からボリューム設定
    /// </summary>
    /// <param name="isAttract">アテンション中か</param>
	public void setVolumeViaTestModeValue(bool isAttract)
    {
        if (!initialized)
        {
            return;
        }
        var vol = TestModeSkeleton.CabinetManager.Sound.Data.SoundVolume;
        // Outside attract mode the percentage is 100, so value1 and value2 match.
        var attract = (isAttract) ? TestModeSkeleton.CabinetManager.Sound.Data.SoundVolumeInAttractMode : 100;

        SetVolume(vol, attract);
    }



    /// <summary>
    /// Maps 0..1 onto 0..1 along (10^x - 1) / 9: 0 gives 0, 0.5 about 0.24, 1 gives 1, so low
    /// levels come out quieter than linear.
    /// </summary>
    static float GetVolumeCurve(float fval)
    {
        return (float)((System.Math.Pow(10, fval) - 1) / 9);
    }




    // ----------------------------------------

    bool IsExistsId(string id)
    {
        return loaded.ContainsKey(id);
    }

    /// <summary>
    /// Each clip overload adds the clips to AudioManager, relinks all labels through
    /// SetAudioClipToLabelAll, then records the entry; Dictionary.Add throws for an id already in
    /// loaded.
    /// </summary>
    void AddLoaded(string id, AudioClip clip)
    {
        AudioManager.AddAudioClip(clip);
        AudioManager.SetAudioClipToLabelAll();
        loaded.Add(id, clip);
        Log(string.Format("AddLoaded(AudioClip) id : {0} , loaded:{1}", id, loaded.Count));
    }

    void AddLoaded(string id, AudioClip[] clips)
    {
        AudioManager.AddAudioClip(clips);
        AudioManager.SetAudioClipToLabelAll();
        loaded.Add(id, clips);
        Log(string.Format("AddLoaded(AudioClip[]) id : {0} , loaded:{1}", id, loaded.Count));
    }

    void AddLoaded(string id, IList<AudioClip> clips)
    {
        foreach (var clip in clips)
        {
            AudioManager.AddAudioClip(clip);
        }
        AudioManager.SetAudioClipToLabelAll();
        loaded.Add(id, clips);
        Log(string.Format("AddLoaded(IList<AudioClip>) id : {0} , loaded:{1}", id, loaded.Count));
    }

    /// <summary>
    /// Request overloads only record the request; its clips are registered later, when the load
    /// callback stores them under the data id.
    /// </summary>
    void AddLoaded(string id, MultiLoadRequest<AudioClip> load)
    {
        loaded.Add(id, load);
        Log(string.Format("AddLoaded(MultiLoadRequest<AudioClip>) id : {0} , loaded:{1}", id, loaded.Count));
    }

    void AddLoaded(string id, SimpleLoadRequest<AudioClip> load)
    {
        loaded.Add(id, load);
        Log(string.Format("AddLoaded(SimpleLoadRequest<AudioClip>) id : {0} , loaded:{1}", id, loaded.Count));
    }

    void AddLoaded(string id, MultiLabelLoadRequest<AudioClip> load)
    {
        loaded.Add(id, load);
        Log(string.Format("AddLoaded(MultiKeysLoadRequest<AudioClip>) id : {0} , loaded:{1}", id, loaded.Count));
    }

    /// <summary>
    /// Clip entries are removed from AudioManager by name and unlinked from every label in
    /// clip2Label; request entries are disposed. Any other stored type throws, and a missing id
    /// only logs a warning.
    /// </summary>
    void Unload(string id)
    {
        if (!loaded.ContainsKey(id))
        {
            LogWarning("Unload not contains : " + id);
            return;
        }
        Log(string.Format("Unload id : {0} , loaded:{1}", id, loaded.Count));

        if (loaded[id] is AudioClip)
        {
            var clip = loaded[id] as AudioClip;
            AudioManager.RemoveAudioClip(clip.name);

            RemoveReferenceAudioClip(clip.name);
        }
        else if (loaded[id] is AudioClip[])
        {
            foreach (AudioClip clip in loaded[id] as AudioClip[])
            {
                AudioManager.RemoveAudioClip(clip.name);
                RemoveReferenceAudioClip(clip.name);
            }
        }
        else if (loaded[id] is IList<AudioClip>)
        {
            foreach (AudioClip clip in loaded[id] as IList<AudioClip>)
            {
                AudioManager.RemoveAudioClip(clip.name);
                RemoveReferenceAudioClip(clip.name);
            }
        }
        else if (loaded[id] is SimpleLoadRequest<AudioClip>)
        {
            (loaded[id] as SimpleLoadRequest<AudioClip>).Dispose();
        }
        else if (loaded[id] is MultiLoadRequest<AudioClip>)
        {
            (loaded[id] as MultiLoadRequest<AudioClip>).Dispose();
        }
        else if (loaded[id] is MultiLabelLoadRequest<AudioClip>)
        {
            (loaded[id] as MultiLabelLoadRequest<AudioClip>).Dispose();
        }
        else
        {
            throw new System.Exception();
        }

        loaded.Remove(id);
    }


    /// <summary>
    /// Unsets every label that lists this clip, including labels shared with clips that stay
    /// loaded; AddLoaded calls SetAudioClipToLabelAll on each later load. A clip missing from
    /// clip2Label only logs a warning.
    /// </summary>
    void RemoveReferenceAudioClip(string clipName)
    {
        if (clip2Label.ContainsKey(clipName))
        {
            foreach (var item in clip2Label[clipName])
            {
                AudioManager.UnsetAudioClipToLabel(item);
            }
        }
        else
        {
            LogWarning("clip2Label not contains : " + clipName);
        }
    }
}
