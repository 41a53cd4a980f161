/*
 * Bridges a ChaseGame.WarpPoint on the same object to IWarpPointMlapi. Id, enabling and the effect
 * calls pass through to it, and the warp target is the WarpPointMlapi on the object returned by
 * GetTargetPoint. Trigger enter, stay and exit from colliders tagged Player are forwarded through
 * CallbackUtil.InvokeSafety to the matching events.
 */
using System;
using UnityEngine;
using ChaseGame;

/// <summary>
/// ワープポイントのMono部分
/// </summary>
public class WarpPointMlapi : MonoBehaviour, IWarpPointMlapi
{
	private ChaseGame.WarpPoint m_WarpPoint;

	public int Id { get => this.m_WarpPoint.ID; set => this.m_WarpPoint.ID = value; }

	public bool Active { get; private set; }

	/// <summary>
	/// Null when the target object has no WarpPointMlapi, since GetComponent returns null.
	/// </summary>
	public IWarpPointMlapi WarpTarget => this.m_WarpPoint.GetTargetPoint.GetComponent<WarpPointMlapi>();

	public Transform WarpTransform => this.transform;

	public IWarpPointParent Parent { get; set; }

	public event Action<IWarpPointMlapi, Collider> OnTriggerEnterPlayer;
	public event Action<IWarpPointMlapi, Collider> OnTriggerStayPlayer;
	public event Action<IWarpPointMlapi, Collider> OnTriggerExitPlayer;

	/// <summary>
	/// The WarpPoint reference is fetched on each enable and cleared on disable, so Id, WarpTarget,
	/// SetEnable and the effect calls need this component enabled. Active is reset to true on each
	/// enable.
	/// </summary>
	private void OnEnable()
	{
		this.m_WarpPoint = GetComponent<ChaseGame.WarpPoint>();
		this.Active = true;
	}

	private void OnDisable()
	{
		this.m_WarpPoint = null;
	}

	/// <summary>
	/// Drops every subscriber so the destroyed component no longer references them.
	/// </summary>
	private void OnDestroy()
	{
		this.OnTriggerEnterPlayer = null;
		this.OnTriggerStayPlayer = null;
		this.OnTriggerExitPlayer = null;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}

		CallbackUtil.InvokeSafety(OnTriggerEnterPlayer, this, other);
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}

		CallbackUtil.InvokeSafety(OnTriggerStayPlayer, this, other);
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}

		CallbackUtil.InvokeSafety(OnTriggerExitPlayer, this, other);
	}

	public void SetEnable(bool enabled)
	{
		// Active is updated before the call is forwarded to the WarpPoint.
		this.Active = enabled;
		this.m_WarpPoint.SetEnable(enabled);
	}

	public void SetWaitEffect(bool enabled)
	{
		this.m_WarpPoint.SetWaitEffect(enabled);
	}

	public void SetSuccessEffect()
	{
		this.m_WarpPoint.SuccessEffect();
	}
}
