/*
 * Models one chair of a drawn table: a number derived from its index around the table, its outline
 * path and its order state. In JSON the table link and path are left out, while the outline's
 * points are included.
 */
using Privitix.Languages;
using privitix.classes.entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;

namespace privitix.classes
{
    public class Chair
    {
        private int m_orderCount = 0;
        private DateTime m_lastorder = DateTime.MaxValue;

        public Chair(Table T, int chairNr, GraphicsPath polyGon)
        {
            CreateChairNumber(T, chairNr);
            Polygon = polyGon;
            TableOfChair = T;
        }

        /// <summary>
        /// Maps a running index around the table to a side-based number: top chairs count from 10,
        /// right from 20, bottom from 30 and the rest from 40. With 2 top and 3 right chairs, index
        /// 1 gives 11 and index 2 gives 20.
        /// </summary>
        public int CreateChairNumber(Table T, int chairNr)
        {
            if (chairNr <= T.TopChairs - 1)
                this.ChairNr = chairNr + 10;
            else if (chairNr <= T.TopChairs + T.RightChairs - 1)
                this.ChairNr = chairNr + 20 - T.TopChairs;
            else if (chairNr <= T.TopChairs + T.RightChairs + T.BottomChairs - 1)
                this.ChairNr = chairNr + 30 - T.TopChairs - T.RightChairs;
            else
                this.ChairNr = chairNr + 40 - T.TopChairs - T.RightChairs - T.BottomChairs;
            return this.ChairNr;
        }

        public int OrderCount
        {
            get
            {
                return m_orderCount;
            }
            // Keeps HasOrder true exactly when the count is positive.
            set
            {
                m_orderCount = value;
                HasOrder = m_orderCount > 0;
            }
        }

        public DateTime LastOrder
        {
            get
            {
                return m_lastorder;
            }
            set
            {
                m_lastorder = value;
            }
        }

        [JsonIgnore]
        public Table TableOfChair { get; set; }

        [JsonProperty("number")]
        public int ChairNr { get; set; }

        [JsonIgnore]
        public GraphicsPath Polygon { get; set; }

        /// <summary>
        /// Copies the outline points into a new list, which is empty when no polygon is set.
        /// </summary>
        public System.Collections.Generic.List<System.Drawing.PointF> Points
        {
            get
            {
                if (Polygon != null)
                    return Polygon.PathData.Points.ToList();
                return new System.Collections.Generic.List<System.Drawing.PointF>();
            }
        }

        [JsonProperty("hasOrder")]
        public bool HasOrder { get; set; }
    }
}
