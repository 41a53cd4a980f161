/*
 * Displays one medal: an icon image, plus a new-mark graphic that IsMarked fades in or out over
 * 0.1 seconds. The serialized flags hold the initial state, which Start pushes through the
 * properties so the graphics match the Inspector values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class MedalView : MonoBehaviour
	{
		[SerializeField]
		private Image m_iconView;

		[SerializeField]
		private Graphic m_newMarkView;

		[Space]
		[SerializeField]
		private bool m_unlocked;

		[SerializeField]
		private bool m_marked;

		/// <summary>
		/// With no image assigned, reads return null and writes are ignored.
		/// </summary>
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
					m_iconView.sprite = value;
				}
			}
		}

		public bool IsUnlocked
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public bool IsMarked
		{
			get
			{
				return m_marked;
			}
			set
			{
				m_marked = value;
				if (value)
				{
					if ((bool)m_newMarkView)
					{
						m_newMarkView.CrossFadeAlpha(1f, 0.1f, false);
					}
				}
				else if ((bool)m_newMarkView)
				{
					m_newMarkView.CrossFadeAlpha(0f, 0.1f, false);
				}
			}
		}

		private void Start()
		{
			IsUnlocked = m_unlocked;
			IsMarked = m_marked;
		}
	}
}
