/*
 * Runs the error mode screen. Start silences audio, wipes the screen out, clears input, resets
 * gimmicks and takes the pending AcError data, or generic text if there is none. It fills the
 * dialog, shows the exit buttons for the level and colours the dialog by the code's thousands
 * digit. It then unloads every other scene and waits until only this one remains before accepting
 * input. Update watches the TEST and SERVICE triggers according to the level and fires OnErrorExit
 * once on leaving.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// エラーモード
/// </summary>
public class AcFrameError : MonoBehaviour
{
	[SerializeField] private Image[] m_ImageDialogColor;
	[SerializeField] private Text	m_TextTitle = null;
	[SerializeField] private Text	m_TextErrorCode = null;
	[SerializeField] private Text	m_TextMessage = null;
	[SerializeField] private GameObject m_ObjTransitionTest = null;
	[SerializeField] private GameObject m_ObjTransitionService = null;

	private AcErrorModeData m_Data = null;

	public enum ExitReason
	{
		Test,
		Service,
	}
	/// <summary>
	/// HaveError()を実行する直前に、ErrorCodeやErrorMessageを上書きしたい場合、
	/// OnErrorExitを使えば、ここの情報はそのままで、AcErrorのエラーコードを上書き出来ます
	/// </summary>
	public static System.Action<AcErrorModeData> OnErrorEnter;
	/// <summary>
	/// Invoked right after the mode change is requested, with the reason and the data that was
	/// shown.
	/// </summary>
	public static System.Action<ExitReason, AcErrorModeData> OnErrorExit;

	private IEnumerator Start()
	{
		if (NetworkingsCommandLineArgs.IsHeadlessServer)
		{
			Application.Quit();
		}

		// BGM停止
		UJKAudio.StopAll(-1);
		UJKAudio.UnloadAll(null);

		// ワイプアウト
		WipeManager.Instance.ForceWipeOut(WipeManager.ScreenFlag.Main | WipeManager.ScreenFlag.Sub);

		// クオリカ表示スタート
		CreditDisp.Instance.SetEntryStatus(false);

		// テスト画面でのボタン誤検知を防止
		UJKIO.ClearInTestMode();

		// 各々のステージギミックなどのパフォーマンスを初期化
		// ゲーム開始時で行うとTESTモードを通しても初期化されないため
		ChaseGame.System.GimmickManager.Instance.ResetGimmick();

		m_Data = AcError.Get();

		// The handler receives the same object AcError holds, so changes it makes appear on
		// screen. It receives null when no error is pending.
		CallbackUtil.InvokeSafety(OnErrorEnter, m_Data);

		m_Input = AcIO.GetIO();

		// エラー
		if(AcError.HaveError())
        {
			Debug.LogError("ecode:" + m_Data.error_code.ToString() + " , title:" + m_Data.title + " , message:" + m_Data.message);
		}
		else
        {
			Debug.LogError("エラー情報がありません");

			// エラー情報がない場合、汎用的な表記にする
			m_Data                      = new AcErrorModeData();
			m_Data.title                = "エラーが発生しました";
			m_Data.message              = "予期せぬエラーが発生しました\n";
			m_Data.error_code.message_code = 0;
		}

		// タイトル
		m_TextTitle.text = m_Data.title;

		// エラーコード
		if((m_Data.error_code.message_code == 0) && (m_Data.error_code.sub_code == 0))
		{
			// エラーコードを表示しない
			m_TextErrorCode.gameObject.SetActive(false);
		}
		else
		{
			m_TextErrorCode.text = m_Data.errorCodeString;
		}

		// エラーメッセージ
		m_TextMessage.text = m_Data.message;

		// 遷移ボタン
		switch (m_Data.level)
		{
			case AcErrorLevel.Halt:			// 停止：点灯ライトなし（DEBUG_BUILD時 サービスOK）
				m_ObjTransitionService.SetActive(false);
				m_ObjTransitionTest.SetActive(false);
				break;

			case AcErrorLevel.CheckSettings:// ゲーム情報の見直し：点灯ライトはエラーモードのライトのみ
				m_ObjTransitionService.SetActive(false);
				m_ObjTransitionTest.SetActive(true);
				break;

			case AcErrorLevel.Operable:		// 運用：サービスボタン押下で規定の画面に戻る、点灯ライトはエラーモードのライトとサービスライト
				m_ObjTransitionService.SetActive(true);
				m_ObjTransitionTest.SetActive(true);
				break;
		}

		// ダイアログの色
		int message_category = m_Data.error_code.message_code / 1000;

		Color color;
		switch (message_category)
		{
			case 0:		color = Color.white;	break;
			case 1:		color = Color.red;		break;
			case 2:		color = Color.yellow;	break;
			case 3:		color = Color.white;	break;
			case 4:		color = Color.white;	break;
			case 5:		color = Color.red;		break;
			case 6:		color = Color.red;		break;
			case 7:		color = Color.red;		break;
			case 8:		color = Color.red;		break;
			default:	color = Color.red;		break;
		}
		foreach(var img in m_ImageDialogColor)
        {
			img.color = color;
        }

		// シーンが読み込まれるまで待つ
		yield return new WaitWhile(() =>
			{
				// 数え間違いに対応するために、Loadscneは全部数える
				for (var i = 0; i < SceneManager.sceneCount; i++)
				{
					var scene = SceneManager.GetSceneAt(i);
					if (scene == this.gameObject.scene)
					{
						continue;
					}

					if (scene.isLoaded)
					{
						SceneLoader.UnloadSceneAsync(scene);
					}
				}
				// Runs every frame until only this scene remains, requesting unloads again on each
				// pass.
				return SceneManager.sceneCount != 1;
			});

		// Update accepts no input until the other scenes are gone and m_Input and m_Data have been
		// set.
		is_started = true;
	}

    bool is_end = false;
    bool is_started = false;
    private AcIO m_Input;

    void Update()
    {
        if (!is_started) return;
        // is_end makes sure only one transition and one OnErrorExit call happen.
        if (is_end) return;

        var inputTest = m_Input.GetDigital(AcIOKey.TEST).isTrigger;
        var inputService = m_Input.GetDigital(AcIOKey.SERVICE).isTrigger;

        switch (m_Data.level)
        {
            case AcErrorLevel.Halt:
                break;

            case AcErrorLevel.CheckSettings:
                if (inputTest)
                {
                    AcFrameRoot.ChangeMode(AcSceneMode.Test);
                    CallbackUtil.InvokeSafety(AcFrameError.OnErrorExit, ExitReason.Test, m_Data);
                    is_end = true;
                }
                break;

            case AcErrorLevel.Operable:
                // テストボタン
                if (inputTest)
                {
                    AcFrameRoot.ChangeMode(AcSceneMode.Test);
                    CallbackUtil.InvokeSafety(AcFrameError.OnErrorExit, ExitReason.Test, m_Data);
                    is_end = true;
                    // When TEST and SERVICE both trigger in the same frame, TEST wins.
                    break;
                }

                if (inputService)
                {
                    AcFrameRoot.ChangeMainMode();
                    CallbackUtil.InvokeSafety(AcFrameError.OnErrorExit, ExitReason.Service, m_Data);
                    is_end = true;
                }
                break;
        }
    }
}
