/*
 * Wraps the native KT2 terminal library for a stored-value card on a serial port. Every public
 * operation opens the interface on ComPort and reads the card and terminal state into m_card and
 * m_terminal with kt2_status. It may then debit or revalue the card, and it closes the interface
 * again before returning or throwing. Results of the last call are kept in fields and read back
 * through the Error, Amount, AmountPayed and LogCount properties. MinAmount and MaxAmount bound
 * the balance that a write may leave on the card.
 */
using System;
using System.Runtime.InteropServices;

namespace cardsandkeys
{
	class KT2
		{
			#region Deklarationen

			/// <summary>
			/// Sequential layout passes the fields to the native functions in declaration order,
			/// with info and rfu marshalled as inline fixed arrays of 8 and 64 elements.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
				private struct card_decl
			{ 
				public uint number;
				public uint type;
				public uint limit;
				public uint value;
				public uint transaction_counter;
				[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
				public char[] info;
				public uint expiry_date;
				[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)]
				public byte[] rfu;
			};
			
			[StructLayout(LayoutKind.Sequential)]
				private struct terminal_stats_decl 
			{ 
				int card;
				uint access_level;
				uint last_error;
			};

			/// <summary>
			/// Passed as the option argument on every kt2_open_interface call.
			/// </summary>
			private const uint UIOPTION = 1;

			short m_comport = 1; 

			int m_r;
			/// <summary>
			/// Upper bound checked by increase and setAmount; at this default only the int range
			/// limits a top-up.
			/// </summary>
			int m_maxamount = Int32.MaxValue;

			uint m_handle;
			uint m_length;
			byte m_response;
			card_decl m_card;
			terminal_stats_decl m_terminal;
			int m_cardid;
			int m_idnr;
			int m_amount;
			int m_amountpayed;
			/// <summary>
			/// Lower bound checked by decrease and setAmount; at its default of 0 no write may
			/// leave a negative balance.
			/// </summary>
			int m_minamount;
			int m_logcount;
			int m_error;
			/// <summary>
			/// Set after each debit or revalue attempt, whether or not it succeeded.
			/// </summary>
			DateTime m_lastwriteoperation = DateTime.Now;

			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_open_interface(ref uint handle, int com, uint option);

			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_close_interface(ref uint handle);

			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_status(ref uint handle, ref card_decl card, ref terminal_stats_decl terminal);
			
			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_debit(ref uint handle, ref card_decl card, uint value, ref byte response, ref uint length);

			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_update (ref uint handle, ref card_decl card, uint mode);

			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_revalue (ref uint handle, ref card_decl card, uint value, ref byte response, ref uint length);
			
			[DllImport("KT2_Interface.dll")]
				private static extern int kt2_eject(ref uint handle);
			#endregion


			#region public Properties
			public short ComPort
			{
				get
				{
					return m_comport;
				}
				set
				{
					m_comport = value;
				}
			}

			public int MaxAmount
			{
				get
				{
					return m_maxamount;
				}
				set
				{
					m_maxamount = value;
				}
			}

			public int MinAmount
			{
				get
				{
					return m_minamount;
				}
				set
				{
					m_minamount = value;
				}
			}

			public int Error
			{
				get
				{
					return m_error;
				}
			}

			public int Amount
			{
				get
				{
					return m_amount;
				}
			}

			public int AmountPayed
			{
				get
				{
					return m_amountpayed;
				}
			}

			public int LogCount
			{
				get
				{
					return m_logcount;
				}
			}
			#endregion


		    #region publiced subs
			/// <summary>
			/// Reads the card number and balance without writing. The number is returned as a
			/// string, so "0" means no card was read, and Amount then stays 0.
			/// </summary>
			public string ReadCard()
			{
				m_error = 0;
				m_amount = 0;
				m_idnr = 0;
				m_cardid = 0;
				m_amountpayed = 0;

				// Counts reads, and this counter is only ever incremented. If open or status
				// fails, the return code is kept in m_error and no card is reported.
				m_logcount = m_logcount + 1;

				m_r =  kt2_open_interface(ref m_handle, m_comport, UIOPTION);
				if (m_r == 0)
					m_r = kt2_status(ref m_handle, ref m_card, ref m_terminal);
				if (m_r != 0)
				{
					m_error = m_r;
					m_r = kt2_close_interface(ref m_handle);
					return m_idnr.ToString();
				}
				m_idnr = (int)m_card.number;
				m_cardid = m_idnr;
				m_amount = (int)m_card.value;
				m_r = kt2_close_interface(ref m_handle);
				return m_idnr.ToString();
			}

			/// <summary>
			/// Debits only when a card is present, status succeeded and the remaining balance would
			/// not fall below MinAmount. Example: balance 1000, MinAmount 0 and amount 300 give
			/// 700, which is debited and returned; amount 1200 gives -200 and throws. The interface
			/// is closed on every path before returning or throwing.
			/// </summary>
			public int decrease(int DecreaseAmount)
			{
				m_error = 0;
				m_amount = 0;
				m_idnr = 0;
				m_amountpayed = 0;

				m_r =  kt2_open_interface(ref m_handle, m_comport, UIOPTION);
				m_r = kt2_status(ref m_handle, ref m_card, ref m_terminal);
				m_error = m_r;
				m_idnr = (int)m_card.number;
				m_cardid = m_idnr;
				m_amount = (int)m_card.value;

				// The conditions are joined with the non-short-circuit &, so each one is
				// evaluated; none has side effects.
				if (m_idnr != 0 & m_error == 0 & m_minamount  <=  m_amount - DecreaseAmount)
				{
					int val = m_amount - DecreaseAmount;
					// val is the expected new balance and goes into m_amount only when the
					// terminal returns 0; otherwise the debit's return code stays in Error.
					m_r = kt2_debit(ref m_handle, ref m_card, (uint)DecreaseAmount, ref m_response, ref m_length);
				 	m_lastwriteoperation = DateTime.Now;
					m_error = m_r;
					if (m_error == 0)
					{
						m_amount = val;
						m_amountpayed = DecreaseAmount;
						m_r = kt2_close_interface(ref m_handle);
						return m_amount;
					}
					else
					{
						m_r = kt2_close_interface(ref m_handle);
						throw new InvalidOperationException("Betrag konnte nicht abgebucht werden.");
					}
				}
				else
				{
					m_r = kt2_close_interface(ref m_handle);
					throw new InvalidOperationException("Betrag konnte nicht abgebucht werden\nda jener zu hoch ist oder keine Karte am Leser ist.");
				}
			}

			/// <summary>
			/// Works like decrease for a top-up, bounded by MaxAmount instead of MinAmount.
			/// Example: balance 700, MaxAmount 1000 and amount 200 give 900 and succeed; amount 400
			/// gives 1100 and throws. AmountPayed stays 0 here, since only decrease sets it.
			/// </summary>
			public int increase(int IncreaseAmount)
			{
				m_error = 0;
				m_amount = 0;
				m_idnr = 0;
				m_amountpayed = 0;

				m_r =  kt2_open_interface(ref m_handle, m_comport, UIOPTION);
				m_r = kt2_status(ref m_handle, ref m_card, ref m_terminal);
				m_error = m_r;
				m_idnr = (int)m_card.number;
				m_cardid = m_idnr;
				m_amount = (int)m_card.value;

				if (m_idnr != 0 & m_error == 0 & m_maxamount  >=  m_amount + IncreaseAmount)
				{
					int val = m_amount + IncreaseAmount;
					m_r = kt2_revalue(ref m_handle, ref m_card, (uint)IncreaseAmount, ref m_response, ref m_length);
					m_lastwriteoperation = DateTime.Now;
					m_error = m_r;
					if (m_error == 0)
					{
						m_amount = val;
						m_r = kt2_close_interface(ref m_handle);
						return m_amount;
					}
					else
					{
						m_r = kt2_close_interface(ref m_handle);
						throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden.");
					}
				}
				else
				{
					m_r = kt2_close_interface(ref m_handle);
					throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden,\nda jener zu hoch ist oder keine Karte am Leser ist.");
				}
			}

			/// <summary>
			/// Sets the balance to an absolute value within MinAmount..MaxAmount by writing only
			/// the difference from the current balance.
			/// </summary>
			public void setAmount(int Amount)
			{
				m_error = 0;
				m_amount = 0;
				m_idnr = 0;
				m_amountpayed = 0;

				m_r =  kt2_open_interface(ref m_handle, m_comport, UIOPTION);
				m_r = kt2_status(ref m_handle, ref m_card, ref m_terminal);
				m_error = m_r;
				m_idnr = (int)m_card.number;
				m_cardid = m_idnr;
				m_amount = (int)m_card.value;

				if (m_idnr != 0 & m_error == 0 & m_maxamount  >=  Amount & m_minamount  <=  Amount)
				{
					// The direction comes from the current balance: with balance 500, target 800
					// revalues by 300 and target 200 debits 300; an equal target revalues by 0.
					m_r = Amount >= m_amount
						? kt2_revalue(ref m_handle, ref m_card, (uint)(Amount - m_amount), ref m_response, ref m_length)
						: kt2_debit(ref m_handle, ref m_card, (uint)(m_amount - Amount), ref m_response, ref m_length);
					m_lastwriteoperation = DateTime.Now;
					// Success is judged by the response byte the native call filled in, not by its
					// return code in m_r.
					m_error = m_response;
					if (m_error == 0)
					{
						m_amount = Amount;
						m_r = kt2_close_interface(ref m_handle);
						return;
					}
					else
					{
						m_r = kt2_close_interface(ref m_handle);
						throw new InvalidOperationException("Betrag konnte nicht gebucht werden.");
					}
				}
				else
				{
					m_r = kt2_close_interface(ref m_handle);
					throw new InvalidOperationException("Betrag konnte nicht gebucht werden, da jener zu hoch ist.");
				}
			}
		
			#endregion

		}
}
