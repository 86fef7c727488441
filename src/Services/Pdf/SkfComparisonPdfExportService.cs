/*
 * Renders an SKF comparison result into a PDF saved at the given path, using a private writer that
 * flows wrapped text down landscape pages. Export writes the title block from the dialog's
 * options, then the two files side by side, the summary and totals, and one ruled block per item.
 * The options decide whether the logo, source paths, verification statement, attribution and
 * timestamp appear. The writer keeps the current page's graphics, content width, bottom limit and
 * vertical position, and each drawing call advances that position, so blocks appear in the order
 * they are written.
 */
using System.IO;
using BelvoTec.Studio.Models.Comparison;
using BelvoTec.Studio.Models.Exports;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace BelvoTec.Studio.Services.Pdf;

/// <summary>
/// Writes an SKF comparison as a landscape PDF report: the title block, both files' identities, the
/// change totals and every item with its baseline and compared details.
/// </summary>
public sealed class SkfComparisonPdfExportService
{
    static SkfComparisonPdfExportService()
    {
        // PDFsharp's core build resolves no font by itself: Windows uses its own fonts, and other
        // systems fall back to the fonts the package ships.
        GlobalFontSettings.UseWindowsFontsUnderWindows = true;
        GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
    }

    public void Export(SkfComparisonResult result, CauseEffectPdfOptions options, string path)
    {
        using var document = new PdfDocument();
        document.Info.Title = options.DocumentTitle;
        // The writer's block ends before Save, so the last page's graphics are disposed first;
        // earlier pages' graphics were disposed as each new page began.
        using (var report = new ReportWriter(document, options.PageSize))
        {
            WriteTitleBlock(report, options);
            report.Gap();
            // Each of these rows puts the baseline value in the left column and the compared value
            // in the right.
            report.Columns("Baseline", "Compared", report.Bold);
            report.Columns(result.BaselineFileName, result.ComparedFileName, report.Regular);
            report.Columns(result.BaselineMetadata, result.ComparedMetadata, report.Regular);
            if (options.IncludeSourceFile)
            {
                report.Columns(result.BaselinePath, result.ComparedPath, report.Regular);
            }

            report.Gap();
            report.Text("Summary", report.Bold);
            report.Text(result.Summary, report.Regular);
            report.Text($"Added {result.AddedCount} · Removed {result.RemovedCount} · Modified {result.ModifiedCount} · Moved {result.MovedCount}", report.Regular);
            if (options.IncludeVerificationStatement)
            {
                report.Text("The differences listed in this report are to be verified against the panel before the configuration is relied on.", report.Italic);
            }

            report.Gap();
            report.Text("Differences", report.Heading);
            // An empty item list still gets its heading, followed by a single line saying so.
            if (result.Items.Count == 0)
            {
                report.Text("No differences were found.", report.Regular);
            }

            foreach (var item in result.Items)
            {
                WriteItem(report, item);
            }
        }

        document.Save(path);
    }

    private static void WriteTitleBlock(ReportWriter report, CauseEffectPdfOptions options)
    {
        // File.Exists is false for a null, empty or missing path, so the title block then starts
        // with the company name and no image is loaded.
        if (File.Exists(options.LogoPath))
        {
            report.Image(options.LogoPath);
        }

        report.Text(options.CompanyName, report.Heading);
        report.Text(options.CompanyDetails, report.Regular);
        report.Gap();
        report.Text(options.DocumentTitle, report.Heading);
        report.Columns($"Project: {options.ProjectName}", $"Document reference: {options.DocumentReference}", report.Regular);
        report.Columns($"Revision: {options.Revision}", $"Issue status: {options.IssueStatus}", report.Regular);
        report.Columns($"Prepared by: {options.PreparedBy}", $"Checked by: {options.CheckedBy}", report.Regular);
        // The issue date uses a fixed day/month/year pattern, while the generated timestamp below
        // follows the settings' date-time format.
        report.Text($"Issue date: {options.IssueDate:dd/MM/yyyy}", report.Regular);
        if (options.IncludeBelvoTecAttribution)
        {
            report.Text("Generated using BelvoTec Studio", report.Italic);
        }

        if (options.IncludeGeneratedTimestamp)
        {
            report.Text($"Generated {DateTime.Now.ToString(SettingsService.Current.DateTimeFormat)}", report.Italic);
        }
    }

    private static void WriteItem(ReportWriter report, SkfComparisonItem item)
    {
        // Each item opens with a rule, which moves down 8 points, draws a line across the content
        // width, then moves down 8 more.
        report.Rule();
        report.Text($"{item.Category} · {item.Path}", report.Bold);
        report.Text($"{item.FieldName} · {item.Status}", report.Regular);
        report.Columns($"Baseline: {DisplayValue(item.OldValue)}", $"Compared: {DisplayValue(item.NewValue)}", report.Regular);
        report.Columns(item.OldDetail, item.NewDetail, report.Italic);
        foreach (var change in item.Changes)
        {
            // Field-level changes are indented 16 points, so their wrap width is 16 points
            // narrower than a full-width line.
            report.Text($"{change.FieldName}: {DisplayValue(change.OldValue)} → {DisplayValue(change.NewValue)}", report.Regular, 16);
        }
    }

    /// <summary>
    /// Null, empty or whitespace values print as a dash, so a side that has no value still shows a
    /// mark in its column.
    /// </summary>
    private static string DisplayValue(string value) => string.IsNullOrWhiteSpace(value) ? "—" : value;

    /// <summary>
    /// Lays text out top to bottom over landscape pages of one size, wrapping at word boundaries and
    /// starting a new page when the next line does not fit.
    /// </summary>
    private sealed class ReportWriter : IDisposable
    {
        private const string FontFamily = "Arial";
        private const double Margin = 40;
        private const double ColumnGap = 24;
        private readonly PdfDocument _document;
        private readonly PageSize _pageSize;
        /// <summary>
        /// Assigned by NewPage in the constructor before any drawing call, and replaced on every
        /// page break.
        /// </summary>
        private XGraphics _graphics = null!;
        private double _contentWidth;
        private double _bottom;
        /// <summary>
        /// Top of the next line to draw, in points from the page top; reset to the margin on each
        /// new page.
        /// </summary>
        private double _y;

        public ReportWriter(PdfDocument document, CauseEffectPdfPageSize pageSize)
        {
            _document = document;
            // Any page size other than A2 or A3 maps to A4.
            _pageSize = pageSize switch
            {
                CauseEffectPdfPageSize.A2 => PageSize.A2,
                CauseEffectPdfPageSize.A3 => PageSize.A3,
                _ => PageSize.A4
            };
            NewPage();
        }

        public XFont Heading { get; } = new(FontFamily, 14, XFontStyleEx.Bold);
        public XFont Bold { get; } = new(FontFamily, 10, XFontStyleEx.Bold);
        public XFont Italic { get; } = new(FontFamily, 10, XFontStyleEx.Italic);
        public XFont Regular { get; } = new(FontFamily, 10);

        /// <summary>
        /// Wraps to the content width less the indent and draws at that indent; on A4 landscape the
        /// content width is 762 points, so an indent of 16 wraps at 746.
        /// </summary>
        public void Text(string text, XFont font, double indent = 0) =>
            Rows(font, (Wrap(text, font, _contentWidth - indent), indent));

        public void Columns(string left, string right, XFont font)
        {
            // Two equal columns share the width after the gap: on A4 landscape (762 - 24) / 2 =
            // 369 points each, with the right column starting 393 points from the margin.
            var width = (_contentWidth - ColumnGap) / 2;
            Rows(font, (Wrap(left, font, width), 0), (Wrap(right, font, width), width + ColumnGap));
        }

        /// <summary>
        /// Moves down without a page check; the next Rows call starts a new page if the following
        /// line no longer fits.
        /// </summary>
        public void Gap() => _y += 8;

        public void Rule()
        {
            Gap();
            // Drawn at the current position with no fit check, so a rule near the bottom can fall
            // below the content area.
            _graphics.DrawLine(XPens.LightGray, Margin, _y, Margin + _contentWidth, _y);
            Gap();
        }

        public void Image(string path)
        {
            using var image = XImage.FromFile(path);
            const double height = 48;
            // The image is scaled to 48 points high with its aspect ratio kept; a 200 by 100 pixel
            // logo is drawn 96 points wide. No page-fit check is made, which holds in the title
            // block because it is drawn first on a fresh page.
            _graphics.DrawImage(image, Margin, _y, height * image.PixelWidth / image.PixelHeight, height);
            _y += height + 8;
        }

        public void Dispose() => _graphics.Dispose();

        private void NewPage()
        {
            // The null-conditional covers the first call from the constructor, when no graphics
            // exist yet.
            _graphics?.Dispose();
            var page = _document.AddPage();
            page.Size = _pageSize;
            page.Orientation = PageOrientation.Landscape;
            _graphics = XGraphics.FromPdfPage(page);
            // Dimensions are read after both the size and the landscape orientation are set; for
            // A4 landscape, 842 by 595 points, the content width is 762 and the bottom limit 555.
            _contentWidth = page.Width.Point - 2 * Margin;
            _bottom = page.Height.Point - Margin;
            _y = Margin;
        }

        /// <summary>
        /// Draws each column's lines side by side, row by row, so a long block breaks across pages.
        /// </summary>
        private void Rows(XFont font, params (List<string> Lines, double Offset)[] columns)
        {
            // Rows are spaced at 1.15 times the font's line height.
            var lineHeight = font.GetHeight() * 1.15;
            // The row count is that of the longest column, so a shorter column simply leaves
            // blanks below its text; when every column is empty nothing is drawn and the position
            // does not move.
            for (var row = 0; row < columns.Max(column => column.Lines.Count); row++)
            {
                // Checked before each row rather than once per block, so a long block breaks
                // across pages and both columns break at the same row.
                if (_y + lineHeight > _bottom)
                {
                    NewPage();
                }

                foreach (var (lines, offset) in columns.Where(column => row < column.Lines.Count))
                {
                    // Top-left alignment makes _y the top of the text line, matching how the
                    // position is advanced.
                    _graphics.DrawString(lines[row], font, XBrushes.Black, Margin + offset, _y, XStringFormats.TopLeft);
                }

                _y += lineHeight;
            }
        }

        /// <summary>
        /// Breaks text into lines no wider than the width; a single word wider than that keeps a line
        /// of its own. Blank text gives no lines.
        /// </summary>
        private List<string> Wrap(string text, XFont font, double width)
        {
            var lines = new List<string>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return lines;
            }

            // Each newline starts a new paragraph, and a trailing carriage return is trimmed so
            // Windows line endings wrap the same way.
            foreach (var paragraph in text.Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.TrimEnd('\r').Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    // The non-empty check places the first word of a line even when it is too
                    // wide. Example: with a width of 100, if "alpha beta" measures wider than 100,
                    // "alpha" becomes a line and "beta" starts the next.
                    if (line.Length > 0 && _graphics.MeasureString(candidate, font).Width > width)
                    {
                        lines.Add(line);
                        candidate = word;
                    }

                    line = candidate;
                }

                // The last line of each paragraph is kept even when empty, so a blank line in the
                // text becomes an empty row of vertical space.
                lines.Add(line);
            }

            return lines;
        }
    }
}
