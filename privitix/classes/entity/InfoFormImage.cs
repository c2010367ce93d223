/*
 * Holds an image file path, loads the image on first access and reuses it after that.
 */
using System;
using System.Drawing;

namespace privitix.classes.entity
{
    class InfoFormImage
    {
        private Image _backgroundImage;

        public string Path { get; set; }
        public Image BackgroundImage {
            get
            {
                if(_backgroundImage == null) 
                {
                    // Copying the image into a new Bitmap lets the loaded file image be disposed,
                    // so the file is not held locked.
                    using (Image img = Image.FromFile(Path))
                    {
                        _backgroundImage = new Bitmap(img);
                    }
                }

                return _backgroundImage;
           }
        }

        public InfoFormImage(String FilePath)
        {
            Path = FilePath;
        }
    }

}
