/*
 * An editor-created asset listing error texts by code and subcode. On enable, the serialized list
 * is indexed into a dictionary keyed "code-subcode"; if the same pair appears twice, the later
 * entry wins. Get tries an exact match, then the code's subcode-0 entry, then the 0-0 entry, and
 * finally a built-in generic text. Fallback results are copies with the requested codes written
 * in, so the stored entries never change.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "error_list", menuName = "AC FRAME/error list", order = 1)]
public class AcErrorListAsset : ScriptableObject
{
    [System.Serializable]
    public class Data
    {
        public ushort ecode;
        public ushort subcode;
        public string title;
        public string message;
        public AcErrorLevel level;

        public Data()
        {

        }

        public Data(Data src)
        {
            this.ecode = src.ecode;
            this.subcode = src.subcode;
            this.title = src.title;
            this.message = src.message;
            this.level = src.level;
        }
    }

    [SerializeField] private List<Data>                 m_Data              = new List<Data>();
    /// <summary>
    /// The dictionary is not serialized. It is rebuilt from m_Data in OnEnable and emptied in
    /// OnDisable.
    /// </summary>
    private Dictionary<string, Data>                    m_DataDictionary    = new Dictionary<string, Data>();

    private void OnEnable()
    {
        foreach(var ecodedata in m_Data)
        {
            m_DataDictionary[this.MakeKey(ecodedata.ecode, ecodedata.subcode)] = ecodedata;
        }
    }

    private void OnDisable()
    {
        m_DataDictionary.Clear();
    }

    private string MakeKey(ushort ecode, ushort subcode)
    {
        // Numbers are unpadded decimals, so (12, 3) gives the key "12-3".
        return string.Format("{0}-{1}", ecode, subcode);
    }

    public Data Get(ushort ecode, ushort subcode)
    {
        // 直接マッチするのを探してみる
        string key = this.MakeKey(ecode, subcode);
        if(m_DataDictionary.ContainsKey(key))
        {
            return m_DataDictionary[key];
        }

        // サブコードが指定されていた場合、サブコードを０にしたエラーを検索する
        if(subcode != 0)
        {
            key = this.MakeKey(ecode, 0);
            if(m_DataDictionary.ContainsKey(key))
            {
                var data = new Data(m_DataDictionary[key]);                   // コードはそのまま、サブコードがないのでサブコード0のエラー内容を返す
                data.subcode = subcode;
                return data;
            }
        }

        // 該当なし
        Debug.LogError("エラーメッセージが見つかりませんでした " + ecode.ToString("0000") + "-" + subcode.ToString("0000"));
        key = MakeKey(0, 0);
        if(m_DataDictionary.ContainsKey(key))
        {
            var data = new Data(m_DataDictionary[key]);                   // エラー内容がない場合は、汎用的な内容を返す
            data.ecode = ecode;
            data.subcode = subcode;
            return data;
        }

        // The level is left at the enum's default value, because the generic text has no level of
        // its own.
        return new Data { ecode = ecode, subcode = subcode, title = "エラーが発生しました", message = "予期せぬエラーが発生しました。\n再起動して下さい。" };
    }
}
