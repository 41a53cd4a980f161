/*
 * Auto-scrolls a vertical ScrollRect in a loop: wait at the start, scroll through at a fixed pixel
 * speed with an easing curve, wait at the end, then jump back to the start. Play and Pause only
 * toggle a flag that Update checks. Pausing keeps the phase and elapsed time, so Play resumes
 * where it stopped. Distance and duration are recomputed every frame from the viewport and content
 * heights, so content that grows while playing changes the scroll time.
 */
using Katana;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent, RequireComponent(typeof(ScrollRect))]
	public class ScrollPlayer : MonoBehaviour
	{
		enum Phase
		{
			BeginWaiting,
			Scrolling,
			EndWaiting,
		}

		[Header("スクロールアニメーション")][SerializeField]
		private Ease m_mode;

		[SerializeField]
		[Header("スクロールスピード [pixel/sec]")]
		private float m_scrollSpeed = 100f;

		[Header("スクロール向き反転フラグ")][SerializeField]
		private bool m_isReverse = false;

		[SerializeField]
		[Header("スクロール開始前待機時間 [sec]")]
		private float m_startWaitDuration = 2f;
		[Header("スクロール終了時待機時間 [sec]")][SerializeField]
		private float m_endWaitDuration = 1f;

		[SerializeField]
		private bool m_playOnAwake;
		
		[HideInInspector]
		[SerializeField]
		private ScrollRect m_scrollRect;

		private bool m_isPlaying;

		/// <summary>
		/// Seconds elapsed in the current phase, not a scroll position.
		/// </summary>
		private float m_currentPosition;

		private Phase m_currentPhase;

		public void Play()
		{
			m_isPlaying = true;
		}

		public void Pause()
		{
			m_isPlaying = false;
		}
		
		private void Awake()
		{
			m_scrollRect = GetComponent<ScrollRect>();
			if (m_playOnAwake)
			{
				Play();
			}
		}

		private void Update()
		{
			if ((bool)m_scrollRect)
			{
				if (!m_isPlaying)
				{
					return;
				}
				m_currentPosition += Time.deltaTime;
				var viewportHeight = m_scrollRect.viewport?.rect.height ?? 0f;
				var contentHeight = m_scrollRect.content?.rect.height ?? 0f;
				// For example, 900 px of content in a 300 px viewport at 100 px/s gives a distance
				// of 600 and a 6 second scroll. Content no taller than the viewport gives a
				// distance of 0.
				var distance = Mathf.Max(contentHeight - viewportHeight, 0);
				var duration = m_scrollSpeed > 0 ? distance / m_scrollSpeed : 0;
				switch (m_currentPhase)
				{
					case Phase.BeginWaiting:
						// Time past the end of a phase is carried into the next phase instead of
						// being dropped, and at most one phase change happens per frame.
						if (m_currentPosition > m_startWaitDuration)
						{
							m_currentPosition -= m_startWaitDuration;
							m_currentPhase = Phase.Scrolling;
						}
						break;
					case Phase.Scrolling:
						if (m_currentPosition > duration)
						{
							m_currentPosition -= duration;
							m_currentPhase = Phase.EndWaiting;
						}
						break;
					case Phase.EndWaiting:
						if (m_currentPosition > m_endWaitDuration)
						{
							m_currentPosition -= m_endWaitDuration;
							m_currentPhase = Phase.BeginWaiting;
						}
						break;
				}

				// Progress through the scroll phase from 0 to 1, eased by m_mode; it is applied
				// only in the Scrolling phase.
				var durationPosition = Mathf.Clamp01(m_currentPosition / duration);
				var easePosition = EaseFunction.Apply(m_mode, durationPosition);
				// verticalNormalizedPosition 1 is the top and 0 the bottom, so the default runs
				// top to bottom and reverse runs bottom to top.
				if (m_isReverse)
				{
					switch (m_currentPhase)
					{
						case Phase.BeginWaiting:
							m_scrollRect.verticalNormalizedPosition = 0;
							break;
						case Phase.Scrolling:
							m_scrollRect.verticalNormalizedPosition = easePosition;
							break;
						case Phase.EndWaiting:
							m_scrollRect.verticalNormalizedPosition = 1f;
							break;
					}
				}
				else
				{
					switch (m_currentPhase)
					{
						case Phase.BeginWaiting:
							m_scrollRect.verticalNormalizedPosition = 1f;
							break;
						case Phase.Scrolling:
							m_scrollRect.verticalNormalizedPosition = 1f - easePosition;
							break;
						case Phase.EndWaiting:
							m_scrollRect.verticalNormalizedPosition = 0f;
							break;
					}
				}
			}
		}
	}
}
