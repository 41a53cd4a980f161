/*
 * Fills one row of the score ranking: player name, a title looked up by id in master data, score,
 * rank and character icon. Title and rank keep their values in fields and are shown through a
 * lookup or a mark. Score is stored only in its label and parsed back when read.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class PlayScoreView : MonoBehaviour
	{
		[SerializeField]
		private Image m_iconView;

		[SerializeField]
		private TMP_Text m_nameLabel;
		
		private int m_titleID;
		[SerializeField]
		private TMP_Text m_titleLabel;

		[SerializeField]
		private TMP_Text m_scoreLabel;

		[SerializeField]
		private TMP_Text m_rankLabel;

		[Space]
		[SerializeField]
		private List<GameObject> m_rankMarks;
		
		[SerializeField]
		[Space]
		private Sprite m_defaultCharacterIcon;

		public string PlayerName
		{
			get
			{
				if (!m_nameLabel)
				{
					return null;
				}
				return m_nameLabel.text;
			}
			set
			{
				if ((bool)m_nameLabel)
				{
					m_nameLabel.text = value;
				}
			}
		}
		
		public int PlayerTitle
		{
			get { return m_titleID; }
			set {
				m_titleID = value;
				if (m_titleLabel != null)
				{
					// The label shows the master-data name for the id; the id is stored even when
					// no label is assigned.
					m_titleLabel.text = MasterDataManager.GetInstance().Shogo.GetShogoData(m_titleID).name;
				}
			}
		}

		public int Score
		{
			get
			{
				if (m_scoreLabel)
				{
					int result;
					// Wide digits written by the setter are narrowed before parsing; unparsable
					// text or a missing label reads as 0.
					if (int.TryParse(CGPUtility.ReplaceToNarrowString(m_scoreLabel.text), out result))
					{
						return result;
					}
					return 0;
				}
				return 0;
			}
			set {
				if ((bool)m_scoreLabel)
				{
					m_scoreLabel.text = CGPUtility.ReplaceToWideString(string.Format("{0}", value));
				}
			}
		}

		private int m_rankValue;
		public int Rank
		{
			get {
				return m_rankValue;
			}
			set
			{
				// All marks are hidden first, then rank n shows mark n-1 if it exists. For
				// example, with three marks, rank 2 shows the second mark. Rank 5 or rank 0 shows
				// no mark and writes the number to the label instead.
				m_rankMarks.ForEach(e => e.SetActive(false));
				var mark = m_rankMarks.ElementAtOrDefault(value - 1);
				if (mark != null)
				{
					mark.SetActive(true);
				}
				else
				{
					if (m_rankLabel)
					{
						m_rankLabel.text = CGPUtility.ReplaceToWideString(string.Format("{0}", value));
					}
				}
				m_rankValue = value;
			}
		}

		public Sprite Icon
		{
			get
			{
				if (!m_iconView)
				{
					return null;
				}
				return m_iconView.sprite;
			}
			set
			{
				if ((bool)m_iconView)
				{
					// A null sprite is replaced by the default character icon.
					m_iconView.sprite = value ?? m_defaultCharacterIcon;
				}
			}
		}
	}
}
