/*
 * Groups a list of TouchButton settings with layout values for the whole set; Buttons starts as an
 * empty list, so adding works at once.
 */
using System.Collections.Generic;

namespace touchme;

public class TouchButtonContainer
{
    public string Id { get; set; }
    public string BackColor { get; set; }
    public int Columns { get; set; }
    public int Rows { get; set; }
    public int Gap { get; set; }
    public int Triangle { get; set; }
    public bool MouseEvents { get; set; }
    public string ImageFolder { get; set; }
    public string OnClick { get; set; }
    public List<TouchButton> Buttons { get; set; } = new List<TouchButton> { };
}
