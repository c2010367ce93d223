/*
 * Read-only event data carrying a clicked item's integer ID and a tag string, both fixed by the
 * constructor.
 */
using System;

namespace touchme
{
    public class ClickedEventArgs : EventArgs
    {
        private int m_idclicked;
        public int IDClicked { get { return m_idclicked; } }
        public string CurrentTag { get { return m_currenttag; } }
        /// <summary>
        /// The constructor always overwrites this default, so passing a null tag leaves CurrentTag
        /// null.
        /// </summary>
        private string m_currenttag = "";
        public ClickedEventArgs(int clicked, string tag)
        {
            m_idclicked = clicked;
            m_currenttag = tag;
        }
    }
}
