using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace ZalviVia.QR
{
    /// <summary>
    /// 요양기관(YKIHO)별 DB 접속 정보(MASTER_DB 테이블, 사이니지 DB)를 가져온다.
    /// </summary>
    public static class cMasterData
    {
        /// <summary>
        /// Rows of MASTER_DB for ykiho. With a non-empty defRtn only the last row is returned.
        /// The list is empty when the query fails.
        /// </summary>
        public static cMasterList GetMasterDB(string defRtn, string ykiho)
        {
            cMasterList list = new cMasterList();
            string sql = "SELECT ITEM, IP, ID, PASSWORD, PORT, NAME, USE_E, USE_W FROM MASTER_DB WHERE YKIHO = @ykiho ORDER BY ITEM";
            DataTable dt;
            if (DBConnect.GetSQLResult(sql, DBContactor.SQL_CONN_SIGNAGE, out dt, new MySqlParameter("@ykiho", ykiho)) != 0)
                return list;

            foreach (DataRow row in dt.Rows)
            {
                list.Add(new cMasterItem
                {
                    ITEM = Convert.ToInt32(row["ITEM"]),
                    IP = row["IP"].ToString(),
                    ID = row["ID"].ToString(),
                    PASSWORD = row["PASSWORD"].ToString(),
                    PORT = Convert.ToInt32(row["PORT"]),
                    NAME = row["NAME"].ToString(),
                    USE_E = Convert.ToInt32(row["USE_E"]),
                    USE_W = Convert.ToInt32(row["USE_W"])
                });
            }

            if (!string.IsNullOrEmpty(defRtn) && list.Count > 1)
            {
                cMasterItem last = list[list.Count - 1];
                list.Clear();
                list.Add(last);
            }
            return list;
        }
    }
}
