/*
 * Runs a SQL query string against the database named by the ConnectionString app setting and
 * returns the first result table. SqlDataAdapter opens and closes the connection itself; any
 * failure is rethrown as a plain Exception carrying only the original message.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace MvcApplication1.Models
{
    public class CommonDbHelper
    {
        /// <summary>
        /// The constructor fills this from config, and the property lets a caller point the helper
        /// at another database before calling ExecuteQuery.
        /// </summary>
        private string connectionString;
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public CommonDbHelper()
        {
            this.connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        }

        public DataTable ExecuteQuery(String sqlString)
        {
            using (IDbConnection connection = new SqlConnection(ConnectionString))
            {
                DataSet dataSet = new DataSet();
                try
                {
                    IDataAdapter adapter = new SqlDataAdapter(sqlString, (SqlConnection)connection);
                    adapter.Fill(dataSet);
                }
                catch (Exception ex)
                {
                    // Only the message survives this rethrow; the original exception type and
                    // stack trace are dropped.
                    throw new Exception(ex.Message);
                }
                finally
                {
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
                // The statement must return at least one result set, since the first table is
                // taken without a check.
                return dataSet.Tables[0];
            }
        }
    }
}
