/*
 * A pair of 16-bit error numbers, a message code and a sub code. A message code of 0 counts as "no
 * error": isValid is false, as it is for none. ToString pads each part to four digits, so (12, 3)
 * becomes "0012-0003".
 */
using System;
using UnityEngine;

/// <summary>
/// エラーコード
/// </summary>
[Serializable]
public struct AcErrorCode
{
    public ushort message_code;
    public ushort sub_code;
    public static readonly AcErrorCode none = default(AcErrorCode);

    public AcErrorCode(int message_code, int sub_code)
    {
        // Values above 65535 are logged but still cast, which keeps only the low 16 bits, so 65537
        // becomes 1. Negative values are not checked.
        if (message_code > 65535)
        {
            Debug.LogError(string.Format("message_codeがエラーコードの範囲を超えている {0}", message_code));
        }
        if (sub_code > 65535)
        {
            Debug.LogError(string.Format("sub_codeがエラーコードの範囲を超えている {0}", sub_code));
        }
        this.message_code = (ushort)message_code;
        this.sub_code = (ushort)sub_code;
    }

    public AcErrorCode(ushort message_code, ushort sub_code)
    {
        this.message_code = message_code;
        this.sub_code = sub_code;
    }
    
    public bool isValid { get { return (this.message_code != 0) ? true : false;} }
    
    public override string ToString()
    {
        return this.message_code.ToString("0000") + "-" + this.sub_code.ToString("0000");
    }
}
