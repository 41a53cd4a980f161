/*
 * Runs the test-mode main menu on top of TestModeBase, using the required notice, help, input and
 * localization components. Start shows a wait notice and tears down gameplay state such as
 * sessions, audio, wipes, sprite data and unused assets in CoInitializeBeforeTestMode. It then
 * switches help to select/execute and starts the menu coroutine. The QCMode menu item stays
 * unselectable until the secret command succeeds, and leaving the menu while that item is selected
 * sets CabinetManager.IsQCMode. While the clock or stick settings still need initialization, the
 * first cursor and the focus markers point at those items, with Clock taking priority.
 */
using ChaseGame.System;
using CYNEBEX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
    [RequireComponent(typeof(TestModeNotice))]
    [RequireComponent(typeof(TestModeHelp))]
    [RequireComponent(typeof(TestModeInput))]
    [RequireComponent(typeof(TestModeLocalization))]
    public class TestModeMain : TestModeBase
    {
        [SerializeField, Tooltip("シーン固有オブジェクト")]
        private GameObject[] uniqueObjects;

        [SerializeField, Tooltip("隠しコマンド")]
        private TestModeSecretCommand command;

        [SerializeField]
        private GameObject focusIoCheck;
        [SerializeField]
        private GameObject focusClock;

        protected override string TitleName => $"<l>MAIN MENU</l>";

        /// <summary>
        /// CabinetManager.Startup runs here only when bootFromRoot is false and the platform
        /// instance is active.
        /// </summary>
        private IEnumerator Start()
        {
            if (AcFrameRoot.bootFromRoot == false && CynebexInstance.isActive)
            {
                CabinetManager.Startup();
            }

            help.Set(TestModeHelp.HelpType.None);

            this.EnableQCMode(false);

            this.UpdateFocus();

            notice.StartWaiting();

            yield return this.CoInitializeBeforeTestMode();

            UnityEngine.Input.multiTouchEnabled = true;

            help.Set(TestModeHelp.HelpType.SelectExecute);
            notice.Stop();

            StartOrResumeMainCoroutine();
        }

        protected override IEnumerator OnBeforeUnload()
        {
            SingletonBehaviour<TestModeInput>.Instance.ClearOutTestMode();
            yield break;
        }

        protected override void OnUpdate(TestModeMenuElement element)
        {
            if (command.Success)
            {
                EnableQCMode(true);
                // Asks the base menu to move the cursor to the first element whose Event is
                // QCMode. The delegate gets the element list and returns an index.
                this.requestCursorChange = (list, _) => list.FindIndex(e => e.Event == "QCMode");
                // Restart clears Success, so this branch fires once per completed command.
                command.Restart();
            }
        }
        protected override void OnBeforeExit(TestModeMenuElement element)

        {
            CabinetManager.IsQCMode = element.Event == "QCMode";
        }
        protected override void OnCall(TestModeMenuElement element)
        {
            // While a submenu runs, the secret command is disabled so it gathers no input, and the
            // scene-only objects are hidden. OnReturn undoes both and refreshes the focus markers,
            // since NeedInitialize may have changed.
            command.enabled = false;
            Array.ForEach(uniqueObjects, o => o.SetActive(false));
        }
        protected override void OnReturn(TestModeMenuElement element)
        {
            command.enabled = true;
            Array.ForEach(uniqueObjects, o => o.SetActive(true));
            this.UpdateFocus();
        }

        /// <summary>
        /// With no active platform instance the coin limit is not checked, so the transition is
        /// allowed.
        /// </summary>
        protected override bool IsOverPrice()
        {
            if (CynebexInstance.isActive == false)
            {
                return false;
            }

            //コイン枚数オーバーの場合は、遷移できない。
            bool result = GameContentsInfo.IsOverPrice_All(CabinetManager.Coin.Data, CabinetManager.VirtualCoin.Data);
            return result;
        }

        private IEnumerator CoInitializeBeforeTestMode()
        {
            SingletonBehaviour<TestModeInput>.Instance.ClearInTestMode();

            UJKPlaySession.Unload();
            UJKAudio.StopAll();
            UJKAudio.UnloadAll();
            UJKAudio.SetVolumeViaTestModeValue(false);
            SingletonBehaviour<WipeManager>.Instance.ForceWipeOut(WipeManager.ScreenFlag.Main | WipeManager.ScreenFlag.Sub);
            SingletonBehaviour<CreditDisp>.Instance.SetEntryStatus(false);
            UJKIO.ClearInTestMode();
            GimmickManager.Instance.ResetGimmick();

            yield return CharaSpriteDataManager.DestroyAsync();
            ShogoDataManager.DeleteInstance();
            
            CabinetManager.IsQCMode = false;
            this.EnableQCMode(false);

            // Unloading runs asynchronously, and GC.Collect is chained to its completion. The
            // coroutine goes on without waiting for it.
            Resources.UnloadUnusedAssets().completed += _ =>
            {
                GC.Collect();
            };

            // The coin abort and the reports below run only when isEa3Boot is set.
            if (CynebexInstance.isEa3Boot == false)
            {
                yield break;
            }

            AvsEa3Coin.Ea3EacoinAbort();
            // Polls every frame until the abort status is no longer BUSY, so the reports are sent
            // only after the abort has finished.
            yield return new WaitUntil(() => AvsEa3Coin.Ea3EacoinQueryAbortStatus() != AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_BUSY);
            AvsEa3Coin.Ea3EacoinReport(AvsEa3CoinTypes.REPORT_TYPE.EA3_EACOIN_REPORT_SYSTEM);
            AvsEa3.Ea3PosevReport("/coin/reset");
        }
        private void EnableQCMode(bool isEnable)
        {
            menuElements
            .FindAll(e => e.Event == "QCMode")
            .ForEach(e =>
            {
                // Every element whose Event is QCMode is toggled, not only the first one.
                e.State = isEnable ? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.UnSelctable;
            });
        }
        private void UpdateFocus()
        {

            focusClock.SetActive(CabinetManager.Clock.Data.NeedInitialize);
            focusIoCheck.SetActive(CabinetManager.AStick.Data.NeedInitialize);
        }

        /// <summary>
        /// Clock is checked first. If both settings need initialization, the cursor starts on the
        /// last selectable Clock element, and if no such element exists it falls back to index 0
        /// without trying IOCheckMain.
        /// </summary>
        protected override int GetFirstCursor()
        {
            const int IDX = 0;

            if (CabinetManager.Clock.Data.NeedInitialize == true)
            {
                int clockIndex = this.menuElements.FindLastIndex(e => 
                {
                    if (e.IsSelectable && 0 == e.Event.CompareTo("Clock")) { return true; }
                    return false;  
                });
                if(clockIndex >= 0)
                {
                    return clockIndex;
                }
                else
                {
                    return IDX;
                }
            }

            if (CabinetManager.AStick.Data.NeedInitialize == true)
            {
                int ioCheckIndex = this.menuElements.FindLastIndex(e => 
                {
                    if (e.IsSelectable && 0 == e.Event.CompareTo("IOCheckMain")) { return true; }
                    return false;    
                });
                if (ioCheckIndex >= 0)
                {
                    return ioCheckIndex;
                }
                else
                {
                    return IDX;
                }
            }

            return IDX;
        }
    }
}
