/*
 * Maps the rows of a query result onto new instances of an entity class by matching public
 * property names to column names. GetData gets a DataTable from CommonDbHelper and, for each row,
 * sets every writable property that has a column of the same name. It returns null rather than an
 * empty list when the query yields no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace MvcApplication1.Models
{
    public class SQLHelper<Tentity> where Tentity : class,new()
    {
        public IList<Tentity> GetData(string statement) 
        {
            DataTable dt = new CommonDbHelper().ExecuteQuery(statement);
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            else {
                IList<Tentity> entityList = new List<Tentity>(dt.Rows.Count);
                string propertyName = "";
                foreach (DataRow dr in dt.Rows)
                {
                    Tentity entity = new Tentity();
                    PropertyInfo[] propertyList = entity.GetType().GetProperties();
                    foreach (PropertyInfo pi in propertyList)
                    {
                        propertyName = pi.Name;
                        if (dt.Columns.Contains(propertyName))
                        {
                            if (!pi.CanWrite)
                                continue;

                            var value = dr[propertyName];
                            // Database nulls are skipped, so those properties keep whatever value
                            // the Tentity constructor gave them.
                            if (value != DBNull.Value)
                                pi.SetValue(entity, value, null);
                        }

                    }
                    entityList.Add(entity);
                }

                return entityList;
                
            }
        }
    }
}
