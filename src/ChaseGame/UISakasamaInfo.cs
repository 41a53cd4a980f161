/*
 * Shows the rule list for the selected Sakasama floor and marks each rule cleared or failed as
 * status changes arrive, matching rules by their type.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ChaseGame {

	public class UISakasamaInfo : MonoBehaviour {

		//逆さまルールアイコンの親
		[SerializeField]
		private GameObject InfoBaseObj;

		//ピンクのアイコンの親
		[SerializeField]
		private GameObject[] ruleObj;

		//Info01ルールの数のアイコン
		[SerializeField]
		private GameObject Info01NumObj;

		//ルールのテキスト
		[SerializeField]
		private TextMeshProUGUI[] ruleText;

		//クリア時のアニメーション
		[SerializeField]
		private Animator[] ruleClearMark;

		//失敗時のアニメーション
		[SerializeField]
		private Animator[] ruleFailedMark;

		//ルールのインデックス
		Dictionary<int, int> ruleTypeIndex = new Dictionary<int, int>();

		//本ルールが使われているかどうか
		bool isActive;

		// Use this for initialization
		void Start() {
			// The panel shows only in Sakasama mode; in any other mode nothing is filled in.
			isActive = UserData.XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Sakasama;
			InfoBaseObj.SetActive(isActive);

			if (isActive) {

				int sakasamaFloorID = UserData.XrpcDataManager.Instance.UserCustomize.SelectFloorID;
				SakasamaTowerParam sakasamaTowerData = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(sakasamaFloorID);

				if (sakasamaTowerData != null) {
					int ruleCount = 0;
					for (int i = 0; i < 7; i++) {
						// Open rules are packed into consecutive slots: if only indexes 1 and 4
						// are open, they fill slots 0 and 1. A rule type repeated on one floor
						// throws in Dictionary.Add.
						if (i < sakasamaTowerData.ruleType.Length && sakasamaTowerData.isOpenRule[i]) {
							TextMeshProUtility.SetTextAdjustSize(ruleText[ruleCount], sakasamaTowerData.ruleInfo[i]);
							// A rule of type 0 hides the Info01 count icon.
							if (sakasamaTowerData.ruleType[i] == 0)
							{
								Info01NumObj.SetActive(false);
							}
							ruleTypeIndex.Add(sakasamaTowerData.ruleType[i], ruleCount);
							ruleCount++;
						}
					}
					// Slots past the last open rule are hidden.
					for (int i = ruleCount; i < ruleObj.Length; i++) {
						ruleObj[i].SetActive(false);
					}
				}

			}
		}

		public void ChangeSakasamaRuleStatus(int type, float rate, ISakasamaDataStore.RULE_STATUS status)
		{
			// Rule types that are not shown are ignored, and statuses other than SUCCESS and
			// FAILED play nothing.
			if (ruleTypeIndex.ContainsKey(type))
			{
				if(status == ISakasamaDataStore.RULE_STATUS.SUCCESS)
				{
					ruleClearMark[ruleTypeIndex[type]].SetTrigger("in");
				}
				else if(status == ISakasamaDataStore.RULE_STATUS.FAILED)
				{
					ruleFailedMark[ruleTypeIndex[type]].SetTrigger("in");
				}
			}
		}
	}

}
