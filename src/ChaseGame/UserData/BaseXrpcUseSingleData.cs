/*
 * Saves one loaded object of type T as a single JSON entry. AddSaveRequestData serialises
 * m_userData with JsonUtility and appends one entry, tagged with this type's DataTypeName, to the
 * request's savedata list.
 */
using UnityEngine;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModule;
using static JALTEDOR.OblazaXrpcModuleTypes;
using CYNEBEX;

namespace ChaseGame.UserData
{
    /// <summary>
    /// UserJsonDataで持っているシングルデータを扱うための箱
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseXrpcUseSingleData<T> : BaseXrpcUserData
    {
        protected T m_userData;

        /// <summary>
        /// 保存用データリストに、ロード後のデータを追加する．
        /// </summary>
        /// <param name="datalist">保存用データリスト</param>
        public void AddSaveRequestData(UserJsonDataSaveRequest datalist)
        {
            // Json化する.シリアライズ可能であることを想定
            var jsonString = JsonUtility.ToJson(m_userData);

            // Single data always uses slot "noSlot", and version and data_ev are both
            // LatestVersion. Unlike the slot variant, an empty "{}" JSON is sent as it is.
            UserJsonDataSave save = new UserJsonDataSave()
            {
                datatype = this.DataTypeName,
                slotid = "noSlot",
                version = LatestVersion,
                jsondata = jsonString,
                data_ev = LatestVersion,    
            };

            // 追加
            datalist.savedata.Add(save);
        }
    }
}
