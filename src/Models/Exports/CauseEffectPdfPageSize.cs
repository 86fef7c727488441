/*
 * Page sizes offered for cause-and-effect PDF exports: A4, A3 and A2.
 */
namespace BelvoTec.Studio.Models.Exports;

public enum CauseEffectPdfPageSize
{
    A4,
    A3,
    A2
}
