/*
 * Wraps a two-line, 20-character customer display: the constructor configures it from
 * GlobalVars.Setting, and DisplayLine converts text and sends it. The Info and Update methods hand
 * work to GlobalVars on background tasks, and only when UseInfoForm is set.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Threading.Tasks;
using privitix.classes.entity;
using epsondisplay;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Net.Http;
using System.Net.Http.Headers;

namespace privitix.classes
{
	public class Display
	{		
		private ucepsondisplay m_epsondisplay;
		private DateTime m_lastdisplay = DateTime.MinValue;


        public Display()
		{
			InitializeComponent();		
		}

        /// <summary>
        /// Any exception during setup is swallowed, so the display may be null or only partly
        /// configured; the failures that follow in DisplayLine are logged instead of thrown.
        /// </summary>
        void InitializeComponent()
        {
			
            try
            {
                m_epsondisplay = new ucepsondisplay();
                m_epsondisplay.LineChars = 20;
                m_epsondisplay.Lines= 2;
                m_epsondisplay.PadRight = ' ';

				m_epsondisplay.ComPort = (short)GlobalVars.Setting.DisplayPort;
				m_epsondisplay.Setting = GlobalVars.Setting.DisplaySetting;
				m_epsondisplay.WaitMS = GlobalVars.Setting.DisplayWait;

			}
			catch 
			{				
			}

        }

		public ucepsondisplay EpsonDisplay
		{
			get { return m_epsondisplay; }
		}


        public void DisplayLine(string Line)
        {
			try 
			{
				Line = ConvertString(Line);

				// When TransmitCount is even and a previous line exists, that line is sent again
				// first, so the new text goes out right after it.
				if ((m_epsondisplay.TransmitCount % 2 == 0) && (m_epsondisplay.LastLine.Length > 0))
				{
					m_epsondisplay.TransmitLine(m_epsondisplay.LastLine);
				}

				m_epsondisplay.TransmitLine(Line);

				m_lastdisplay = DateTime.Now;

			}
			catch(Exception er) 
			{
                Log.LogError(er, "epsondisplay");				
			}
		}

        [Obsolete]
        public void InfoLine(string Info, decimal? amount = null, bool bold = false)
		{
			if (GlobalVars.Setting.UseInfoForm)
			{				
				Task.Run(() =>
                {
                    GlobalVars.AddInfoLine(Info, amount);
                });				
			}
		}

		public void InfoScaling(ScalingItem scalingItem)
		{
			if (GlobalVars.Setting.UseInfoForm)
			{
				Task.Run(() =>
                {
                    return GlobalVars.AddScalingInfo(scalingItem);
                });
			}
		}



		public void UpdateSaleInfo()
		{
			if (GlobalVars.Setting.UseInfoForm)
			{
                Task.Run(() =>
                {
                    return GlobalVars.UpdateSaleInfoAsync();
                });
			}
		}

		/// <summary>
		/// Only the lowercase umlauts and ß are replaced, e.g. "Müsli" becomes "Muesli"; uppercase
		/// forms pass through unchanged.
		/// </summary>
		private string ConvertString(string strTC)
        {
			return strTC.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("ß", "ss");
        }
	}

}
