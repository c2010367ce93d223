/*
 * Reads a card number from the first line of a text file that another process writes, and accepts
 * it only while the file was changed within the last TimeOut seconds. Each write of the file is
 * read once: m_lastread records when the file was read, and a later call rereads it only if the
 * file's write time is newer. StartString and LengthString cut the line down before CardNumber
 * returns it.
 */
using System;
using System.IO;

namespace cardsandkeys
{
    class file
    {
        private string m_filename = "";
        private DateTime m_lastread = DateTime.MinValue;
        private string m_cardnumber = "";
        private short m_start = 0;
        private short m_length = 0;
        private int m_timeout = 10;

        public string FileName
        {
            get { return m_filename; }
            set { m_filename = value; }    
        }
        public short StartString
        {
            get { return m_start; }
            set { m_start = value; }    
        }
        public short LengthString
        {
            get { return m_length; }
            set { m_length = value; }    
        }

        public int TimeOut
        {
            get { return m_timeout; }
            set { m_timeout = value; }    
        }

        public void Read()
        {
            try
            {
                if (File.Exists(m_filename))
                {
                    DateTime myDate = File.GetLastWriteTime(m_filename);
                    // A file older than TimeOut seconds clears the number. A fresh file that was
                    // already read keeps the previous number.
                    if (myDate.AddSeconds(m_timeout) < System.DateTime.Now)
                        m_cardnumber = "";
                    else
                        if (m_lastread < myDate)
                        {
                            // FileShare.ReadWrite lets the writing process keep the file open
                            // during the read.
                            FileStream fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read,FileShare.ReadWrite);
                            StreamReader reader = new StreamReader(fs);
                            m_cardnumber = reader.ReadLine();
                            // With LengthString 0 the whole line is kept. For "ABCDEFGHIJ", start
                            // 2 and length 4 give "CDEF". Start 8 with length 4 runs past the end,
                            // so the last four characters, "GHIJ", are taken instead.
                            if (m_length > 0)
                                if (m_cardnumber.Length > m_length)
                                {
                                    if (m_start + m_length > m_cardnumber.Length)
                                        m_cardnumber = m_cardnumber.Substring(m_cardnumber.Length - m_length);
                                    else if (m_start + m_length <= m_cardnumber.Length)
                                        m_cardnumber = m_cardnumber.Substring(m_start, m_length);
                                }
                            reader.Close();
                            fs.Close();
                            m_lastread = DateTime.Now;
                        }
                }
                else
                    m_cardnumber = "";
                }
            catch
            {
            }
        }
        public string CardNumber
        {
            get { return m_cardnumber; }
        }
    }
}
