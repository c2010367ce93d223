using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace privitix.classes
{
    /// <summary>
    /// Hilfsfunktionen der Kasse: Werte für SQL-Texte, Meldungen, Schriften, Datei- und
    /// Dienstfunktionen.
    /// </summary>
    public static class Utils
    {
        #region Konstanten
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const string OFFLINE_ARGUMENT = "-o";
        #endregion

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        #region Zahlen und Kultur
        /// <summary>
        /// Kultur, in der die Kasse Eingaben der Benutzer liest.
        /// </summary>
        public static CultureInfo Culture { get; } = new CultureInfo("de-AT");

        public static NumberStyles NumberStyle
        {
            get { return NumberStyles.Number; }
        }

        public static bool IsInteger(string Value)
        {
            int result;
            return int.TryParse(Value, NumberStyles.Integer, Culture, out result);
        }
        #endregion

        #region Werte für SQL-Texte
        /// <summary>
        /// Zahl mit Dezimalpunkt, z.B. 12.5
        /// </summary>
        public static string SQLNumber(this decimal Value)
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public static string SQLNumber(this decimal? Value)
        {
            return Value.HasValue ? SQLNumber(Value.Value) : "NULL";
        }

        public static string SQLNumber(this long Value)
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public static string SQLNumber(this double Value)
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Datum als SQL-Zeichenkette im ISO-Format, unabhängig von der Spracheinstellung des
        /// Servers, mit Millisekunden, z.B. '2024-03-01T14:05:00.250'
        /// </summary>
        public static string SQLDate(this DateTime Value)
        {
            return "'" + Value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// Text als SQL-Zeichenkette in Hochkommas, enthaltene Hochkommas verdoppelt; null wird NULL.
        /// </summary>
        public static string SQLText(this string Value)
        {
            if (Value == null)
                return "NULL";
            return "'" + Value.Replace("'", "''") + "'";
        }
        #endregion

        #region Meldungen
        /// <summary>
        /// Zeigt eine Meldung im Meldungsfenster der Kasse, mit a_bForceTop über allen Fenstern.
        /// Die Knöpfe erscheinen erst nach minDisplaySeconds Sekunden; nach maxDisplaySeconds
        /// Sekunden schließt die Meldung von selbst mit dem Ergebnis defaultResult.
        /// </summary>
        public static DialogResult ShowMessage(string Message, string Title = "", MessageBoxButtons Buttons = MessageBoxButtons.OK, bool a_bForceTop = false, int minDisplaySeconds = 0, int maxDisplaySeconds = 0, DialogResult defaultResult = DialogResult.None)
        {
            // Aufrufe aus Hintergrund-Threads werden im UI-Thread des ersten Fensters gezeigt.
            Form mainForm = Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (mainForm != null && mainForm.InvokeRequired)
            {
                return (DialogResult)mainForm.Invoke(new Func<DialogResult>(() => ShowMessage(Message, Title, Buttons, a_bForceTop, minDisplaySeconds, maxDisplaySeconds, defaultResult)));
            }

            using (frmMessageBox form = new frmMessageBox())
            {
                form.MessageText = Message;
                form.TitleText = Title ?? string.Empty;
                form.Buttons = Buttons;
                form.MinDuration = minDisplaySeconds;
                form.MaxDuration = maxDisplaySeconds;
                form.Result = defaultResult;
                form.TopMost = a_bForceTop;
                form.ShowDialog();
                return form.Result;
            }
        }
        #endregion

        #region Oberfläche
        public static bool FontExists(string FontName)
        {
            using (InstalledFontCollection fonts = new InstalledFontCollection())
            {
                return fonts.Families.Any(f => f.Name.Equals(FontName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static int VerticalScrollBarWidth
        {
            get { return SystemInformation.VerticalScrollBarWidth; }
        }

        /// <summary>
        /// Setzt die Spalten von Band 0 nach den Grid-Attributen der Eigenschaften von DataType:
        /// sichtbar, Überschrift, Format, Position, Breite, Ausrichtung und Bearbeitbarkeit.
        /// </summary>
        public static void FormatGridLayout(UltraGridLayout Layout, Type DataType)
        {
            foreach (PropertyInfo property in DataType.GetProperties())
            {
                GridAttribute grid = property.GetCustomAttributes(typeof(GridAttribute), true).FirstOrDefault() as GridAttribute;
                if (grid == null || !Layout.Bands[0].Columns.Exists(property.Name))
                    continue;

                UltraGridColumn column = Layout.Bands[0].Columns[property.Name];
                column.Hidden = grid.Hidden;
                if (grid.Caption != null)
                    column.Header.Caption = grid.Caption;
                if (grid.Format != null)
                    column.Format = grid.Format;
                if (grid.Position >= 0)
                    column.Header.VisiblePosition = grid.Position;
                if (grid.Width >= 0)
                    column.Width = grid.Width;
                column.CellAppearance.TextHAlign = (HAlign)grid.HAlign;
                if (grid.CellActivation >= 0)
                    column.CellActivation = (Activation)grid.CellActivation;
            }
        }
        #endregion

        #region System
        /// <summary>
        /// Uhrzeit des Datenbankservers.
        /// </summary>
        public static DateTime DatabaseTime()
        {
            try
            {
                SqlCommand command = new SqlCommand("SELECT GETDATE()", GlobalVars.DataBase.WBVSQLConnection);
                return Convert.ToDateTime(command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Utils.DatabaseTime", true);
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Mit dem Startparameter "-o MINUTEN" (oder "-oMINUTEN") arbeitet die Kasse ab dem
        /// Programmstart so viele Minuten offline; geliefert wird das Ende dieser Zeit, ohne
        /// Parameter DateTime.MinValue.
        /// </summary>
        public static DateTime OfflineModeSetByCommand()
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {
                if (!args[i].StartsWith(OFFLINE_ARGUMENT, StringComparison.OrdinalIgnoreCase))
                    continue;

                string sMinutes = args[i].Length > OFFLINE_ARGUMENT.Length ? args[i].Substring(OFFLINE_ARGUMENT.Length) : (i + 1 < args.Length ? args[i + 1] : string.Empty);
                int minutes;
                if (int.TryParse(sMinutes, NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes))
                    return Process.GetCurrentProcess().StartTime.AddMinutes(minutes);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Verhindert, dass Rechner und Bildschirm in den Ruhezustand gehen, solange die Kasse läuft.
        /// </summary>
        public static void PreventSleep()
        {
            try
            {
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Utils.PreventSleep", true);
            }
        }

        /// <summary>
        /// Ersetzt die im Dateinamen ungültigen Zeichen durch '_'.
        /// </summary>
        public static string VaildFileName(string FileName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                FileName = FileName.Replace(c, '_');
            return FileName;
        }

        /// <summary>
        /// Startet einen Windows-Dienst neu und wartet jeweils höchstens TimeoutMilliseconds.
        /// </summary>
        public static void RestartService(string ServiceName, int TimeoutMilliseconds)
        {
            try
            {
                using (ServiceController service = new ServiceController(ServiceName))
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(TimeoutMilliseconds);
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Utils.RestartService", true);
            }
        }

        /// <summary>
        /// Packt die Datei SourceFile als einzigen Eintrag in das Zip-Archiv ZipFileName.
        /// </summary>
        public static void DoZipFile(string SourceFile, string ZipFileName)
        {
            if (File.Exists(ZipFileName))
                File.Delete(ZipFileName);
            using (ZipArchive zip = ZipFile.Open(ZipFileName, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(SourceFile, Path.GetFileName(SourceFile));
            }
        }
        #endregion
    }
}
