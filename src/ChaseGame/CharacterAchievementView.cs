/*
 * Shows a character's medal and stat panel. The Inspector sets a list of identifier-to-MedalView
 * pairs, four counters (MVP, win, kill, dress) held as text in TMP labels, and four mark graphics
 * shown or hidden by alpha. Apply locks every medal, unlocks those whose identifiers are listed,
 * then writes each count and its mark. The CharaStats overload pulls medal ids and the win, MVP
 * and kill counts out of the stats record and forwards them, so both paths end in the same writes.
 * Counts have no backing field, so reading one parses the label text back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class CharacterAchievementView : MonoBehaviour
	{
		/// <summary>
		/// Serialized pair that binds a medal identifier string to its view. Get matches
		/// identifiers with ordinal string equality and takes the first match, so a duplicate
		/// identifier later in the list is never found.
		/// </summary>
		[Serializable]
		private class Element
		{
			public string identifier;

			public MedalView view;
		}

		[SerializeField]
		private List<Element> m_elements;

		[Space]
		[SerializeField]
		private Graphic m_mvpCountMarkView;

		[SerializeField]
		private Graphic m_winCountMarkView;

		[SerializeField]
		private Graphic m_killCountMarkView;
		
		[SerializeField]
		private Graphic m_dressCountMarkView;

		[SerializeField]
		[Space]
		private TMP_Text m_mvpCountView;

		[SerializeField]
		private TMP_Text m_winCountView;

		[SerializeField]
		private TMP_Text m_killCountView;
		
		[SerializeField]
		private TMP_Text m_dressCountView;
		
		/// <summary>
		/// The label is the only storage. The setter writes the number through ReplaceToWideString,
		/// and the getter reverses it with ReplaceToNarrowString before int.TryParse. It returns 0
		/// when the label is missing or its text does not parse. WinCount, KillCount and DressCount
		/// follow the same round trip.
		/// </summary>
		public int MvpCount
		{
			get
			{
				int result;
				if (m_mvpCountView && int.TryParse(CGPUtility.ReplaceToNarrowString(m_mvpCountView.text), out result))
				{
					return result;
				}
				return 0;
			}
			set
			{
				if ((bool)m_mvpCountView)
				{
					m_mvpCountView.text = CGPUtility.ReplaceToWideString(string.Format("{0}", value));
				}
			}
		}

		public int WinCount
		{
			get
			{
				if (m_winCountView)
				{
					int result;
					if (int.TryParse(CGPUtility.ReplaceToNarrowString(m_winCountView.text), out result))
					{
						return result;
					}
					return 0;
				}
				return 0;
			}
			set
			{
				if ((bool)m_winCountView)
				{
					m_winCountView.text = CGPUtility.ReplaceToWideString(string.Format("{0}", value));
				}
			}
		}

		public int KillCount
		{
			get
			{
				if (m_killCountView)
				{
					int result;
					if (int.TryParse(CGPUtility.ReplaceToNarrowString(m_killCountView.text), out result))
					{
						return result;
					}
					return 0;
				}
				return 0;
			}
			set {
				if ((bool)m_killCountView)
				{
					m_killCountView.text = CGPUtility.ReplaceToWideString(string.Format("{0}", value));
				}
			}
		}
		
		public int DressCount
		{
			get
			{
				int result;
				if (m_dressCountView && int.TryParse(CGPUtility.ReplaceToNarrowString(m_dressCountView.text), out result))
				{
					return result;
				}
				return 0;
			}
			set
			{
				if ((bool)m_dressCountView)
				{
					m_dressCountView.text = CGPUtility.ReplaceToWideString(string.Format("{0}", value));
				}
			}
		}

		/// <summary>
		/// Backing flags for the IsMarked properties; they keep the last assigned value even when
		/// no mark graphic is assigned.
		/// </summary>
		private bool m_isMarkedMvp;

		private bool m_isMarkedWin;

		private bool m_isMarkedKill;

		private bool m_isMarkedDress;

		/// <summary>
		/// CrossFadeAlpha with a zero duration makes the mark fully opaque or fully transparent at
		/// once, without toggling the object.
		/// </summary>
		public bool IsMarkedWin
		{
			get
			{
				return m_isMarkedWin;
			}
			set
			{
				m_isMarkedWin = value;
				if ((bool)m_winCountMarkView)
				{
					m_winCountMarkView.CrossFadeAlpha(value ? 1f : 0f, 0f, false);
				}
			}
		}

		public bool IsMarkedKill
		{
			get
			{
				return m_isMarkedKill;
			}
			set
			{
				m_isMarkedKill = value;
				if ((bool)m_killCountMarkView)
				{
					m_killCountMarkView.CrossFadeAlpha(value ? 1f : 0f, 0f, false);
				}
			}
		}

		public bool IsMarkedMvp
		{
			get
			{
				return m_isMarkedMvp;
			}
			set
			{
				m_isMarkedMvp = value;
				if ((bool)m_mvpCountMarkView)
				{
					m_mvpCountMarkView.CrossFadeAlpha(value ? 1f : 0f, 0f, false);
				}
			}
		}
		
		public bool IsMarkedDress
		{
			get
			{
				return m_isMarkedDress;
			}
			set
			{
				m_isMarkedDress = value;
				if ((bool)m_dressCountMarkView)
				{
					m_dressCountMarkView.CrossFadeAlpha(value ? 1f : 0f, 0f, false);
				}
			}
		}

		/// <summary>
		/// Returns null when the element list is absent or no identifier matches; a matching
		/// element whose view is unset also yields null.
		/// </summary>
		public MedalView Get(string medal)
		{
			if (m_elements == null)
			{
				return null;
			}
			Element element = m_elements.FirstOrDefault((Element e) => e.identifier == medal);
			if (element == null)
			{
				return null;
			}
			return element.view;
		}

		public void Apply(IEnumerable<string> unlocked, int winCount, int mvpCount, int killCount, int dressCount, bool winMarked = false, bool mvpMarked = false, bool killMarked = false, bool dressMarked = false)
		{
			// Every medal is locked first so that medals unlocked by an earlier Apply call do not
			// carry over into this one.
			foreach (Element element in m_elements)
			{
				element.view.IsUnlocked = false;
			}
			// With a null list no medal is unlocked, but the counts and marks are still written.
			if (unlocked == null)
			{
				unlocked = Enumerable.Empty<string>();
			}
			// Identifiers with no matching element are skipped. For example, unlocked = ["a",
			// "zz"] with elements "a" and "b" unlocks only a and leaves b locked.
			foreach (string item in unlocked)
			{
				MedalView medalView = Get(item);
				if (!(medalView == null))
				{
					medalView.IsUnlocked = true;
				}
			}
			WinCount = winCount;
			IsMarkedWin = winMarked;
			MvpCount = mvpCount;
			IsMarkedMvp = mvpMarked;
			KillCount = killCount;
			IsMarkedKill = killMarked;
			DressCount = dressCount;
			IsMarkedDress = dressMarked;
		}

		public void Apply(CharaStats character, int dressCount, bool winMarked = false, bool mvpMarked = false, bool killMarked = false, bool dressMarked = false)
		{
			// The null-conditional chains keep a null character, null medal list or null entry
			// from throwing. A null character gives a null id sequence and 0 for win, MVP and
			// kill, and null ids are filtered out before Apply sees them.
			Apply(character?.medal?.Select((StringIdCount e) => e?.id).Where((string e) => e != null), (int)(character?.win ?? 0), (int)(character?.mvp ?? 0), (int)(character?.kill ?? 0), dressCount, winMarked, mvpMarked, killMarked, dressMarked);
		}
	}
}
