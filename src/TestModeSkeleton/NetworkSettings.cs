/*
 * Stores a single on/off network option under the "network" label and reports whether it is on.
 */
using CYNEBEX;

using TestModeSkeleton;

namespace TestModeSkeleton
{
	public class NetworkSettings : CabinetSettingsBase<NetworkSettings.SaveData>
	{
		#region --- ネットワーク設定保存データ ---
		override public string Label { get { return "network"; } }

        public bool IsEAmusementOn()
        {
            // True only for the On value; any other value reads as off.
            return this.Data.EAmusement == CabinetDef.NetworkOptionsDef.EAmusement.On;
        }

        public class SaveData : CabinetSaveDataBase
        {
            public CabinetDef.NetworkOptionsDef.EAmusement EAmusement { get; set; }

            public override void Default()
            {
                EAmusement = (CabinetDef.NetworkOptionsDef.EAmusement)CabinetDef.NetworkOptionsDef.EAmusementSetting.Default;
            }
        }
        #endregion //--- ネットワーク設定保存データ ---
    }
}
