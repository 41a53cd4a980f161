using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Abstraction over the arcade cabinet hardware: input, output, card reader, moving gimmick and
/// device info. Being IDisposable, the owner must dispose it once the game ends. IsError and
/// GetErrorCode are read together; ResetError clears the state that GetErrorCode reports.
/// </summary>
public interface IOBehaviour : IDisposable
{
    /// <summary>
	/// 起動時の統合のための特殊な処理のコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator CoStartup();

    /// <summary>
    /// 動作中処理
    /// </summary>
    void Update();
    
    /// <summary>
    /// エラーが発生したかどうか
    /// </summary>
    /// <returns>エラーが発生したらtrue</returns>
    bool IsError();

    /// <summary>
    /// エラーの種類
    /// </summary>
    /// <returns>エラーの種類</returns>
    AcErrorCode GetErrorCode();

    /// <summary>
    /// ゲーム中で一時停止状態を切り替える
    /// </summary>
    /// <param name="hasFocus"></param>
    void OnApplicationFocus(bool hasFocus);

    /// <summary>
    /// BooleanInputTypeから入力を返す
    /// </summary>
    /// <param name="type">取得したい入力の種類</param>
    /// <returns>押されたならtrue</returns>
    bool GetBoolean(BooleanInputType type);

    /// <summary>
    /// IntInputTypeから入力を返す
    /// </summary>
    /// <param name="type">取得したい入力の種類</param>
    /// <returns>入力された数値</returns>
    int GetInt(IntInputType type);

    /// <summary>
    /// Vector2InputTypeから入力を返す
    /// </summary>
    /// <param name="type">取得したい入力の種類</param>
    /// <returns>Vector2InputTypeから入力を返す</returns>
    Vector2 GetVector2(Vector2InputType type);
    
    /// <summary>
    /// BooleanOutpuTypeから出力を設定
    /// </summary>
    /// <param name="type">設定したいBooleanOutpuTypeの種類</param>
    /// <param name="val">出力したいオンオフ</param>
    void SetBoolean(BooleanOutputType type, bool val);
    
    /// <summary>
    /// IntOutputMessageから出力を設定
    /// </summary>
    /// <param name="type">設定したいIntOutputMessageの種類</param>
    /// <param name="val">出力したい数値</param>
	void SetInt(IntOutputType type, int val);
    
    /// <summary>
    /// バイト配列を送る
    /// </summary>
    /// <param name="type">種類</param>
    /// <param name="val">配列</param>
	void SetByteArray(ByteArrayOutputType type, byte[] val);
    
    /// <summary>
    /// カードのUIDを取得
    /// </summary>
    /// <returns>UID</returns>
	CardUid GetCardUid();
    
    /// <summary>
    /// ギミックを指定速度、指定移動距離で移動する。
    /// </summary>
    /// <param name="speed">移動速度(ミリ/秒)</param>
    /// <param name="length">移動量(ミリ)</param>
    void MoveGimmick(short speed, short length);
    
    /// <summary>
    /// ギミック制御処理
    /// ギミックが停止中の場合はfalseを返す
    /// </summary>
    /// <returns></returns>
    bool IsGimmickBusy();

    /// <summary>
    /// デバイスの情報を文字列として取得
    /// </summary>
    /// <param name="type">情報の種類</param>
    /// <returns>文字列</returns>
    string GetDeviceInfo(DeviceType type);
    
    /// <summary>
    /// エラーをリセットする
    /// </summary>
    void ResetError();
}
