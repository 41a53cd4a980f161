/*
 * Per-player danger tracking: the server collects positions by entry number, and clients apply
 * them. Callbacks signal danger, target nearness and distance changes, and raw danger points can
 * be swapped as arrays.
 */
using System;
using UnityEngine;

public interface IClientDanger : System.IDisposable
{
	void ServerCollectedUpdate(int entryNumber, Vector3 position);
	void ServerCollectedUpdate();
	void ClientApply(int entryNumber, Vector3 position);
	void ClientApply();
	Action<bool> OnClientDanger { get; set; }
	Action<bool> OnTargetNear { get; set; }
	Action<int, float> OnChangeDistanceBwClientAndTarget { get; set; }
	float GetDangerPoint(int entryNumber);
	float[] GetRawDangerPoint();
	void SetRawDangerPoint(float[] points);
}
