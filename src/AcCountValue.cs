/// <summary>
/// A counter input, such as the total of coins thrown in.
/// </summary>
public struct AcCountValue
{
	public readonly uint count;

	public AcCountValue( uint count )
	{
		this.count = count;
	}

	public static readonly AcCountValue zero = new AcCountValue( 0 );
}
