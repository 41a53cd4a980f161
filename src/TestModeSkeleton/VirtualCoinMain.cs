/*
 * Entry menu of the coin settings. Start shows whether the coin service reports OK; when it does
 * not, it adds a line for each of two cabinet conditions it checks and makes every next-scene
 * entry except "OperationSettings" unselectable. OnCall hides this scene's own objects while a
 * sub-screen runs, and OnReturn shows them again. The price check here uses the stored settings
 * only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
    public class VirtualCoinMain : VirtualCoinBase
    {
        [Tooltip("シーン固有オブジェクト")]
        [SerializeField] private GameObject[] uniqueObjects = default;
        [SerializeField]
        [Tooltip("ステータス表示")]
        private Text statusText = default;

        private void Start()
        {
            help.Set(TestModeHelp.HelpType.SelectExecute);

            // Any status other than OK counts as unavailable.
            if (CYNEBEX.AvsEa3Coin.Ea3EacoinGetStatus() == CYNEBEX.AvsTypes.EA3_EACOIN_STATUS.EA3_EACOIN_STATUS_OK)
            {
                statusText.SetLocalizedText("<color=lime><l>VC/AVAILABLE</l></color>");
            }
            else
            {
                statusText.SetLocalizedText("<color=red><l>VC/NOT AVAILABLE</l></color>");

                if (!CabinetManager.NetWork.IsEAmusementOn())
                {
                    statusText.text += "\n";
                    statusText.text += "e-amusementがOFFです";
                }

                if (CabinetManager.Coin.IsFreePlay())
                {
                    statusText.text += "\n";
                    statusText.text += "FREE PLAYがONです";
                }

                // Leaves OperationSettings reachable while every other next-scene entry is
                // disabled.
                menuElements.FindAll(e => e.Mode == TestModeMenuElement.EventMode.NextScene && e.Event != "OperationSettings").ForEach(e => e.State = TestModeMenuElement.TextState.UnSelctable);
            }

            StartOrResumeMainCoroutine();
        }

        protected override void OnCall(TestModeMenuElement element)
        {
            Array.ForEach(uniqueObjects, o => o.SetActive(false));
        }

        protected override void OnReturn(TestModeMenuElement element)
        {
            Array.ForEach(uniqueObjects, o => o.SetActive(true));
        }

        protected override bool IsOverPrice()
        {
            return GameContentsInfo.IsOverPrice_VirtualCoin(CabinetManager.Coin.Data, CabinetManager.VirtualCoin.Data);
        }
    }
}
