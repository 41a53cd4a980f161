/*
 * Announces machine start-up with the system pcbBoot call. Request builds a facility tree of
 * location, line and portwf details, each value read through one of the GetFacility helpers that
 * wrap the CYNEBEX.AvsEa3 facility queries. Each helper returns an empty string, zero or a
 * four-byte address when its query does not report a positive result, so a failed query still
 * produces an element instead of leaving one out. Numeric values are sent as text made with
 * ToString. ParseHandler returns the reply's mode, timestamp, adjust flag and boot id.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {
		//------------------------------------------------------
        //
        // メソッド:XRPC実行：PCB起動通知XRPC '13
        //
        //------------------------------------------------------
        public class XrpcMethodPcbBoot : XrpcMethodBase<PcbParameter>
        {
            /// <summary>
            /// P/Invoke declaration of the Windows kernel32 GetDiskFreeSpaceExA export with ANSI
            /// string marshalling; SetLastError lets Marshal.GetLastWin32Error read the failure
            /// code after a zero return.
            /// </summary>
            [DllImport("Kernel32", EntryPoint = "GetDiskFreeSpaceExA", CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = true)]
            public static extern int GetDiskFreeSpaceExA([In] string lpDirectoryName, out ulong lpFreeBytesAvailableToCaller, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

            /// <summary>
            /// XRPC実行:PCB起動通知 XRPC '13
            /// </summary>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
                                Action<XrpcBase, PcbParameter, object> callback = null,
                                object cb_param = null)
            {
                // system/pcbBoot is in the system module list that AddModule registers.
                XmlNode node = XrpcUtil.CreateRequestNode("system", "pcbBoot");
                XmlDocument doc = node.OwnerDocument;
                // location_id is sent at the top level and again as facility/location/id; both
                // come from the LOCATION_ID query, through buffers of capacity 32 and 64
                // respectively.
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                // AppendChild returns the appended node, so facility is attached first and then
                // filled; the tree is facility containing location, line and portwf.
                XmlNode facility = node.AppendChild(doc.CreateElement( "facility"));
                
                XmlNode location = facility.AppendChild(doc.CreateElement("location"));

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "id", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.LOCATION_ID )) );

                // The U8 type value is sent as decimal text, so byte 3 becomes "3" and a failed
                // query becomes "0".
                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "type", 
                    GetFacilityU8( CYNEBEX.AvsEa3.FACILITY_PATH_U8.OBJECTTYPE ).ToString()) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "country", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA1ID )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "region", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA2ID )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "name", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA3ID )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "countryname", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA1NAME )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "countryjname", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA1JNAME )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "regionname", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA2NAME )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "regionjname", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.AREA2JNAME )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "customercode", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.EA3_CUSTOMER_ID )) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "companycode", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.EA3_BELONGS_COMPANY_ID )) );

                // Latitude and longitude are signed 32-bit values turned into decimal text, so
                // negative values keep their minus sign; a failed query sends "0".
                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "latitude", 
                    GetFacilityS32( CYNEBEX.AvsEa3.FACILITY_PATH_S32.LATITUDE ).ToString() ) );

                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "longitude", 
                    GetFacilityS32( CYNEBEX.AvsEa3.FACILITY_PATH_S32.LONGITUDE ).ToString() ) );

                // accuracy follows the same U8-to-text rule as type.
                location.AppendChild(XmlPropUtil.CreateNodeString(doc, "accuracy", 
                    GetFacilityU8( CYNEBEX.AvsEa3.FACILITY_PATH_U8.LCTACCURACY ).ToString()) );

                XmlNode line = facility.AppendChild(doc.CreateElement( "line"));

                line.AppendChild(XmlPropUtil.CreateNodeString(doc, "id", 
                    GetFacilityString( CYNEBEX.AvsEa3.FACILITY_PATH_STRING.LINE_ID )) );

                // The line class is a U8 value sent as decimal text.
                line.AppendChild(XmlPropUtil.CreateNodeString(doc, "class", 
                    GetFacilityU8( CYNEBEX.AvsEa3.FACILITY_PATH_U8.LINE_CLASS ).ToString()) );

                XmlNode portwf = facility.AppendChild(doc.CreateElement( "portwf"));

                // The text sent is whatever the avs_net_in4_addr struct's ToString produces.
                portwf.AppendChild(XmlPropUtil.CreateNodeString(doc, "globalip", 
                    GetFacilityIn4addr( CYNEBEX.AvsEa3.FACILITY_PATH_IN4ADDR.ADDRESS_P ).ToString()));

                // Ports are unsigned 16-bit values sent as text in the range 0 to 65535, with "0"
                // when the query fails.
                portwf.AppendChild(XmlPropUtil.CreateNodeString(doc, "globalport", 
                    GetFacilityU16( CYNEBEX.AvsEa3.FACILITY_PATH_U16.PORT_P ).ToString()));

                portwf.AppendChild(XmlPropUtil.CreateNodeString(doc, "privateport", 
                    GetFacilityU16( CYNEBEX.AvsEa3.FACILITY_PATH_U16.PORT_S ).ToString()));

                var method = new XrpcMethodPcbBoot();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 512);
            }

            protected override PcbParameter ParseHandler(XrpcBase xrpc, object param)
            {
                var result = new PcbParameter();

                XmlNode node = xrpc.GetResponseXmlNode();
                // mode, timestamp and timestamp_adjust are read from the param child, while
                // boot_id sits at the reply root and is read as 64-bit.
                result.mode = XmlPropUtil.ReadNodeString(node, "param/mode");
                result.timestamp = XmlPropUtil.ReadNodeDate(node, "param/timestamp");
                result.timestamp_adjust = XmlPropUtil.ReadNodeBoolean(node, "param/timestamp_adjust");
                result.boot_id = XmlPropUtil.ReadNodeS64(node, "boot_id");
                return result;
            }

            /// <summary>
            /// 機器情報を取得する文字列
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の文字列</returns>
            public static string GetFacilityString(CYNEBEX.AvsEa3.FACILITY_PATH_STRING type)
            {
                // The buffer has capacity 64 and the query is told that capacity; only a positive
                // return counts as success, and zero or negative gives "".
                StringBuilder sb = new StringBuilder(64);
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathString(type, sb, sb.Capacity) > 0)
                {
                    return sb.ToString();
                }
                return "";
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static byte GetFacilityU8(CYNEBEX.AvsEa3.FACILITY_PATH_U8 type)
            {
                byte result;
                // On a non-positive return the method gives 0 instead of whatever the out
                // parameter holds.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathU8(type, out result) > 0) return result;
                return 0;
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static UInt16 GetFacilityU16(CYNEBEX.AvsEa3.FACILITY_PATH_U16 type)
            {
                UInt16 result;
                // Same rule as the U8 helper: a port is returned only on a positive query result,
                // otherwise 0.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathU16(type, out result) > 0) return result;
                return 0;
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static int GetFacilityS32(CYNEBEX.AvsEa3.FACILITY_PATH_S32 type)
            {
                int result;
                // A failed query gives 0, which cannot be told apart from a real value of 0 such
                // as a zero coordinate.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathS32(type, out result) > 0) return result;
                return 0;
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static CYNEBEX.AvsTypes.avs_net_in4_addr GetFacilityIn4addr(CYNEBEX.AvsEa3.FACILITY_PATH_IN4ADDR type)
            {
                // The struct must be initialised because it is passed by ref; default leaves the
                // addr8 array null.
                CYNEBEX.AvsTypes.avs_net_in4_addr result = default(CYNEBEX.AvsTypes.avs_net_in4_addr);
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathIn4addr(type, ref result) > 0) return result;
                // On failure a struct with a four-byte addr8 array is returned, so the result
                // carries a non-null array on this path too.
                return new CYNEBEX.AvsTypes.avs_net_in4_addr { addr8 = new byte[4] };
            }

        }
    }
}
