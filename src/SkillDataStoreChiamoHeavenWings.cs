/*
 * Forwards one skill's start, with its player skill, and its end to the shared
 * ChiamoHeavenWingsDataStore in SyncStageObjects after initialising it. Activate forwards whatever
 * isServer is, and Dispose only drops the reference to the main stores.
 */
using System;

public class SkillDataStoreChiamoHeavenWings : IDisposable
{
	private	IGameMainDataStores gameMainDataStores;		// 外部参照用
	
	public SkillDataStoreChiamoHeavenWings( IGameMainDataStores iGMDS )
	{
		gameMainDataStores = iGMDS;							// 外部参照用
		gameMainDataStores.SyncStageObjects.ChiamoHeavenWingsDataStore.Init( iGMDS );
		return;
	}

	public void Activate( int actEntryNumber, IPlayerSkill playerSkill, bool isServer )
	{
		gameMainDataStores.SyncStageObjects.ChiamoHeavenWingsDataStore.Activate( actEntryNumber, playerSkill );
	}

	public void Deactivate( int actEntryNumber )
	{
		gameMainDataStores.SyncStageObjects.ChiamoHeavenWingsDataStore.Deactivate( actEntryNumber );
	}

	public void Dispose()
	{
		gameMainDataStores = null;
		return;
	}
}
