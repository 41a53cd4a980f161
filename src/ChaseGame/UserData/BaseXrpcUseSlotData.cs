/*
 * Holds per-slot user data of type T, keyed by slot id, and turns it into save entries.
 * AddSaveRequestData walks the dictionary and calls AddSaveRequestDataJson once per slot. That
 * method serialises with JsonUtility, blanks empty JSON and appends an entry tagged with
 * DataTypeName and LatestVersion. AddSaveRequestEmptyData appends a blank entry for one slot
 * without reading the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModule;
using static JALTEDOR.OblazaXrpcModuleTypes;
using System;
using CYNEBEX;

namespace ChaseGame.UserData
{
    /// <summary>
    /// UserJsonDataで持っているスロットを使うデータを扱うための箱
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseXrpcUseSlotData<T> : BaseXrpcUserData
    {
        /// <summary>
        /// ロードしたデータの箱．
        /// 使う時はこれから取ってね
        /// slot指定でプレイヤーの進行状況を保存するのに使われる．
        /// </summary>
        protected Dictionary<string, T> m_userSlotDataList;
        /// <summary>
        /// Returns the field itself, not a copy, so callers change the stored dictionary directly.
        /// </summary>
        public Dictionary<string, T> UserSlotDataList { get { return m_userSlotDataList; } }
        /// <summary>
        /// 保存用データリストに、ロード後のデータを追加する．
        /// </summary>
        /// <param name="datalist">保存用データリスト</param>
        public virtual void AddSaveRequestData(UserJsonDataSaveRequest datalist)
        {
            // One save entry is appended per key, in the dictionary's enumeration order.
            foreach (KeyValuePair<string, T> item in m_userSlotDataList)
            {
                AddSaveRequestDataJson(datalist, item.Key, item.Value);
            }

        }

        /// <summary>
        /// 保存するデータをリストに追加する関数
        /// </summary>
        /// <param name="datalist">保存用リストへのポインタ</param>
        /// <param name="slotid">スロットID</param>
        /// <param name="data">Json化するデータ</param>
        protected void AddSaveRequestDataJson(UserJsonDataSaveRequest datalist, string slotid, T data)
        {
            // Json化する.シリアライズ可能であることを想定
            var jsonString = JsonUtility.ToJson(data);

            UserJsonDataSave save = new UserJsonDataSave();
            save.datatype = this.DataTypeName;
            save.slotid = slotid;
            save.version = LatestVersion;

            // データが空のときは送る必要がないのでからっぽにされます
            if (jsonString.CompareTo("{}") == 0 || jsonString.CompareTo("[]") == 0)
            {
                // A blank jsondata is sent for "{}" or "[]", matching what AddSaveRequestEmptyData
                // sends.
                save.jsondata = "";
            }
            else
            {
                save.jsondata = jsonString;
            }

            save.data_ev = LatestVersion;

            // 追加
            datalist.savedata.Add(save);
        }


        /// <summary>スロットに保存するべき値が存在しないときリセットするために空のデータを上げます</summary>
        public virtual void AddSaveRequestEmptyData(UserJsonDataSaveRequest datalist, string slotid)
        {
            // Fills the same fields as AddSaveRequestDataJson but always with an empty jsondata.
            UserJsonDataSave save = new UserJsonDataSave();
            save.datatype = this.DataTypeName;
            save.slotid = slotid;
            save.version = LatestVersion;
            save.jsondata = "";
            save.data_ev = LatestVersion;

            // 追加
            datalist.savedata.Add(save);
        }

    }
}
