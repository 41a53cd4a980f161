/*
 * Lets the operator view the network option held in CabinetManager.NetWork.Data by editing a
 * working copy kept in the options dictionary. Start binds each working value to its text, and
 * TestModeBase then drives the callbacks: OnUpdate steps a value, OnFactorySettings resets them
 * all, and IsModification reports whether any working value has changed. OnSave casts the working
 * integer back to the setting's enum and persists it. The scene-specific objects are hidden by
 * OnCall and shown again by OnReturn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト画面 - ネットワーク設定要素
    /// </summary>
    public class NetworkOptions : TestModeBase
    {
        /// <summary>
        /// シーン固有オブジェクト
        /// </summary>
        [SerializeField, Tooltip("シーン固有オブジェクト")]
        private GameObject[] uniqueObjects;

        /// <summary>
        /// e-amusement設定
        /// </summary>
        [SerializeField, Tooltip("e-amusement設定")]
        Text eAmusementText;

        #region TestModeBaseの実装
        protected override string TitleName { get { return "<l>NETWORK OPTIONS</l>"; } }

        void Start()
        {
            // The saved enum is passed as its integer value; the options dictionary is already
            // filled by its field initializer before Start runs.
            options["EAmusement"].Set((int)CabinetManager.NetWork.Data.EAmusement, eAmusementText);

            // FindAll matches by event name, so every element sharing the "EAmusement" key is
            // switched, not just the first.
            menuElements.FindAll(e => e.Event == "EAmusement").ForEach(e => { e.State = TestModeMenuElement.TextState.UnSelctable; });

            // e-amusementは固定表示
            StartOrResumeMainCoroutine();
        }
        protected override void OnUpdate(TestModeMenuElement element)
        {
            // ネットワーク設定
            if (SingletonBehaviour<TestModeInput>.Instance.IsAddValue() || SingletonBehaviour<TestModeInput>.Instance.IsSubValue())
            {
                // Only events that have a working value react, and other menu entries ignore the
                // add and subtract inputs; passing true steps the value up, false steps it down.
                if (options.ContainsKey(element.Event))
                    options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValue());
            }
        }
        protected override void OnCall(TestModeMenuElement element)
        {
            Array.ForEach(uniqueObjects, o => o.SetActive(false));
        }
        protected override void OnReturn(TestModeMenuElement element)
        {
            Array.ForEach(uniqueObjects, o => o.SetActive(true));
        }
        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            help.Set(element.Event == "EAmusement" ? TestModeHelp.HelpType.SelectChange : TestModeHelp.HelpType.SelectChange);
        }
        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            options.Values.ToList().ForEach(v => v.ToDefault());
        }
        protected override void OnSave()
        {
            CabinetManager.NetWork.Data.EAmusement = (CabinetDef.NetworkOptionsDef.EAmusement)options["EAmusement"].Current;
            CabinetManager.NetWork.Save();
        }
        protected override bool IsModification()
        {
            return options.Values.Any(v => v.IsModification);
        }
        #endregion

        private Dictionary<string, TestModeValue> options = new Dictionary<string, TestModeValue>()
        {
            {
                "EAmusement",
                new TestModeValue(
                    CabinetDef.NetworkOptionsDef.EAmusementSetting,
                    true,
                    TestModeValue.TextColorType.Default,
                    TestModeValue.ToOffOnString)
            }
        };
    }
}
