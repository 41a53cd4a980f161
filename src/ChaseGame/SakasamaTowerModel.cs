/*
 * Looks up tower floor records in the master list while hiding any record whose id is above the
 * configured last enabled floor id.
 */
namespace ChaseGame
{
    public class SakasamaTowerModel : MasterModelBase<SakasamaTowerParam>
    {
        public SakasamaTowerParam GetSakasamaTowerData(int floorID)
        {
            // The limit is read on every call; a floor id above it finds nothing, exactly like an
            // unknown id.
            int enableLastFloorId_ = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
            SakasamaTowerParam sakasamaTowerParam = param.Find(x => x.id == floorID && x.id <= enableLastFloorId_);
            return sakasamaTowerParam;
        }

        public SakasamaTowerParam GetSakasamaTowerData(int towerID, int floorNumber)
        {
            int enableLastFloorId_ = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
            // The enabled limit is checked against the record's id, not against floorNumber.
            SakasamaTowerParam sakasamaTowerParam = param.Find(x => x.towerID == towerID && x.floorNumber == floorNumber && x.id <= enableLastFloorId_);
            return sakasamaTowerParam;
        }
    }
}
