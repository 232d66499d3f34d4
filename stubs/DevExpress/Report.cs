// Stand-in for DevExpress reporting (XtraReport), a renderer: a title and a table exported as a PDF or Excel file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// Ein Bericht: DisplayName ist sein Titel, DataSource seine Zeilen; die abgeleitete Klasse legt mit AddColumn
    /// die Spalten fest (Überschrift und Text einer Zeile), wie die gebundenen Zellen einer Tabelle.
    /// </summary>
    public class XtraReport : IDisposable
    {
        private const int Seitenbreite = 842, Seitenhoehe = 595, Rand = 40, Schriftgroesse = 9, Zeilenhoehe = 12;

        private readonly List<(string Header, Func<object, string> Text)> _columns = new List<(string, Func<object, string>)>();

        public object DataSource { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// DevExpress's XtraReport has no AddColumn; its cells are laid out in report bands and
        /// bound to data fields. This stub keeps only pairs of a header and a text function.
        /// </summary>
        protected void AddColumn(string header, Func<object, string> text)
        {
            _columns.Add((header, text));
        }

        /// <summary>Die Tabelle als Text: die Überschriften, dann eine Zeile je Datensatz.</summary>
        private List<string[]> GetTable()
        {
            var table = new List<string[]> { _columns.Select(c => c.Header).ToArray() };
            foreach (var row in (DataSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                table.Add(_columns.Select(c => c.Text(row) ?? string.Empty).ToArray());
            }
            return table;
        }

        /// <summary>Schreibt ein PDF 1.4 (A4 quer, Helvetica in WinAnsiEncoding); jede Seite trägt Titel und Überschriften.</summary>
        public virtual void ExportToPdf(string path)
        {
            // Unlike DevExpress, which exports the designed report layout, this stub writes only
            // the title and a plain text table, with column widths taken from text lengths.
            var table = GetTable();
            var rowsPerPage = (Seitenhoehe - 2 * Rand - 2 * Zeilenhoehe - 20) / Zeilenhoehe;
            var pageCount = Math.Max(1, (table.Count - 1 + rowsPerPage - 1) / rowsPerPage);

            // Spaltenbreite nach dem längsten Text der Spalte, auf die Seitenbreite verteilt
            var lengths = Enumerable.Range(0, _columns.Count).Select(i => table.Max(r => r[i].Length) + 2.0).ToArray();
            var scale = (Seitenbreite - 2 * Rand) / Math.Max(1, lengths.Sum());
            var x = new double[_columns.Count];
            for (var i = 1; i < x.Length; i++)
            {
                x[i] = x[i - 1] + lengths[i - 1] * scale;
            }

            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pageCount).Select(p => 4 + 2 * p + " 0 R")) + "] /Count " + pageCount + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            for (var page = 0; page < pageCount; page++)
            {
                var content = new StringBuilder();
                var y = Seitenhoehe - Rand - 14;
                AppendText(content, 14, Rand, y, DisplayName ?? string.Empty);
                y -= 20;
                var lines = new[] { table[0] }.Concat(table.Skip(1 + page * rowsPerPage).Take(rowsPerPage));
                foreach (var line in lines)
                {
                    y -= Zeilenhoehe;
                    for (var i = 0; i < line.Length; i++)
                    {
                        AppendText(content, Schriftgroesse, Rand + x[i], y, line[i]);
                    }
                }
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Seitenbreite + " " + Seitenhoehe + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * page) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "endstream");
            }

            // WinAnsiEncoding ist Codepage 1252: ein Byte je Zeichen, die Länge des Texts ist also der Byte-Offset.
            var pdf = new StringBuilder("%PDF-1.4\n%\u00E2\u00E3\u00CF\u00D3\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(path, Encoding.GetEncoding(1252).GetBytes(pdf.ToString()));
        }

        private static void AppendText(StringBuilder content, int size, double x, int y, string text)
        {
            var escaped = text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", " ").Replace("\n", " ");
            content.Append("BT /F1 ").Append(size).Append(" Tf ").Append(x.ToString("0.##", CultureInfo.InvariantCulture)).Append(' ').Append(y)
                .Append(" Td (").Append(escaped).Append(") Tj ET\n");
        }

        /// <summary>Schreibt eine Excel-2003-XML-Arbeitsmappe: Titel, Überschriften und Zeilen als Text.</summary>
        public virtual void ExportToXls(string path)
        {
            // DevExpress ExportToXls writes a binary Excel 97-2003 file; this stub writes Excel
            // 2003 XML text to the path instead, with every cell typed as String.
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement(string.Empty, "Workbook", ss);
                writer.WriteAttributeString("xmlns", "ss", null, ss);
                writer.WriteStartElement(string.Empty, "Worksheet", ss);
                writer.WriteAttributeString("ss", "Name", ss, "Tabelle1");
                writer.WriteStartElement(string.Empty, "Table", ss);
                foreach (var row in new[] { new[] { DisplayName ?? string.Empty } }.Concat(GetTable()))
                {
                    writer.WriteStartElement(string.Empty, "Row", ss);
                    foreach (var cell in row)
                    {
                        writer.WriteStartElement(string.Empty, "Cell", ss);
                        writer.WriteStartElement(string.Empty, "Data", ss);
                        writer.WriteAttributeString("ss", "Type", ss, "String");
                        writer.WriteString(cell);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Empty in this stub; the DevExpress report is a component whose Dispose releases its
        /// document and other resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
