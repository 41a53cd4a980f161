/*
 * A warp point linked to a target point; it toggles its enable and effect states and reports
 * players entering, staying in or leaving its trigger.
 */
using UnityEngine;
using System;

/// <summary>
/// インターフェース
/// ワープポイント
/// </summary>
public interface IWarpPointMlapi
{
	IWarpPointMlapi WarpTarget { get; }
	Transform WarpTransform { get; }
	IWarpPointParent Parent { get; set; }
	bool Active { get; }
	void SetEnable(bool enabled);
	void SetWaitEffect(bool enabled);
	void SetSuccessEffect();

	event Action<IWarpPointMlapi, Collider> OnTriggerEnterPlayer;
	event Action<IWarpPointMlapi, Collider> OnTriggerStayPlayer;
	event Action<IWarpPointMlapi, Collider> OnTriggerExitPlayer;
}
