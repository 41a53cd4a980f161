/*
 * Operation settings menu screen. It sets its help, starts the base menu coroutine, and hides its
 * own scene objects while a child menu is open, showing them again on return. Choosing a menu item
 * whose Extra is "1", "2" or "3" selects pattern P1, P2 or P3.
 */
using System;
using UnityEngine;
using CYNEBEX;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    public class OperationSettings : VirtualCoinBase
    {
		[Tooltip("シーン固有オブジェクト")]
        [SerializeField] GameObject[] uniqueObjects;

        protected override string SubTitleName { get { return "<l>" + "OPERATION SETTINGS" + "</l>"; } }

		// ---------------------------------------------------------------------

		// Use this for initialization
		void Start()
		{
            help.Set(TestModeHelp.HelpType.SelectExecute);
			StartOrResumeMainCoroutine();
		}

		// ---------------------------------------------------------------------

        protected override void OnCall(TestModeMenuElement element)
        {
            // Hidden while a child menu element is in use, and restored by OnReturn.
            Array.ForEach(uniqueObjects, o => o.SetActive(false));
		}

		// ---------------------------------------------------------------------
        
        protected override void OnReturn(TestModeMenuElement element)
        {
            Array.ForEach(uniqueObjects, o => o.SetActive(true));
		}

		// ---------------------------------------------------------------------

		protected override void OnChangeMenuOn(TestModeMenuElement element)
		{
			// Any other Extra value leaves CurrentPattern unchanged.
			switch( element.Extra )
			{
			case "1":
				Pattern.CurrentPattern = VirtualCoinDef.Patterns.P1;
				break;
			case "2":
				Pattern.CurrentPattern = VirtualCoinDef.Patterns.P2;
				break;
			case "3":
				Pattern.CurrentPattern = VirtualCoinDef.Patterns.P3;
				break;
			}
		}

        protected override bool IsOverPrice()
        {
            // Judged from the current coin data and the virtual coin data together.
            return GameContentsInfo.IsOverPrice_VirtualCoin(
                CabinetManager.Coin.Data, CabinetManager.VirtualCoin.Data);
        }
    }
}
