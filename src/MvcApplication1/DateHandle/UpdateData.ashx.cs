/*
 * Overwrites the name, contents, start and end of the Task row whose ID matches the request's "id"
 * value. The text fields are URL-decoded as UTF-8 while id is used as received, and all values are
 * bound as SQL parameters. Nothing is written to the response.
 */
using System.Data.SqlClient;
using System.Web;
using System.Configuration;

namespace MvcApplication1.DateHandle
{
    /// <summary>
    /// UpdateData 的摘要说明
    /// </summary>
    public class UpdateData : IHttpHandler 
    {
        public void ProcessRequest(HttpContext context)
        {
            string name = HttpUtility.UrlDecode(context.Request["name"], System.Text.Encoding.UTF8);
            string start = HttpUtility.UrlDecode(context.Request["start"], System.Text.Encoding.UTF8);
            string end = HttpUtility.UrlDecode(context.Request["end"], System.Text.Encoding.UTF8);
            string contents = HttpUtility.UrlDecode(context.Request["contents"], System.Text.Encoding.UTF8);
            // id is not URL-decoded; the GUID strings that InsertData produces contain only hex
            // digits and hyphens.
            string id = context.Request["id"];
            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
            {
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.Parameters.Add(new SqlParameter("ID", id));
                    command.Parameters.Add(new SqlParameter("Name", name));
                    command.Parameters.Add(new SqlParameter("Contents", contents));
                    command.Parameters.Add(new SqlParameter("StartDate", start));
                    command.Parameters.Add(new SqlParameter("EndDate", end));
                    // All four columns are set in one statement, so a caller must send every
                    // field, not only the changed ones.
                    command.CommandText = "Update Task  set Name = @Name,Contents=@Contents,StartDate=@StartDate,EndDate=@EndDate where ID=@ID";
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }
 
        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
