/*
 * SecurityKeyCheck turns the Bootstrap key status into an AcErrorCode, and BootItemSecurity
 * reports that code. Both checks return none when CynebexInstance is inactive. The license item is
 * checked before the account item, and the first failure is returned.
 */
using static CYNEBEX.Bootstrap;

public static class SecurityKeyCheck
{
	private enum Error
	{
		None,
		NrToken,
		Novailable
	}

	/// <summary>
	/// nr_token must equal 1 before available is even checked.
	/// </summary>
	private static Error CheckItem( IKeyStatusItem item )
	{
		//チェックモードが有効化されていない
		if( item.nr_token != 1 ) return Error.NrToken;
		//チェックモードがplayかgameの場合に設定される
		if( !item.available ) return Error.Novailable;

		return Error.None;
	}
	
	public static AcErrorCode CheckStatus( IKeyStatus status )
	{
		//開発時は気にしない
		if( !CYNEBEX.CynebexInstance.isActive ) return AcErrorCode.none;

		//エラー情報生成。なんらかのエラーが見つかったらそれを返す
		var result = CheckItem(status.license);
		// The sub code is 100 plus the Error value. A license NrToken failure (1) gives 1501-101
		// and Novailable (2) gives 1501-102; account failures give 201 and 202.
		if( result != Error.None ) return new AcErrorCode((ushort)1501, (ushort)(100 + result));
		
		result = CheckItem(status.account);
		if( result != Error.None ) return new AcErrorCode((ushort)1501, (ushort)(200 + result));

		return AcErrorCode.none;
	}

	public static AcErrorCode CheckStatus()
	{
		//開発時は気にしない
		if( !CYNEBEX.CynebexInstance.isActive ) return AcErrorCode.none;

		GetIkeyStatus(out var status);

		return CheckStatus(status);
	}

}

[AcDiagnosticItem( "SECURITY", 1 )]
public class BootItemSecurity : AcDiagnosticItemBase
{
	protected override void ItemStart()
	{
	}
	protected override void ItemUpdate()
	{
		if(!CYNEBEX.CynebexInstance.isActive)
		{
			SetStatusSkip();
		return;
		}
		var err = SecurityKeyCheck.CheckStatus();
		// A valid code means an error was found. AcErrorCode.none leads to OK.
		if ( err.isValid )
		{
			SetStatusNg(err);
		}
		else
		{
			SetStatusOk();
		}
	}
	protected override void ItemEnd()
	{
	}
}
