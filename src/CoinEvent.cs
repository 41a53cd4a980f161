/*
 * This base behaviour turns CreditManager coin and service callbacks into coroutine events that
 * run one at a time. The callbacks only add to pending counters. Update starts one coroutine at a
 * time, and coins take priority over service. Each coroutine clears m_Coroutine when it finishes
 * so the next one can start. Subclasses supply the event body through OnCoinEvent and
 * OnServiceEvent.
 */
using System.Collections;
using UnityEngine;
using CYNEBEX;

public class CoinEvent : MonoBehaviour
{
	[SerializeField]
	private CreditManager.SlotIndex m_Slot;
	private Coroutine m_Coroutine;
	private int m_CoinCount;
	private int m_ServiceCount;

	void Start()
	{
		// The same three handlers are removed from the CreditManager singleton in OnDestroy.
		SingletonBehaviour<CreditManager>.Instance.AddCoinCallback += AddCoinEvent;
		SingletonBehaviour<CreditManager>.Instance.AddServiceCallback += AddServiceEvent;
		SingletonBehaviour<CreditManager>.Instance.ClearCallback += ClearEvent;
	}


	void OnDestroy()
	{
		SingletonBehaviour<CreditManager>.Instance.AddCoinCallback -= AddCoinEvent;
		SingletonBehaviour<CreditManager>.Instance.AddServiceCallback -= AddServiceEvent;
		SingletonBehaviour<CreditManager>.Instance.ClearCallback -= ClearEvent;
	}

	void OnDisable()
	{
		// Deactivating the object stops its running coroutines, so the running event never clears
		// this itself.
		if (!gameObject.activeInHierarchy) m_Coroutine = null;
	}

	/// <summary>
	/// Changing the slot drops every count queued for the previous slot.
	/// </summary>
	public void SetSlot( CreditManager.SlotIndex slot )
	{
		m_Slot = slot;
		m_CoinCount = 0;
		m_ServiceCount = 0;
	}


	private void Update()
	{
		// Example: with 2 coins and 1 service pending, the events run coin, coin, then service,
		// each starting only after the previous coroutine has finished.
		if( m_CoinCount > 0 && m_Coroutine == null )
		{
			m_Coroutine = StartCoroutine(CoCoinEventInvoke());
			--m_CoinCount;
		}
		else if( m_ServiceCount > 0 && m_Coroutine == null )
		{
			m_Coroutine = StartCoroutine(CoServiceEventInvoke());
			--m_ServiceCount;
		}
	}

	IEnumerator CoCoinEventInvoke()
	{
		yield return OnCoinEvent();
		m_Coroutine = null;
	}

	IEnumerator CoServiceEventInvoke()
	{
		yield return OnServiceEvent();
		m_Coroutine = null;
	}

	protected virtual IEnumerator OnCoinEvent()
	{
		yield break;
	}

	protected virtual IEnumerator OnServiceEvent()
	{
		yield break;
	}


	private void AddCoinEvent( CreditManager.SlotIndex slot, int num )
	{
		// Coin events are filtered by slot. Service events are counted whatever their slot.
		if( slot != m_Slot ) return;
		m_CoinCount += num;
	}

	private void AddServiceEvent(int count)
	{
		m_ServiceCount += count;
	}

	private void ClearEvent()
	{
		// Clearing drops only pending events; a coroutine already running continues.
		m_CoinCount = 0;
		m_ServiceCount = 0;
	}
}
