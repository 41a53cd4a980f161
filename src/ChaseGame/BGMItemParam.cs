/*
 * Serializable master row for one BGM track. DEFAULT_ID is the fallback row and INVALID_ID is the
 * no-track value used by BGMItemModel.GetBGMItemData.
 */
namespace ChaseGame
{
    [global::System.Serializable]
    public class BGMItemParam
    {
        public const int DEFAULT_ID = 101;
        public const int INVALID_ID = -1;
        public int id;
        public int sortID;
        public string title;
        public string artist;
        public string info;
        public BGMItemCategory category;
        public string icon_path;
        public string lastoneBGM;
        public string fullBGM;
    }
}
