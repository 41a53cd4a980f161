using UnityEngine;

/// <summary>
/// Stage object that attacks break. Its children are its body (colliders tagged "BreakableObject"): they are
/// there while it has life left.
/// </summary>
public class BreakableObject : MonoBehaviour, IBreakableObject
{
	[SerializeField]
	private int m_MaxLifePoint = 3;

	public int LifePoint { get; private set; }

	private void Awake()
	{
		this.ResetDamage();
	}

	public void ResetDamage()
	{
		this.setLife(this.m_MaxLifePoint);
	}

	public void Damage(int damagePoint)
	{
		this.setLife(this.LifePoint - damagePoint);
	}

	public void Repair(int repairPoint)
	{
		this.setLife(this.LifePoint + repairPoint);
	}

	private void setLife(int lifePoint)
	{
		this.LifePoint = Mathf.Clamp(lifePoint, 0, this.m_MaxLifePoint);
		foreach (Transform child in this.transform)
		{
			child.gameObject.SetActive(0 < this.LifePoint);
		}
	}
}
