/*
 * Describes one error as error mode shows it: program code, error code, title, message and
 * handling level. errorCodeString joins the program code's numeric value with the four-digit
 * codes. For example, program code value 2 and code (12, 3) give "2-0012-0003". ToString appends
 * the message on a new line.
 */
using System;

/// <summary>
/// エラーモードのデータ構造
/// </summary>
[Serializable]
public class AcErrorModeData
{
    /// <summary>
    /// プログラムコード
    /// </summary>
    public AcErrorProgramCode program_code;

    /// <summary>
    /// エラーコード
    /// </summary>
    public AcErrorCode error_code;

    /// <summary>
    /// エラーメッセージ表示タイトル
    /// </summary>
    public string title;

    /// <summary>
    /// エラーメッセージ
    /// </summary>
    public string message;

    /// <summary>
    /// 処理レベル
    /// </summary>
    public AcErrorLevel level;

    /// <summary>
    /// デバッグ表示用エラーコード文字列
    /// </summary>
    public string errorCodeString
    {
        get
        {
            return ((int)program_code).ToString() + "-" + error_code.message_code.ToString("0000") + "-" + error_code.sub_code.ToString("0000");
        }
    }
    
    public AcErrorModeData()
    {

    }

    /// <summary>
    /// Copies all five fields.
    /// </summary>
    public AcErrorModeData(AcErrorModeData src)
    {
        this.program_code   = src.program_code;
        this.error_code     = src.error_code;
        this.title          = src.title;
        this.message        = src.message;
        this.level          = src.level;
    }

    public override string ToString()
    {
        return errorCodeString + "\n" + this.message;
    }
}
