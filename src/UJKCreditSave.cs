using System.Text;
using UnityEngine;
using CYNEBEX;

/// <summary>
/// Keeps the credits in nvram so that they survive a power cut (added next to CreditManager on the
/// cabinet); BootItemCredit puts them back at boot.
/// </summary>
public class UJKCreditSave : MonoBehaviour
{
	const string FilePath = "/dev/nvram/credit.json";

	private UJKCreditSaveData m_Data;

	// Nothing is saved before Load has run, so credits put in during the boot checks don't overwrite the saved ones.
	private bool m_Loaded;

	/// <summary>
	/// Reads the saved credits and hands them to CreditManager; false when nothing could be read.
	/// </summary>
	public bool Load()
	{
		m_Loaded = true;
		var fno = Avs.FsOpenR( FilePath );
		if( !Avs.IsFsOpenSuccess( fno ) ) return false;
		var size = Avs.FsFsize( fno );
		var bytes = new byte[size > 0 ? size : 0];
		var read = Avs.FsRead( fno, bytes, bytes.Length );
		Avs.FsClose( fno );
		if( read < 0 || bytes.Length == 0 ) return false;
		try
		{
			m_Data = JsonUtility.FromJson<UJKCreditSaveData>( Encoding.UTF8.GetString( bytes ) );
		}
		catch( System.Exception e )
		{
			Debug.LogWarning( "credit save unreadable: " + e.Message );
			return false;
		}
		GetComponent<CreditManager>().Restore( m_Data.remain_credit, m_Data.remain_coin );
		return true;
	}

	/// <summary>
	/// Ends the play that was recorded: the game and gacha modes go back to None.
	/// </summary>
	public void Clear()
	{
		m_Data = default( UJKCreditSaveData );
		Save();
	}

	public void SetGameMode( CreditSaveGameMode mode )
	{
		m_Data.game_mode = mode;
		Save();
	}

	private void Update()
	{
		// Saved whenever the credits change, once the save has been loaded.
		if( !m_Loaded ) return;
		var credit = GetComponent<CreditManager>().GetCredit( CreditManager.SlotIndex.Slot1 );
		if( credit.credit != m_Data.remain_credit || credit.coin != m_Data.remain_coin ) Save();
	}

	private void Save()
	{
		var credit = GetComponent<CreditManager>().GetCredit( CreditManager.SlotIndex.Slot1 );
		m_Data.remain_credit = credit.credit;
		m_Data.remain_coin = credit.coin;
		var bytes = Encoding.UTF8.GetBytes( JsonUtility.ToJson( m_Data ) );
		var fno = Avs.FsOpenW( FilePath );
		if( !Avs.IsFsOpenSuccess( fno ) )
		{
			Debug.LogWarning( "credit save: open error " + FilePath );
			return;
		}
		Avs.FsWrite( fno, bytes, bytes.Length );
		Avs.FsClose( fno );
	}
}
