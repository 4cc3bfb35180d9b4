/*
 * Runs MySQL commands on a connection string passed with each call, opening a new connection per
 * call and disposing it before returning. GetSQLResult and getSQLRslt fill a DataTable from a
 * query. GetSQLResult also takes bound parameters and returns 0 or -1 as a status. execSQLRsltCnt
 * runs a non-query and returns the affected row count. DBContactor.SetDBInformation fills the
 * static connection-string properties, and execSQLRsltCnt replaces the shared SqlCmd on each call.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace ZalviVia.QR
{
    internal class DBConnect
    {                
        public static string QRDB { get; set; }
        public static string CHARTDB { get; set; }
        public static string SIGNAGEDB { get; set; }

        public static MySqlCommand SqlCmd = new MySqlCommand();

        public static int GetSQLResult(string query, string sqlConn, out DataTable result)
        {
            // Forwards an empty parameter array, so queries without placeholders need no extra
            // arguments.
            return GetSQLResult(query, sqlConn, out result, new MySqlParameter[0]);
        }

        /// <summary>
        /// Returns 0 with result filled, or -1 after logging any exception. result is created
        /// first, so callers get an empty DataTable rather than null on failure.
        /// </summary>
        public static int GetSQLResult(string query, string sqlConn, out DataTable result, params MySqlParameter[] parameters)
        {
            int returnVal = 0;
            result = new DataTable();

            var cmd = new MySqlCommand();
            var conn = new MySqlConnection(sqlConn);

            MySqlDataAdapter adapter = null;
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = query;
                // A params argument with no values arrives as an empty array; the null check still
                // covers an explicit null.
                if (parameters != null)
                    cmd.Parameters.AddRange(parameters);

                conn.Open();
                adapter = new MySqlDataAdapter(cmd);

                adapter.Fill(result);
            }
            catch (Exception e)
            {
                LOG_FILE.LogWrite($"에러 : {e.ToString()}");
                returnVal = -1;
            }
            finally
            {
                // Runs on success and failure alike, so the connection is released even when Open
                // or Fill throws.
                conn.Close();
                conn.Dispose();
            }

            return returnVal;
        }

        /// <summary>
        /// Fills a DataTable from raw SQL text with no parameters. A MySqlException is logged and
        /// yields an empty or partial table; other exceptions propagate after the connection is
        /// disposed.
        /// </summary>
        public static DataTable getSQLRslt(string pStrSql, string pSqlConn)
        {
            var sqlCnn = new MySqlConnection(pSqlConn);
            var sqlCmd = new MySqlCommand();

            DataTable dt = new DataTable();
            try
            {
                sqlCmd.Connection = sqlCnn;
                sqlCmd.CommandText = pStrSql;

                sqlCnn.Open();

                MySqlDataAdapter sqlAdapter = new MySqlDataAdapter();
                sqlAdapter.SelectCommand = sqlCmd;
                sqlAdapter.Fill(dt);

                sqlCnn.Close();
            }
            catch (MySqlException SqlException)
            {
                if (sqlCnn.State == ConnectionState.Open) sqlCnn.Close();
                LOG_FILE.LogWrite($"에러(조회 쿼리) : {SqlException.ToString()}");
            }
            finally
            {
                sqlCnn.Dispose();
            }

            return dt;
        }

        /// <summary>
        /// Returns the rows affected by a non-query, or 0 after logging a MySqlException, so a
        /// return of 0 does not tell a failure apart from a statement that touched no rows.
        /// </summary>
        public static int execSQLRsltCnt(string pSqlStr, string pSqlConn)
        {
            int sqlRtn = 0;
            var sqlCnn = new MySqlConnection(pSqlConn);

            SqlCmd = new MySqlCommand(pSqlStr, sqlCnn);
            try
            {
                sqlCnn.Open();

                sqlRtn += SqlCmd.ExecuteNonQuery();

                sqlCnn.Close();
            }
            catch (MySqlException SqlException)
            {
                sqlRtn = 0;

                if (sqlCnn.State == ConnectionState.Open)
                {
                    sqlCnn.Close();
                }

                LOG_FILE.LogWrite($"에러(저장 쿼리) : {SqlException.ToString()}");
            }
            finally
            {
                sqlCnn.Dispose();
            }

            return sqlRtn;
        }
    }
}
