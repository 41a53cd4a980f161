/*
 * Base for one user-data type loaded over Xrpc. CoLoad asks for this type's data using the
 * session's refId, waits for the reply, and records failure in ErrorType. On success it passes
 * each JSON entry to the derived class's LoadData. LatestVersion sets the version used for saves
 * and for IsCheckDataVersion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModule;
using static JALTEDOR.OblazaXrpcModuleTypes;
using CYNEBEX;

namespace ChaseGame.UserData
{
    /// @brief ゲーム毎のユーザーデータの基底クラスです
    /// 本クラスを継承し、ゲーム毎のユーザーデータクラスを作成してください
    public abstract class BaseXrpcUserData
    {
        /// インスペクタで確認用
        public bool isError { get { return ErrorType != XrpcMethodErrorType.E_NON; } }
        public XrpcMethodErrorType ErrorType { get; protected set; }

        // データタイプ
        public abstract string DataTypeName { get; }
        // 最新のデータバージョン
        protected abstract int LatestVersion { get; }


        /// <summary>
        /// データをXAPIから受け取る処理
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator CoLoad()
        {
            // 自分のデータを取る
            string refId = UJKPlaySession.Instance.refId;

            // Cleared before each request so an error from an earlier load does not linger.
            ErrorType = XrpcMethodErrorType.E_NON;

            XrpcResponseHelper<UserDataResponse> responseData = new XrpcResponseHelper<UserDataResponse>();
            // The request is keyed by the session refId and DataTypeName; responseData.Callback
            // collects the reply that the next line waits for.
            XrpcMethodGetUserData.Request(refId, DataTypeName, null, responseData.Callback, null);

            yield return responseData.CoWaitForXrpcFinish();


            // On any error nothing is loaded and the coroutine ends with ErrorType set.
            if (responseData.isError)
            {
                // ステータスコード123はデータがどこにもないとき
                if (responseData.status.status_code == 123)
                {
                    ErrorType = XrpcMethodErrorType.E_NODATA;
                }
                // それ以外の読み込みエラー
                else
                {
                    ErrorType = XrpcMethodErrorType.E_LOAD;
                }

                yield break;
            }

            // データの中身があった場合
            var result = responseData.result;

            // A null json_data still counts as success, with ErrorType left at E_NON and LoadData
            // never called.
            if (result.json_data != null)
            {
                foreach (var item in result.json_data)
                {
                    LoadData(item);
                }
            }

            yield break;
        }

        /// <summary>
        /// 受け取ったデータを読み込む処理
        /// </summary>
        /// <returns></returns>
        public abstract void LoadData(UserJsonData data);
        public abstract void SetDefaultData();

        /// <summary>
        /// True only when the given version is newer than LatestVersion; with LatestVersion 3,
        /// version 4 gives true, while 3 or lower gives false.
        /// </summary>
        public bool IsCheckDataVersion(int dataVersion)
        {
            if (LatestVersion < dataVersion)
            {
                return true;
            }
            return false;
        }
    }
}
