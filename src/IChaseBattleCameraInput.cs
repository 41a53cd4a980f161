/// <summary> カメラ操作入力のインターフェイス </summary>
public interface IChaseBattleCameraInput
{
	/// <summary> カメラリセットボタンが押されているか？ </summary>
	bool IsResetCameraButtonOn();

	/// <summary> カメラの横方向の入力 </summary>
	float GetHorizontal();

	/// <summary> カメラの縦方向の入力 </summary>
	float GetVertical();
}
