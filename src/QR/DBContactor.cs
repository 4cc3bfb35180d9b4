/*
 * Keeps three sets of MySQL settings, one per DBName, and turns each into a connection string.
 * Callers fill a set through SetIP, SetID, SetPassword, SetName and SetPort, then call
 * SetDBInformation. That call builds the string once and copies it into both the SQL_CONN_*
 * property here and the matching DBConnect property. The strings are snapshots: changing a setting
 * later has no effect until SetDBInformation runs again for that database.
 */
using ZalviVia.QR;
using System.Net.NetworkInformation;

namespace ZalviVia.QR
{
    /// <summary>
    /// QR 프로그램에 사용되는 DB통신 기능을 구현한 클래스.
    /// ** 하드코딩된 정보는 읽기 전용 **
    /// </summary>
    public static class DBContactor
    {
        /// <summary>
        /// The private setters keep these holder instances fixed, but their fields change through
        /// the Set* methods below.
        /// </summary>
        public static DBInfomation ChartDB { get; private set; } = new DBInfomation();
        public static DBInfomation QRDB { get; private set; } = new DBInfomation();
        public static DBInfomation SignageDB { get; private set; } = new DBInfomation();

        /// <summary>
        /// Despite its name, this is built from ChartDB and holds the chart database's connection
        /// string.
        /// </summary>
        public static string SQL_CONN_MOTION { get; private set; }
        public static string SQL_CONN_QR { get; private set; }
        public static string SQL_CONN_SIGNAGE { get; private set; }


        /// <summary>
        /// The values match the 0/1/2 numbering documented on SetIP.
        /// </summary>
        public enum DBName
        {
            ChartDB = 0
            , QRDB = 1
            , SignageDB = 2
        }

        // Connection Command 설정.
        public static void SetDBInformation(DBName dbName)
        {
            // A value outside the three cases leaves every connection string unchanged.
            switch (dbName)
            {
                case DBName.ChartDB:
                    SQL_CONN_MOTION = ChartDB.MakeConn();
                    DBConnect.CHARTDB = SQL_CONN_MOTION;
                    break;
                case DBName.QRDB:
                    SQL_CONN_QR = QRDB.MakeConn();
                    DBConnect.QRDB = SQL_CONN_QR;
                    break;
                case DBName.SignageDB:
                    // The signage string comes from MakeConn2, while the other two databases use
                    // MakeConn.
                    SQL_CONN_SIGNAGE = SignageDB.MakeConn2();
                    DBConnect.SIGNAGEDB = SQL_CONN_SIGNAGE;
                    break;
            }
        }

        /// <summary>
        /// DB 접속 IP 셋팅.
        /// </summary>
        /// <param name="dbName"> 0 Chart DB, 1 QR DB, 2 Signage DB</param>
        /// <param name="ip"></param>
        public static void SetIP(DBName dbName, string ip)
        {
            // Unlike the other setters, an empty IP is logged; either way the stored IP keeps its
            // previous value.
            if (string.IsNullOrEmpty(ip))
            {
                LOG_FILE.LogWrite("에러 : IP없음");
            }
            else
            {
                switch (dbName)
                {
                    case DBName.ChartDB:
                        ChartDB.IP = ip;
                        break;
                    case DBName.QRDB:
                        QRDB.IP = ip;
                        break;
                    case DBName.SignageDB:
                        SignageDB.IP = ip;
                        break;
                }
            }
        }

        public static void SetID(DBName dbName, string id)
        {
            // Null or empty values are ignored, so a blank setting cannot overwrite an earlier
            // one; SetPassword and SetName behave the same way.
            if (!string.IsNullOrEmpty(id))
            {
                switch (dbName)
                {
                    case DBName.ChartDB:
                        ChartDB.ID = id;
                        break;
                    case DBName.QRDB:
                        QRDB.ID = id;
                        break;
                    case DBName.SignageDB:
                        SignageDB.ID = id;
                        break;
                }
            }
        }

        public static void SetPassword(DBName dbName, string password)
        {
            if (!string.IsNullOrEmpty(password))
            {
                switch (dbName)
                {
                    case DBName.ChartDB:
                        ChartDB.Password = password;
                        break;
                    case DBName.QRDB:
                        QRDB.Password = password;
                        break;
                    case DBName.SignageDB:
                        SignageDB.Password = password;
                        break;
                }
            }
        }

        public static void SetName(DBName dbName, string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                switch (dbName)
                {
                    case DBName.ChartDB:
                        ChartDB.DBName = name;
                        break;
                    case DBName.QRDB:
                        QRDB.DBName = name;
                        break;
                    case DBName.SignageDB:
                        SignageDB.DBName = name;
                        break;
                }
            }
        }

        public static void SetPort(DBName dbName, int port)
        {
            // Zero or negative ports are ignored, keeping the previous value.
            if (port > 0)
            {
                switch (dbName)
                {
                    case DBName.ChartDB:
                        ChartDB.Port = port;
                        break;
                    case DBName.QRDB:
                        QRDB.Port = port;
                        break;
                    case DBName.SignageDB:
                        SignageDB.Port = port;
                        break;
                }
            }
        }
    }
}
