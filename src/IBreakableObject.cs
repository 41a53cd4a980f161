/// <summary>
/// An object with life points that takes damage, repairs and resets.
/// </summary>
public interface IBreakableObject
{
	int LifePoint { get; }
	void ResetDamage();
	void Damage(int damagePoint);
	void Repair(int repairPoint);
}
