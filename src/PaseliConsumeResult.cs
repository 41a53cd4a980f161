using CYNEBEX;

/// <summary>
/// Outcome of one e-money charge (UJKPlaySession.ConsumePaseli).
/// </summary>
public class PaseliConsumeResult
{
	public UJKConsumeType type;
	public int price;
	public int balance;
	public AvsEa3CoinTypes.EA3_EACOIN_ERROR status;
	public AvsEa3CoinTypes.EA3_EACOIN_ERROR consumeExcess;

	/// <summary>
	/// Success when the charge went through.
	/// </summary>
	public UJKPlaySession.Result result => status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE ? UJKPlaySession.Result.Success : UJKPlaySession.Result.Failed;
}
