/// <summary>
/// Entry number of the player who set off this collider.
/// </summary>
public interface IAilesMauditasHitCollider
{
	/// <summary> ダメージを受けた後、起動したプレイヤーのかどうか </summary>
	int ActivatePlayerEntryNumber { get; }
}
