/*
 * Shows the stored play count and per-kind records from CabinetManager.IOCounter, then offers to
 * erase them. Start fills the texts and waits for either the exit input or the special operation.
 * On the special operation it runs two yes/no confirmations through notice before resetting and
 * saving the counter. Answering No at either step shows a not-cleared message for
 * MessageWaitingSec and exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    //====================================
    //カウント
    //====================================
    public class IOCount : TestModeBase
    {
        [Tooltip("プレー回数")] [SerializeField] private Text playCountText;
        [Tooltip("IOCounter.Kindの定義順にすること！")]
        [SerializeField] private List<Text> recordTexts;
        /// <summary>
        /// Display caps: a value above its cap is shown as the cap, which bounds how many digits
        /// each field can show.
        /// </summary>
        private readonly UInt64 PlayCountLimit = 9999999ul;
        private readonly UInt64 SumLimit = 9999999ul;
        private readonly double AveLimit = 999999.99;
        private readonly UInt32 MinLimit = 999999u;
        private readonly UInt32 MaxLimit = 999999u;
        protected override string TitleName => "IO COUNT";

        private IEnumerator Start()
        {
            SetText();
            help.Set(TestModeHelp.HelpType.IOCount);
            yield return new WaitUntil
                (() => TestModeInput.Instance.IsMenuExit() || TestModeInput.Instance.IsSpecialOperation());

            if (TestModeInput.Instance.IsMenuExit())
            {
                Exit();
                yield break;
            }

            notice.StartDataClearOrNot
                (() =>
                 {
                     help.SaveAndSet(TestModeHelp.HelpType.YesOrNo);
                 }
                );
            yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);
            if (notice.DecidedAnswer == TestModeNotice.Answer.No)
            {
                notice.StartNotCleared();
                yield return new WaitForSeconds(MessageWaitingSec);
                Exit();
                yield break;
            }

            // This is the second confirmation, with the same No path, so erasing happens only
            // after two Yes answers.
            notice.StartSure();
            yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);
            if (notice.DecidedAnswer == TestModeNotice.Answer.No)
            {
                notice.StartNotCleared();
                yield return new WaitForSeconds(MessageWaitingSec);
                Exit();
                yield break;
            }

            // Timing starts before the erase, so the notice stays up at least MessageWaitingSec in
            // total, counting however long SuperFactory and Save take.
            float start = Time.time;
            notice.StartNowErasing();
            // One frame passes so the erasing notice is put up before the reset and save run.
            yield return null;
            CabinetManager.IOCounter.SuperFactory();
            CabinetManager.IOCounter.Save();
            yield return new WaitUntil(() => Time.time - start >= MessageWaitingSec);
            Exit();
        }

        protected override IEnumerator OnBeforeUnload()
        {
            notice.Stop();
            yield break;
        }

        private void SetText()
        {
	        UInt64 playCount = CabinetManager.IOCounter.Data.count;
	        playCountText.text = $"{ClampToMax(playCount, PlayCountLimit):#,0}";
	        foreach (IOCounter.Kind kind in Enum.GetValues(typeof(IOCounter.Kind)))
	        {
		        // The list is indexed by the Kind's integer value, so recordTexts needs a Text at
		        // every such position.
		        Text rtxt = recordTexts[(int)kind];

		        // With no plays the average would divide by zero, so every record shows a
		        // placeholder instead.
		        if (playCount == 0)
		        {
			        rtxt.text = "-/-/-/-";
			        continue;
		        }

		        IOCounter.SaveData.Record record = CabinetManager.IOCounter.Data.records[(int)kind];
		        // The record is shown as sum/average/min/max, each part clamped separately; e.g.
		        // sum 12345 over 10 plays gives 12,345/1,234.50/…, with N giving two decimals.
		        rtxt.text = $"{ClampToMax(record.sum, SumLimit):#,0}/"
		                    + $"{ClampToMax((double)record.sum / playCount, AveLimit):N}/"
		                    + $"{ClampToMax(record.min, MinLimit):#,0}/"
		                    + $"{ClampToMax(record.max, MaxLimit):#,0}";
	        }
        }
        /// <summary>
        /// Returns max when value compares greater, else value; e.g. (12000000, 9999999) gives
        /// 9999999.
        /// </summary>
        internal static T ClampToMax<T>(T value, T max) where T : IComparable
        {
            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
