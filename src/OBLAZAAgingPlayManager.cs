/*
 * Drives an unattended play run. While enabled, it installs an aging IO behaviour that wraps the
 * current one, and a per-frame coroutine tops up slot-one credit and injects random taps or drags.
 * It also hands player control to CPU agents. When a GameStage scene's CPU manager finishes
 * initializing, each battle unit's chase input is saved and swapped for its CPU agent's input.
 * Disabling the component turns the CPU brains off and restores the saved inputs. EnableAging
 * tracks whether the component is enabled.
 */
using ChaseGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// UJK端末で稼働テストを実行する時に使うコンポーネント
/// </summary>
public class OBLAZAAgingPlayManager : MonoBehaviour
{
    /// <summary>
	/// アギング有効化
	/// </summary>
	public static bool EnableAging { get; protected set; }

    public static bool isShortMode { get; set; } = false;

    private const int MaxCredit = 5;
    private const int MaxTouchCount = 3;
    private const int MinDragFrame = 2;
    private const int MaxDragFrame = 8;
    private const float TimeScale = 20f;

    private System.Random m_Random;
    private AgingIOBehaviour m_Io;
    private SubTouchDebug m_DebugTouch;
    private List<IChaseBattleInput> tmpChaseBattleInputs = null;
    private void OnEnable()
    {
        m_Random = new System.Random();
        m_Io = new AgingIOBehaviour(UJKIO.GetCurrentBehaviour());
        m_DebugTouch = new SubTouchDebug();
        UJKIO.ReplaceBehaviour(m_Io);

        StartCoroutine(CoAginMain());
        StartCpu();

        EnableAging = true;
        Debug.Log("OBLAZAAgingPlayManager : aging ON");
    }

    private void OnDisable()
    {
        UJKIO.ReplaceBehaviour(null);

        EnableAging = false;
        StopCpu();

        Time.timeScale = 1f;
        Debug.Log("OBLAZAAgingPlayManager : aging OFF");
    }


    private IEnumerator CoAginMain()
    {
        while (true)
        {
            //-----------------------------
            // クレジットチャージ
            //-----------------------------
            ChargeCredit();

            //-----------------------------
            // タッチ
            //-----------------------------
            UpdateTouch();

            // 動かす
            yield return null;
        }
    }

    private void ChargeCredit()
    {
        CreditManager.Credit credit = CreditManager.Instance.GetCredit(CreditManager.SlotIndex.Slot1);
        // Free play skips charging. Otherwise DebugService(1) is called once per frame while
        // slot-one credit is below 5, so credit climbs toward that cap a frame at a time.
        if (CreditManager.GetTransInfoFromTestModeValue().isFree == false && credit.credit < MaxCredit)
        {
            CreditManager.Instance.DebugService(1);
        }
    }

    private void UpdateTouch()
    {
        // New touches are generated only while fewer than this many are in progress, so at most
        // three overlap with multitouch on and one without.
        int countTouchMax = Input.multiTouchEnabled ? MaxTouchCount : 1;
        if (m_DebugTouch.TouchCount < countTouchMax)
        {
            Vector3 randomPos = m_DebugTouch.RnadomPosition();
            if (m_Random.Next(0, 10) == 0) // 確率10%
            {
                // Random.Next excludes its upper bound, so drags last 2 to 7 frames; the random
                // position picked above is used only for taps.
                int frame = m_Random.Next(MinDragFrame, MaxDragFrame);
                m_DebugTouch.RandomMove(frame, 0.1f, 0);
            }
            else
            {
                m_DebugTouch.SingleTap(randomPos, 0.1f, 0);
            }
        }
    }

    private void UpdateTimeScale()
    {
        var tutorialSceneExists = SceneManager.GetSceneByName("TutorialRoot").IsValid();
        // Speedup only at short mode.
        if (tutorialSceneExists && isShortMode)
        {
            Time.timeScale = TimeScale;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// CPUをスタートする前にCPUが待機状態になるよう制御する
    /// </summary>
    private void StartCpu()
    {
        // If a GameStage scene is already loaded, its CPU manager may have finished initializing
        // before this component was enabled. In that case the handler runs immediately as well as
        // being subscribed, and sceneLoaded covers stages loaded later.
        if (ContainsSceneStartWithName("GameStage"))
        {
            var cpuManager = this.FindObjectOfInterface<ICpuManager>();
            if (cpuManager.IsFinishInitialize)
            {
                onCpuInitialized();
            }
            cpuManager.OnInitializeCpuManger += onCpuInitialized;
        }
        SceneManager.sceneLoaded += onLoadGameStage;
    }

    /// <summary>
    /// CPUをストップする時にCPUがすぐに動くように制御する
    /// </summary>
    private void StopCpu()
    {
        SceneManager.sceneLoaded -= onLoadGameStage;
        var cpuManager = this.FindObjectOfInterface<ICpuManager>();
        var battlePlayerUnit = this.FindObjectOfInterface<IBattlePlayerUnitRoot>();
        if (cpuManager == null || battlePlayerUnit == null) return;

        // CPUのチェイスバトル入力を無効にする
        if (cpuManager != null && cpuManager.CpuAgents != null && cpuManager.CpuAgents.Length > 0)
        {
            System.Array.ForEach(cpuManager.CpuAgents, cpu => cpu.CpuAgentBrain.IsEnable = false);
            cpuManager.OnInitializeCpuManger -= onCpuInitialized;
        }
        // チェイスバトル入力を反映する
        if (tmpChaseBattleInputs != null && tmpChaseBattleInputs.Count >= battlePlayerUnit.BattlePlayerUnits.Length)
        {
            // Saved inputs are restored by index only when there is one per unit, which
            // onCpuInitialized provides by adding exactly one entry per unit.
            for (int i = 0; i < battlePlayerUnit.BattlePlayerUnits.Length; i++)
            {
                battlePlayerUnit.BattlePlayerUnits[i].SyncUseCase.ChaseBattleInput = tmpChaseBattleInputs[i];
            }
        }
        tmpChaseBattleInputs = null;
    }

    /// <summary>
    /// GameStageが読み込まれた時にCPUが初期化できたらCPUをスタンバイ状態にするイベントを設定する
    /// </summary>
    private void onLoadGameStage(Scene scene, LoadSceneMode loadSceneMode)
    {
        // This is a prefix match, so any scene whose name begins with GameStage gets its CPU
        // manager subscribed.
        if (scene.name.StartsWith("GameStage"))
        {
            var cpuManager = this.FindObjectOfInterface<ICpuManager>();
            cpuManager.OnInitializeCpuManger += onCpuInitialized;
        }
    }

    private void onCpuInitialized()
    {
        var cpuManager = this.FindObjectOfInterface<ICpuManager>();
        // CPUを待機状態に入る
        foreach (var cpu in cpuManager.CpuAgents)
        {
            cpu.CpuAgentBrain.IsEnable = true;
        }

        // The list is index-aligned with the battle units. Each entry holds the unit's own input,
        // or the CPU agent's input when the unit has none, so StopCpu can put back one input per
        // unit. The code relies on CpuAgents having at least as many entries as there are units,
        // with agent i driving unit i.
        tmpChaseBattleInputs = new List<IChaseBattleInput>();
        var battlePlayerUnits = this.FindObjectOfInterface<IBattlePlayerUnitRoot>().BattlePlayerUnits;
        for(int i = 0; i < battlePlayerUnits.Length; i++)
        {
            if(battlePlayerUnits[i].SyncUseCase != null && battlePlayerUnits[i].SyncUseCase.ChaseBattleInput != null)
            {
                // プレイヤー操作用チェイスバトル入力を退避する
                tmpChaseBattleInputs.Add(battlePlayerUnits[i].SyncUseCase.ChaseBattleInput);
            }
            else
            {
                tmpChaseBattleInputs.Add(cpuManager.CpuAgents[i].CpuInput);
            }
            if (battlePlayerUnits[i].SyncUseCase != null)
            {
                // CPUのチェイスバトル入力に差し替える
                battlePlayerUnits[i].SyncUseCase.ChaseBattleInput = cpuManager.CpuAgents[i].CpuInput;
            }
        }
    }

    /// <summary>
    /// 指名した文字で始まるシーンの名前を含めているかどうかを確認する
    /// </summary>
    /// <param name="sceneName">シーンの名前</param>
    private bool ContainsSceneStartWithName(string sceneName)
    {
        // Checks every loaded scene and returns true on the first whose name starts with the
        // prefix.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i).name.StartsWith(sceneName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 指名したインターフェイスを実装するコンポーネントを1つ探す
    /// </summary>
    /// <typeparam name="T">インターフェイスの型</typeparam>
    /// <returns>指名したインターフェイスを実装するコンポーネント</returns>
    private T FindObjectOfInterface<T>() where T : class
    {
        // FindObjectsOfType returns only active objects. The first component implementing T is
        // returned, so with several implementers the code does not fix which one is found, and
        // null means none was found.
        var components = FindObjectsOfType<Component>();
        foreach (Component component in components)
        {
            if (component is T)
            {
                return component as T;
            }
        }
        return null;
    }

}
