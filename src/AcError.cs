/*
 * Holds the single pending error that sends the program into error mode, process wide. The first
 * Set wins; later Set calls return false and change nothing until Clear is called. The code-based
 * Set looks up the title, message and level in the error_list_jp resource, which is loaded once
 * and cached.
 */
using System;
using UnityEngine;

/// <summary>
/// エラーモードに遷移する条件
/// </summary>
public static class AcError
{
	/// <summary>
	/// 内容が記述されたエラー情報
	/// </summary>
	private static AcErrorModeData		    s_ErrorData		        = null;
	private static AcErrorListAsset		    s_ErrorListAsset	    = null;

	public static bool Set(AcErrorModeData data)
    {
        if (s_ErrorData == null)
        {
			// A copy is stored, so later changes to the caller's object do not alter the pending
			// error.
			s_ErrorData = new AcErrorModeData(data);
			return true;
        }
		return false;
    }

    public static bool Set(AcErrorProgramCode pcode, AcErrorCode ecode)
	{
		if (s_ErrorData != null) return false;

		if (s_ErrorListAsset == null)
        {
			s_ErrorListAsset = Resources.Load<AcErrorListAsset>("error_list_jp");
			if (s_ErrorListAsset == null)
            {
				// Without the list asset there is no way to fill in the texts, so this throws
				// instead of storing an incomplete error.
				throw new Exception();
            }
        }

		// AcErrorListAsset.Get falls back step by step and always returns an entry, so data is not
		// null here.
		var data = s_ErrorListAsset.Get(ecode.message_code, ecode.sub_code);

		s_ErrorData              = new AcErrorModeData();
		s_ErrorData.error_code   = ecode;
		s_ErrorData.program_code = pcode;
		s_ErrorData.title        = data.title;
		s_ErrorData.message      = data.message;
		s_ErrorData.level        = data.level;

		return true;
	}

    public static void Clear()
    {
		s_ErrorData = null;
    }

    public static bool HaveError()
    {
		return s_ErrorData != null;
    }

    public static AcErrorModeData Get()
    {
		return s_ErrorData;
    }
}
