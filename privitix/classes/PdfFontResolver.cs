/*
 * Scans the system and user font folders for TrueType files, reads each file's family and style
 * names, and indexes the regular, bold, italic and bold-italic faces under a lowercased
 * "family|bold|italic" key. PDFsharp first calls ResolveTypeface to map a requested family and
 * style to one of these keys, then calls GetFont with that key to get the file's bytes. An unknown
 * family is replaced by the first of Arial, Liberation Sans or DejaVu Sans that has a regular
 * face, or else by the first family indexed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PdfSharp.Fonts;

namespace privitix.classes
{
    /// <summary>
    /// Schriften für die PDF-Rechnung: PDFsharp 6 (Core) findet selbst keine Schriften. Gesucht wird
    /// in den Schriftordnern des Systems nach TrueType-Dateien; Familie und Stil stehen in deren
    /// name-Tabelle. Fehlt eine Familie, wird Arial, Liberation Sans, DejaVu Sans oder die erste
    /// gefundene genommen, fehlt nur der Stil, simuliert PDFsharp fett/kursiv.
    /// </summary>
    public class PdfFontResolver : IFontResolver
    {
        private static readonly string[] FALLBACK_FAMILIES = { "Arial", "Liberation Sans", "DejaVu Sans" };

        // Schlüssel "familie|fett|kursiv" (klein geschrieben) -> Datei
        private readonly Dictionary<string, string> m_faces = new Dictionary<string, string>();
        private string m_fallbackFamily;

        public PdfFontResolver()
        {
            List<string> folders = new List<string> { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts") };
            foreach (string folder in folders)
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    continue;
                foreach (string file in Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    try
                    {
                        string family, style;
                        if (!ReadNames(file, out family, out style))
                            continue;
                        // Oblique counts as italic. "Book" and "Normal" end up under the regular
                        // key because they contain neither "bold" nor "italic"; other styles such
                        // as "Light" are skipped.
                        style = style.ToLower().Replace("oblique", "italic");
                        if (style != "regular" && style != "book" && style != "normal" && style != "bold" && style != "italic" && style != "bold italic")
                            continue;
                        string key = Key(family, style.Contains("bold"), style.Contains("italic"));
                        // The first file found for a key wins, so folder order decides which of
                        // two duplicates is used.
                        if (!m_faces.ContainsKey(key))
                            m_faces[key] = file;
                        if (m_fallbackFamily == null)
                            m_fallbackFamily = family;
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to parse is logged and skipped, so the scan goes on
                        // with the remaining files.
                        Log.LogError(ex, "PdfFontResolver.PdfFontResolver", true);
                    }
                }
            }
            // A preferred family qualifies only with a regular face, because the last branch of
            // ResolveTypeface relies on the regular key.
            foreach (string family in FALLBACK_FAMILIES)
            {
                if (m_faces.ContainsKey(Key(family, false, false)))
                {
                    m_fallbackFamily = family;
                    break;
                }
            }
        }

        private static string Key(string family, bool bold, bool italic)
        {
            // The bools render as "True" or "False", so Key("Arial", true, false) gives
            // "arial|True|False". Family lookups therefore ignore case.
            return family.ToLower() + "|" + bold + "|" + italic;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            // The family is kept if it has either a regular face or the exact requested style. For
            // example, "Helvetica" bold with no Helvetica files becomes the fallback family.
            if (!m_faces.ContainsKey(Key(familyName, false, false)) && !m_faces.ContainsKey(Key(familyName, bold, italic)))
                familyName = m_fallbackFamily;
            // This is null only when the scan indexed no usable font at all.
            if (familyName == null)
                return null;
            if (m_faces.ContainsKey(Key(familyName, bold, italic)))
                return new FontResolverInfo(Key(familyName, bold, italic));
            // If bold italic is requested but only a bold file exists, the bold face is used and
            // PDFsharp simulates the italic only.
            if (m_faces.ContainsKey(Key(familyName, bold, false)))
                return new FontResolverInfo(Key(familyName, bold, false), false, italic);
            return new FontResolverInfo(Key(familyName, false, false), bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            string file;
            // faceName is a key returned by ResolveTypeface, and an unknown key yields null.
            return m_faces.TryGetValue(faceName, out file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>
        /// Liest Familie (Name 1) und Stil (Name 2) aus der name-Tabelle einer TrueType-Datei.
        /// </summary>
        private static bool ReadNames(string file, out string family, out string style)
        {
            family = null;
            style = null;
            byte[] data = File.ReadAllBytes(file);
            // TrueType stores numbers big-endian, so the high byte comes first.
            Func<int, int> u16 = o => (data[o] << 8) | data[o + 1];
            // The table count sits at offset 4. Table records start at byte 12 and are 16 bytes
            // each: tag, checksum, offset and length.
            int tables = u16(4);
            for (int t = 0; t < tables; t++)
            {
                int rec = 12 + t * 16;
                if (Encoding.ASCII.GetString(data, rec, 4) != "name")
                    continue;
                int table = (u16(rec + 8) << 16) | u16(rec + 10);
                // The name table header holds format, record count and a string-storage offset
                // relative to the table start.
                int count = u16(table + 2);
                int strings = table + u16(table + 4);
                for (int i = 0; i < count; i++)
                {
                    // Each name record is 12 bytes: platform, encoding, language, name ID, length
                    // and string offset.
                    int r = table + 6 + i * 12;
                    int platform = u16(r), language = u16(r + 4), nameId = u16(r + 6), length = u16(r + 8), offset = strings + u16(r + 10);
                    string text;
                    // Only Windows US-English names (UTF-16BE) and Macintosh language-0 names
                    // (read as ASCII) are used.
                    if (platform == 3 && language == 0x409)
                        text = Encoding.BigEndianUnicode.GetString(data, offset, length);
                    else if (platform == 1 && language == 0)
                        text = Encoding.ASCII.GetString(data, offset, length);
                    else
                        continue;
                    // A Windows entry replaces an earlier Macintosh one, while a Macintosh entry
                    // never replaces an existing value.
                    if (nameId == 1 && (family == null || platform == 3))
                        family = text;
                    else if (nameId == 2 && (style == null || platform == 3))
                        style = text;
                }
            }
            return family != null && style != null;
        }
    }
}
