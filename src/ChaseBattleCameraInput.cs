/*
 * Adapts the GamePad singleton to the camera input interface. The right stick drives camera
 * rotation, the left stick supplies the movement vector, and the reset-camera query is passed
 * straight through.
 */
using UnityEngine;

using ChaseGame;

public class ChaseBattleCameraInput : IChaseBattleCameraInput {
    /// <summary>
    /// カメラ回転リセットボタンが押されているか
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsResetCameraButtonOn() {
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.RESET_CAMERA, true);
    }

    /// <summary>
    /// カメラ水平方向の入力取得する
    /// </summary>
    /// <returns>入力量を返す</returns>
    public float GetHorizontal() {
        return GamePad.Instance.GetRightHorizontal();
    }

    /// <summary>
    /// カメラ垂直方向の入力取得する
    /// </summary>
    /// <returns>入力量を返す</returns>
    public float GetVertical() {
        return GamePad.Instance.GetRightVertical();
    }

    /// <summary>
    /// キャラクターの向きを取得する
    /// </summary>
    /// <returns>取得ベクトル</returns>
    public Vector2 GetMoveVelocity() {
        var gd = GamePad.Instance;
        // Left stick X becomes x and left stick Y becomes y, each read separately from the same
        // instance.
        return new Vector2(gd.GetLeftHorizontal(), gd.GetLeftVertical());
    }
}
