/*
 * Builds a grid of touch buttons from TouchButton objects, DataTable rows or an ID/description
 * array. Each button becomes an entry made of a Label, an optional PictureBox and an optional
 * counter label. CreateButtons throws away the previous entries, creates the new ones and an
 * optional header, then calls ArrangeButtons. ArrangeButtons also runs on every resize and
 * visibility change. Font, colours, ImageFolder, TouchCounter, CloseButton and HeaderCaption are
 * read only at creation, so they must be set before CreateButtons. Clicks on any part of an entry
 * go through OnButtonClicked, which updates the counter and border and then raises Clicked.
 * Counter updates from other threads are moved onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace touchme;

/// <summary>
/// Touch button grid: lays out TouchButtons on Rows x Columns cells (Position is the cell, a
/// button spans its own Columns/Rows), each drawn as a Label with an optional image above it, and
/// raises Clicked with the button's ID and Tag. Positions beyond one page run on below the grid
/// (AutoScroll shows them); Page moves the first shown position by one page of cells.
/// </summary>
public class uctouchme : UserControl
{
    public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
    /// <summary>
    /// Handlers receive the ID and Tag of the clicked button's TouchButton.
    /// </summary>
    public event ClickedEventHandler Clicked;

    /// <summary>One created button with its controls and touch count.</summary>
    private class ButtonEntry
    {
        public TouchButton Button;
        public Label Label;
        public PictureBox Image;
        /// <summary>
        /// A child of Label, so PlaceCounter positions it in the label's own coordinates.
        /// </summary>
        public Label Counter;
        public int Count;
        /// <summary>
        /// Set only by ButtonVisible; it is separate from the paging that hides positions before
        /// the current page.
        /// </summary>
        public bool Hidden;
    }

    /// <summary>
    /// Kept in creation order. IDs may repeat: Find takes the first match, while SetTouchCount
    /// updates every match.
    /// </summary>
    private readonly List<ButtonEntry> m_buttons = new List<ButtonEntry>();
    private Panel m_header;
    private Label m_headerCaption;
    /// <summary>
    /// Lets BorderAfterClicked give the previously clicked button its initial border back.
    /// </summary>
    private ButtonEntry m_lastClicked;

    /// <summary>
    /// Values below 1 are treated as 1 when arranging, for both Columns and Rows.
    /// </summary>
    public short Columns { get; set; } = 1;
    public short Rows { get; set; } = 1;
    /// <summary>
    /// The first shown position is Page * Columns * Rows. It is read only when buttons are
    /// arranged.
    /// </summary>
    public short Page { get; set; }
    /// <summary>
    /// Pixels left around the grid and between neighbouring cells.
    /// </summary>
    public int Gap { get; set; }
    /// <summary>Side length of the triangle drawn in each button's lower right corner; 0 draws none.</summary>
    public int Triangle { get; set; }
    /// <summary>Share of a button's height (percent) that its image takes; the label takes the rest.</summary>
    public int RelativeImageHeigt { get; set; } = 80;
    public int MaxFields { get; set; } = 40;
    /// <summary>Highest Position of the buttons last created.</summary>
    public int MaxPosition { get; set; }
    /// <summary>
    /// Combined with each button's ImageFileName; null counts as an empty folder.
    /// </summary>
    public string ImageFolder { get; set; } = "";
    public Font ButtonFont { get; set; } = new Font("Verdana", 12F, FontStyle.Bold);
    public Color ButtonForeColor { get; set; } = Color.White;
    /// <summary>Colour of the counters and triangles on the buttons.</summary>
    public Color ForeColorSub { get; set; } = Color.White;
    /// <summary>When set, buttons take MouseDownColor, MouseUpColor and on leaving their LeaveColor (else MouseLeaveColor).</summary>
    public bool MouseEvents { get; set; } = true;
    public Color MouseDownColor { get; set; } = Color.DarkGray;
    public Color MouseUpColor { get; set; } = Color.DarkGray;
    public Color MouseLeaveColor { get; set; } = Color.DarkGray;
    /// <summary>The last clicked button keeps a border.</summary>
    public bool BorderAfterClicked { get; set; }
    /// <summary>Counts the touches of each button and shows the count on it.</summary>
    public bool TouchCounter { get; set; }
    public string HeaderCaption { get; set; } = "";
    /// <summary>Shows a header with HeaderCaption and a button that hides the control.</summary>
    public bool CloseButton { get; set; }

    public uctouchme()
    {
        DoubleBuffered = true;
    }

    #region Create

    /// <summary>
    /// The header is created before ArrangeButtons because its height becomes the top offset of the
    /// grid. SuspendLayout and ResumeLayout batch all the control additions into one layout pass.
    /// </summary>
    public void CreateButtons(List<TouchButton> buttons)
    {
        // Clearing first disposes the old controls and drops m_lastClicked, so no stale entry
        // survives the rebuild.
        DestroyButtons();
        SuspendLayout();
        MaxPosition = 0;
        foreach (TouchButton button in buttons)
        {
            m_buttons.Add(CreateEntry(button));
            MaxPosition = Math.Max(MaxPosition, button.Position);
        }
        if (CloseButton || !string.IsNullOrEmpty(HeaderCaption))
        {
            CreateHeader();
        }
        ArrangeButtons();
        ResumeLayout();
    }

    /// <summary>Rows as DataBase.EmptyButtons makes them: ID, Description, Tag, Position, ImagePath, BackColor, LeaveColor, Columns, Rows.</summary>
    public void CreateButtons(DataTable table)
    {
        List<TouchButton> buttons = new List<TouchButton>();
        foreach (DataRow row in table.Rows)
        {
            // The fields of a deleted row cannot be read, so such rows are skipped instead of
            // throwing.
            if (row.RowState == DataRowState.Deleted)
            {
                continue;
            }
            TouchButton button = new TouchButton
            {
                ID = Convert.ToInt32(row["ID"]),
                Description = CellText(row, "Description"),
                Tag = CellText(row, "Tag"),
                Position = Convert.ToInt32(row["Position"]),
                ImageFileName = CellText(row, "ImagePath") ?? ""
            };
            // An empty or missing colour leaves the TouchButton's own default.
            if (!string.IsNullOrEmpty(CellText(row, "BackColor")))
            {
                button.BackColor = CellText(row, "BackColor");
            }
            if (!string.IsNullOrEmpty(CellText(row, "LeaveColor")))
            {
                button.LeaveColor = CellText(row, "LeaveColor");
            }
            if (table.Columns.Contains("Columns") && row["Columns"] != DBNull.Value)
            {
                button.Columns = Convert.ToInt32(row["Columns"]);
            }
            if (table.Columns.Contains("Rows") && row["Rows"] != DBNull.Value)
            {
                button.Rows = Convert.ToInt32(row["Rows"]);
            }
            buttons.Add(button);
        }
        CreateButtons(buttons);
    }

    /// <summary>One button per row of [ID, Description]; the first gets Position startPosition, the next ones follow.</summary>
    public void crButtons(string[,] buttons, int startPosition)
    {
        List<TouchButton> list = new List<TouchButton>();
        for (int i = 0; i < buttons.GetLength(0); i++)
        {
            // Tag repeats the description. For three rows with startPosition 5, the positions are
            // 5, 6 and 7. A non-numeric ID makes Convert.ToInt32 throw.
            list.Add(new TouchButton { ID = Convert.ToInt32(buttons[i, 0]), Description = buttons[i, 1], Tag = buttons[i, 1], Position = startPosition + i });
        }
        CreateButtons(list);
    }

    public void DestroyButtons()
    {
        SuspendLayout();
        foreach (ButtonEntry entry in m_buttons)
        {
            // Disposing the label also disposes its child counter and removes the label from this
            // control's Controls.
            entry.Label.Dispose();
            entry.Image?.Dispose();
            entry.Counter?.Dispose();
        }
        m_buttons.Clear();
        m_lastClicked = null;
        if (m_header != null)
        {
            m_header.Dispose();
            m_header = null;
        }
        ResumeLayout();
    }

    private static string CellText(DataRow row, string column)
    {
        // Returns null for a missing column or DBNull, so callers can tell "no value" apart from
        // text.
        return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : null;
    }

    private ButtonEntry CreateEntry(TouchButton button)
    {
        ButtonEntry entry = new ButtonEntry { Button = button };
        // Every control of the entry carries the entry in Tag. The border is Fixed3D for an active
        // button and none otherwise; OnButtonClicked restores this same rule.
        entry.Label = new Label
        {
            Text = button.Description,
            Font = ButtonFont,
            ForeColor = ButtonForeColor,
            BackColor = HtmlColor(button.BackColor, BackColor),
            TextAlign = ContentAlignment.MiddleCenter,
            BorderStyle = button.IsActive ? BorderStyle.Fixed3D : BorderStyle.None,
            Tag = entry
        };
        AttachMouse(entry.Label, entry);
        entry.Label.Paint += Label_Paint;
        Controls.Add(entry.Label);

        // With ImageFolder "img" and file "a.png" this gives img\a.png. A rooted file name
        // replaces the folder, as Path.Combine does. A missing file simply produces no image.
        string file = string.IsNullOrEmpty(button.ImageFileName) ? "" : Path.Combine(ImageFolder ?? "", button.ImageFileName);
        if (file.Length > 0 && File.Exists(file))
        {
            entry.Image = new PictureBox
            {
                Image = Image.FromFile(file),
                SizeMode = button.ImageSizeMode,
                BackColor = entry.Label.BackColor,
                Tag = entry
            };
            AttachMouse(entry.Image, entry);
            Controls.Add(entry.Image);
        }
        if (TouchCounter)
        {
            entry.Counter = new Label { AutoSize = true, Font = ButtonFont, ForeColor = ForeColorSub, BackColor = Color.Transparent, Visible = false, Tag = entry };
            AttachMouse(entry.Counter, entry);
            entry.Label.Controls.Add(entry.Counter);
        }
        return entry;
    }

    private void CreateHeader()
    {
        // The header height is the font height plus 16 pixels. The close button is square, using
        // that height as its width.
        m_header = new Panel { Height = ButtonFont.Height + 16, Dock = DockStyle.Top };
        m_headerCaption = new Label { Text = HeaderCaption, Font = ButtonFont, ForeColor = ButtonForeColor, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        m_header.Controls.Add(m_headerCaption);
        if (CloseButton)
        {
            Button close = new Button { Text = "X", Font = ButtonFont, Dock = DockStyle.Right, Width = m_header.Height };
            // Only hides the whole control; the buttons stay and appear again when it is shown.
            close.Click += (s, e) => Visible = false;
            m_header.Controls.Add(close);
        }
        Controls.Add(m_header);
    }

    /// <summary>
    /// Empty text gives the fallback, and so does any parse exception. For example, "#FF0000" gives
    /// red, while an unparseable value gives the fallback instead of an error.
    /// </summary>
    private static Color HtmlColor(string html, Color fallback)
    {
        try
        {
            return string.IsNullOrEmpty(html) ? fallback : ColorTranslator.FromHtml(html);
        }
        catch (Exception)
        {
            return fallback;
        }
    }

    #endregion

    #region Layout

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        ArrangeButtons();
    }

    /// <summary>
    /// Worked example: ClientSize 430x330, Gap 10, 4 columns, 3 rows, no header. cellWidth is
    /// (430-50)/4 = 95 and cellHeight is (330-40)/3 = 96. With Page 1, first is 12, so Position 17
    /// becomes cell 5 (column 1, row 1) at x 115, y 116. A button with Columns 2 is 2*105-10 = 200
    /// wide, covering both cells and the gap between them.
    /// </summary>
    private void ArrangeButtons()
    {
        if (m_buttons.Count == 0)
        {
            return;
        }
        int columns = Math.Max(1, (int)Columns);
        int rows = Math.Max(1, (int)Rows);
        int top = m_header != null ? m_header.Height : 0;
        int cellWidth = Math.Max(1, (ClientSize.Width - Gap * (columns + 1)) / columns);
        int cellHeight = Math.Max(1, (ClientSize.Height - top - Gap * (rows + 1)) / rows);
        int first = Page * columns * rows;
        foreach (ButtonEntry entry in m_buttons)
        {
            int cell = entry.Button.Position - first;
            // Positions before the page are hidden. Positions past one page stay shown on rows
            // further down. Hidden buttons leave their cell empty; the other buttons do not move
            // up.
            bool shown = cell >= 0 && !entry.Hidden;
            entry.Label.Visible = shown;
            if (entry.Image != null)
            {
                entry.Image.Visible = shown;
            }
            if (!shown)
            {
                continue;
            }
            // AutoScrollPosition is zero or negative while scrolled, so adding it moves the
            // buttons along with the scroll.
            int x = Gap + (cell % columns) * (cellWidth + Gap) + AutoScrollPosition.X;
            int y = top + Gap + (cell / columns) * (cellHeight + Gap) + AutoScrollPosition.Y;
            int width = Math.Max(1, entry.Button.Columns) * (cellWidth + Gap) - Gap;
            int height = Math.Max(1, entry.Button.Rows) * (cellHeight + Gap) - Gap;
            if (entry.Image != null)
            {
                // With RelativeImageHeigt 80 and height 200, the image gets 160 pixels and the
                // label 40. The label keeps at least 1 pixel even at 100 percent.
                int imageHeight = height * RelativeImageHeigt / 100;
                entry.Image.Bounds = new Rectangle(x, y, width, imageHeight);
                entry.Label.Bounds = new Rectangle(x, y + imageHeight, width, Math.Max(1, height - imageHeight));
            }
            else
            {
                entry.Label.Bounds = new Rectangle(x, y, width, height);
            }
            PlaceCounter(entry);
        }
    }

    /// <summary>
    /// The counter stays invisible while the count is 0. Otherwise it sits right-aligned, 2 pixels
    /// inside the label's top right corner.
    /// </summary>
    private void PlaceCounter(ButtonEntry entry)
    {
        if (entry.Counter != null)
        {
            entry.Counter.Text = entry.Count.ToString();
            entry.Counter.Visible = entry.Count > 0;
            entry.Counter.Location = new Point(Math.Max(0, entry.Label.Width - entry.Counter.PreferredWidth - 2), 2);
        }
    }

    private void Label_Paint(object sender, PaintEventArgs e)
    {
        if (Triangle > 0)
        {
            Label label = (Label)sender;
            using (SolidBrush brush = new SolidBrush(ForeColorSub))
            {
                // The three corners are a point Triangle pixels above the bottom right, the bottom
                // right corner itself, and a point Triangle pixels to its left.
                e.Graphics.FillPolygon(brush, new[] { new Point(label.Width, label.Height - Triangle), new Point(label.Width, label.Height), new Point(label.Width - Triangle, label.Height) });
            }
        }
    }

    #endregion

    #region Mouse

    /// <summary>
    /// The same handlers go on the label, the image and the counter, so touching any part acts on
    /// the whole button. On leaving, the button's LeaveColor is used if it parses, else
    /// MouseLeaveColor.
    /// </summary>
    private void AttachMouse(Control control, ButtonEntry entry)
    {
        control.Click += (s, e) => OnButtonClicked(entry);
        control.MouseDown += (s, e) => SetColor(entry, MouseDownColor);
        control.MouseUp += (s, e) => SetColor(entry, MouseUpColor);
        control.MouseLeave += (s, e) => SetColor(entry, HtmlColor(entry.Button.LeaveColor, MouseLeaveColor));
    }

    private void SetColor(ButtonEntry entry, Color color)
    {
        if (MouseEvents)
        {
            // Only the label changes colour; the picture keeps its background.
            entry.Label.BackColor = color;
        }
    }

    /// <summary>
    /// The counter and border are updated before Clicked is raised, so handlers already see the new
    /// state.
    /// </summary>
    private void OnButtonClicked(ButtonEntry entry)
    {
        if (TouchCounter)
        {
            entry.Count++;
            PlaceCounter(entry);
        }
        if (BorderAfterClicked)
        {
            // A label that is already disposed is skipped, so a button from an earlier rebuild is
            // never touched.
            if (m_lastClicked != null && !m_lastClicked.Label.IsDisposed)
            {
                m_lastClicked.Label.BorderStyle = m_lastClicked.Button.IsActive ? BorderStyle.Fixed3D : BorderStyle.None;
            }
            entry.Label.BorderStyle = BorderStyle.FixedSingle;
            m_lastClicked = entry;
        }
        Clicked?.Invoke(this, new ClickedEventArgs(entry.Button.ID, entry.Button.Tag));
    }

    #endregion

    #region Buttons by ID

    private ButtonEntry Find(int id)
    {
        // Returns null for an unknown ID, so every by-ID method below does nothing in that case.
        return m_buttons.Find(b => b.Button.ID == id);
    }

    public void ButtonText(int id, string text)
    {
        ButtonEntry entry = Find(id);
        if (entry != null)
        {
            entry.Button.Description = text;
            entry.Label.Text = text;
        }
    }

    public void ButtonVisible(int id, bool blnVisible)
    {
        ButtonEntry entry = Find(id);
        if (entry != null)
        {
            // Takes effect at once through ArrangeButtons.
            entry.Hidden = !blnVisible;
            ArrangeButtons();
        }
    }

    /// <summary>Sets the button's colour (HTML notation), also the colour it takes back on leaving.</summary>
    public void ButtonBackColor(int id, string htmlColor)
    {
        ButtonEntry entry = Find(id);
        if (entry != null)
        {
            entry.Button.BackColor = htmlColor;
            // LeaveColor is set too, so that on MouseLeave the button goes back to the new colour
            // and not the old one.
            entry.Button.LeaveColor = htmlColor;
            entry.Label.BackColor = HtmlColor(htmlColor, BackColor);
        }
    }

    public Label GetLabel(int id)
    {
        // Returns null for an unknown ID, and GetImage also when the button has no image.
        return Find(id)?.Label;
    }

    public PictureBox GetImage(int id)
    {
        return Find(id)?.Image;
    }

    #endregion

    #region Touch counter

    /// <summary>Shows count on every button with this ID; may be called from any thread.</summary>
    public void SetTouchCount(int id, int count)
    {
        OnUiThread(() =>
        {
            foreach (ButtonEntry entry in m_buttons.FindAll(b => b.Button.ID == id))
            {
                entry.Count = count;
                PlaceCounter(entry);
            }
        });
    }

    public void SetCounterLabelToZero()
    {
        OnUiThread(() =>
        {
            foreach (ButtonEntry entry in m_buttons)
            {
                entry.Count = 0;
                PlaceCounter(entry);
            }
        });
    }

    public Task ClearCounter()
    {
        // The pool thread then waits in Invoke until the UI thread has reset the counters, so the
        // task completes only after that. A caller blocking the UI thread on this task would stall
        // that wait.
        return Task.Run(() => SetCounterLabelToZero());
    }

    /// <summary>
    /// Invoke runs the action synchronously on the UI thread; when already on that thread, the
    /// action runs directly.
    /// </summary>
    private void OnUiThread(Action action)
    {
        if (InvokeRequired)
        {
            Invoke(action);
        }
        else
        {
            action();
        }
    }

    #endregion
}
