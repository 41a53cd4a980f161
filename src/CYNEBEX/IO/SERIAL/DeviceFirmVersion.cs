/*
 * Holds a device's firmware version record as raw bytes and renders it as text. The type, product
 * code, build date and build time are fixed-size byte arrays, and the flag and version parts are
 * single bytes. The string properties decode their arrays as ASCII, and both ToString and ToJson
 * read through those properties, so unused bytes in the arrays stay in the output as characters.
 */
using UnityEngine;
using System.Text;

namespace CYNEBEX.IO.SERIAL{
	/// <summary>
	/// デバイスファームウェアバージョン.
	/// </summary>
	[System.Serializable]
	public class DeviceFirmVersion{
		
		public byte[] type = new byte[4];		//型式
		public byte flag;						//改修記号
		public byte[] _productCode = new byte[4];	//製品記号
		public byte versionMajor;			//メジャーバージョン
		public byte versionMinor;			//マイナーバージョン
		public byte versionRevision;		//リビジョンバージョン
		public byte[] _date = new byte[16];		//プログラム作成日
		public byte[] _time = new byte[16];		//プログラム作成時刻

		public string productCode{get{return System.Text.Encoding.ASCII.GetString(_productCode);}}
		public string date{get{return System.Text.Encoding.ASCII.GetString(_date);}}
		public string time{get{return System.Text.Encoding.ASCII.GetString(_time);}}
		public override string ToString ()
		{
			var sb = new StringBuilder();
			// Each type byte is written as two uppercase hex digits, so {0x01, 0xAB, 0x00, 0x10}
			// becomes "01 AB 00 10". This needs at least four elements in the array.
			sb.AppendLine("type : "+
			              type[0].ToString("X02")+" "+
			              type[1].ToString("X02")+" "+
			              type[2].ToString("X02")+" "+
			              type[3].ToString("X02")
			              );
			sb.AppendLine(string.Format("flag : {0}",flag));
			sb.AppendLine("product_code : "+productCode);
			sb.AppendLine(string.Format("version : {0}.{1}.{2}",versionMajor,versionMinor,versionRevision));
			sb.AppendLine("date : "+date);
			sb.AppendLine("time : "+time);
			return sb.ToString ();
		}

		public string ToJson(){
			var sb = new StringBuilder();
			sb.AppendLine("{");
			sb.AppendLine("\"type\" : \""+
			              type[0].ToString("X02")+" "+
			              type[1].ToString("X02")+" "+
			              type[2].ToString("X02")+" "+
			              type[3].ToString("X02")+"\""
			              );
			// The flag is written as an unquoted decimal number, while the version is quoted as
			// "major.minor.revision".
			sb.AppendLine(string.Format("\"flag\" : {0}",flag));
			sb.AppendLine("\"product_code\" : \""+productCode+"\"");
			sb.AppendLine(string.Format("\"version\" : \"{0}.{1}.{2}\"",versionMajor,versionMinor,versionRevision));
			sb.AppendLine("\"date\" : \""+date+"\"");
			sb.AppendLine("\"time\" : \""+time+"\"");
			sb.AppendLine("}");
			return sb.ToString ();
		}

	}
}
