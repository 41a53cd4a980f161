/*
 * Closes the camera and headphone setting panels after closeCountDownTime seconds pass without any
 * click in either panel. Update starts at most one countdown, using coCloseCountDown both as the
 * running coroutine and as a flag that one is active. Each frame the countdown adds
 * Time.deltaTime. It stops early once both panels are closed and restarts from zero whenever
 * either panel reports a click. With the default of 15, fifteen idle seconds trigger CloseSlides.
 */
using UnityEngine;

public class SettingCloseTimer : MonoBehaviour
{
    [SerializeField] private CameraSpeedSetting cameraSpeedSetting = default;
    [SerializeField] private HeadPhonesSetting headPhonesSetting = default;

    [SerializeField] private float closeCountDownTime = 15f; //秒
    private System.Collections.IEnumerator coCloseCountDown;

    private void Update() 
    {
        if(IsOrOpenSlide() && coCloseCountDown == null)
        {
            // The field is set before the coroutine starts and is cleared by the coroutine itself
            // when it ends.
            coCloseCountDown = CoCloseCountDown();
            StartCoroutine(coCloseCountDown);
        }
    }

    private void OnDestroy() 
    {
        this.coCloseCountDown = null;    
    }

    private System.Collections.IEnumerator CoCloseCountDown()
    {
        yield return null;
        var countTimer = 0f;
        while(countTimer < closeCountDownTime)
        {
            countTimer += Time.deltaTime;

            //設定メニューのスライダーが開いてない場合は タイマー処理終了
            if(IsAndCloseSlide())
            {
                coCloseCountDown = null;
                yield break;
            }
            //ボタン類をクリックしたらタイマーをリセットする。
            if(IsOrClick())
            {
                ResetsIsClick();
                countTimer = 0;
            }

            yield return null;
        }
        //クローズ処理コルーチンを呼ぶ。
        CloseSlides();
        coCloseCountDown = null;
    }

    private bool IsOrOpenSlide()
    {
        return cameraSpeedSetting.GetSliderOpen() || headPhonesSetting.GetSliderOpen();
    }

    private bool IsAndCloseSlide()
    {
        return !cameraSpeedSetting.GetSliderOpen() && !headPhonesSetting.GetSliderOpen();
    }

    private bool IsOrClick()
    {
        return cameraSpeedSetting.GetIsClick() || headPhonesSetting.GetIsClick();
    }

    private void ResetsIsClick()
    {
        cameraSpeedSetting.ResetIsClick();
        headPhonesSetting.ResetIsClick();
    }

    private void CloseSlides()
    {
        cameraSpeedSetting.CloseSlider(false);
        // Both panels are asked to close, and only the camera panel plays the close sound.
        headPhonesSetting.CloseSlider(true);   
    }
}
