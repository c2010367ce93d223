// Stands in for the central web service (dataexchange): the data of one small restaurant, read from
// the data file (restaurant.txt). It holds the schema version, the definition of the till's local
// tables (what DataBaseSetup returns) and the rows that the operations answer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DataExchangeStub
{
    public class Restaurant
    {
        public class Column
        {
            public string Name, Type, Default;
            public int Length;
            public bool Key, Identity, NotNull;
        }

        /// <summary>A local table (with its columns) or a result that only an operation answers.</summary>
        public class Table
        {
            public string Name, Operation;
            public bool Local;
            public List<Column> Columns = new List<Column>();
            public List<string[]> Rows = new List<string[]>();
            public string[] RowColumns = new string[0];
        }

        public int Version;
        public int Id;
        public List<Table> Tables = new List<Table>();
        /// <summary>TableName, IndexName, IndexColumns, isUnique.</summary>
        public List<string[]> Indexes = new List<string[]>();
        public DateTime Changed;

        /// <summary>
        /// Reads the data file: "version N", "restaurant ID", "table NAME [OPERATION]" with one
        /// column a line ("NAME TYPE [key] [identity] [notnull] [default VALUE]"), "result NAME
        /// OPERATION" (with or without column lines), "index TABLE NAME COLUMNS [unique]" and
        /// "rows COLUMN|COLUMN|..." followed by indented rows "VALUE|VALUE|..." (NULL for no
        /// value) of the table above.
        /// </summary>
        public static Restaurant Load(string FileName)
        {
            Restaurant data = new Restaurant { Changed = File.GetLastWriteTime(FileName) };
            Table table = null;
            bool inRows = false;
            int lineNr = 0;
            foreach (string raw in File.ReadLines(FileName))
            {
                lineNr++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                bool indented = char.IsWhiteSpace(raw[0]);
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (indented && inRows)
                        table.Rows.Add(line.Split('|').Select(v => v.Trim()).ToArray());
                    else if (indented)
                        table.Columns.Add(ParseColumn(words));
                    else
                    {
                        inRows = false;
                        switch (words[0])
                        {
                            case "version": data.Version = int.Parse(words[1], CultureInfo.InvariantCulture); break;
                            case "restaurant": data.Id = int.Parse(words[1], CultureInfo.InvariantCulture); break;
                            case "table":
                            case "result":
                                table = new Table { Name = words[1], Operation = words.Length > 2 ? words[2] : null, Local = words[0] == "table" };
                                data.Tables.Add(table);
                                break;
                            case "index":
                                data.Indexes.Add(new[] { words[1], words[2], words[3], words.Length > 4 && words[4] == "unique" ? "1" : "0" });
                                break;
                            case "rows":
                                table.RowColumns = line.Substring(4).Split('|').Select(c => c.Trim()).ToArray();
                                inRows = true;
                                break;
                            default: throw new FormatException("unknown line");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new FormatException(FileName + " line " + lineNr + ": " + ex.Message, ex);
                }
            }
            return data;
        }

        private static Column ParseColumn(string[] Words)
        {
            Column column = new Column { Name = Words[0], Type = Words[1] };
            int open = column.Type.IndexOf('(');
            if (open > 0 && column.Type.IndexOf("char", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string length = column.Type.Substring(open + 1).TrimEnd(')');
                column.Length = length.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(length, CultureInfo.InvariantCulture);
                column.Type = column.Type.Substring(0, open);
            }
            for (int i = 2; i < Words.Length; i++)
            {
                switch (Words[i])
                {
                    case "key": column.Key = true; column.NotNull = true; break;
                    case "identity": column.Identity = true; break;
                    case "notnull": column.NotNull = true; break;
                    case "default": column.Default = Words[++i]; break;
                    default: throw new FormatException("unknown column flag " + Words[i]);
                }
            }
            return column;
        }

        public Table Find(string Name)
        {
            return Tables.FirstOrDefault(t => t.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>.NET type of a column of the given SQL Server type.</summary>
        public static Type ClrType(string SqlType)
        {
            string type = SqlType.ToLowerInvariant();
            int open = type.IndexOf('(');
            if (open > 0)
                type = type.Substring(0, open);
            switch (type)
            {
                case "int": case "smallint": case "tinyint": return typeof(int);
                case "bigint": return typeof(long);
                case "money": case "decimal": case "numeric": return typeof(decimal);
                case "float": case "real": return typeof(double);
                case "bit": return typeof(bool);
                case "datetime": case "date": return typeof(DateTime);
                case "varbinary": case "image": return typeof(byte[]);
                default: return typeof(string);
            }
        }

        public static object Value(string Text, Type Type)
        {
            if (Text == "NULL")
                return DBNull.Value;
            if (Type == typeof(bool))
                return Text == "1" || Text.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (Type == typeof(DateTime))
                return DateTime.Parse(Text, CultureInfo.InvariantCulture);
            if (Type == typeof(byte[]))
                return Convert.FromBase64String(Text);
            return Convert.ChangeType(Text, Type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The table as a DataTable with its rows (or without them), its key as primary key. A
        /// result without column lines has those of its rows line, as text.
        /// </summary>
        public DataTable ToDataTable(Table Source, bool WithRows)
        {
            DataTable table = new DataTable(Source.Name);
            if (Source.Local || Source.Columns.Count > 0)
            {
                foreach (Column column in Source.Columns)
                    table.Columns.Add(column.Name, ClrType(column.Type));
                DataColumn[] keys = Source.Columns.Where(c => c.Key).Select(c => table.Columns[c.Name]).ToArray();
                if (keys.Length > 0)
                    table.PrimaryKey = keys;
            }
            else
            {
                foreach (string name in Source.RowColumns)
                    table.Columns.Add(name, typeof(string));
            }
            if (WithRows)
            {
                foreach (string[] values in Source.Rows)
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < Source.RowColumns.Length; i++)
                        row[Source.RowColumns[i]] = Value(i < values.Length ? values[i] : "NULL", table.Columns[Source.RowColumns[i]].DataType);
                    table.Rows.Add(row);
                }
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// The schema definition that DataBaseSetup returns: tables Tables, Columns and Indexes,
        /// with a PrimaryKey index for every table that has key columns.
        /// </summary>
        public DataSet Schema()
        {
            DataSet schema = new DataSet("DataBaseSetup");
            DataTable tables = schema.Tables.Add("Tables");
            tables.Columns.Add("TableName", typeof(string));
            DataTable columns = schema.Tables.Add("Columns");
            columns.Columns.Add("TableName", typeof(string));
            columns.Columns.Add("ColumnName", typeof(string));
            columns.Columns.Add("ColumnType", typeof(string));
            columns.Columns.Add("ColumnLength", typeof(int));
            columns.Columns.Add("IsIdentity", typeof(int));
            columns.Columns.Add("AllowNull", typeof(int));
            columns.Columns.Add("DefaultValue", typeof(string));
            DataTable indexes = schema.Tables.Add("Indexes");
            indexes.Columns.Add("TableName", typeof(string));
            indexes.Columns.Add("IndexName", typeof(string));
            indexes.Columns.Add("IndexColumns", typeof(string));
            indexes.Columns.Add("isUnique", typeof(int));
            foreach (Table table in Tables.Where(t => t.Local))
            {
                tables.Rows.Add(table.Name);
                foreach (Column column in table.Columns)
                    columns.Rows.Add(table.Name, column.Name, column.Type, column.Length, column.Identity ? 1 : 0, column.NotNull ? 0 : 1, column.Default ?? string.Empty);
                string[] keys = table.Columns.Where(c => c.Key).Select(c => c.Name).ToArray();
                if (keys.Length > 0)
                    indexes.Rows.Add(table.Name, "PrimaryKey", string.Join(",", keys), 1);
            }
            foreach (string[] index in Indexes)
                indexes.Rows.Add(index[0], index[1], index[2], int.Parse(index[3], CultureInfo.InvariantCulture));
            schema.AcceptChanges();
            return schema;
        }
    }
}
