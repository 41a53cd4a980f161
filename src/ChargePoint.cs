using System;
using UnityEngine;

/// <summary>
/// Charge area on the stage: its trigger reports a player entering, staying and leaving, with its Id.
/// </summary>
public class ChargePoint : MonoBehaviour, IChargePoint
{
	/// <summary>Seconds per key power charged here.</summary>
	[SerializeField]
	private float m_Speed = 0.1f;

	/// <summary>Index in the stage's charge points; the stage registry numbers them.</summary>
	public int Id { get; set; }
	public float Speed => this.m_Speed;
	public Transform Transform => this.transform;
	public bool IsCharging { get; private set; }

	public void Charging(bool isCharging)
	{
		this.IsCharging = isCharging;
	}

	public Action<int, Collider> OnEnter { get; set; }
	public Action<int, Collider> OnStay { get; set; }
	public Action<int, Collider> OnLeave { get; set; }

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") this.OnEnter?.Invoke(this.Id, other);
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.tag == "Player") this.OnStay?.Invoke(this.Id, other);
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") this.OnLeave?.Invoke(this.Id, other);
	}
}
