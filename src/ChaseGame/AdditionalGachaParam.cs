/*
 * Maps a gacha item base ID to extra items granted with it. Each row pairs a source base ID with
 * one additional base ID, and the model returns every row for a given source.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    [global::System.Serializable]
    public class AdditionalGachaItemDataParam
    {
        public string description;                  //!< 設定説明
        public int paramID;                         //!< 識別ID
        public string sourceItemBaseID;             //!< 元となるベースID
        public string additionalItemBaseID;         //!< 追加で入手できるアイテムベースID
    }

    public class AdditionalGachaItemModel : MasterModelBase<AdditionalGachaItemDataParam>
    {
        public IEnumerable<AdditionalGachaItemDataParam> GetAdditionalGachaItemBaseIds(string baseId)
        {
            // The match is exact, so several rows with the same source yield several extras.
            IEnumerable<AdditionalGachaItemDataParam> _param = param.Where(_item => _item.sourceItemBaseID == baseId);
            if (_param == null)
            {
                return null;
            }

            return _param;
        }
    }
}
