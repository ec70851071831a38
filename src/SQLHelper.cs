/*
 * Static helpers that wrap ADO.NET calls to SQL Server. Each method builds a SqlCommand, passes it
 * through PrepareCommand to open the connection and attach parameters, runs it, and clears its
 * parameter list. Overloads that take a connection string create and dispose their own connection.
 * Overloads that take a SqlConnection or SqlTransaction leave the connection open for the caller.
 * ExecuteReader leaves closing to the reader it returns. A synchronized static table stores
 * parameter arrays by key and hands out clones of them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Collections;

namespace Down
{
    /// <summary>
    /// SqlHelper
    /// </summary>
    public abstract class SQLHelper
    {
        /// <summary>
        /// Shared by all threads; Hashtable.Synchronized makes single reads and writes thread-safe.
        /// It holds the arrays given to CacheParameters, and those arrays are never handed out
        /// directly.
        /// </summary>
        private static Hashtable parmCache = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// The connection exists only inside the using block, so it is closed on return and on
        /// exception. Parameters are cleared after execution so the same SqlParameter objects can
        /// be added to another command, because a parameter may belong to only one collection.
        /// </summary>
        public static int ExecuteNonQuery(string connString, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            using (SqlConnection conn = new SqlConnection(connString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return val;
            }
        }

        /// <summary>
        /// The caller owns conn. PrepareCommand opens it if needed, and it stays open afterwards,
        /// so several calls can share one connection.
        /// </summary>
        public static int ExecuteNonQuery(SqlConnection conn, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// Runs on trans.Connection inside trans, and commit or rollback stays with the caller. A
        /// null trans fails when its Connection is read.
        /// </summary>
        public static int ExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// The connection is not disposed here because the reader still needs it.
        /// CommandBehavior.CloseConnection closes it when the reader is closed, so every caller
        /// must close or dispose the result.
        /// </summary>
        public static SqlDataReader ExecuteReader(string connString, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            SqlConnection conn = new SqlConnection(connString);

            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return rdr;
            }
            catch
            {
                // The connection is closed here only on failure, and the original exception is
                // then rethrown with its stack intact.
                conn.Close();
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when the query yields no rows, or
        /// DBNull.Value when that cell is NULL.
        /// </summary>
        public static object ExecuteScalar(string connString, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();

            using (SqlConnection connection = new SqlConnection(connString))
            {
                PrepareCommand(cmd, connection, null, cmdType, cmdText, cmdParms);
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }

        public static object ExecuteScalar(SqlConnection conn, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();

            PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// Stores the array itself under cacheKey and replaces any earlier entry; later changes to
        /// those SqlParameter objects show up in future clones.
        /// </summary>
        public static void CacheParameters(string cacheKey, params SqlParameter[] cmdParms)
        {
            parmCache[cacheKey] = cmdParms;
        }

        /// <summary>
        /// Returns null when nothing was cached under cacheKey.
        /// </summary>
        public static SqlParameter[] GetCachedParameters(string cacheKey)
        {
            SqlParameter[] cachedParms = (SqlParameter[])parmCache[cacheKey];

            if (cachedParms == null)
                return null;
            else
            {
                // Each parameter is cloned, so callers can set values on the copy without altering
                // the cached template or clashing with a command that still holds it.
                SqlParameter[] clonedParms = new SqlParameter[cachedParms.Length];
                for (int i = 0, j = cachedParms.Length; i < j; i++)
                    clonedParms[i] = (SqlParameter)((ICloneable)cachedParms[i]).Clone();

                return clonedParms;
            }
        }

        /// <summary>
        /// Setup shared by every executor. It attaches the command to conn and to the optional
        /// trans, sets the text and type, and appends cmdParms in order. A null array adds nothing,
        /// which is what callers passing null rely on.
        /// </summary>
        private static void PrepareCommand(
            SqlCommand cmd, SqlConnection conn, SqlTransaction trans,
            CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // The connection is opened only if it is not already open, so a caller's open
            // connection is reused as it is.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            if (trans != null)
                cmd.Transaction = trans;

            cmd.CommandType = cmdType;

            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }

        #region  数据集查询
        /// <summary>
        /// 执行查询，返回DataSet结果集
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="cmdType">Command类型（存储过程，T-SQL语句，等等）</param>
        /// <param name="cmdText">存储过程名称或T-SQL语句</param>
        /// <param name="pageSize">进行查询的页面大小</param>
        /// <param name="pageIndex">进行查询的页面号</param>
        /// <param name="cmdParms">SqlParamter参数集合</param>
        /// <returns>DataSet查询结果集</returns>
        public static DataSet ExecuteDataSet(string connString, CommandType cmdType, string cmdText, int pageSize, int pageIndex, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            DataSet val = new DataSet();
            using (SqlConnection conn = new SqlConnection(connString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                SqlDataAdapter wfd = new SqlDataAdapter();
                wfd.SelectCommand = cmd;
                // Keeps at most pageSize rows, starting at offset pageIndex*pageSize, in a table
                // named Default; pageIndex counts from zero. For example, pageSize 20 and
                // pageIndex 2 keep rows 40 to 59. Rows before the offset are still read from the
                // server and skipped on the client.
                wfd.Fill(val, pageIndex * pageSize, pageSize, "Default");
            }
            return val;
        }

        #endregion

        #region 获取数据集
        /// <summary>
        /// 执行查询，返回DataSet结果集
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="cmdType">Command类型（存储过程，T-SQL语句，等等）</param>
        /// <param name="cmdText">存储过程名称或T-SQL语句</param>
        /// <param name="cmdParms">SqlParamter参数集合</param>
        /// <returns>DataSet查询结果集</returns>
        public static DataSet ExecuteDataSet(string connString, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            DataSet val = new DataSet();
            using (SqlConnection conn = new SqlConnection(connString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                SqlDataAdapter wfd = new SqlDataAdapter();
                wfd.SelectCommand = cmd;
                // The rows go into a DataTable named dataset inside the returned DataSet.
                wfd.Fill(val, "dataset");       
            }
            return val;

        }
        #endregion
     

        public static DataTable ExecuteDataTable(string connString, CommandType cmdType, string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            DataTable val = new DataTable();
            using (SqlConnection conn = new SqlConnection(connString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = cmd;
                sda.Fill(val);
            }
            return val;
        }

        /// <summary>
        /// 获取分页数据,表的列名有限制的。
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="cmdText">SQL语句</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="totalCount">总数据量</param>
        /// <param name="orderString">根据什么字段进行排序</param>
        /// <param name="cmdParms"></param>
        /// <returns></returns>
        public static DataTable ExecuteDataTable(string connString, string cmdText, int pageSize, int pageIndex, int totalCount, string orderString, params SqlParameter[] cmdParms)
        {
            //页码+1
            pageIndex += 1;
            //移除SELECT
            cmdText = cmdText.Remove(0, 7);
            //用于处理取前多少(TopCount),因为分页用的是取前多少，所以这里要先通过前多少直接输出前多少条
            int TopCount = pageSize * pageIndex;

            #region 当取前多少的数量大于总的数据量时，要对pageSize进行重新赋值(因为它影响了以下两处的取数据值)
            // Trace with pageSize 10 and zero-based page 2, so pageIndex is 3 and TopCount is 30.
            // With totalCount 25 the last page is short, so pageSize becomes 25 - 2*10 = 5. With
            // totalCount 12 the page lies past the end, so TopCount falls back to 10 and the first
            // page comes back.
            if (TopCount > totalCount)
            {
                if (TopCount <= totalCount + pageSize)
                {
                    pageSize = totalCount - (pageIndex - 1) * pageSize;
                }
                else
                {
                    pageIndex = 1;
                    TopCount = pageSize;
                }
            }
            #endregion

            // cmdText must begin with exactly "SELECT ", because its first seven characters were
            // dropped; a shorter string throws. From the first TopCount rows, the query keeps the
            // pageSize rows with the lowest orderString values and returns them in descending
            // order. This gives the wanted page only when cmdText itself sorts by orderString
            // descending. orderString must name a column that is visible in both derived tables.
            string sql = "SELECT TOP " + pageSize + " * FROM (SELECT TOP " + TopCount + " " + cmdText + ") AS table1 ORDER BY " + orderString + " ASC";
            sql = "SELECT * FROM(" + sql + ") DERIVEDTBL Order By " + orderString + " DESC";
            SqlCommand cmd = new SqlCommand();
            DataTable val = new DataTable();

            using (SqlConnection conn = new SqlConnection(connString))
            {
                PrepareCommand(cmd, conn, null, CommandType.Text, sql, cmdParms);
                SqlDataAdapter wfd = new SqlDataAdapter();
                wfd.SelectCommand = cmd;
                wfd.Fill(val);
            }
            return val;
        }
        /// <summary>
        /// 删除超过指定期限的信息
        /// </summary>
        /// <param name="HoldMonth">指定期限（月）</param>
        /// <param name="connStr">数据库连接字符串</param>
        public void deleteOldPriceInfo(int HoldMonth, string connStr)
        {
            // Deletes rows whose Time_id is below the date HoldMonth months back, written as an
            // eight-digit yyyyMMdd string. The comparison follows that ordering only if Time_id
            // holds values in the same form. A negative HoldMonth moves the cutoff into the
            // future.
            string strSql = "DELETE FROM [CaiLanZi] WHERE Time_id < @Time_id";
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(strSql, conn);
                cmd.Parameters.Add(new SqlParameter("@Time_id", DateTime.Now.AddMonths(HoldMonth * -1).ToString("yyyyMMdd")));
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

    }
}
