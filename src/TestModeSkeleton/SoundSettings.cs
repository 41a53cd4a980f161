/*
 * Stores two volume levels, one for normal play and one for attract mode, under the "sound" label;
 * each starts at its configured default.
 */
using TestModeSkeleton;

namespace TestModeSkeleton
{
	public class SoundSettings : CabinetSettingsBase<SoundSettings.SaveData>
	{
		#region --- 保存データ定義 ---
		public override string Label { get { return "sound"; } }
		#endregion //--- 保存データ定義 ---

		#region --- セーブデータ定義 ---
		public class SaveData : CabinetSaveDataBase
		{
			public int SoundVolume { get; set; }
			public int SoundVolumeInAttractMode { get; set; }

            public override void Default()
            {
                SoundVolume = CabinetDef.SoundOptionsDef.SoundVolumeSetting.Default;
                SoundVolumeInAttractMode = CabinetDef.SoundOptionsDef.SoundVolumeInAttractModeSetting.Default;
            }
		}
		#endregion //--- セーブデータ定義 ---
	}
}
