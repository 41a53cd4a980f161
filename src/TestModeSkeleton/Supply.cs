/*
 * Edits and supplies the extra coin value held for one fixed player slot. Start reads the supply
 * limit and the current extra value through AvsEa3Coin and binds them to an editable value shown
 * in yellow. OnUpdate changes that value only while the extra row has focus, reading a different
 * add and subtract source depending on whether the Service key is held. Exiting with a change asks
 * for confirmation, and a yes answer supplies the value through the saving notice.
 */
using CYNEBEX;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    public class Supply : VirtualCoinBase
    {
        protected override string SubTitleName => "<l>SUPPLY</l>";

        [Tooltip("EXTRA PASELI")]
        [SerializeField] private Text extraPaseliText = default;
        private TestModeValue extraPaseli;

        /// <summary>
        /// Slot path passed to both the query and the supply call.
        /// </summary>
        private readonly string slotPath = "/opt/eacoin/slot1/player";

        private TestModeInput.SwitchingOperation serviceButton = new TestModeInput.SwitchingOperation(TestModeInput.Key.Service);

        private void Start()
        {
            // A negative supply limit from the query is raised to 0 before being handed to the
            // editable value.
            extraPaseli = new TestModeValue(0, Mathf.Max(AvsEa3Coin.Ea3EacoinQuerySupplyLimit(), 0), 0, 1, true, TestModeValue.TextColorType.OnlyYellow, null);
            extraPaseli.Set(AvsEa3Coin.Ea3EacoinQueryExtra(slotPath), extraPaseliText);

            StartOrResumeMainCoroutine();
        }

        protected override IEnumerator CoMainSaveExit(UnityAction<bool> action)
        {
            // The notice is given OnSave as its callback, so the supply call runs from the notice,
            // not directly here.
            notice.StartSetExtraPaseli(extraPaseli.Current, () => OnSave());

            yield return new WaitForSeconds(MessageWaitingSec);

            notice.Stop();
        }

        protected override IEnumerator CoMainExit(UnityAction<bool> action)
        {
            // With no change, exiting ends at once with no prompt.
            if (IsModification())
            {
                notice.StartSetOrNot(() => help.Set(TestModeHelp.HelpType.YesOrNo));

                // Waits, frame by frame, until the notice records a yes or no.
                yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);

                if (notice.DecidedAnswer == TestModeNotice.Answer.Yes)
                {
                    yield return CoMainSaveExit(action);
                }
                else
                {
                    notice.StartNoModification();

                    yield return new WaitForSeconds(MessageWaitingSec);

                    notice.Stop();
                }
            }
        }

        protected override void OnUpdate(TestModeMenuElement element)
        {
            // Only the extra row reacts to input.
            if (element.Event != "ExtraPaseli") return;

            // Both branches set the same step from held Right and Left keys; they differ only in
            // whether the Service switching operation or the normal add and subtract inputs apply
            // the change.
            if (SingletonBehaviour<TestModeInput>.Instance.IsPress(TestModeInput.Key.Service))
            {
                extraPaseli.Delta = TestModeSceneUtility.GetDeltaInButtonHolding(
                    new TestModeInput.Key[] { TestModeInput.Key.Right, TestModeInput.Key.Left }, 50);

                if (serviceButton.IsAdd() || serviceButton.IsSub())
                {
                    extraPaseli.Change(serviceButton.IsAdd());
                }
            }
            else
            {
                extraPaseli.Delta = TestModeSceneUtility.GetDeltaInButtonHolding(
                    new TestModeInput.Key[] { TestModeInput.Key.Right, TestModeInput.Key.Left }, 50);

                if (SingletonBehaviour<TestModeInput>.Instance.IsAddValue() ||
                    SingletonBehaviour<TestModeInput>.Instance.IsSubValue())
                {
                    extraPaseli.Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValue());
                }
            }
        }

        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            help.Set(element.Event == "ExtraPaseli"
                ? TestModeHelp.HelpType.NumberChange
                : TestModeHelp.HelpType.SelectExecute);
        }

        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            extraPaseli.ToDefault();
        }

        protected override void OnSave()
        {
            // Sends the edited total for the fixed slot through AvsEa3Coin.
            AvsEa3Coin.Ea3EacoinSupplyExtra(slotPath, extraPaseli.Current);
        }

        protected override bool IsModification()
        {
            return extraPaseli.IsModification;
        }
    }
}
