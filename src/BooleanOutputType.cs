/// <summary>
/// BooleanOutputの種類を表す
/// </summary>
/// /// <remarks>
/// 全種通知してLink側に判断している。
/// デバックボタンを活用した表示にも耐えうる。
/// コインブロッカーはLight・shutterceilingの２極ある。
/// SocketCANの値の送信にある通り、送信先のデバイスが必要とする場合は常に最終状態を届ける仕組みにする。
/// 本体側でコントロールしてめちゃーく送信処理を頻繁に送るのは、LEDコントローラーを止めた既存の動きとあまり変わらないので避ける。
/// SPECIALボタン LAMPはLinkの方で制御。
/// デバック用のメニュー表示には対応し、リモート操作で見て分かるようにする。
/// </remarks>
public enum BooleanOutputType
{
	/// <summary> コインブロッカー </summary>
	CoinBlocker = 0,

	/// <summary> スペシャル基板ボタンのランプ </summary>
	SpecialButtonLamp,

	/// <summary> カードリーダーのランプ </summary>
	CardReader,
}
