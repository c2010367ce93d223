
/*
 * Holds the German user-facing texts of the cash register, grouped into nested static classes by
 * area: startup and shutdown, the RKSV signature device, billing, cash movements, coins, delivery,
 * the mobile server, Necta transfer and sales. Nearly all entries are compile-time constants. The
 * exceptions read GlobalVars, either on every access (OfflineWarning) or once at initialization
 * (the two RKSV queries). Some templates carry markup-style placeholders that nothing here fills
 * in, so callers must replace them before display.
 */
namespace privitix.classes
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly; every text is
    /// reached through the class name and nested classes without creating an instance.
    /// </summary>
    class Messages
    {
        /// <summary>
        /// Because these are const, their values are copied into each compiled use site, so a
        /// changed text reaches another assembly only after that assembly is rebuilt.
        /// </summary>
        public const string SHOTDESCRIPTION = "Shot: ";
        public const string OPENTABLEWARNING = "Es gibt noch offene Tische. Die Kassa kann nicht geschlossen werden, bzw. kann kein Kassaabaschluss durchgeführt werden. Bitte rechnen Sie jene ab.";
        public const string OPENTABLEWARNINGTITLE = "Anweisungsabbruch";
        public const string ADMINWARNING = "Nur für Administratoren zulässig.";
        public const string ADMINWARNINGTITLE = "Anweisungsabbruch";
        public static class TouchMe
        {
            public const string ERROR_PRIVITIX_OPENED_TWICE = "KASSA KANN NICHT mehrfach gestartet werden";
            public const string ERROR_PRIVITIX_NOT_ACTIVE = "KASSA ist inaktiv geschaltet";
            public const string DATA_TRANSFER = "Daten werden übertragen...";
            public const string EXIT = "Die Kassa wird beendet...\nRechnen Sie mit dem Besten...";
            /// <summary>
            /// Computed on every read rather than stored, so the prompt always matches the current
            /// web transfer mode.
            /// </summary>
            public static string OfflineWarning
            {
                get
                {
                    // When the transfer currently runs offline, the question offers to switch it
                    // back on; otherwise it offers to suspend it for two hours.
                    if (GlobalVars.WebTransfer.RunOffline)
                        return "Soll der Webtranfser aktiviert werden?";
                    return "Soll der Webtranfser für 2 Stunden deaktiviert werden?";
                }
            }
        }
        public static class RKSV
        {
            public const string POS_IDENTIFICATION_WRONG = "Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!";
            public const string TEST_CARD = "Beim Testen der Karte wird der Fiskaltrustdienst vom Leser getrennt.\nBitte warten Sie nach dem Testen mindestens eine Minute\nbevor Sie die nächste Rechnung erstellen.\nOder Starten Sie den Fiskaltrust Dienst neu.\nWollen Sie den Test durchführen?";
            public const string FISKALTRUST_STATE_OK = "OK";
            public const string YEARLY_REPORT_DESCRIPTION = "Jahresbericht fällig";
            public const string MONTHLY_REPORT_DESCRIPTION = "Monatsbericht fällig";
            public const string TEMPORARY_ERROR_DESCRIPTION = "SSCD temporär ausgefallen";
            public const string OUTOFORDER_DESCRIPTION = "Außer Betrieb";
            public const string SUBSEQUENT_ENTRY_DESCRIPTION = "Nacherfassung aktiv";
            /// <summary>
            /// A static field, not const, because it concatenates a runtime setting. The
            /// identification number is read once, when RKSV's static fields are initialized, so a
            /// number changed afterwards does not appear in this text. If reading the setting
            /// throws at that moment, the type initializer fails and the static fields of RKSV
            /// cannot be used.
            /// </summary>
            public static string CLOSE_QUERY = "Wollen Sie die Sicherheitseinrichtung\n(RKSV) Außer Betrieb nehmen?\nKassenidentifikationsnummer: " + GlobalVars.Setting.PosIdentificationNr;
            /// <summary>
            /// Built during the same initialization as CLOSE_QUERY and captures the same
            /// identification number; it asks to put the device into operation instead of taking it
            /// out.
            /// </summary>
            public static string START_QUERY = "Wollen Sie die Sicherheitseinrichtung\n(RKSV) In Betrieb nehmen?\nKassenidentifikationsnummer: " + GlobalVars.Setting.PosIdentificationNr;
            public const string RETRY_SIGN = "Der Fiskaltrustdienst meldet\n\"temporär ausgefallen\"\nSoll versucht werden,\nmittels Nullbeleg die Signaturkette zu aktivieren?\nDieser Vorgang dauert ca. 30 Sekunden.";
            public const string NO_FON_CHECK = "Autom. Belegübermittlung nicht möglich!";
        }
        public static class Billing
        {
            public const string ERROR_SALE_NOT_PAYMENTS = "Die Rechnung kann nicht verbucht werden,\n da die Zahlung nicht mit mit dem Verkauf übereinstimmt!";
            public const string CREATE_BILL = "Rechnung erstellen";
            /// <summary>
            /// The &lt;pieces/&gt; marker is literal text here, so a caller must substitute the
            /// count. For example, replacing it with 3 yields "Rechnung\n3 mal erstellen?" on the
            /// second line.
            /// </summary>
            public const string QUERY_REPEAT_NEXT_BILL = "Wollen Sie die nächste Rechnung\n<pieces/> mal erstellen?";
            public const string PAYMENT_TRANSACTION_STARTED = "Transaktion am Terminal gestartet\nBitte warten...";
            public const string TRANSACTION_SUCCESS = "TRANSAKTION ERFOLGREICH";
            public const string TRANSACTION_ERROR = "TRANSAKTION FEHLGESCHLAGEN";
            public const string ASK_FOR_ALL_TABLE = "Auf dem Tisch/Kunden sind noch weitere Produkte geparkt.\nWollen Sie diese übernehmen?";
            public const string RESTORE_TABLE_BOOK = "Soll die Buchung wiederhergestellt werden?\nSie wrid dem Tisch/Kunden zugebucht!";
            public const string TABLE_BOOK_ERROR = "Die Tischbuchung ist fehlgeschlagen.\nPrüfen Sie Netzwerkverbindung und Serverstatus!";
            public const string REQUEST_NOTE_WILL_BE_DELETED = "Auftragsdaten werden\nbeim Parken der Rechnung gelöscht!";
            public const string NO_USER_FOR_BILLING = "Aktuell ist kein Benutzer angemeldet.\nDie Rechnung kann nicht erstellt werden.";
            public const string NO_AUTO_SCALE = "Die Waage konnte nicht abgefragt werden.\nBitte tragen Sie das Gewicht manuell ein\noder versuchen Sie es noch einmal!";
            public const string NO_PAX = "Sie müssen mindestens einen Kunden/Pax eintragen!";
            /// <summary>
            /// Uses the same &lt;pieces/&gt; marker as QUERY_REPEAT_NEXT_BILL, here standing for
            /// the upper limit of repeated bills.
            /// </summary>
            public const string TOO_MANY_BILL_REPEATS = "Es können nicht mehr als\n<pieces/> Rechnungen wiederholt werden";
            public const string DEFAULT_BILLING_MESSAGE = "Die Rechnung wird verbucht. Bitte warten Sie einen Augenblick";
        }
        public static class Cash
        {
            public const string ERROR_AMOUNT_BIGGER_ZERO = "Betrag muss größer als 0 sein.";
            public const string ERROR_USER_NOT_EQUAL_OR_EMPTY = "Die Benutzer dürfen nicht gleich oder leer sein.";
            public const string ERROR_NO_PAYMENT_SELECTED = "Sie müssen eine Zahlungsart auswählen.";
            public const string ERROR_AMOUNT_IN_AND_OUT = "Es wurden zwei Beträge angegeben. Der Eingang wird auf 0 gesetzt.";
            public const string ERROR_AMOUNT_ZERO = "Es muss der Ausgang oder der Eingang > 0 sein.";
            public const string TERMINAL_SESSION_STARTED = "Zahlungsvorgang gestartet...";
        }
        public static class Coins
        {
            /// <summary>
            /// The five-digit minimum exists only in the message wording; this class performs no
            /// validation.
            /// </summary>
            public const string ERROR_NO_EWSNUMBER = "Keine EWS Nummer ausgefüllt.\nMindestens 5 Stellen\nBitte geben Sie diese an!";
            public const string BANKTRANSFER_CASHBOOK_LINE = "Banktransfer EWS: ";
        }
        public static class Delivery
        {
            public const string NO_CUSTOMER = "Kein Kunde ausgewählt";
            public const string NO_USER = "Kein Benutzer angemeldet";
        }
        public static class Mobile
        {
            public const string ERROR_SERVER_OPENED_TWICE = "MOBILER SERVER KANN NICHT 2 x gestartet werden";
            public const string WARNING_ONCLOSE = "Wollen Sie den MOBILER SERVER wirklich beenden!";
        }
        public static class Necta
        {
            public const string ERROR_NO_TIMESTAMP_ANSWER = "Der Necta Transfer wurde nicht\nim Zeitrahmen bestätigt!";
        }
        public static class Sale
        {
            /// <summary>
            /// &lt;DATE/&gt; marks where the earliest allowed start date belongs and is not
            /// replaced in this class.
            /// </summary>
            public const string MIN_START_DATE = "Startdatum darf nicht\nvor dem <DATE/> sein!";
            public const string PRODUCTS_ON_SALE_WARNING_NO_LOCK = "Es sind PRodukte gebucht!\nSie können nich abgemeldet werden!";
        }
    }
}
