/*
 * Stage master records with BGM labels and an image path, looked up by id, either directly or
 * after stripping a leading "GameStage" prefix from a full name.
 */
namespace ChaseGame
{
    [global::System.Serializable]
    public class StageDataParam
    {
        public string id;
        public string name;
        public string hitoBgmLabel;
        public string hitoShortBgmLabel;
        public string oniBgmLabel;
        public string PracticeStageImagePath;
    }

    public class StageDataModel : MasterModelBase<StageDataParam>
    {
        private const string STAGE_DIR_NAME = "GameStage";

        public StageDataParam Find(string id)
        {
            return param.Find(_item => _item.id == id);
        }

        public StageDataParam FindFullName(string fullNameId)
        {
            string id;
            // IndexOf returning 0 means the name starts with the prefix; e.g. "GameStage01" is
            // looked up as "01", while "Stage01" is used unchanged.
            if (fullNameId.IndexOf(STAGE_DIR_NAME) == 0)
            {
                id = fullNameId.Substring(STAGE_DIR_NAME.Length);
            }
            else
            {
                id = fullNameId;
            }
            return param.Find(_item => _item.id == id);
        }
    }
}
