/*
 * Returns the StreamingAssets path for the running platform and logs it on every read.
 */
using UnityEngine;

/// <summary>
/// ターゲットプラットホーム用にアセットプロファイルを取得するクラス
/// </summary>
public static class AssetProfile
{
    static public string AssetBasePath {
        get {
            string path = Application.streamingAssetsPath;
            Debug.Log("AssetBasePath:" + path); 
            return path;
        }
    }


}
