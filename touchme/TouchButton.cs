/*
 * Holds the settings of one button as plain properties: colors kept as hex text, an image file
 * name and its size mode, a span in columns and rows, identifying text and numbers, a position, a
 * group and an active flag. Only CurrentColor has logic, falling back to BackColor on its first
 * read while unset. Nothing here draws the button or checks any value.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace touchme;

public class TouchButton
{
    /// <summary>
    /// Ids of the buttons that the screens show or hide by function (the bill button is 1002).
    /// </summary>
    public static class ImportantFunctions
    {
        public const int RECEIPT = 1002;
    }
    /// <summary>
    /// Back and leave colors start as the same hex text, so they differ only once one of them is
    /// set.
    /// </summary>
    private string _backColor = "#E5E5E5";
    /// <summary>
    /// Starts empty rather than null, so ImageFileName reads as an empty string until something is
    /// assigned.
    /// </summary>
    private string _imagePath = "";
    private PictureBoxSizeMode _imageSizeMode = PictureBoxSizeMode.StretchImage;
    private string _leaveColor = "#E5E5E5";
    private int _id;
    private string _key;
    private string _tag;
    private string _description;
    private int _position;
    private string _currentColor;
    /// <summary>
    /// Returns the stored color once one exists. If nothing is stored on a read, it copies
    /// BackColor in and keeps it, so a later change to BackColor no longer moves this value.
    /// Setting null makes the next read copy BackColor again.
    /// </summary>
    public string CurrentColor
    {
        get
        {
            if (_currentColor == null)
            {
                _currentColor = this._backColor;
            }
            return _currentColor;
        }
        set
        {
            this._currentColor = value;
        }
    }
    public string ImageFileName
    {
        get
        {
            return _imagePath;
        }
        set
        {
            _imagePath = value;
        }
    }
    public PictureBoxSizeMode ImageSizeMode
    {
        get
        {
            return _imageSizeMode;
        }
        set
        {
            _imageSizeMode = value;
        }
    }
    public string BackColor
    {
        get
        {
            return _backColor;
        }
        set
        {
            _backColor = value;
        }
    }
    public string LeaveColor
    {
        get
        {
            return _leaveColor;
        }
        set
        {
            _leaveColor = value;
        }
    }
    public string Tag
    {
        get
        {
            return _tag;
        }
        set
        {
            _tag = value;
        }
    }

    /// <summary>
    /// The span defaults to one column and one row. The setters accept any value, including zero or
    /// negative ones.
    /// </summary>
    private int _columns = 1;
    public int Columns
    {
        get
        {
            return _columns;
        }
        set
        {
            _columns = value;
        }
    }

    private int _rows = 1;
    public int Rows
    {
        get
        {
            return _rows;
        }
        set
        {
            _rows = value;
        }
    }

    public string Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
        }
    }

    
    public int ID
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public string Description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }

    public string Icon { get; set; }
    public int Group { get; set; }

    public int Position
    {
        get
        {
            return _position;
        }
        set
        {
            _position = value;
        }
    }

    private bool _isActive;
    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
        }
    }
}
