/*
 * Groups a device ID, its firmware version record and raw identification byte arrays.
 */
using UnityEngine;

namespace CYNEBEX.IO.SERIAL{
	public class DeviceInfo{
				
		public byte deviceId;					//デバイスID
		public DeviceFirmVersion firmVersion;	//デバイスファームウェアバージョン
		public byte[] boardProductNumber;		//商品型番
		public byte[] micomInfo;				//マイコン情報
	}
}
