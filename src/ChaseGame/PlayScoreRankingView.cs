/*
 * Shows a scrolling score ranking list, or a substitute area when there is nothing to show.
 * Assigning Contents copies the records into a list and gives the scroll list one layout index per
 * record. The scroll list then raises OnCreateItem for each item it builds, which fills a
 * PlayScoreView from the record at the same index. Play and Pause forward to an optional
 * ScrollPlayer that animates the list.
 */
using System.Collections.Generic;
using System.Linq;
using Katana;
using UnityEngine;
using JALTEDOR;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class PlayScoreRankingView : MonoBehaviour
	{
		[Tooltip("上位ランキング閾値\ni閾値以上のランキングプレイヤーが上位ランカー")][SerializeField]
		private int m_thresholdRank = 3;
		[SerializeField]
		private ScrollMultiListView m_scrollList;
		[SerializeField]
		private CanvasGroup m_listArea;
		[SerializeField]
		private CanvasGroup m_substituteArea;
		[SerializeField]
		private ScrollPlayer m_scrollPlayer;

		private List<PlayerScore> m_contents;

		public IEnumerable<PlayerScore> Contents
		{
			get
			{
				var c = m_contents;
				return c ?? Enumerable.Empty<PlayerScore>();
			}
			set
			{
				if (m_scrollList)
				{
					if (value != null)
					{
						m_contents = value.ToList();
						if (0 < m_contents.Count)
						{
							// Ranks up to m_thresholdRank use layout 0 and the rest layout 1. For
							// example, with threshold 3, rankings 1, 2, 3, 4 give layouts 0, 0, 0,
							// 1.
							m_scrollList.Items = m_contents.Select(e => e.Ranking <= m_thresholdRank ? 0 : 1);
							VisibleSupport.Deactivate(m_substituteArea);
							VisibleSupport.Activate(m_listArea);
						}
						else
						{
							m_scrollList.Items = null;
							VisibleSupport.Activate(m_substituteArea);
							VisibleSupport.Deactivate(m_listArea);
						}
					}
					else
					{
						m_contents = null;
						m_scrollList.Items = null;
						VisibleSupport.Activate(m_substituteArea);
						VisibleSupport.Deactivate(m_listArea);
					}
				}
				else
				{
					// Without a scroll list the records are still stored, but neither area is
					// toggled.
					m_contents = value?.ToList();
				}
			}
		}

		public void Play()
		{
			if ((bool)m_scrollPlayer)
			{
				m_scrollPlayer.Play();
			}
		}

		public void Pause()
		{
			if ((bool)m_scrollPlayer)
			{
				m_scrollPlayer.Pause();
			}
		}

		public IAssetPool<Sprite, int> CharacterPool { get; set; }

		private void Start()
		{
			if ((bool)m_scrollList)
			{
				// Subscribed in Start and removed in OnDestroy so the handler does not outlive
				// this component.
				m_scrollList.OnCreateItem += OnCreateItem;
			}
		}

		private void OnDestroy()
		{
			if ((bool)m_scrollList)
			{
				m_scrollList.OnCreateItem -= OnCreateItem;
			}
		}

		private void OnCreateItem(ScrollMultiListView.Item item)
		{
			if (m_contents.ElementAtOrDefault(item.Index) is PlayerScore record)
			{
				// An item whose element has no PlayScoreView is left untouched.
				var view = item.Element.GetComponent<PlayScoreView>();
				if (view != null)
				{
					var shogo = MasterDataManager.GetInstance().Shogo.param.Find(_item => _item.id == record.Title);
					view.PlayerName = record.PlayerName;
					view.PlayerTitle = record.Title;
					view.Rank = record.Ranking;
					view.Score = record.Score;
					// A null CharacterPool, or a null sprite from it, makes PlayScoreView fall
					// back to its default icon.
					view.Icon = CharacterPool?.Rent(record.Character);
				}
			}
		}
	}
}
