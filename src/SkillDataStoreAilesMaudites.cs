/*
 * Forwards one skill's start and end to the shared AilesMauditasDataStore in SyncStageObjects,
 * which the constructor initialises. Activate does nothing unless isServer is true, while
 * Deactivate forwards either way.
 */
using ChaseGame;

public class SkillDataStoreAilesMaudites
{
	private IGameMainDataStores gameMainDataStores;		// 外部参照用
	
	public SkillDataStoreAilesMaudites( IGameMainDataStores iGMDS )
	{
		gameMainDataStores = iGMDS;							// 外部参照用
		gameMainDataStores.SyncStageObjects.AilesMauditasDataStore.Init( iGMDS );
		return;
	}

	/// <summary>
	/// size defaults to 1.0 and is passed on with the entry number and skill type.
	/// </summary>
	public void Activate( int actEntryNumber, GameConstants.SkillType type, IPlayerSkill playerSkill, bool isServer, float size = 1.0f ) {
		if(false == isServer)
			return;

		gameMainDataStores.SyncStageObjects.AilesMauditasDataStore.Activate( actEntryNumber, size, type );
	}

	public void Deactivate( int actEntryNumber ) {
		gameMainDataStores.SyncStageObjects.AilesMauditasDataStore.Deactivate( actEntryNumber );
	}
}
