/*
 * Deletes the Task row whose ID matches the request's "id" value, using the connection string from
 * the ConnectionString app setting. The value is bound as a SQL parameter rather than joined into
 * the command text, and nothing is written to the response.
 */
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Configuration;

namespace MvcApplication1.DateHandle
{
    /// <summary>
    /// DeleteData 的摘要说明
    /// </summary>
    public class DeleteData : IHttpHandler {
        
        public void ProcessRequest(HttpContext context) 
        {
            // The indexer looks in the query string, form, cookies and server variables, so the id
            // may come from a GET or a POST.
            string id = context.Request["id"];
            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
            {
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.Parameters.Add(new SqlParameter("ID", id));
                    command.CommandText = "Delete from Task where ID=@ID";
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }
 
        /// <summary>
        /// Returning false makes ASP.NET create a fresh handler instance for each request.
        /// </summary>
        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
