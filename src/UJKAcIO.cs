/// <summary>
/// AC-frame input on the cabinet: TEST and SERVICE come from the UJKIO buttons, coins from the UJKIO
/// coin total, the coin counter goes to the UJKIO counter output. AcIOKeyboard is its PC counterpart.
/// </summary>
public class UJKAcIO : AcIO
{
	static BooleanInputType? ToButton( int key )
	{
		switch( key )
		{
			case AcIOKey.TEST:		return BooleanInputType.Test;
			case AcIOKey.SERVICE:	return BooleanInputType.Service;
			default:				return null;
		}
	}

	public override AcBitValue GetDigital( int key )
	{
		var button = ToButton( key );
		if( button == null ) return AcBitValue.off;
		return new AcBitValue( UJKIO.GetBoolean( button.Value ), UJKIO.IsTrigger( button.Value ), UJKIO.IsRelease( button.Value ) );
	}

	public override AcCountValue GetCount( int key )
	{
		if( key == AcIOKey.COIN_THROW_COUNT )
		{
			// A running total since start-up, as the IO behaviour counts it.
			return new AcCountValue( (uint)UJKIO.GetInt( IntInputType.Coin ) );
		}
		return AcCountValue.zero;
	}

	public override void SetCount( int key, int count )
	{
		if( key == AcIOKey.COIN_COUNTER )
		{
			UJKIO.SetInt( IntOutputType.CoinCounter, count );
		}
	}
}
