using System.Collections.Generic;
using UnityEngine;
using CYNEBEX;

/* ------------------------------------------------------------------- */
/**
 * @brief IOの動作をガワ実装でラップする。
 */
public class UJKQCIO : IOBehaviour, System.IDisposable
{
	/// <summary>
	/// Every call forwards here when set; with no inner IO each getter returns a neutral default
	/// (false, null, 0, zero vector, none).
	/// </summary>
	IOBehaviour m_Io;

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   UJKQCIO初期化の為の非同期処理
	 */
	public System.Collections.IEnumerator CoStartup()
	{
		// Needs no asynchronous setup; completes immediately.
		yield break;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief UJKQCIO初期化
	 * @param[in]	io	デフォルトで処理しないIOの機能を受け継ぐ
	 */
	public void Startup( IOBehaviour io )
	{
		// Must be called before forwarding works; until then all reads return defaults.
		m_Io = io;
	}
	/* ----------------------------------------------------------------*/
	/**
	 * @brief   終了処理
	 */
	public void Dispose()
	{
		// After this the wrapper behaves as if no inner IO was given.
		m_Io = null;
	}
	

	
		/* ----------------------------------------------------------------*/
	/**
	 * @brief 指定したスイッチを押しているかを取得する
	 * @param[in]	type	スイッチタイプ
	 * @retval	true	対象のスイッチが押されている
	 * @retval	false	対象のスイッチが押されていない
	 * @details	１フレーム間目のみtrueを返します。
	 * @details	２フレーム間以降はfalseを返します。
	 */
	public bool GetBoolean( BooleanInputType type )
	{
		if( m_Io != null )
		{
			return m_Io.GetBoolean( type );
		}
		return false;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   アクセス中のカードのUIDの取得
	 * @retval	アクセス中のカード
	 * @retval	アクセス中でない場合はnull
	 */
	public	CardUid	GetCardUid()
	{
		if( m_Io != null )
		{
			return m_Io.GetCardUid();
		}
		return null;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief デバイス情報を取得する
	 * @param[in]	type	デバイスタイプ
	 * @retval	常に空のJSON文字列
	 */
	public	string	GetDeviceInfo( DeviceType type )
	{
		// Always returns an empty JSON object whatever the device type, even when an inner IO
		// exists.
		return "{}";
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief カード読み取りの状態異常を取得する
	 * @retval	AcErrorCode.none		状態異常無し
	 * @retval	AcErrorCode.busy		アクセス中
	 * @retval	AcErrorCode.terminate	終了処理中
	 */
	public	AcErrorCode	GetErrorCode()
	{
		if( m_Io != null )
		{
			return m_Io.GetErrorCode();
		}
		return AcErrorCode.none;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief 指定した値を取得する
	 * @param[in]	type	値タイプ
	 */
	public	int	GetInt( IntInputType type )
	{
		if( m_Io != null )
		{
			return m_Io.GetInt( type );
		}
		return 0;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief 指定した入力値を取得する
	 * @param[in]	type	スティックの入力タイプ
	 * @details	X、Yをそれぞれ－１．０～＋１．０の範囲で入力値を返します。
	 */
	public	Vector2	GetVector2( Vector2InputType type )
	{
		if( m_Io != null )
		{
			return m_Io.GetVector2( type );
		}
		return Vector2.zero;
	}
	/* ----------------------------------------------------------------*/
	/**
	 * @brief カード読み取りの異常有無
	 * @retval	true	異常あり
	 * @retval	false	異常なし
	 */
	public	bool	IsError()
	{
		if( m_Io != null )
		{
			return m_Io.IsError();
		}
		return false;
	}
	/* ----------------------------------------------------------------*/
	/**
	 * @brief アプリケーションフォーカスの状態が変化した時の処理
	 * @param[in]	hasFocus	true:フォーカス獲得時 false:フォーカスロス時
	 */
	public	void	OnApplicationFocus( bool hasFocus )
	{
		// Null-conditional calls make these no-ops when no inner IO is set.
		m_Io?.OnApplicationFocus( hasFocus );
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   カード読み取り異常のリセット
	 */
	public	void	ResetError()
	{
		m_Io?.ResetError();
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   boolean型の値を設定する
	 */
	public	void	SetBoolean( BooleanOutputType type, bool val )
	{
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   byte列の値を設定する
	 */
	public	void	SetByteArray( ByteArrayOutputType type, byte[] val )
	{

	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief	int型の値を設定する
	 */
	public	void	SetInt( IntOutputType type, int val )
	{
		// Only coin counter and amp volume reach the inner IO; other int outputs are dropped here.
		switch( type )
		{
			case IntOutputType.CoinCounter: m_Io?.SetInt( type, val ); break;
			case IntOutputType.AmpVolume: m_Io?.SetInt( type, val ); break;
		}
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   毎フレーム更新
	 */
	public	void	Update()
	{
		m_Io?.Update();
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief ギミックを動かす
	 * @param[in]	speed	移動速度( 0～ )
	 * @param[in]	length	移動量( 0～ )
	 * @details	この実装では何も行いません。
	 */
	public	void	MoveGimmick( short speed, short length )
	{
		//なし
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief ギミックが移動中かどうかを取得する
	 * @retval	false	移動していない
	 * @details	この実装では常にfalseを返します。
	 */
	public	bool	IsGimmickBusy()
	{
		//なし
		return false;
	}
}
