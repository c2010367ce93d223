/*
 * Reads a card number through the native IFReader.dll. Each read first selects the COM port with
 * setPort, then calls getMC with mode 1 and stores the returned value as both CardId and IDNR. A
 * nonzero return from getMC counts as no card, and both values drop to 0, so callers can treat 0
 * as "nothing read".
 */
using System.Runtime.InteropServices;

namespace cardsandkeys
{
	/// <summary>
	/// IF_Reader. ID-Nummer lesen.
	/// </summary>
	public class IFReader
	{
		#region IFReader.dll
		//--	short	getDllVersion( char *szVersion, short &nVersion );
		[DllImport("IFReader.dll")]
		public static extern int getDllVersion(string szVersion, ref int val);

		//--	short	getUniqueNumber( INT64 *unqNumber );
		[DllImport("IFReader.dll")]
		public static extern int getUniqueNumber(double mode, ref int val);

		//--	short	hooter_if(long duration, short interval);
		[DllImport("IFReader.dll")]
		public static extern short hooter_if(int duration, int interval);

		//--	short setPort( short port );
		[DllImport("IFReader.dll")]
		public static extern short setPort(int Port);

		//--	short getKC( INT64 mode, long *m_Kc );
		[DllImport("IFReader.dll")]
		public static extern short getKC(double mode, ref int val);

		//--	short getMC( INT64 mode, long *m_Mc );
		[DllImport("IFReader.dll")]
		public static extern short getMC(long mode, ref int val);

		#endregion

		#region Override IFReader
		/// <summary>
		/// Passed to setPort before every device call, so a change takes effect on the next read or
		/// beep.
		/// </summary>
		private short m_comport;
		private int m_idnr;
		private int m_cardid;
		private double m_uniquenumber;
		private string m_version = "";
		#endregion


		/// <summary>
		/// Konstruktor.
		/// </summary>
		public IFReader()
		{
		}
		
		/// <summary>
		/// KartenID lesen.
		/// </summary>
		public void ReadCard()
		{
			int val = 0;
			setPort(m_comport);

			if (getMC(1, ref val) == 0)
			{
				m_cardid = val;
				m_idnr = m_cardid;
			}
			else
			{
				m_cardid = 0;
				m_idnr = 0;
			}			
		}

		public short ComPort
		{
			set
			{
				m_comport = value;
			}
			get
			{
				return (m_comport);
			}
		}

		public int IDNR
		{
			get
			{
				return (m_idnr);
			}
		}

		public int CardId
		{
			get
			{
				return (m_cardid);
			}
		} 
		
		/// <summary>
		/// Does the same read as ReadCard but also returns the number as text, or an empty string
		/// when getMC reports failure.
		/// </summary>
		public string ReadCardID()
		{
			int val = 0;
			setPort(m_comport);
			if (getMC(1, ref val) == 0)
			{
				m_cardid = val;
				m_idnr = m_cardid;
				return (m_cardid.ToString());
			}
			else
			{
				m_cardid = 0;
				m_idnr = 0;
				return ("");
			}			
		}
		
		public double UniqueNumber
		{
			get
			{
				return (m_uniquenumber);
			}
		} 
		
		public string DllVersion
		{
			get
			{
				return (m_version);
			}
		} 
		
		/// <summary>
		/// Sets the port first, as the reads do, before sounding the reader's hooter.
		/// </summary>
		public void beep()
		{
			setPort(m_comport);
			hooter_if(10, 2);
		}
		
	}
}
