/*
 * Inserts a new Task row from the request's name, contents, start and end values and writes the
 * generated ID back as the response body. Each value is URL-decoded as UTF-8 before being bound to
 * a SQL parameter. The dates are passed on as the strings received, which leaves their conversion
 * to the database.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Configuration;

namespace MvcApplication1.DateHandle
{
    /// <summary>
    /// InsertData 的摘要说明
    /// </summary>
    public class InsertData : IHttpHandler 
    {
        public void ProcessRequest(HttpContext context)
        {
            string name = HttpUtility.UrlDecode(context.Request["name"], System.Text.Encoding.UTF8);
            string contents = HttpUtility.UrlDecode(context.Request["contents"], System.Text.Encoding.UTF8);
            string start = HttpUtility.UrlDecode(context.Request["start"], System.Text.Encoding.UTF8);
            string end = HttpUtility.UrlDecode(context.Request["end"], System.Text.Encoding.UTF8);
            // The ID is made here as a new GUID string rather than by the database, which lets the
            // handler return it without a second query.
            string id = System.Guid.NewGuid().ToString();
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
                    command.CommandText = "INSERT INTO Task (ID,Name,Contents,StartDate,EndDate)  VALUES (@ID, @Name,@Contents,@StartDate,@EndDate)";
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
            // The caller receives the new ID as plain text only after the insert has run; a
            // failing insert throws before this line.
            context.Response.Write(id);
        }
 
        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
