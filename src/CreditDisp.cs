using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The credit line on screen: credits (or FREE PLAY), the entry mark of a player with a card, and
/// the e-money balance, which stays masked except while billing.
/// </summary>
public class CreditDisp : SingletonBehaviour<CreditDisp>
{
	[SerializeField] private Text m_TextCredit;
	[SerializeField] private GameObject m_ObjEntry;
	[SerializeField] private GameObject m_ObjPaseliBalance;

	public bool entryStatus { get; private set; }
	public bool paseliBalanceMask { get; private set; } = true;

	public void SetEntryStatus( bool entry )
	{
		entryStatus = entry;
		if( m_ObjEntry != null ) m_ObjEntry.SetActive( entry );
	}

	public void SetPaseliBalanceMask( bool mask )
	{
		paseliBalanceMask = mask;
		if( m_ObjPaseliBalance != null ) m_ObjPaseliBalance.SetActive( !mask );
	}

	private void Update()
	{
		if( m_TextCredit == null || !CreditManager.isInstanceExists ) return;
		var credit = CreditManager.Instance.GetCredit( CreditManager.SlotIndex.Slot1 );
		m_TextCredit.text = credit.creditTransInfo.isFree ? "FREE PLAY" : "CREDIT(S) " + credit.credit;
	}
}
