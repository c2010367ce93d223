/*
 * Holds one floor-plan area with its size, scale, background and outline corners, and collects the
 * tables that belong to it. It is built either from explicit values or from a database row.
 * GetTables later fills TableList by filtering the global table collection on the area id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace privitix.classes
{
    public class TableArea
    {
        private int _id;
        private string _description;
        private double _width;
        private double _height;
        private double _scale;
        private string _backgroundColor;
        private List<PointF> _cornerList;
        private string _backgroundImage;
        private int _bgImageHeight;
        private int _bgImageWidth;
        private List<Table> _tableList;
        private int _openTableCount;
        private int _sortCode;

        /// <summary>
        /// Leaves CornerList and TableList null until they are assigned or GetTables runs.
        /// </summary>
        public TableArea()
        {
        }

        /// <summary>
        /// Unlike the DataRow constructor, this one leaves OpenTableCount at 0.
        /// </summary>
        public TableArea(int Id, string Description, float Width, float Height, float Scale, string BackgroundColor, string BackgroundImage)
        {
            _id = Id;
            _description = Description;
            _width = Width;
            _height = Height;
            _scale = Scale;
            _backgroundColor = BackgroundColor;
            _backgroundImage = BackgroundImage;
            _cornerList = new List<PointF>();
            _tableList = new List<Table>();
        }

        /// <summary>
        /// Convert throws if a numeric column holds DBNull or unparsable text; only Corners is
        /// checked for DBNull.
        /// </summary>
        public TableArea(System.Data.DataRow Data)
        {
            _id = Convert.ToInt32(Data["Id_Area"]);
            _description = Data["AreaDesc"].ToString();
            _width = Convert.ToDouble(Data["Width"]);
            _height = Convert.ToDouble(Data["Height"]);
            _scale = Convert.ToDouble(Data["Scale"]);
            _backgroundColor = Data["BackgroundColor"].ToString();
            _backgroundImage = Data["BackgroundImage"].ToString();
            _openTableCount = Convert.ToInt32(Data["OpenTables"]);
            _cornerList = new List<PointF>();
            if (!Convert.IsDBNull(Data["Corners"]))
            {
                // Corners are x,y pairs separated by semicolons and parsed with the invariant
                // culture, so the decimal separator is a dot. "10.5,20;30,40" gives two points,
                // and pieces without exactly two parts, such as an empty trailing piece, are
                // skipped.
                foreach (string s in Data["Corners"].ToString().Split(';'))
                {
                    string[] co = s.Split(',');
                    if (co.Length == 2)
                        _cornerList.Add(new PointF((float)Convert.ToDouble(co[0], System.Globalization.CultureInfo.InvariantCulture), (float)Convert.ToDouble(co[1], System.Globalization.CultureInfo.InvariantCulture)));
                }
            }

            _tableList = new List<Table>();
        }

        public string BackgroundImage
        {
            get { return _backgroundImage; }
            set { _backgroundImage = value; }
        }

        public int BgImageWidth
        {
            get { return _bgImageWidth; }
            set { _bgImageWidth = value; }
        }

        public int BgImageHeight
        {
            get { return _bgImageHeight; }
            set { _bgImageHeight = value; }
        }

        public List<PointF> CornerList
        {
            get { return _cornerList; }
            set { _cornerList = value; }
        }

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Read-only; only the DataRow constructor sets it.
        /// </summary>
        public int OpenTableCount
        {
            get { return _openTableCount; }
        }

        public int SortCode
        {
            get { return _sortCode; }
            set { _sortCode = value; }
        }

        public List<Table> TableList
        {
            get { return _tableList; }
        }

        /// <summary>
        /// Replaces TableList with a new list of the global tables whose ID_Area equals Id; the
        /// Table objects themselves are shared with the global collection.
        /// </summary>
        public void GetTables()
        {
            _tableList = GlobalVars.DataBase.TableList.Where(q => q.ID_Area == Id).ToList();
        }
    }
}
