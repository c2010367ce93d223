/*
 * Talks to the FON web services. It logs in, sends one record per call, logs out and turns the
 * returned code into an entry of a fixed error table. The calls register a cash register or
 * signature card, report a card outage or restart, check a receipt, or query a card or register
 * state. Each request method takes the same path: Login, raise the record counter _satzNr, wrap
 * the record in a request with the session id and transmission mode, call rkdbService, Logout,
 * then match the reply and look up its code with ErrorFromCode. Init copies the credentials from
 * GlobalVars settings and must run before the first request. The zero-bill checks read the last
 * stored zero receipt from the local database, pass its signature to RKSVCheck, save the outcome
 * and send an event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using privitix.FON.sessionService;
using privitix.FON.rksv;
using System.Reflection.Emit;
using System.Net.Http;
using System.Threading;

namespace privitix.classes
{
	/// <summary>
	/// Every request overwrites _sessionId, _satzNr, _rkdbRequest and _rkdbResponse on the
	/// instance, so calls on one object must not overlap, and ErgebnisStatus and RkdbResponse
	/// always describe the most recent call.
	/// </summary>
	class FON
	{
		// - Success of FON request
		public const Int32 FON_SUCCESS_CATEGORY = 100;
		// - Error of FON request
		public const Int32 FON_ERROR_CATEGORY = 101;
		// - Timeout Value for FON Request
		public const Int32 FON_TIME_OUT = 30000;

		/// <summary>
		/// Zustand der Signatureinheit als Bits, wie Billing.ZeroBillRequired ihn hält (niedriges
		/// Byte des fiskaltrust-Belegstatus); Ok ist kein Bit gesetzt.
		/// </summary>
		public enum FONStatus : long
		{
			/// <summary>
			/// Each member reuses a value from FiskalTrust.State or ReceiptStates, so a status long
			/// built from those types can be cast to FONStatus and tested member by member with a
			/// bitwise AND.
			/// </summary>
			Ok = FiskalTrust.State.OK,
			Ausfall = FiskalTrust.State.OutOfOrder,
			TemporaererAusfall = FiskalTrust.State.TemporaryError,
			NacherfassungAktiv = FiskalTrust.State.SubsequentEntryActive,
			Monatsbericht = FiskalTrust.State.MonthlyReport,
			Jahresbericht = FiskalTrust.State.YearlyReport,
			Nullbeleg = ReceiptStates.Null
		}

		// - Return Code FON request
		private Int32 _resultCode;
		// - ResultMessage from FON request
		private String _resultMessage;
		// - Session ID from FON
		private String _sessionId;

		#region "Class Methods"

		// - START: Constructor
		public FON()
		{
			// Field initializers have already created _sessionService when this body runs. The
			// timeout covers only the login and logout calls, because each request method creates
			// its own rkdbService and sets no timeout on it.
			this._sessionService.Timeout = FON_TIME_OUT;
		}
		// - END: Constructor

		#endregion

		#region "Properties"

		// - START: Participant indentifaction
		public String TeilnehmerId
		{
			get { return _teilenehmerId; }
			set { _teilenehmerId = value; }
		}
		// - END: Participant indentifaction

		// - START: User indentifaction
		public String UserId
		{
			get { return _userId; }
			set { _userId = value; }
		}
		// - END: User indentifaction

		// - START: Vatid indentifaction
		public String VatId
		{
			get { return _vatid; }
			set { _vatid = value; }
		}
		// - END: Vatid indentifaction

		// - START: Login PIN
		// WriteOnly to not be able to read PIN from outside of this class
		public String Pin
		{
			// Init also overwrites _pin from the settings, so a PIN set here is replaced if Init
			// is called afterwards.
			set { _pin = value; }
		}
		// - END: Login PIN

		// - START: Response to rkdb request
		public privitix.FON.rksv.rkdbResponse RkdbResponse
		{
			// Holds the same last response that ErgebnisStatus reads; it stays null until a
			// request method has received a reply.
			get { return _rkdbResponse; }
		}
		// - END: Response to rkdb request

		// - START: test pos
		public bool TestMode
		{
			// Returns true only for T; O, and the zero value that _pt starts with, both read as
			// false.
			get { return _pt == privitix.FON.rksv.art_uebermittlung.T ? true : false; }
			// The setter only ever stores T or O, and every request built afterwards copies that
			// value into art_uebermittlung.
			set { _pt = value ? privitix.FON.rksv.art_uebermittlung.T : privitix.FON.rksv.art_uebermittlung.O; }
		}
		// - END: test pos
 
		#endregion

		#region "Class Fields"

		// - Community/Group Id
		private String _teilenehmerId = "";
		private String _userId = "";
		private String _pin = "";
		private String _vatid = "";
		// - Collection of request objects
		private privitix.FON.sessionService.sessionService _sessionService = new privitix.FON.sessionService.sessionService();
		/// <summary>
		/// Each request method replaces this with a fresh request object before calling the
		/// service, so this initial instance is never sent.
		/// </summary>
		private privitix.FON.rksv.rkdbRequest _rkdbRequest = new privitix.FON.rksv.rkdbRequest();
		private privitix.FON.rksv.rkdbResponse _rkdbResponse = null;
		/// <summary>
		/// Holds the enum's zero value until Init or TestMode assigns T or O.
		/// </summary>
		private privitix.FON.rksv.art_uebermittlung _pt = 0;
	 
		#endregion

		#region "Login / Logout"

		// - Format
		private Int32 _satzNr = 0;

		// - START: Initialize FONSdk
		public void Init()
		{
			// Login sends whatever these fields hold, so without Init it sends empty strings,
			// unless the properties were set by hand.
			_teilenehmerId = GlobalVars.Setting.FONTId;
			_userId = GlobalVars.Setting.FONUserId;
			_pin = GlobalVars.Setting.FONPassword;
			_vatid = GlobalVars.Setting.FONVatUid;
			// Goes through TestMode so the bool setting becomes T or O.
			this.TestMode = GlobalVars.Setting.FONTest;
		}
		// - END: Initialize FONSdk
		// - START: Login to FON
		public void Login()
		{	
			// Login never throws. Every failure leaves _sessionId null, LoggedIn then reports
			// false, and callers branch on that.
			try
			{
				// The out parameters keep the last result code and message in the fields, next to
				// the returned session id.
				_sessionId = _sessionService.login(_teilenehmerId, _userId, _pin, _vatid ,out _resultCode, out _resultMessage);
				// A nonzero result code counts as failure even if an id came back, so the id is
				// dropped.
				if (_resultCode != 0)
				{
					_sessionId = null;
				}
					
			}
			catch (Exception ex)
			{
				// The exception is logged and not rethrown; the caller only sees LoggedIn false.
				Log.LogError(ex, "FON.Login", true);
				_sessionId = null;
			}
		}
		// - END: Login to FON	 

		// - START: Logout from FON
		public void Logout()
		{
			try
			{
				// Without a session this does nothing, so calling Logout twice is harmless.
				if (_sessionId != null)
				{
					// The logout message is stored but not checked; the id is cleared afterwards
					// either way.
					_sessionService.logout(_teilenehmerId, _userId, _sessionId, out _resultMessage);
					_sessionId = null;
				}
			}
			catch (Exception ex)
			{
				// Clearing the id here too keeps LoggedIn false after any logout attempt, failed
				// or not.
				Log.LogError(ex, "FON.Logout", true);
				_sessionId = null;
			}
		}
		// - END: Logout from FON
		#endregion

		#region "Fiscal Methods"

		// - START: Register and activate a signature unit
		public FONError RegisterSignatureCard(String CertSerial)
		{
			// Returns the FONError for the first message code of the first result. Example: if
			// Login fails, the if is skipped and -998 is returned. If the reply carries satznr "4"
			// while _satzNr is 5, the match fails and -998 is returned as well. A service
			// exception, a null response or an empty rkdbMessage array ends in the catch with
			// -999.
			try
			{
				Login();
				// Every request method checks LoggedIn right after Login, so a failed login skips
				// the request and returns -998.
				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					// _satzNr counts up per instance from 0, so the first request of a new FON
					// object carries record number "1". The serial is sent as given and flagged as
					// hex, with vda_id fixed to AT1.
					registrierung_se DataContainer = new registrierung_se()
					{
						satznr = _satzNr.ToString(),
						art_se = art_se.SIGNATURKARTE,
                        vda_id = "AT1",
						Item = new zertifikatsseriennummer { Value = CertSerial, hex = true, hexSpecified = true }
					};
					// Each record goes into an rkdb packet numbered "1" and stamped with local
					// time; fastnr is left null.
					rkdb Packet = new rkdb() { paket_nr = "1", ts_erstellung = DateTime.Now, fastnr = null, Items = new Object[] { DataContainer } };
					// The session id from Login, the user and participant ids and the current
					// transmission mode go into every request.
					_rkdbRequest = new rkdbRequest()
					{
						erzwinge_asynchron = false,
						benid = _userId,
						tid = _teilenehmerId,
						id = _sessionId,
						art_uebermittlung = this._pt,
						Item = Packet
					};

					rkdbService _service = new rkdbService();
					
					// This is a synchronous call; if it throws, the Logout below is skipped and
					// the catch returns -999.
					_rkdbResponse = _service.rkdb(_rkdbRequest);

					// Logout runs before the response is read, so the session is closed on both
					// the matching and the mismatching path.
					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length > 0)
					{
						// Only the first result is checked, and only when its satznr equals the
						// number just sent; any other reply falls through to -998.
						if (_rkdbResponse.result[0].satznr == _satzNr.ToString())
						{
							// rc is looked up as a string; "0" is the success entry, and an
							// unknown code becomes the -999 entry.
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}
				
				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				// The exception is logged under this label and reaches the caller only as the -999
				// entry.
				Log.LogError(ex, "FON.RegisterSignatureCard", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: Register and activate a signature unit

		// - START: Register a Registrierkasse
		public FONError RegisterPos(String Customer, String IdentificationNumber, String AES256, String Note)
		{
			try
			{
				// Follows RegisterSignatureCard step by step, including the -998 and -999
				// fallbacks; only the record differs.
				Login();
				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					// The AES256 string goes out unchanged as benutzerschluessel, next to customer
					// info, register id and note.
					registrierung_kasse DataContainer = new registrierung_kasse()
					{
						satznr = _satzNr.ToString(),
						kundeninfo = Customer,
						kassenidentifikationsnummer = IdentificationNumber,
						benutzerschluessel = AES256,
						anmerkung = Note
					};
					rkdb Packet = new rkdb() { paket_nr = "1", ts_erstellung = DateTime.Now, fastnr = null, Items = new Object[] { DataContainer } };
					_rkdbRequest = new rkdbRequest()
					{
						erzwinge_asynchron = false,
						benid = _userId,
						tid = _teilenehmerId,
						id = _sessionId,
						art_uebermittlung = this._pt,
						Item = Packet
					};

					rkdbService _service = new rkdbService();

					_rkdbResponse = _service.rkdb(_rkdbRequest);

					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length > 0)
					{
						if (_rkdbResponse.result[0].satznr == _satzNr.ToString())
						{
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}

				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "FON.RegisterPos", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: Register a Registrierkasse
		#endregion

		#region "FailöOver"
		// - START: Failover of a signature unit
		public FONError FailureSignatureCard(String CertSerial, String CustomerInfo, Int32 Reason, DateTime FailureStart)
		{
			try
			{
				Login();
				// Replace removes every "0x" in the serial, e.g. "0x1A2B" becomes "1A2B". A null
				// CertSerial throws here and ends in the catch with -999.
				CertSerial = CertSerial.Replace("0x", "");
				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					// The outage record pairs the hex serial with an ausfall holding the reason
					// code and start time; neither value is checked before sending.
					ausfall_se DataContainer = new ausfall_se()
					{
						satznr = _satzNr.ToString(),
						kundeninfo = CustomerInfo,
						zertifikatsseriennummer = new zertifikatsseriennummer { Value = CertSerial, hex = true, hexSpecified = true },
						Item = new ausfall()
						{
							begruendung = Reason,
							beginn_ausfall = FailureStart
						}
					};
					rkdb Packet = new rkdb() { paket_nr = "1", ts_erstellung = DateTime.Now, fastnr = null, Items = new Object[] { DataContainer } };
					_rkdbRequest = new rkdbRequest()
					{
						erzwinge_asynchron = false,
						benid = _userId,
						tid = _teilenehmerId,
						id = _sessionId,
						art_uebermittlung = this._pt,
						Item = Packet
					};

					rkdbService _service = new rkdbService();
					
					_rkdbResponse = _service.rkdb(_rkdbRequest);

					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length > 0)
					{
						if (_rkdbResponse.result[0].satznr == _satzNr.ToString())
						{
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}

				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "FON.FailureStartSignatureCard", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: Failover of a signature unit

		// - START: Restart a signature unit
		public FONError ReStartSignatureCard(String CertSerial, String CustomerInfo, DateTime ReStart)
		{
			try
			{
				Login();
				// Same stripping as in FailureSignatureCard, so both calls send the serial in the
				// same form.
				CertSerial = CertSerial.Replace("0x", "");
				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					// This record carries only the end time of the outage; no reason code is part
					// of it.
					wiederinbetriebnahme_se DataContainer = new wiederinbetriebnahme_se()
					{
						satznr = _satzNr.ToString(),
						kundeninfo = CustomerInfo,
						zertifikatsseriennummer = new zertifikatsseriennummer { Value = CertSerial, hex = true, hexSpecified = true },
						ende_ausfall = ReStart
					};
					rkdb Packet = new rkdb() { paket_nr = "1", ts_erstellung = DateTime.Now, fastnr = null, Items = new Object[] { DataContainer } };
					_rkdbRequest = new rkdbRequest()
					{
						erzwinge_asynchron = false,
						benid = _userId,
						tid = _teilenehmerId,
						id = _sessionId,
						art_uebermittlung = this._pt,
						Item = Packet
					};

					rkdbService _service = new rkdbService();
					
					_rkdbResponse = _service.rkdb(_rkdbRequest);

					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length > 0)
					{
						if (_rkdbResponse.result[0].satznr == _satzNr.ToString())
						{
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}

				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "FON.ReStartSignatureCard", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: Restart a signature unit
		#endregion

		#region "Attestation Methods"

		// - START: Check sequence
		public FONError RKSVCheck(String ZeroBillCode)
		{
			// Sends the given string as beleg for a receipt check. The zero-bill methods below
			// pass the stored RKSVSignature of a zero receipt here.
			try
			{
				Login();
				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					belegpruefung DataContainer = new belegpruefung()
					{
						satznr = _satzNr.ToString(),
						beleg = ZeroBillCode
					};
					rkdb Packet = new rkdb() { paket_nr = "1", ts_erstellung = DateTime.Now, fastnr = null, Items = new Object[] { DataContainer } };
					_rkdbRequest = new rkdbRequest()
					{
						erzwinge_asynchron = false,
						benid = _userId,
						tid = _teilenehmerId,
						id = _sessionId,
						art_uebermittlung = this._pt,
						Item = Packet
					};

					rkdbService _service = new rkdbService();
					
					_rkdbResponse = _service.rkdb(_rkdbRequest);

					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length > 0)
					{
						if (_rkdbResponse.result[0].satznr == _satzNr.ToString())
						{
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}

				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "FON.RKSVCheck", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: Check sequence

		// - START: State of a signature unit
		public FONError SignatureCardState(String CertSerial)
		{
			try
			{
				Login();
				// Same "0x" stripping as the outage calls; a null serial throws and returns -999.
				CertSerial = CertSerial.Replace("0x", "");

				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					// Status queries are sent directly as the request Item, without an rkdb
					// packet. They carry paket_nr and ts_erstellung themselves, and paket_nr
					// reuses the record number.
					privitix.FON.rksv.status_see DataContainer = new privitix.FON.rksv.status_see()
					{
						satznr = _satzNr.ToString(),
						paket_nr = _satzNr.ToString(),
						ts_erstellung = DateTime.Now,
						zertifikatsseriennummer = new zertifikatsseriennummer { Value = CertSerial, hex = true, hexSpecified = true }
					};
					_rkdbRequest = new rkdbRequest()
					{
						erzwinge_asynchron = false,
						benid = _userId,
						tid = _teilenehmerId,
						id = _sessionId,
						art_uebermittlung = this._pt,
						Item = DataContainer
					};

					rkdbService _service = new rkdbService();
					
					_rkdbResponse = _service.rkdb(_rkdbRequest);

					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length != 0)
					{
						// Unlike the record calls, the reply is matched by the response's paket_nr
						// and not by result[0].satznr. With _satzNr at 7, the reply must carry
						// paket_nr "7".
						if (_rkdbResponse.paket_nr == _satzNr.ToString())
						{
							// Only the return code becomes a FONError; the queried state is read
							// afterwards through ErgebnisStatus.
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}
				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "FON.PosState", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: State of a signature unit

		// - START: State of a Registrierkasse
		public FONError PosState(String PosIdentifactionNumber)
		{

			try
			{
				Login();
				if (this.LoggedIn)
				{
					// - REQUEST
					_satzNr++;			// Format: Inkrements the Container Number to ensure the Uniqueness 
					// Same query shape as SignatureCardState, keyed by the register id, which is
					// sent unaltered.
					privitix.FON.rksv.status_kasse DataContainer = new privitix.FON.rksv.status_kasse()
						{
							satznr = _satzNr.ToString(),
							paket_nr = _satzNr.ToString(),
							ts_erstellung = DateTime.Now,
							kassenidentifikationsnummer = PosIdentifactionNumber
						};
					_rkdbRequest = new rkdbRequest()
						{
							erzwinge_asynchron = false,
							benid = _userId,
							tid = _teilenehmerId,
							id = _sessionId,
							art_uebermittlung = this._pt,
							Item = DataContainer
						};
					rkdbService _service = new rkdbService();
					
					_rkdbResponse = _service.rkdb(_rkdbRequest);

					Logout();

					// - RESPONSE
					if (_rkdbResponse.result.Length != 0)
					{
						// Matching works as in SignatureCardState, by paket_nr against the current
						// record number.
						if (_rkdbResponse.paket_nr == _satzNr.ToString())
						{
							return ErrorFromCode(_rkdbResponse.result[0].rkdbMessage[0].rc);
						}
					}
				}
				// - No Succeeded
				// rc -998: Login was not succeeded
				return ErrorFromCode("-998");
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "FON.SignatureCardState", true);
				return ErrorFromCode("-999");
			}
		}
		// - END: State of a Registrierkasse

		public abfrage_ergebnisStatus? ErgebnisStatus
		{
			get 
			{ 
				// Reads the response of this instance's last request, so it needs a request method
				// to have received a reply first; while _rkdbResponse is still null, this access
				// throws.
				if (_rkdbResponse.result.Length != 0)
				{
					if (_rkdbResponse.result[0].abfrage_ergebnis != null)
					{
						return _rkdbResponse.result[0].abfrage_ergebnis.status;
					}
				}
				// Null means there is no result, or the first result has no abfrage_ergebnis.
				return null; 
			}
		}
		#endregion

		#region "Errorhandling"

		// - START: LoggedIn
		public Boolean LoggedIn
		{
			// A session counts only when login stored a non-empty id; Login and Logout reset it to
			// null on failure.
			get { return !String.IsNullOrEmpty(_sessionId); }
		}
		// - END: LoggedIn

		#endregion

		#region "Helper"

		public List<FONError> ErrorList = new List<FONError>()
		{
			new FONError(){Code="0", Message="Aufruf ok", IsFatal=false},
			new FONError(){Code="-1", Message="Die Session ID ist ungültig oder abgelaufen.", IsFatal=true},
			new FONError(){Code="-2", Message="Der Aufruf des Webservices ist derzeit wegen Wartungsarbeiten nicht möglich.", IsFatal=true},
			new FONError(){Code="-3", Message="Es ist ein technischer Fehler aufgetreten.", IsFatal=true},
			new FONError(){Code="-4", Message="Dieser Teilnehmer ist für diese Funktion nicht berechtigt.", IsFatal=true},
			new FONError(){Code="4", Message="Mit der angegebenen Seriennummer konnte beim angegebenen Vertrauensdiensteanbieter kein Zertifikat gefunden werden.", IsFatal=true},
			new FONError(){Code="5", Message="Der Status des Zertifikates ist nicht gültig. Wenden Sie sich bitte an Ihren Vertrauensdiensteanbieter.", IsFatal=true},
			new FONError(){Code="6", Message="Die OID des Zertifikates für \"Österreichische Finanzverwaltung Registrierkasseninhaber\" ist nicht vorhanden.", IsFatal=true},
			new FONError(){Code="7", Message="Der Ordnungsbegriff im Zertifikat ist nicht dem registrierenden Unternehmen zugeordnet. Wenden Sie sich bitte an Ihren Vertrauensdiensteanbieter.", IsFatal=true},
			new FONError(){Code="8", Message="Der Wert in der OID für \"Österreichische Finanzverwaltung Registrierkasseninhaber\" ist ungültig. Bei Fragen wenden Sie sich bitte an Ihren Vertrauensdiensteanbieter.", IsFatal=true},
			new FONError(){Code="9", Message="Das Zertifikat ist fehlerhaft. Wenden Sie sich bitte an Ihren Vertrauensdiensteanbieter.", IsFatal=true},
			new FONError(){Code="13", Message="Die Registrierung einer Signaturerstellungseinheit ist nicht möglich, da weder Steuernummer, UID-Nummer noch GLN (Global Location Number) in der Finanzverwaltung vorhanden sind. Bei Fragen wenden Sie sich bitte an Ihr zuständiges Finanzamt.", IsFatal=true},
			new FONError(){Code="14", Message="Der Zugriff auf die Zertifikate Ihres Vertrauensdiensteanbieters ist aktuell nicht möglich. Versuchen Sie es bitte zu einem späteren Zeitpunkt erneut.", IsFatal=true},
			new FONError(){Code="27", Message="Der angegebene Ordnungsbegriff ist ungültig.", IsFatal=true},
			new FONError(){Code="28", Message="Der angegebene Ordnungsbegriff ist nicht dem registrierenden Unternehmen zugeordnet.", IsFatal=true},
			new FONError(){Code="29", Message="Der öffentliche Schlüssel ist ungültig.", IsFatal=true},
			new FONError(){Code="30", Message="Der öffentliche Schlüssel entspricht nicht dem veröffentlichten Format.", IsFatal=true},
			new FONError(){Code="31", Message="Die Überprüfung des Zertifikates ist fehlgeschlagen. Bei Fragen wenden Sie sich bitte an Ihren Vertrauensdiensteanbieter.", IsFatal=true},
			new FONError(){Code="32", Message="Es ist keine steuerliche Vertretungsvollmacht vorhanden.", IsFatal=true},
			new FONError(){Code="36", Message="Die angegebene ID des Vertrauensdiensteanbieters (vda_id) ist nicht zulässig.", IsFatal=true},
			new FONError(){Code="41", Message="Das Zertifikat ist noch nicht bzw. nicht mehr gültig. Wenden Sie sich bitte an Ihren Vertrauensdiensteanbieter.", IsFatal=true},
			new FONError(){Code="43", Message="Der übermittelte Beleg ist fehlerhaft.", IsFatal=true},
			new FONError(){Code="998", Message="Eine Statusabfrage für Signaturerstellungseinheit, Registrierkasse und geschlossenes Gesamtsystem ist bei asynchroner Verarbeitung nicht zulässig.", IsFatal=true},
			new FONError(){Code="999", Message="Die VDA-Id \"AT9\" ist nur bei Testübermittlungen zulässig.", IsFatal=true},
			new FONError(){Code="1336", Message="(1336) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="1337", Message="(1337) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="B1", Message="Die Registrierkasse mit der angegebenen Kassenidentifikationsnummer ist bereits registriert.", IsFatal=false},
			new FONError(){Code="B2", Message="Für Kassen im vorliegenden Status ist keine Änderung der Daten möglich.", IsFatal=true},
			new FONError(){Code="B3", Message="Für das Unternehmen konnte kein Ordnungsbegriff (Steuernummer, Global Location Number, UID-Nummer) ermittelt werden.", IsFatal=true},
			new FONError(){Code="B4", Message="(B4) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="B5", Message="Der angegebene Zeitpunkt darf nicht vor dem Zeitpunkt der letzten Statusänderung liegen.", IsFatal=true},
			new FONError(){Code="B6", Message="Es erfolgte bereits eine Außerbetriebnahme. Eine Änderung ist nicht mehr möglich.", IsFatal=false},
			new FONError(){Code="B7", Message="Es ist keine in Betrieb befindliche Signaturerstellungseinheit vorhanden.", IsFatal=true},
			new FONError(){Code="B8", Message="Nur in Betrieb befindliche, registrierte oder ausgefallene Registrierkassen dürfen außer Betrieb genommen werden.", IsFatal=true},
			new FONError(){Code="B9", Message="Nur in Betrieb befindliche Registrierkassen dürfen als ausgefallen gemeldet werden.", IsFatal=true},
			new FONError(){Code="B10", Message="Die angegebene Signaturerstellungseinheit ist mit dem angegebenen Vertrauensdiensteanbieter und der Seriennummer des Zertifikates bereits in der Datenbank gespeichert.", IsFatal=false},
			new FONError(){Code="B13", Message="Der angegebene Status ist bereits gesetzt.", IsFatal=false},
			new FONError(){Code="B14", Message="Es wurde keine Begründung angegeben.", IsFatal=true},
			new FONError(){Code="B15", Message="Der Zeitpunkt des Ausfalles darf nicht leer sein.", IsFatal=true},
			new FONError(){Code="B18", Message="Nur in Betrieb befindliche oder ausgefallene Signaturerstellungseinheiten dürfen endgültig außer Betrieb genommen werden.", IsFatal=true},
			new FONError(){Code="B19", Message="Nur in Betrieb befindliche Signaturerstellungseinheiten dürfen als ausgefallen gemeldet werden.", IsFatal=true},
			new FONError(){Code="B20", Message="Die Begründung ist nicht (mehr) gültig.", IsFatal=true},
			new FONError(){Code="B21", Message="Der angegebene Zeitpunkt darf nicht in der Zukunft liegen.", IsFatal=true},
			new FONError(){Code="B22", Message="Dieser Status ist nicht verfügbar.", IsFatal=true},
			new FONError(){Code="B28", Message="Der öffentliche Schlüssel ist bereits vorhanden.", IsFatal=true},
			new FONError(){Code="B29", Message="Es muss ein Zusatz zum Ordnungsbegriff angegeben werden.", IsFatal=true},
			new FONError(){Code="B30", Message="Dieser Zusatz zum Ordnungsbegriff ist bereits vorhanden.", IsFatal=true},
			new FONError(){Code="B32", Message="Die Kassenidentifikationsnummer ist nicht registriert oder bereits außer Betrieb genommen.", IsFatal=true},
			new FONError(){Code="B33", Message="Die Seriennummer ist nicht registriert oder bereits außer Betrieb genommen.", IsFatal=true},
			new FONError(){Code="B34", Message="Der Ordnungsbegriff ist nicht registriert oder bereits außer Betrieb genommen.", IsFatal=true},
			new FONError(){Code="B35", Message="Der Begründungscode ist nicht vorhanden.", IsFatal=true},
			new FONError(){Code="C1", Message="(C1) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO – FR 08:00 – 17:00).", IsFatal=true},
			new FONError(){Code="V1", Message="(V1) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V2", Message="(V2) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V3", Message="(V3) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V4", Message="(V4) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V5", Message="(V5) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V6", Message="(V6) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V7", Message="(V7) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V8", Message="(V8) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V9", Message="(V9) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V10", Message="(V10) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V11", Message="(V11) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V12", Message="(V12) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V13", Message="(V13) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V14", Message="(V14) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V15", Message="(V15) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="V16", Message="(V16) Ein interner Fehler ist aufgetreten. Bitte versuchen Sie es zu einem späteren Zeitpunkt nochmal oder wenden Sie sich an die Hotline (050 233 790, MO - FR 08:00 - 17:00).", IsFatal=true},
			new FONError(){Code="-998", Message="Login war nicht erfolgreich", IsFatal=true},
			new FONError(){Code="-999", Message="Unbekannter Systemfehler", IsFatal=true}
		};

		/// <summary>
		/// Returns the first ErrorList entry whose Code equals ErrorCode exactly, case-sensitive. A
		/// code missing from the table, e.g. "B99", or a null code is retried as "-999", and that
		/// recursion ends only because "-999" is in the list, so that entry must stay. Codes 0, B1,
		/// B6, B10 and B13 are the only entries with IsFatal false.
		/// </summary>
		public FONError ErrorFromCode(String ErrorCode)
		{
			// ErrorList is a public instance field, so changes made to it through this object
			// change what this lookup finds.
			FONError FE = ErrorList.FirstOrDefault(e => e.Code == ErrorCode);
			if (FE == null)
			{
				return ErrorFromCode("-999");
			}
			else
			{
				return FE;
			}
		}
		#endregion


		#region "Zeroillcheck"
		/// <summary>
		/// Picks at most one check per run: the monthly query from February to December, the yearly
		/// one in January. Example: in March, with AutoCheckMonthlyZeroBill on,
		/// ValidZeroBillsThisMonth is read. In January the monthly branch is skipped, Checked stays
		/// false, and the yearly branch runs if AutoCheckYearlyZeroBill is on.
		/// </summary>
		public void CheckMonthlyZeroBill()
		{
			// Becomes true once the monthly query returns a row, even when that receipt needs no
			// check, and that blocks the yearly branch.
			Boolean Checked = false;
			if (GlobalVars.Setting.AutoCheckMonthlyZeroBill == true)
			{
				// - 1.: Check Monthly Zerobill
				if (DateTime.Today.Month > 1)
				{
					// Only the first returned row is used; the SQL text and its ordering are held
					// in GlobalVars.SQLCommand.
					DataTable dtValidZeroBills = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ValidZeroBillsThisMonth, classes.DataBase.DatabaseType.LocaleDatabase);
					if (dtValidZeroBills.Rows.Count > 0)
					{
						DataRow FoundedRow = dtValidZeroBills.Rows[0];
						// A DBNull LastZeroBill means there is no receipt to check, so nothing is
						// sent or stored.
						if (!Convert.IsDBNull(FoundedRow["LastZeroBill"]))
						{
							// ZeroBill not passive but rejected
							if (Convert.ToDecimal(FoundedRow["FONSucceeds"]) == 0)
							{
								// - Check ZeroBill
								FONError FEr = RKSVCheck(FoundedRow["RKSVSignature"].ToString());
								// The FONError is written against the receipt number in every
								// case, before the event goes out.
								GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetZeroBillCheck(Convert.ToInt64(FoundedRow["LastZeroBill"]), FEr),
									classes.DataBase.DatabaseType.LocaleDatabase, 30);
								// Only code "0" counts as success and picks FON_SUCCESS_CATEGORY;
								// every other code sends FON_ERROR_CATEGORY with the message and
								// code.
								if (FEr.Code == "0")
								{
									GlobalVars.WebTransfer.SendEvent("FON Monatsbelegprüfung erfolgreich übermittelt",
										"Belgnr.: " + FoundedRow["LastZeroBill"].ToString() + "\n" + FEr.ToString(),
										FON_SUCCESS_CATEGORY, DateTime.Now);
								}
								else
								{
									GlobalVars.WebTransfer.SendEvent("FON Monatsbelegprüfung gescheitert",
										"Belgnr.: " + FoundedRow["LastZeroBill"].ToString() + "\nFehlermeldung: " + FEr.ToString() + "\nFehlercode:" + FEr.Code,
										FON_ERROR_CATEGORY, DateTime.Now);
								}
							}
						}
						Checked = true;
					}
				}
			}

			// Reached when the monthly check is off, it is January, or the monthly query found no
			// row.
			if (Checked == false)
			{
				// - 2.: Check Yearly Zerobill
				if (GlobalVars.Setting.AutoCheckYearlyZeroBill == true)
				{
					// Outside January this test fails, so an empty monthly result in another month
					// ends the method without any check.
					if (DateTime.Today.Month == 1)
					{
						// Same flow as the monthly check, on the yearly query; the failure event
						// here leaves out the separate code line.
						DataTable dtValidZeroBills = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ValidZeroBillsThisYear, classes.DataBase.DatabaseType.LocaleDatabase);
						if (dtValidZeroBills.Rows.Count > 0)
						{
							DataRow FoundedRow = dtValidZeroBills.Rows[0];
							if (!Convert.IsDBNull(FoundedRow["LastZeroBill"]))
							{
								// ZeroBill not passive but rejected
								if (Convert.ToDecimal(FoundedRow["FONSucceeds"]) == 0)
								{
									// - Check ZeroBill
									FONError FEr = RKSVCheck(FoundedRow["RKSVSignature"].ToString());
									GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetZeroBillCheck(Convert.ToInt64(FoundedRow["LastZeroBill"]), FEr),
										classes.DataBase.DatabaseType.LocaleDatabase, 30);
									if (FEr.Code == "0")
									{
										GlobalVars.WebTransfer.SendEvent("FON Jahresbelegprüfung erfolgreich übermittelt",
											"Belgnr.: " + FoundedRow["LastZeroBill"].ToString() + "\n" + FEr.ToString(),
										FON_SUCCESS_CATEGORY, DateTime.Now);
									}
									else
									{
										GlobalVars.WebTransfer.SendEvent("FON Jahresbelegprüfung gescheitert",
											"Belgnr.: " + FoundedRow["LastZeroBill"].ToString() + "\n" + FEr.ToString(),
										FON_ERROR_CATEGORY, DateTime.Now);
									}
									Checked = true;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks the last stored zero receipt on demand. Unlike CheckMonthlyZeroBill, it ignores
		/// the Auto settings and the month and does not test LastZeroBill for DBNull. An empty
		/// query result does nothing and shows no message.
		/// </summary>
		public void CheckLastZeroBill()
		{
			DataTable dtValidZeroBills = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.LastValidZeroBill, classes.DataBase.DatabaseType.LocaleDatabase);
			if (dtValidZeroBills.Rows.Count > 0)
			{
				DataRow FoundedRow = dtValidZeroBills.Rows[0];
				// FONSucceeds equal to 0 sends the check; any other value skips sending and takes
				// the else branch.
				if (Convert.ToDecimal(FoundedRow["FONSucceeds"]) == 0)
				{
					// - Check ZeroBill
					FONError FEr = RKSVCheck(FoundedRow["RKSVSignature"].ToString());
					// The result is stored before the event is sent, as in the scheduled checks.
					GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetZeroBillCheck(Convert.ToInt64(FoundedRow["LastZeroBill"]), FEr),
						classes.DataBase.DatabaseType.LocaleDatabase, 30);
					if (FEr.Code == "0")
					{
						GlobalVars.WebTransfer.SendEvent("FON manuelle Belegprüfung erfolgreich übermittelt",
							"Belgnr.: " + FoundedRow["LastZeroBill"].ToString() + "\n" + FEr.ToString(),
							FON_SUCCESS_CATEGORY, DateTime.Now);
					}
					else
					{
						GlobalVars.WebTransfer.SendEvent("FON manuelle Belegprüfung gescheitert",
							"Belgnr.: " + FoundedRow["LastZeroBill"].ToString() + "\nFehlermeldung: " + FEr.ToString() + "\nFehlercode:" + FEr.Code,
							FON_ERROR_CATEGORY, DateTime.Now);
					}
				}
				else
				{
					// This branch passes a text to Utils.ShowMessage instead of sending an event.
					Utils.ShowMessage("Der letzte Nullbeleg wurde bereits erfolgreich übermittelt");
				}
			}
		}
		#endregion
	}

}
