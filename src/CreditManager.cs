using System;
using UnityEngine;
using CabinetManager = TestModeSkeleton.CabinetManager;
using CabinetUtility = TestModeSkeleton.CabinetUtility;

/// <summary>
/// Credits of the cabinet (lives in common.prefab). Coins come from AcIO's coin total and turn into
/// credits by the coin setting of the test menu; SERVICE in game mode adds a service credit.
/// </summary>
public class CreditManager : SingletonBehaviour<CreditManager>
{
	public enum SlotIndex
	{
		Slot1,
	}

	/// <summary>
	/// How coins turn into credits: coin coins give credit credits; free play needs none.
	/// </summary>
	public struct CreditTransInfo
	{
		public bool isFree;
		public int coin;
		public int credit;
	}

	public struct Credit
	{
		public int credit;
		/// <summary> Coins put in towards the next credit. </summary>
		public int coin;
		public CreditTransInfo creditTransInfo;

		/// <summary>
		/// Coins still to put in before needCredit credits are there (0 in free play).
		/// For example, 2 coins a credit, 1 coin in, 1 credit needed: 1.
		/// </summary>
		public int CalcRemainCoin( int needCredit )
		{
			if( creditTransInfo.isFree || credit >= needCredit ) return 0;
			int sets = ( needCredit - credit + creditTransInfo.credit - 1 ) / creditTransInfo.credit;
			return Math.Max( 0, sets * creditTransInfo.coin - coin );
		}
	}

	public event Action<SlotIndex, int> AddCoinCallback;
	public event Action<int> AddServiceCallback;
	public event Action ClearCallback;

	private int m_Credit;
	private int m_Coin;
	private uint m_CoinTotal;
	private bool m_CoinTotalRead;

	public static bool IsFreePlay()
	{
		return GetTransInfoFromTestModeValue().isFree;
	}

	public static CreditTransInfo GetTransInfoFromTestModeValue()
	{
		var data = CabinetManager.Coin.Data;
		return new CreditTransInfo
		{
			isFree = CabinetManager.Coin.IsFreePlay(),
			coin = CabinetUtility.ExtractCoinNum( data.CoinSlot ),
			credit = CabinetUtility.ExtractCreditNum( data.CoinSlot ),
		};
	}

	public Credit GetCredit( SlotIndex slot )
	{
		return new Credit { credit = m_Credit, coin = m_Coin, creditTransInfo = GetTransInfoFromTestModeValue() };
	}

	/// <summary>
	/// Takes num credits for a play (none in free play) and reports it under type.
	/// </summary>
	public void ConsumeCredit( int num, AcPosevType type, SlotIndex slot )
	{
		if( !IsFreePlay() )
		{
			if( m_Credit < num ) throw new InvalidOperationException();
			m_Credit -= num;
		}
		AcPosev.Report( type );
	}

	/// <summary>
	/// Service credits without the SERVICE button (aging run).
	/// </summary>
	public void DebugService( int num )
	{
		m_Credit += num;
		AddServiceCallback?.Invoke( num );
	}

	/// <summary>
	/// Puts back saved credits (UJKCreditSave).
	/// </summary>
	public void Restore( int credit, int coin )
	{
		m_Credit = credit;
		m_Coin = coin;
	}

	public void Clear()
	{
		m_Credit = 0;
		m_Coin = 0;
		ClearCallback?.Invoke();
	}

	private void Update()
	{
		var io = AcIO.GetIO();
		if( io == null ) return;

		// The IO reports a running total; only its growth counts as coins put in.
		uint total = io.GetCount( AcIOKey.COIN_THROW_COUNT ).count;
		int coins = m_CoinTotalRead && total > m_CoinTotal ? (int)( total - m_CoinTotal ) : 0;
		m_CoinTotal = total;
		m_CoinTotalRead = true;
		if( coins > 0 ) AddCoin( SlotIndex.Slot1, coins );

		if( AcFrameRoot.sceneMode == AcSceneMode.Game && io.GetDigital( AcIOKey.SERVICE ).isTrigger )
		{
			m_Credit += 1;
			AcPosev.Report( AcPosevType.Service );
			if( CabinetManager.IsStartup ) CabinetManager.ServiceButtonLog.AddServiceCount();
			AddServiceCallback?.Invoke( 1 );
		}
	}

	private void AddCoin( SlotIndex slot, int num )
	{
		AcPosev.Report( AcPosevType.Coin, num );
		var info = GetTransInfoFromTestModeValue();
		if( !info.isFree )
		{
			m_Coin += num;
			m_Credit += m_Coin / info.coin * info.credit;
			m_Coin %= info.coin;
		}
		AddCoinCallback?.Invoke( slot, num );
	}
}
