/*
 * Turns every table of a DataSet into one JSON string with JavaScriptSerializer. Each row becomes
 * a map from column name to value, and each table becomes a list of those maps. The result is an
 * array with one inner array per table, in table order, without table names.
 */
using System.Data;
using System.Collections;
using System.Web.Script.Serialization;
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;


using privitix.WSDataExchange;

namespace privitix.classes
{
    public static class DataSetExt
    {
        public static string GetJSON(this DataSet ds)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            ArrayList htDataRows = new ArrayList();

            foreach (DataTable dt in ds.Tables)
            {
                List<Dictionary<string, object>> dataRows = new List<Dictionary<string, object>>();

                foreach (DataRow dr in dt.Rows)
                {
                    Dictionary<string, object> dataRow = new Dictionary<string, object>();

                    foreach (DataColumn col in dt.Columns)
                    {
                        dataRow.Add(col.ColumnName, dr[col]);
                    }
                    dataRows.Add(dataRow);
                }

                // Tables are added by position only, so two tables give [[{...},...],[{...},...]]
                // and an empty table adds [].
                htDataRows.Add(dataRows);
            }
            return serializer.Serialize(htDataRows);
        }
    }
}
