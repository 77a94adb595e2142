/*
 * Returns every Task row as a JSON array of objects with id, title, start, end, fullname and
 * allDay keys. SQLHelper maps the query result onto Task objects, each is copied into a
 * dictionary, and JavaScriptSerializer writes the list to the response. ReturnDate and AddZero
 * rebuild each date as a zero-padded yyyy-MM-ddTHH:mm:ss string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using MvcApplication1.Models;

namespace MvcApplication1.DateHandle
{
    /// <summary>
    /// SelectData 的摘要说明
    /// </summary>
    public class SelectData : IHttpHandler 
    {
        public void ProcessRequest(HttpContext context)
        {
            SQLHelper<Task> sqlhelper = new SQLHelper<Task>();
            string sqlStr = "SELECT * FROM Task";
            var model = sqlhelper.GetData(sqlStr);
            var jsonSerialize = new JavaScriptSerializer();
            List<Dictionary<string, object>> taskList = new List<Dictionary<string, object>>();
            // GetData returns null instead of an empty list when there are no rows; this check
            // keeps the response an empty array [] in that case.
            if (model != null) {
                foreach (var task in model)
                {
                    var dict = new Dictionary<string, object>();
                    dict.Add("id", task.ID);
                    dict.Add("title", task.Name);
                    dict.Add("start", ReturnDate(task.StartDate));
                    dict.Add("end", ReturnDate(task.EndDate));
                    dict.Add("fullname", task.Name);
                    // Every entry is marked as a timed event rather than an all-day one.
                    dict.Add("allDay", false);
                    taskList.Add(dict);
                }
           }

            context.Response.Write(jsonSerialize.Serialize(taskList));
        }

        //处理时间样式
        private string ReturnDate(DateTime? date) 
        {
            string dateStr = string.Empty;
            // InvariantCulture keeps '/' and ':' as the literal separators whatever the server
            // culture, and the Split calls below depend on them; the M, d and H specifiers give
            // one or two digits.
            string dateConvert = string.Format(CultureInfo.InvariantCulture, "{0:yyyy/M/d H:mm:ss}", date);
            string[] dateNode = dateConvert.Split(' ');

            // The year is kept as is while month and day go through AddZero, so a month of 3
            // becomes 03 and a day of 5 becomes 05.
            string[] dayNode = new string[5] {
                dateNode[0].Split('/')[0],
                "-",
                AddZero(dateNode[0].Split('/')[1]),
                "-",
                AddZero(dateNode[0].Split('/')[2])
            };

            string day = string.Concat(dayNode);

            string[] minNode = new string[5]{
                AddZero(dateNode[1].Split(':')[0]),
                ":",
                AddZero(dateNode[1].Split(':')[1]),
                ":",
                AddZero(dateNode[1].Split(':')[2])
            };

            string min = string.Concat(minNode);
            // The date and time are joined with 'T', giving an ISO 8601 style local time with no
            // offset.
            dateStr = day + 'T' + min;


            return dateStr;
        }

        //补0
        private string AddZero(string str) 
        {
            // Only one-character parts are padded; a four-digit year or the already two-digit
            // minutes and seconds pass through unchanged.
            if (str.Length == 1)
                 return "0"+ str;
            else
                return str;
        }

        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
