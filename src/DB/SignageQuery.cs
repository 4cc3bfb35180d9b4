/*
 * Resolves a signage device to its YKIHO and device group, then loads that group's active content
 * list. Both queries go through DBConnect.GetSQLResult on DBContactor.SQL_CONN_SIGNAGE, which only
 * DBContactor.SetDBInformation sets. The YKIHO and DEVICE_GROUP_IDX that
 * SelectYkihoAndDeviceGroupIdx outputs are the inputs SelectContentInfos expects, so the lookup
 * comes first. Both methods return 0 on success and a nonzero value on a database error, a missing
 * or inactive row, or an exception, logging the cause. Out parameters are always assigned, so
 * callers must check the return code before trusting them.
 */
using ZalviVia.Model;
using ZalviVia.QR;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace ZalviVia.DB
{
    public class SignageQuery
    {
        /// <summary>
        /// Maps a MAC address to the device's YKIHO and DEVICE_GROUP_IDX and checks that both the
        /// device and its group are active. Colons become hyphens first, so "AA:BB:CC:DD:EE:FF" is
        /// looked up as DEVICE_IDX "AA-BB-CC-DD-EE-FF". A null macAddress throws inside the try and
        /// yields -1.
        /// </summary>
        public int SelectYkihoAndDeviceGroupIdx(string macAddress, out YkihoAndDeviceGroupIdxInfo item)
        {
            int result = 0;

            // Assigned up front so the out parameter holds empty strings on every early return.
            item = new YkihoAndDeviceGroupIdxInfo();

            // 쿼리
            DataTable dtResult = null;
            string sqlDevice = "SELECT YKIHO, DEVICE_GROUP_IDX FROM DEVICE WHERE DEVICE_IDX = @deviceIdx AND USE_YN = '1'";
            try
            {
                // A nonzero code means GetSQLResult has already logged the failure, so the code is
                // passed straight up.
                if ((result = DBConnect.GetSQLResult(sqlDevice, DBContactor.SQL_CONN_SIGNAGE, out dtResult,
                        new MySqlParameter("@deviceIdx", macAddress.Replace(":", "-")))) != 0)
                    return result;

                // Zero rows means the MAC is unregistered or its USE_YN is not '1'. More than one
                // row is rejected too, so a device is accepted only when it matches exactly once.
                if (dtResult.Rows.Count == 1)
                {
                    item.Ykiho = dtResult.Rows[0]["YKIHO"].ToString();
                    item.DeviceGroupIdx = dtResult.Rows[0]["DEVICE_GROUP_IDX"].ToString();
                }
                else
                {
                    LOG_FILE.LogWrite($"에러 : 해당 기기 MacAddress 등록했는지, 사용여부 Y인지 확인 필요");
                    return -1;
                }
            }
            catch (Exception ex1)
            {
                LOG_FILE.LogWrite($"에러 : {ex1.ToString()}");
                return -1;
            }

            // Second check: the group row must exist for this same YKIHO and be active, otherwise
            // the device is rejected even though it was found.
            string sqlDeviceGroup = "SELECT YKIHO, DEVICE_GROUP_IDX FROM DEVICE_GROUP WHERE YKIHO = @ykiho AND DEVICE_GROUP_IDX = @deviceGroupIdx AND USE_YN = '1'";
            dtResult = null;
            try
            {
                if ((result = DBConnect.GetSQLResult(sqlDeviceGroup, DBContactor.SQL_CONN_SIGNAGE, out dtResult,
                        new MySqlParameter("@ykiho", item.Ykiho),
                        new MySqlParameter("@deviceGroupIdx", item.DeviceGroupIdx))) != 0)
                    return result;

                // On this failure item still carries the values read from DEVICE, so only the
                // return code tells the caller that the lookup failed.
                if (dtResult.Rows.Count != 1)
                {
                    LOG_FILE.LogWrite($"에러 : 해당 기기의 그룹 사용여부 N으로 되어있음");
                    return -1;
                }
            }
            catch (Exception ex1)
            {
                LOG_FILE.LogWrite($"에러 : {ex1.ToString()}");
                return -1;
            }

            // Both queries succeeded, so result is 0 here.
            return result;
        }

        /// <summary>
        /// Loads the active CONTENT rows of one group into items in SORT_ORDER order. No matching
        /// rows gives an empty list and a return of 0.
        /// </summary>
        public int SelectContentInfos(string ykiho, string deviceGroupIdx, out List<ContentInfo> items)
        {
            int result = 0;

            items = new List<ContentInfo>();

            // 쿼리
            DataTable dtResult = null;
            StringBuilder sbQuery = new StringBuilder();
            ContentInfo item;

            sbQuery.AppendLine(" SELECT     YKIHO                  AS YKIHO                ");
            sbQuery.AppendLine("          ,DEVICE_GROUP_IDX        AS DEVICE_GROUP_IDX     ");
            sbQuery.AppendLine("          ,CONTENT_IDX             AS CONTENT_IDX          ");
            sbQuery.AppendLine("          ,CONTENT_NAME            AS CONTENT_NAME         ");
            sbQuery.AppendLine("          ,FILE_NAME               AS FILE_NAME            ");
            sbQuery.AppendLine("          ,PLAY_TIME               AS PLAY_TIME            ");
            sbQuery.AppendLine("          ,MEMO                    AS MEMO                 ");
            sbQuery.AppendLine("          ,SORT_ORDER              AS SORT_ORDER           ");
            sbQuery.AppendLine("          ,USE_YN                  AS USE_YN               ");
            sbQuery.AppendLine(" FROM   CONTENT                                            ");
            sbQuery.AppendLine("WHERE  USE_YN = '1'                                        ");
            sbQuery.AppendLine(" AND  YKIHO = @ykiho                                       ");
            sbQuery.AppendLine(" AND  DEVICE_GROUP_IDX = @deviceGroupIdx                   ");
            // Sorting happens in SQL and the list keeps that order; SortOrder itself is copied
            // only as a string.
            sbQuery.AppendLine(" ORDER BY SORT_ORDER ASC                                   ");

            try
            {
                if ((result = DBConnect.GetSQLResult(sbQuery.ToString(), DBContactor.SQL_CONN_SIGNAGE, out dtResult,
                        new MySqlParameter("@ykiho", ykiho),
                        new MySqlParameter("@deviceGroupIdx", deviceGroupIdx))) != 0)
                    return result;

                // Each text column is copied with ToString, so a NULL column becomes an empty
                // string rather than null.
                for (int i = 0; i < dtResult.Rows.Count; i++)
                {
                    item = new ContentInfo();
                    item.Ykiho = dtResult.Rows[i]["YKIHO"].ToString();
                    item.DeviceGroupIdx = dtResult.Rows[i]["DEVICE_GROUP_IDX"].ToString();
                    item.ContentIdx = dtResult.Rows[i]["CONTENT_IDX"].ToString();
                    item.ContentName = dtResult.Rows[i]["CONTENT_NAME"].ToString();
                    item.FileName = dtResult.Rows[i]["FILE_NAME"].ToString();
                    item.PlayTime = dtResult.Rows[i]["PLAY_TIME"].ToString();
                    item.Memo = dtResult.Rows[i]["MEMO"].ToString();
                    item.SortOrder = dtResult.Rows[i]["SORT_ORDER"].ToString();
                    // USE_YN goes through Convert.ToBoolean. If any step throws, the catch returns
                    // -1 while items keeps the rows added before the failing one.
                    item.UseYn = Convert.ToBoolean(dtResult.Rows[i]["USE_YN"]);

                    items.Add(item);
                }
            }
            catch (Exception ex1)
            {
                LOG_FILE.LogWrite($"에러 : {ex1.ToString()}");
                return -1;
            }

            return result;
        }
    }
}
