/*
 * Holds the game-mode and test-mode languages and picks their defaults from the cabinet's
 * destination code before the saved data is loaded.
 */
using CYNEBEX;
using TestModeSkeleton;

namespace TestModeSkeleton
{
    public class LanguageSettings : CabinetSettingsBase<LanguageSettings.SaveData>
    {
        override public string Label { get { return "lang"; } }

        override public void InitBeforeLoad()
        {
            // Destination 'J' makes the test mode default to Japanese, and any other destination
            // to English; the game mode defaults to Japanese either way. Data.Default runs after
            // ChangeDefault so the data picks up the new defaults.
            if ( CabinetUtility.GetDestCode() == 'J' )
            {
                CabinetDef.LanguageOptionsDef.ChangeDefault( CabinetDef.LanguageOptionsDef.GameMode.Japanese, CabinetDef.LanguageOptionsDef.TestMode.Japanese ); 
            }
            else
            {
                CabinetDef.LanguageOptionsDef.ChangeDefault( CabinetDef.LanguageOptionsDef.GameMode.Japanese, CabinetDef.LanguageOptionsDef.TestMode.English ); 
            }
            Data.Default();
        }

        public class SaveData : CabinetSaveDataBase
        {
            public CabinetDef.LanguageOptionsDef.GameMode GameModeLanguage { get; set; }
            public CabinetDef.LanguageOptionsDef.TestMode TestModeLanguage { get; set; }

            public override void Default()
            {
                GameModeLanguage = (CabinetDef.LanguageOptionsDef.GameMode  )CabinetDef.LanguageOptionsDef.GameModeSetting.Default;
                TestModeLanguage = (CabinetDef.LanguageOptionsDef.TestMode  )CabinetDef.LanguageOptionsDef.TestModeSetting.Default;
            }
        }
    }
}
