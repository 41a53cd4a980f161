/*
 * Shows six battle statistics on optional TextMeshPro labels. Each public property stores its
 * value and rewrites only its own label when the value actually changes. Start rewrites all six
 * once, so the labels show the stored values even when no setter has fired yet. Integer stats pass
 * through ReplaceToWideString, and the two float stats are formatted with one decimal and passed
 * through ConvertFullWidthNumberSpecial.
 */
using TMPro;
using UnityEngine;

namespace ChaseGame
{
    [DisallowMultipleComponent]
    public class BattleStatusView : MonoBehaviour
    {
        /// <summary>
        /// Any of these labels may be left unassigned; the matching Update method then skips it and
        /// only the backing field changes.
        /// </summary>
        [SerializeField] private TMP_Text m_killCountLabel;
        [SerializeField] private TMP_Text m_downCountLabel;
        [SerializeField] private TMP_Text m_chargeCountLabel;
        [SerializeField] private TMP_Text m_chainCountLabel;
        [SerializeField] private TMP_Text m_escapeDurationLabel;
        [SerializeField] private TMP_Text m_assistKillCountLabel;

        private int killCount;
        private int downCount;
        /// <summary>
        /// Backs ChargeAmount; BattleStatusViewSupport.Apply stores ChargedKeyPower / 10 here, e.g.
        /// 39.5 for a raw 395.
        /// </summary>
        private float changeAmount;
        private int chainCount;
        private int escapeDuration;
        private float assistKillCount;

        public int KillCount
        {
            get => killCount;
            set
            {
                // The equality check stops repeated assignments of the same value from rewriting
                // the label; every setter below follows the same pattern.
                if (killCount != value)
                {
                    killCount = value;
                    UpdateKill();
                }
            }
        }


        public int DownCount
        {
            get => downCount;
            set
            {
                if (downCount != value)
                {
                    downCount = value;
                    UpdateDownCount();
                }
            }
        }

        public float ChargeAmount
        {
            get => changeAmount;
            set
            {
                // Mathf.Approximately is used so that tiny float rounding differences do not
                // trigger a label rewrite.
                if (!Mathf.Approximately(changeAmount, value))
                {
                    changeAmount = value;
                    UpdateChangeAmount();
                }
            }
        }

        public int ChainCount
        {
            get => chainCount;
            set
            {
                if (chainCount != value)
                {
                    chainCount = value;
                    UpdateChainCount();
                }
            }
        }

        public int EscapeDuration
        {
            get => escapeDuration;
            set
            {
                if (escapeDuration != value)
                {
                    escapeDuration = value;
                    UpdateEscapeDuration();
                }
            }
        }

        public float AssistKillCount
        {
            get => assistKillCount;
            set
            {
                // This setter uses an exact float comparison, so any difference, however small,
                // rewrites the label.
                if (assistKillCount != value)
                {
                    assistKillCount = value;
                    UpdateAssistKillCount();
                }
            }
        }


        // Use this for initialization
        private void Start()
        {
            // Needed because setters skip equal values: assigning 0 to a fresh view changes
            // nothing, so without this pass the labels would keep their authored text.
            UpdateKill();
            UpdateDownCount();
            UpdateChangeAmount();
            UpdateChainCount();
            UpdateEscapeDuration();
            UpdateAssistKillCount();
        }

        private void UpdateKill()
        {
            // Unity's bool conversion treats an unassigned or destroyed label as false, so the
            // text is only written to a live label.
            if(m_killCountLabel)
                m_killCountLabel.text = $"{killCount}".ReplaceToWideString();
        }

        private void UpdateDownCount()
        {
            if (m_downCountLabel)
                m_downCountLabel.text = $"{DownCount}".ReplaceToWideString();
        }

        private void UpdateChangeAmount()
        {
            // F1 keeps one decimal, e.g. 39.5 becomes "39.5" before conversion; "80%" is passed as
            // given.
            if (m_chargeCountLabel)
                m_chargeCountLabel.text = $"{changeAmount:F1}".ConvertFullWidthNumberSpecial("80%");
        }

        private void UpdateChainCount()
        {
            if (m_chainCountLabel)
                m_chainCountLabel.text = $"{chainCount}".ReplaceToWideString();
        }

        private void UpdateEscapeDuration()
        {
            if (m_escapeDurationLabel)
                m_escapeDurationLabel.text = $"{escapeDuration}".ReplaceToWideString();
        }

        private void UpdateAssistKillCount()
        {
            if (m_assistKillCountLabel)
                m_assistKillCountLabel.text = $"{AssistKillCount:F1}".ConvertFullWidthNumberSpecial("80%");
        }
    }
}
