/*
 * Models one table on a floor plan as a rotated rectangle and derives the outlines of its chairs.
 * The constructor stores the size, rotation, scale and first corner A, then calls CalcTablePoints,
 * which turns these into four scaled, floored corners plus the slope and intercepts of the edge
 * lines. RenderChairPoints reads those values to spread square chair outlines evenly along each
 * side. CreateChairs wraps each outline in a Chair that points back to this table. Chair size and
 * gap come from global settings, read when the object is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json;

namespace privitix.classes
{
    public class Table
    {
        /// <summary>
        /// Y-intercepts of the four edge lines in drawing units, in the form y = k·x + d. Top and
        /// bottom share slope kHorizontal, and right and left share kVertical. DRight and DLeft are
        /// only computed when kHorizontal is non-zero.
        /// </summary>
        private double DTop { get; set; }
        private double DRight { get; set; }
        private double DBottom { get; set; }
        private double DLeft { get; set; }

        /// <summary>
        /// Slope of edge AB in drawing units. It is 0 both for an unrotated table and when A and B
        /// share an X, and a value of 0 selects the axis-aligned branch of RenderChairPoints.
        /// </summary>
        public double kHorizontal { get; set; }
        /// <summary>
        /// Perpendicular slope −1/kHorizontal. It stays null until a non-zero kHorizontal sets it,
        /// and the rotated branch of RenderChairPoints casts it to double.
        /// </summary>
        public double? kVertical { get; set; } = null;
        /// <summary>
        /// Divisor that turns Width, Height, chair settings and the incoming corner A into drawing
        /// units; it must be non-zero.
        /// </summary>
        public double ScaleRatio { get; set; }

        /// <summary>
        /// Midpoint of diagonal A–C, set at the end of CalcTablePoints.
        /// </summary>
        public PointF MiddleOfTable { get; set; }

        //MM
        public double Width { get; set; }
        public double Height { get; set; }
        public double Angle { get; set; }
        public int TopChairs { get; set; }
        public int RightChairs { get; set; }
        public int BottomChairs { get; set; }
        public int LeftChairs { get; set; }

        /// <summary>
        /// Read once in the field initializer, so later changes to the global setting only affect
        /// tables created afterwards.
        /// </summary>
        private int CHAIR_SIZE = GlobalVars.Setting.ChairSize;
        private int CHAIR_DISTANCE = GlobalVars.Setting.ChairDistance;

        // 4 body stolu po dopočítaní
        public PointF A { get; set; } = new PointF(0, 0);
        public PointF B { get; set; } = new PointF(0, 0);
        public PointF C { get; set; } = new PointF(0, 0);
        public PointF D { get; set; } = new PointF(0, 0);

        /// <summary>
        /// Newtonsoft uses these JSON names; ProductionPrinter, polypoints and ChairPoints are
        /// excluded from serialization.
        /// </summary>
        [JsonProperty("id")] public int ID_Table { get; set; }
        [JsonProperty("areaId")] public int ID_Area;
        [JsonIgnore] public string ProductionPrinter;
        [JsonProperty("description")] public string TableDesc;
        [JsonProperty("areaDescription")] public string AreaDesc;

        /// <summary>
        /// Corners in order A, B, C, D after scaling and flooring; CalcTablePoints fills all four
        /// entries.
        /// </summary>
        [JsonIgnore] public PointF[] polypoints { get; set; } = new PointF[4];

        [JsonIgnore]
        public List<GraphicsPath> ChairPoints => gPathChairs;

        /// <summary>
        /// A new list is assigned on every RenderChairPoints call, so a list obtained earlier
        /// through ChairPoints keeps the old paths.
        /// </summary>
        private List<GraphicsPath> gPathChairs = new List<GraphicsPath>();

        public List<Chair> Chairs => _chairs;

        /// <summary>
        /// Empty until CreateChairs runs, which replaces it.
        /// </summary>
        private List<Chair> _chairs = new List<Chair>();

        /// <summary>
        /// On-table customer information si holder.
        /// </summary>
        public privitix.classes.entity.OnTableCustomerInfo OnTableCustomerInfo { get; set; }

        /// <summary>
        /// Vypočíta súradnice vrcholov stola.
        /// </summary>
        public void CalcTablePoints()
        {
            // Projects Width onto the axes: yZvis equals Width·cos|Angle| and xZvis equals
            // Width·sin|Angle|. Because of Abs, a negative angle gives the same corners as the
            // positive one. Example: Width 100 and Angle 30 give yZvis ≈ 86.6 and xZvis = 50.
            var yZvis = Math.Sqrt(Math.Pow(Width, 2) / (1 + Math.Pow(Math.Tan(Math.Abs(Angle) * Math.PI / 180), 2)));
            var xZvis = Math.Sqrt(Math.Pow(Width, 2) - Math.Pow(yZvis, 2));

            // Same projection for Height using the complementary angle, so xZvis2 is
            // Height·sin|Angle| and yZvis2 is Height·cos|Angle|. At Angle 0 the tangent of 90° is
            // huge, which makes xZvis2 practically 0 and yZvis2 equal to Height.
            var xZvis2 = Math.Sqrt(Math.Pow(Height, 2) / (1 + Math.Pow(Math.Tan((90 - Math.Abs(Angle)) * Math.PI / 180), 2)));
            var yZvis2 = Math.Sqrt(Math.Pow(Height, 2) - Math.Pow(xZvis2, 2));

            // B lies one width from A (right, and up on screen where Y grows downward), D lies one
            // height from A, and C is D moved by the same width vector, so ABCD is a rectangle.
            // Example: A (0,0), Width 100, Height 50 and Angle 0 give B (100,0), D (0,50) and C
            // (100,50).
            B = new PointF(A.X + (float)yZvis, A.Y - (float)xZvis);
            D = new PointF(A.X + (float)xZvis2, A.Y + (float)yZvis2);
            C = new PointF(D.X + (float)yZvis, D.Y - (float)xZvis);

            // Divides the corners by ScaleRatio and floors them. A is then overwritten with its
            // scaled form, so A must hold unscaled coordinates whenever this method runs, or it is
            // divided again.
            polypoints[0] = new Point((int)Math.Floor((float)A.X / ScaleRatio), (int)Math.Floor((float)A.Y / ScaleRatio));
            polypoints[1] = new Point((int)Math.Floor((float)B.X / ScaleRatio), (int)Math.Floor((float)B.Y / ScaleRatio));
            polypoints[2] = new Point((int)Math.Floor((float)C.X / ScaleRatio), (int)Math.Floor((float)C.Y / ScaleRatio));
            polypoints[3] = new Point((int)Math.Floor((float)D.X / ScaleRatio), (int)Math.Floor((float)D.Y / ScaleRatio));
            A = polypoints[0];
            B = polypoints[1];
            C = polypoints[2];
            D = polypoints[3];

            // 4 hodnoty na výpočet priamok
            if (B.X - A.X != 0)
                kHorizontal = (B.Y - A.Y) / (B.X - A.X);
            else
                kHorizontal = 0;

            // kHorizontal comes from the floored corners, and DTop is the intercept of the top
            // edge through A. Example: A (10,20) and B (60,−30) give k = −1 and DTop = 30.
            DTop = A.Y - (kHorizontal * A.X);

            // With a zero slope kVertical is left untouched, which is null on a freshly
            // constructed table.
            if (kHorizontal != 0)
                kVertical = -(1 / kHorizontal);

            // The bottom edge is the top edge moved by the scaled height; for parallel lines a
            // perpendicular gap h changes the intercept by h·√(1+k²). Example: k = −1 and a scaled
            // height of 50 shift the intercept by about 70.7.
            DBottom = DTop + Height / ScaleRatio * Math.Sqrt(1 + kHorizontal * kHorizontal);

            if (kHorizontal != 0)
            {
                // The right edge passes through B with slope −1/k. Substituting B.Y = k·B.X + DTop
                // into d = B.Y − kVertical·B.X gives this formula.
                DRight = (kHorizontal + (1 / kHorizontal)) * B.X + DTop;
                // The left edge is parallel to the right one and moved by the scaled width, with
                // the direction taken from the sign of kVertical.
                DLeft = DRight + (Math.Sign((double)kVertical) * (Width / ScaleRatio * Math.Sqrt(1 + (double)kVertical * (double)kVertical)));
            }

            // Centre is taken from the floored corners, not from the unrounded geometry.
            MiddleOfTable = new PointF(
                (polypoints[0].X + polypoints[2].X) / 2f,
                (polypoints[0].Y + polypoints[2].Y) / 2f
            );
        }

        /// <summary>
        /// Every input is stored before CalcTablePoints runs, because that call reads A, Width,
        /// Height, Angle and ScaleRatio.
        /// </summary>
        public Table(PointF a, double width, double height, double angle, double scaleRatio, int iD_Area,
            int iD_Table, string tableName, string areaDesc, int chairsTop, int chairsRight, int chairsBottom,
            int chairsLeft, string productionPrinter)
        {
            ScaleRatio = scaleRatio;
            Width = width;
            Height = height;
            TopChairs = chairsTop;
            RightChairs = chairsRight;
            BottomChairs = chairsBottom;
            LeftChairs = chairsLeft;
            A = a;
            TableDesc = tableName;
            ID_Area = iD_Area;
            ID_Table = iD_Table;
            ProductionPrinter = productionPrinter;
            Angle = angle;
            AreaDesc = areaDesc;
            CalcTablePoints();
        }

        /// <summary>
        /// Builds one closed four-point path per chair, in the order top, right, bottom, left, and
        /// returns the new gPathChairs list. Chairs on a side sit at fractions i/(n+1) of that
        /// side's extent, so n chairs leave n+1 equal gaps; with 3 chairs on a 100-unit side their
        /// centres are at 25, 50 and 75.
        /// </summary>
        public List<GraphicsPath> RenderChairPoints()
        {
            PointF[] _pointsCh = new PointF[4];
            gPathChairs = new List<GraphicsPath>();
            // DistanceX is the horizontal extent of the top edge, and DistanceY is the vertical
            // extent of the right edge, both in drawing units.
            double DistanceX = B.X - A.X;
            double DistanceY = C.Y - B.Y;
            double chairSizePerpx = (double)CHAIR_SIZE / ScaleRatio;
            double chairDistancePx = (double)CHAIR_DISTANCE / ScaleRatio;
            // Horizontal extent divided by the scaled length, which is the cosine of the angle.
            // Multiplying the chair size by it gives the X step that covers one chair width along
            // a tilted edge; DistanceYpx is the same ratio for the height.
            double DistanceXpx = (DistanceX * ScaleRatio / Width);
            double DistanceYpx = (DistanceY * ScaleRatio / Height);
            // Axis-aligned branch: each chair is a plain square placed chairDistancePx outside its
            // edge.
            if (kHorizontal == 0)
            {
                // Top chairs run left to right from A. Each is centred on its slot and raised by
                // chair size plus gap, so its lower side sits chairDistancePx above the edge.
                for (int i = 1; i <= TopChairs; i++)
                {
                    _pointsCh[0] = new PointF((float)(A.X + DistanceX * i / (TopChairs + 1) - (chairSizePerpx / 2)),
                        (float)(A.Y - chairSizePerpx - chairDistancePx));
                    // The other corners go clockwise on screen: right, down, then back left, which
                    // closes a square of side chairSizePerpx.
                    _pointsCh[1] = new PointF((float)(_pointsCh[0].X + chairSizePerpx), (float)_pointsCh[0].Y);
                    _pointsCh[2] = new PointF((float)_pointsCh[1].X, (float)(_pointsCh[1].Y + chairSizePerpx));
                    _pointsCh[3] = new PointF((float)_pointsCh[0].X, (float)_pointsCh[2].Y);

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }

                // Right chairs are spread downward from B, just past the right edge.
                for (int i = 1; i <= RightChairs; i++)
                {
                    _pointsCh[0] = new PointF((float)(B.X + chairDistancePx),
                        (float)(B.Y + DistanceY * i / (RightChairs + 1) - (chairSizePerpx / 2)));
                    _pointsCh[1] = new PointF((float)(_pointsCh[0].X + chairSizePerpx), (float)_pointsCh[0].Y);
                    _pointsCh[2] = new PointF((float)_pointsCh[1].X, (float)(_pointsCh[1].Y + chairSizePerpx));
                    _pointsCh[3] = new PointF((float)_pointsCh[0].X, (float)_pointsCh[2].Y);

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }

                for (int i = 1; i <= BottomChairs; i++)
                {
                    // Bottom chairs are counted from C toward the left, so index 1 is the
                    // rightmost. The −size and +size/2 terms together centre the chair on its
                    // slot.
                    _pointsCh[0] = new PointF(
                        (float)(C.X - chairSizePerpx - ((DistanceX) * i / (BottomChairs + 1)) + (chairSizePerpx / 2)),
                        (float)(C.Y + chairDistancePx));
                    _pointsCh[1] = new PointF((float)(_pointsCh[0].X + chairSizePerpx), (float)_pointsCh[0].Y);
                    _pointsCh[2] = new PointF((float)_pointsCh[1].X, (float)(_pointsCh[1].Y + chairSizePerpx));
                    _pointsCh[3] = new PointF((float)_pointsCh[0].X, (float)_pointsCh[2].Y);


                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }

                for (int i = 1; i <= LeftChairs; i++)
                {
                    // Left chairs are counted upward from D and placed wholly left of the edge.
                    _pointsCh[0] = new PointF((float)(D.X - chairDistancePx - chairSizePerpx),
                        (float)(D.Y - DistanceY * i / (LeftChairs + 1) - chairSizePerpx / 2));
                    _pointsCh[1] = new PointF((float)(_pointsCh[0].X + chairSizePerpx), (float)_pointsCh[0].Y);
                    _pointsCh[2] = new PointF((float)_pointsCh[1].X, (float)(_pointsCh[1].Y + chairSizePerpx));
                    _pointsCh[3] = new PointF((float)_pointsCh[0].X, (float)_pointsCh[2].Y);

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }
            }
            else
            {
                // pri rotácii
                // Top Chairs 
                double curr_kVertical = (double)kVertical;
                // Rotated branch: a chair's outer side lies on a line parallel to the edge at size
                // plus gap, and its inner side on a parallel line at only the gap. Both lines are
                // given as intercepts.
                for (int i = 1; i <= TopChairs; i++)
                {
                    double distance2 = DTop - ((float)((chairSizePerpx + chairDistancePx) *
                                                       (float)Math.Sqrt(1 + kHorizontal * kHorizontal)));
                    double _dTop =
                        DTop - ((float)(chairDistancePx * Math.Sqrt(1 + kHorizontal * kHorizontal)));

                    double _pointX = 0;

                    // Where the outer top line meets the left edge, from k·x + distance2 =
                    // kVertical·x + DLeft. The slot offset is then added along X, minus half a
                    // projected chair width.
                    _pointX = (distance2 - DLeft) / (curr_kVertical - kHorizontal); // X(p1)

                    _pointX = _pointX + DistanceX * i / (TopChairs + 1) - chairSizePerpx * DistanceXpx /
                        2;

                    // Points 0 and 1 lie on the outer line, one projected chair width apart.
                    _pointsCh[0] = new PointF((float)_pointX,
                        (float)CalcYOnLine(_pointX, kHorizontal, distance2));
                    _pointX = _pointX + chairSizePerpx * DistanceXpx;
                    _pointsCh[1] = new PointF((float)_pointX, (float)CalcYOnLine(_pointX, kHorizontal, distance2));
                    // Foot of the perpendicular from point 1 onto the inner line _dTop, found by
                    // setting −x/k + (y1 + x1/k) equal to k·x + _dTop and solving for x. Point 3
                    // then steps back one chair width along that line.
                    _pointX = (_pointX * kHorizontal + _pointX / kHorizontal + distance2 - _dTop) /
                              (kHorizontal + 1 / kHorizontal); // x(P)
                    _pointsCh[2] = new PointF((float)_pointX, (float)CalcYOnLine(_pointX, kHorizontal, _dTop));
                    _pointX = _pointX - chairSizePerpx * DistanceXpx;
                    _pointsCh[3] = new PointF((float)_pointX, (float)CalcYOnLine(_pointX, kHorizontal, _dTop));

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }

                // RightChairs
                for (int i = 1; i <= RightChairs; i++)
                {
                    // pri rotácii
                    double distance2 = DRight - ((float)((chairSizePerpx + chairDistancePx) *
                                                         (float)Math.Sqrt(1 + curr_kVertical * curr_kVertical)));
                    double _dRight =
                        DRight - ((float)(chairDistancePx * Math.Sqrt(1 + curr_kVertical * curr_kVertical)));

                    double _pointX = 0;
                    double _pointY = 0;

                    // Start where the outer right line meets the top edge line. The chair is moved
                    // down by its slot offset along Y, and X is recovered on the line with
                    // CalcXOnLine, which works here because curr_kVertical is non-zero in this
                    // branch.
                    _pointX = (distance2 - DTop) / (kHorizontal - curr_kVertical); // X(p1)
                    _pointY = CalcYOnLine(_pointX, curr_kVertical, distance2);

                    _pointY = _pointY + DistanceY * i / (RightChairs + 1) -
                              chairSizePerpx * DistanceYpx / 2;

                    _pointX = CalcXOnLine(_pointY, curr_kVertical, distance2);
                    _pointsCh[0] = new PointF((float)_pointX, (float)_pointY);

                    _pointY = _pointY + chairSizePerpx * DistanceYpx;
                    _pointX = CalcXOnLine(_pointY, curr_kVertical, distance2);
                    _pointsCh[1] = new PointF((float)_pointX, (float)_pointY);

                    // The inner side repeats the same start, slot and height on _dRight. Point 3
                    // is filled before point 2, so the polygon runs outer, outer, inner, inner
                    // without crossing.
                    _pointX = (_dRight - DTop) / (kHorizontal - curr_kVertical);
                    _pointY = CalcYOnLine(_pointX, curr_kVertical, _dRight);

                    _pointY = _pointY + DistanceY * i / (RightChairs + 1) -
                              chairSizePerpx * DistanceYpx / 2;
                    _pointX = CalcXOnLine(_pointY, curr_kVertical, _dRight);
                    _pointsCh[3] = new PointF((float)_pointX, (float)_pointY);
                    _pointY = _pointY + chairSizePerpx * DistanceYpx;
                    _pointX = CalcXOnLine(_pointY, curr_kVertical, _dRight);
                    _pointsCh[2] = new PointF((float)_pointX, (float)_pointY);

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }

                // Bottom
                for (int i = 1; i <= BottomChairs; i++)
                {
                    // pri rotácii
                    double distance2 = DBottom + ((float)((chairSizePerpx + chairDistancePx) *
                                                          (float)Math.Sqrt(1 + kHorizontal * kHorizontal)));
                    double _dBottom =
                        DBottom + ((float)(chairDistancePx * Math.Sqrt(1 + kHorizontal * kHorizontal)));

                    double _pointX = 0;

                    // Bottom chairs start where the outer bottom line meets the right edge and
                    // step leftward, mirroring the top loop. Points 2 and 3 are again projected
                    // perpendicularly onto _dBottom.
                    _pointX = (distance2 - DRight) / (curr_kVertical - kHorizontal); // X(p1)

                    _pointX = _pointX - DistanceX * i / (BottomChairs + 1) - chairSizePerpx * DistanceXpx /
                        2;

                    _pointsCh[0] = new PointF((float)_pointX,
                        (float)CalcYOnLine(_pointX, kHorizontal, distance2));
                    _pointX = _pointX + chairSizePerpx * DistanceXpx;
                    _pointsCh[1] = new PointF((float)_pointX, (float)CalcYOnLine(_pointX, kHorizontal, distance2));
                    _pointX = (_pointX * kHorizontal + _pointX / kHorizontal + distance2 - _dBottom) /
                              (kHorizontal + 1 / kHorizontal); // x(P)
                    _pointsCh[2] = new PointF((float)_pointX, (float)CalcYOnLine(_pointX, kHorizontal, _dBottom));
                    _pointX = _pointX - chairSizePerpx * DistanceXpx;
                    _pointsCh[3] = new PointF((float)_pointX, (float)CalcYOnLine(_pointX, kHorizontal, _dBottom));

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }


                // Left
                for (int i = 1; i <= LeftChairs; i++)
                {
                    // pri rotácii
                    double distance2 = DLeft + ((float)((chairSizePerpx + chairDistancePx) *
                                                        (float)Math.Sqrt(1 + curr_kVertical * curr_kVertical)));
                    double _dLeft =
                        DLeft + ((float)(chairDistancePx * Math.Sqrt(1 + curr_kVertical * curr_kVertical)));

                    double _pointX = 0;
                    double _pointY = 0;

                    // Left chairs start where the outer left line meets the bottom edge and step
                    // upward by the slot offset, mirroring the right loop.
                    _pointX = (distance2 - DBottom) / ((double)kHorizontal - curr_kVertical); // X(p1)
                    _pointY = CalcYOnLine(_pointX, curr_kVertical, distance2);

                    _pointY = _pointY - DistanceY * i / (LeftChairs + 1) - chairSizePerpx * DistanceYpx / 2;

                    _pointX = CalcXOnLine(_pointY, curr_kVertical, distance2);
                    _pointsCh[0] = new PointF((float)_pointX, (float)_pointY);
                    _pointY = _pointY + chairSizePerpx * DistanceYpx;
                    _pointX = CalcXOnLine(_pointY, curr_kVertical, distance2);
                    _pointsCh[1] = new PointF((float)_pointX, (float)_pointY);

                    _pointX = (_dLeft - DBottom) / (kHorizontal - curr_kVertical);
                    _pointY = CalcYOnLine(_pointX, curr_kVertical, _dLeft);

                    _pointY = _pointY - DistanceY * i / (LeftChairs + 1) - chairSizePerpx * DistanceYpx / 2;
                    _pointX = CalcXOnLine(_pointY, curr_kVertical, _dLeft);
                    _pointsCh[3] = new PointF((float)_pointX, (float)_pointY);
                    _pointY = _pointY + chairSizePerpx * DistanceYpx;
                    _pointX = CalcXOnLine(_pointY, curr_kVertical, _dLeft);
                    _pointsCh[2] = new PointF((float)_pointX, (float)_pointY);

                    gPathChairs.Add(new GraphicsPath());
                    gPathChairs[gPathChairs.Count - 1].AddPolygon(_pointsCh);
                }
            }

            return gPathChairs;
        }

        /// <summary>
        /// Evaluates, at x, the line through two points; the parameters A and B hide the table's
        /// corner properties.
        /// </summary>
        private double CalcYOnLine(double x, PointF A, PointF B)
        {
            double k = ((A.Y - B.Y) / (A.X - B.X));
            double d = (B.Y - B.X * k);

            return k * x + d;
        }

        private double CalcYOnLine(double x, double k, double d)
        {
            return k * x + d;
        }

        /// <summary>
        /// Inverse of y = k·x + d, so k must be non-zero.
        /// </summary>
        private double CalcXOnLine(double y, double k, double d)
        {
            return (y - d) / k;
        }

        /// <summary>
        /// Rebuilds the Chair list from a fresh RenderChairPoints call. Each Chair receives this
        /// table, its index and its outline, so the indices follow the order top, right, bottom,
        /// left; chairCount always equals j.
        /// </summary>
        public void CreateChairs()
        {
            int chairCount = 0;
            List<GraphicsPath> _chairPoints = RenderChairPoints();
            _chairs = new List<Chair>();

            for (int j = 0; j < _chairPoints.Count; j++)
            {
                var chair = new Chair(this, j, _chairPoints[chairCount]);
                _chairs.Add(chair);
                chairCount++;
            }
        }
    }
}
