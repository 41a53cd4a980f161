/// <summary>
/// Voice, sound effect and mute control for a player.
/// </summary>
public interface IChasePlayerAudio
{
	/// <summary>
	/// ボイスが優先度で鳴ることを保証する目的のオーバーロードメソッド
	/// NormarlだとしのPlayerにDemoV高優先度ボイスが来た場合を想定する
	/// isPlayer : trueならEntryNumberがClineiN1に紐づく奴、falseならそれ以外を返す
	/// label : 情報のラベル
	/// pri : 優先度
	/// </summary>
	void PlayVox(bool isPlayer, string label, Priority pri = Priority.Normal);

	/// <summary>
	/// オーバーロードメソッド
	/// 指定のnameに切り替えて再生するメソッド
	/// name : 指定のCharaType
	/// label : 情報のラベル
	/// pri : 優先度
	/// </summary>
	void PlayVox(bool isPlayer, UJKAudio.CharaType type, string label, Priority pri = Priority.Normal);

	/// <summary>
	/// オーバーロードメソッド
	/// 端末の所持者のボイスは、isPlayer = trueで登録してある為引数を無くしたバージョン
	/// label : 情報のラベル
	/// pri : 優先度
	/// </summary>
	void PlayDemoVox(string label, Priority pri = Priority.Normal);

	/// <summary>
	/// オーバーロードメソッド
	/// name : 指定のCharaType
	/// label : 情報のラベル
	/// pri : 優先度
	/// </summary>
	void PlayDemoVox(UJKAudio.CharaType type, string label, Priority pri = Priority.Normal);

	/// <summary>
	/// isPlayer : trueならEntryNumberがClineiN1に紐づく奴、falseならそれ以外を返す
	/// label : 情報のラベル
	/// </summary>
	int PlaySfx(bool isPlayer, string label);

	/// <summary>
	/// Mutes or unmutes this player's audio.
	/// </summary>
	void SetMute(bool mute);

	/// <summary>
	/// Low is -1, so Normal is the 0 default value.
	/// </summary>
	public enum Priority
	{
		/// <summary> 優先度がNormalより下のボイスは抑止 </summary>
		Low = -1,
		/// <summary> 優先度が高いボイスが来たら止める </summary>
		Normal = 0,
		/// <summary> 優先度が高いボイスが来てもDspのスクリプトで制御を行わない場合が有る通常ボイスに当たる
		/// 優先度が高いボイスが来たら止める管理がDsp側に合わせて有る為Effect = 4の通常ボイスじゃ対応出来ない
		/// </summary>
		High = 1
	};
}
