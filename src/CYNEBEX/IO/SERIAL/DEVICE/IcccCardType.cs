/*
 * Lists the IC card kinds that can be read; zero stands for no valid type.
 */
namespace CYNEBEX.IO.SERIAL.DEVICE
{
	// シャッターユニット用 カードタイプ//
    public enum IcccCardType {
        Invalid = 0,	// 無効値
        Iso15693,
        FeliCa,
        Mifare,
	}
}
