/*
 * Runs raw SQL text against whatever connection string the caller passes, such as the main or
 * plug-in string read from web.config when the type is first used. Each call opens its own
 * connection and disposes it before returning, so no connection is shared between calls.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace EvreTix.SQLDAL
{
    /// <summary>
    /// 数据库访问
    /// </summary>
    public abstract class SqlHelper
    {
        /// <summary>
        /// 主数据库连接字符串
        /// </summary>
        public static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["Connection String"].ConnectionString;
        /// <summary>
        /// 插件数据库连接字符串
        /// </summary>
        public static readonly string PlugConnectionString = ConfigurationManager.ConnectionStrings["PlugConnectionString"].ConnectionString;

        /// <summary>
        /// 执行命令，返回结果表
        /// </summary>
        public static DataTable ExecuteTable(string con, CommandType type, string sql)
        {
            using (SqlConnection conn = new SqlConnection(con))
            {
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.CommandType = type;
                DataTable dt = new DataTable();
                // Fill opens the closed connection itself and closes it again, which is why no
                // Open call comes before it.
                new SqlDataAdapter(cmd).Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// 在指定数据库执行语句，有记录受影响时返回true
        /// </summary>
        public static bool ExecuteSql(string con, string sql)
        {
            using (SqlConnection conn = new SqlConnection(con))
            {
                SqlCommand cmd = new SqlCommand(sql, conn);
                conn.Open();
                // ExecuteNonQuery gives -1 for statements that report no row count, such as CREATE
                // TABLE, so those return false even when they succeed.
                return cmd.ExecuteNonQuery() > 0;
            }
        }
    }
}
