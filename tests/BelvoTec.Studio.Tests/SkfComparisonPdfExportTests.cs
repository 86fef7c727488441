/*
 * Compares the generated baseline and compared SKF archives and exports the result as an A2 PDF.
 * The file is then read back with PdfPig to check the summary, the moved device's before and after
 * values, and the page size.
 */
using BelvoTec.Studio.Models.Exports;
using BelvoTec.Studio.Services.Comparison;
using BelvoTec.Studio.Services.Pdf;
using UglyToad.PdfPig;

namespace BelvoTec.Studio.Tests;

public class SkfComparisonPdfExportTests
{
    [Fact]
    public void Export_WritesTheComparisonOnLandscapePagesOfTheChosenSize()
    {
        // Passing true keeps the first archive as the baseline.
        var result = new SkfComparisonService().CompareFiles(SkfTestFiles.WriteBaseline(), SkfTestFiles.WriteCompared(), true);
        var path = Path.Combine(Path.GetDirectoryName(result.ComparedPath)!, "report.pdf");

        new SkfComparisonPdfExportService().Export(result, new CauseEffectPdfOptions { PageSize = CauseEffectPdfPageSize.A2 }, path);

        using var pdf = PdfDocument.Open(path);
        // The text of all pages is joined so the assertions hold wherever the lines fall.
        var text = string.Join(" ", pdf.GetPages().Select(page => page.Text));
        Assert.Contains(result.Summary, text);
        Assert.Contains("Panel 1 / Loop 1 / Address 3", text);
        Assert.Contains("Baseline: Soteria Optical Smoke · Zone 2", text);
        Assert.Contains("Compared: Soteria Optical Smoke · Zone 1", text);
        var page = pdf.GetPage(1);
        // A2 is 420 × 594 mm, which at 72 points an inch gives 1190.55 × 1683.78. Rounding gives
        // 1191 × 1684, and width above height means landscape.
        Assert.Equal((1684, 1191), ((int)Math.Round(page.Width), (int)Math.Round(page.Height)));
    }
}
