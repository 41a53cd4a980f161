/*
 * Skill effect areas keyed by id: Prepare takes transforms, Activate returns an int, and
 * Deactivate or DeactivateAll end them.
 */
using UnityEngine;

public interface IJoukaSlashDataStore
{
    ISkillEffectArea[] SkillEffectAreas { get; }
	void Init(IGameMainDataStores iGMDS);
	void Prepare(int aId, Transform actTransform, Transform accumulateTransform);
	int Activate(int aId, int actor, Rigidbody actorRigidBody);
	void Deactivate(int aId);
    void DeactivateAll();
}
