/*
 * Runs the boot diagnostic screen. Start finds every class carrying AcDiagnosticItemAttribute in
 * the assemblies from AcFrameUtility.GetAssemblies, sorts them by priority, and creates an
 * instance plus a cloned UI row for each. It then starts two coroutines. CoMain runs the items one
 * at a time: an Ng result goes to error mode, Ea3Confirm runs the license agreement, and finishing
 * every item goes to main mode. CoCheckFactorySetting, used only right after Initial mode, can
 * pause CoMain while TEST is held and reset to factory settings. Update copies each item's status
 * to its row every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ブート時の診断
/// </summary>
public class AcFrameDiagnostic : MonoBehaviour
{
    /// <summary>
    /// Pairs a diagnostic instance with its UI row. m_ItemList keeps these pairs in run order.
    /// </summary>
    private class Item
    {
        public AcDiagnosticItemBase item;
        public AcDiagnosticUiItem uiObj;
    }

    /// <summary>
    /// Set true only when CoMain reaches the end of all items without an Ng result.
    /// </summary>
    public static bool diagnosticFinish { get; protected set; }

    [SerializeField] private GameObject m_ItemUiOrg;
    [SerializeField] private Text m_TextFinalStatus;
    [SerializeField] private GameObject m_SceneTitle;
    [SerializeField] private GameObject m_contents;
    [SerializeField] private GameObject m_SuperAllFactorySetting;

    List<Item> m_ItemList = new List<Item>();
    /// <summary>
    /// The enumerator is kept so the factory check can stop it and later restart the same instance,
    /// which resumes from where it stopped.
    /// </summary>
    private IEnumerator m_CoMain;


    private void Start()
    {
        // ブートの診断項目のクラス検索
        var list = GetBootItemClass();

        // 優先順位で昇順にソート
        list.Sort((_x1, _x2) =>
        {
            // Indexing [0] relies on GetBootItemClass having kept only types that carry the
            // attribute.
            var x1 = System.Attribute.GetCustomAttributes(_x1, typeof(AcDiagnosticItemAttribute), true)[0] as AcDiagnosticItemAttribute;
            var x2 = System.Attribute.GetCustomAttributes(_x2, typeof(AcDiagnosticItemAttribute), true)[0] as AcDiagnosticItemAttribute;
            // Ascending by priority. For example, priorities 10 and 3 give 7, so the priority-3
            // item sorts first. List.Sort is not stable, so items with equal priority have no
            // fixed order.
            return x1.priority - x2.priority;
        });

        // ブート診断項目のリストを作成
        for(int i = 0; i < list.Count; i++)
        {
            Add(list[i]);
        }

        // テストフレーム
        m_ItemUiOrg.SetActive(false);
        m_TextFinalStatus.gameObject.SetActive(false);
        m_SuperAllFactorySetting.SetActive(false);

        m_CoMain = CoMain();
        StartCoroutine(m_CoMain);
        StartCoroutine(CoCheckFactorySetting());
    }

    private void Update()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            m_ItemList[i].uiObj.SetProgress(m_ItemList[i].item.status, m_ItemList[i].item.progress);
        }
    }

    private IEnumerator CoMain()
    {
        int loop = 0;
        // A manual index is used so the Ea3Confirm branch can run the same item again by
        // cancelling the increment.
        while (loop < m_ItemList.Count)
        {
            m_ItemList[loop].item.Start();
            // The first Update runs in the same frame as Start, before any yield. An item that
            // finishes inside ItemStart never receives Update.
            while (!IsFinish(m_ItemList[loop].item.status))
            {
                m_ItemList[loop].item.Update();
                yield return null;
            }
            // End is called once per run, whatever the final status.
            m_ItemList[loop].item.End();

            // 失敗
            var status = m_ItemList[loop].item.status;
            Debug.Log($"diagnostic {m_ItemList[loop].item.GetType().Name} : {status}");
            if (status == AcDiagnosticStatus.Ng)
            {
                m_TextFinalStatus.text = "FAILED";
                m_TextFinalStatus.color = Color.red;
                m_TextFinalStatus.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.5f);

                // A nonzero message code in ecode is preferred; otherwise the item's edata is
                // handed to error mode.
                if (m_ItemList[loop].item.ecode.isValid)
                {
                    AcFrameRoot.ChangeErrorMode(m_ItemList[loop].item.ecode);
                }
                else
                {
                    AcFrameRoot.ChangeErrorMode(m_ItemList[loop].item.edata);
                }
                yield break;
            }

            // Ea3
            if (status == AcDiagnosticStatus.Ea3Confirm)
            {
                EaLicenseAgree.Result agree_result = EaLicenseAgree.Result.Invalid;
                // The callback writes the scene's result, and the loop below waits until it is no
                // longer Invalid.
                EaLicenseAgree.StartScene(result => agree_result = result);

                while (agree_result == EaLicenseAgree.Result.Invalid) { yield return null; }

                // Reads the static EaLicenseAgree.result. The Test result closes the scene,
                // switches to Test mode and ends the boot sequence.
                if (EaLicenseAgree.result == EaLicenseAgree.Result.Test)
                {
                    EaLicenseAgree.EndScene(true);
                    AcFrameRoot.ChangeMode(AcSceneMode.Test);
                    yield break;
                }
                else
                {
                    yield return EaLicenseAgree.EndScene(false);
                    // Waits for the scene to close, then reruns the same item from Start, because
                    // this decrement cancels the increment below.
                    loop--;
                }
            }

            loop++;
        }

        // 全項目完了
        diagnosticFinish = true;
        m_TextFinalStatus.text = "COMPLETE";
        m_TextFinalStatus.color = Color.green;
        m_TextFinalStatus.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        AcFrameRoot.ChangeMainMode();
    }

    private IEnumerator CoCheckFactorySetting()
    {
        // The factory reset is only offered when coming straight from boot (Initial).
        if (AcFrameRoot.prevSceneMode != AcSceneMode.Initial)
        {
            yield break;
        }

        int index = -1;

        // BootItemIOの診断完了待ち
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            // The lookup is by type name string, so renaming that class makes this log an error
            // and skip the factory check entirely.
            if ("BootItemIO" == m_ItemList[i].item.GetType().Name)
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            Debug.LogError("Not found BootItemIO");
            yield break;
        }

        // Only Ok releases this wait. Any other final status leaves this coroutine waiting here
        // for good.
        while(m_ItemList[index].item.status != AcDiagnosticStatus.Ok) { yield return null; }

        // SUPER ALL FACTORY SETTING : 5秒間テストボタンを押したら工場出荷状態に戻す
        yield return null;
        float time = 0;
        bool paused = false;
        // TEST must already be held the first time this runs. Releasing it at any point before 5
        // seconds of accumulated frame time ends the check for good and resumes CoMain if it had
        // been paused.
        while (time < 5)
        {
            if (AcIO.GetIO().GetDigital(AcIOKey.TEST).isPress)
            {
                time += Time.deltaTime;
                // Stopping CoMain every frame while the button is held keeps the boot from moving
                // on to main mode during the hold.
                StopCoroutine(m_CoMain);
                paused = true;
                m_TextFinalStatus.text = "KEEP PUSHING TEST BUTTON TO CLEAR SETTING DATA.";
                m_TextFinalStatus.color = Color.red;
                m_TextFinalStatus.gameObject.SetActive(true);
                yield return null;
            }
            else
            {
                time = 0;
                if (paused)
                {
                    StartCoroutine(m_CoMain);
                }
                m_TextFinalStatus.text = "";
                m_TextFinalStatus.gameObject.SetActive(false);
                yield break;
            }
        }

        // After the full hold, CoMain stays stopped, and the factory-setting panel replaces the
        // diagnostic contents.
        m_TextFinalStatus.text = "CLEARING ...";
        yield return null;
        TestModeSkeleton.CabinetManager.SuperAllFactoryAndSave();

        m_SceneTitle.SetActive(false);
        m_contents.SetActive(false);
        m_SuperAllFactorySetting.SetActive(true);
        m_TextFinalStatus.text = "";
        m_TextFinalStatus.gameObject.SetActive(false);
    }

    bool IsFinish( AcDiagnosticStatus status )
    {
        // Wait and Progress mean the item is still running. Ok, Skip, Ng and Ea3Confirm all end
        // its loop.
        if( status == AcDiagnosticStatus.Progress || status == AcDiagnosticStatus.Wait )
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// 診断項目をリストに追加
    /// </summary>
    /// <param name="type">診断項目のコンポーネントクラスタイプ</param>
    void Add(Type type)
    {
        var item = new Item();
        // GetBootItemClass already filters out types without the attribute, so this throw is only
        // reachable from other callers.
        var attributes = System.Attribute.GetCustomAttributes(type, typeof(AcDiagnosticItemAttribute), true);
        if (attributes.Length == 0)
        {
            throw new ArgumentException();
        }

        // The type must derive from AcDiagnosticItemBase and have a public parameterless
        // constructor.
        item.item = Activator.CreateInstance(type) as AcDiagnosticItemBase;
        item.uiObj = Instantiate(m_ItemUiOrg, m_ItemUiOrg.transform.parent).GetComponent<AcDiagnosticUiItem>();
        var name = (attributes[0] as AcDiagnosticItemAttribute).name;
        item.uiObj.SetTitle(name);
        // Appends the title to the clone's hierarchy name, such as "...(Clone)<title>", so rows
        // can be told apart in the scene.
        item.uiObj.name = item.uiObj.name + "<" + name + ">";
        m_ItemList.Add(item);
    }

    void Add<T>() where T : AcDiagnosticItemBase
    {
        var item = new Item();
        var attributes = System.Attribute.GetCustomAttributes(typeof(T), typeof(AcDiagnosticItemAttribute), true);
        if (attributes.Length == 0)
        {
            throw new ArgumentException();
        }

        item.item = Activator.CreateInstance<T>();
        item.uiObj = Instantiate(m_ItemUiOrg, m_ItemUiOrg.transform.parent).GetComponent<AcDiagnosticUiItem>();
        var name = (attributes[0] as AcDiagnosticItemAttribute).name;
        item.uiObj.SetTitle(name);
        item.uiObj.name = item.uiObj.name + "<" + name + ">";
        m_ItemList.Add(item);
    }

    /// <summary>
    /// ブート項目クラスの検索
    /// </summary>
    static List<Type> GetBootItemClass()
    {
        var list = new List<Type>();
        var assemblies = AcFrameUtility.GetAssemblies();
        foreach(var assembly in assemblies)
        {
            var allType = assembly.GetTypes();
            foreach(var type in allType)
            {
                if(type.IsClass == false)
                {
                    continue;
                }

                // Inherit is true, so subclasses of an attributed class are found as well and
                // share its title and priority.
                var attributes = System.Attribute.GetCustomAttributes(type, typeof(AcDiagnosticItemAttribute), true);
                if(attributes.Length == 0)
                {
                    continue;
                }

                list.Add(type);
            }
        }

        return list;
    }
}
