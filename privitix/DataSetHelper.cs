/*
 * Groups rows of a source table into a destination table in one pass. A comma-separated field list
 * is parsed into column specs. CreateGroupByTable builds an empty table from those specs and
 * attaches it to ds when ds is set. InsertGroupByInto selects the filtered rows sorted on the
 * group columns and starts a new output row whenever the group values change. Output cells are
 * written by position, so the destination columns must follow the field list order, as
 * CreateGroupByTable produces them.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DataSetHelper
{
    /// <summary>
    /// Gruppiert die Zeilen einer Tabelle eines DataSets in eine neue Tabelle.
    /// Feldliste wie "ChairNumber,sum(cnt) cnt,count(MenueDesc) Anzahl": ein Feld ohne Funktion
    /// nimmt den Wert der ersten Zeile der Gruppe, sum und count rechnen über die Gruppe;
    /// das Wort nach der Funktion ist der Spaltenname.
    /// </summary>
    public class DataSetHelper
    {
        /// <summary>
        /// When null, CreateGroupByTable returns the new table without attaching it anywhere.
        /// </summary>
        public DataSet ds;

        public DataSetHelper(ref DataSet DataSet)
        {
            ds = DataSet;
        }

        private class FieldInfo
        {
            public string RelationName;
            public string FieldName;
            public string FieldAlias;
            public string Aggregate;
        }

        private static List<FieldInfo> ParseFieldList(string FieldList)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (string item in FieldList.Split(','))
            {
                string field = item.Trim();
                // Splits each item at the first run of spaces into expression and alias, so
                // "sum(cnt) cnt" becomes ["sum(cnt)", "cnt"].
                string[] parts = field.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                FieldInfo fi = new FieldInfo();
                int p = parts[0].IndexOf('(');
                // p > 0 requires a function name before the parenthesis. For "count(MenueDesc)", p
                // is 5, the function is "count", and Substring(6, 16 - 5 - 2) yields "MenueDesc".
                if (p > 0 && parts[0].EndsWith(")"))
                {
                    // Lowercased, so "SUM(x)" passes the check below as well.
                    fi.Aggregate = parts[0].Substring(0, p).Trim().ToLower();
                    fi.FieldName = parts[0].Substring(p + 1, parts[0].Length - p - 2).Trim();
                }
                else
                    fi.FieldName = parts[0];
                fi.FieldAlias = parts.Length > 1 ? parts[1].Trim() : fi.FieldName;
                if (fi.Aggregate != null && fi.Aggregate != "sum" && fi.Aggregate != "count")
                    throw new ArgumentException("Unbekannte Funktion: " + field);
                fields.Add(fi);
            }
            return fields;
        }

        /// <summary>Legt die Gruppentabelle mit den Spalten der Feldliste an und hängt sie an das DataSet.</summary>
        public DataTable CreateGroupByTable(string TableName, DataTable SourceTable, string FieldList)
        {
            DataTable dt = new DataTable(TableName);
            foreach (FieldInfo fi in ParseFieldList(FieldList))
            {
                DataColumn source = SourceTable.Columns[fi.FieldName];
                if (source == null)
                    throw new ArgumentException("Spalte " + fi.FieldName + " fehlt in " + SourceTable.TableName);
                // A count column is always int; a sum or plain column keeps the source column's
                // type.
                dt.Columns.Add(fi.FieldAlias, fi.Aggregate == "count" ? typeof(int) : source.DataType);
            }
            if (ds != null)
                ds.Tables.Add(dt);
            return dt;
        }

        /// <summary>
        /// Schreibt je Gruppe (gleiche Werte der GroupBy-Spalten) eine Zeile in die Zieltabelle,
        /// aus den Zeilen der Quelle, die RowFilter erfüllen.
        /// </summary>
        public void InsertGroupByInto(DataTable DestTable, DataTable SourceTable, string FieldList, string RowFilter, string GroupBy)
        {
            List<FieldInfo> fields = ParseFieldList(FieldList);
            List<string> groupColumns = new List<string>();
            foreach (string g in GroupBy.Split(','))
                groupColumns.Add(g.Trim());

            // Sorting on the group columns makes the rows of each group adjacent. The loop relies
            // on this, because it only compares each row with the one before it.
            DataRow[] rows = SourceTable.Select(RowFilter, string.Join(",", groupColumns));
            DataRow lastSource = null;
            DataRow dest = null;
            foreach (DataRow source in rows)
            {
                // Reaching a new group first adds the finished row of the previous group. The last
                // group's row is added after the loop.
                if (lastSource == null || !SameGroup(lastSource, source, groupColumns))
                {
                    if (dest != null)
                        DestTable.Rows.Add(dest);
                    dest = DestTable.NewRow();
                    for (int i = 0; i < fields.Count; i++)
                    {
                        // Count cells start at 0. Sum cells stay DBNull until the first non-null
                        // value arrives.
                        if (fields[i].Aggregate == "count")
                            dest[i] = 0;
                        else if (fields[i].Aggregate == null)
                            dest[i] = source[fields[i].FieldName];
                    }
                }
                for (int i = 0; i < fields.Count; i++)
                {
                    object value = source[fields[i].FieldName];
                    // Null values are skipped, so count gives the number of non-null values and a
                    // sum over only nulls stays DBNull.
                    if (fields[i].Aggregate == null || value == DBNull.Value)
                        continue;
                    if (fields[i].Aggregate == "count")
                        dest[i] = (int)dest[i] + 1;
                    else if (dest[i] == DBNull.Value)
                        dest[i] = value;
                    else
                        dest[i] = Convert.ChangeType(Convert.ToDecimal(dest[i]) + Convert.ToDecimal(value), DestTable.Columns[i].DataType);
                }
                lastSource = source;
            }
            if (dest != null)
                DestTable.Rows.Add(dest);
        }

        /// <summary>
        /// Uses object.Equals, so two DBNull values match, while equal numbers boxed as different
        /// types do not.
        /// </summary>
        private static bool SameGroup(DataRow a, DataRow b, List<string> columns)
        {
            foreach (string c in columns)
            {
                if (!a[c].Equals(b[c]))
                    return false;
            }
            return true;
        }
    }
}
