/*
 * Keeps a single shared designer page for the process, replacing it only after the current page
 * agrees to give up its document.
 */
using System.Windows;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Views;

namespace BelvoTec.Studio.Services;

public static class LogicDesignerSessionService
{
    private static LogicDesignerPage? _activePage;

    public static LogicDesignerPage GetOrCreatePage()
    {
        return _activePage ??= new LogicDesignerPage(null);
    }

    public static bool TryOpenDocument(LogicDesignerDocument document, Window? owner, out LogicDesignerPage page)
    {
        if (_activePage is not null && !_activePage.ConfirmDocumentReplacement(owner))
        {
            page = _activePage;
            return false;
        }

        // A page opened this way starts marked unsaved, so it is treated as having unsaved
        // changes.
        _activePage = new LogicDesignerPage(document);
        _activePage.MarkSessionDocumentUnsaved();
        page = _activePage;
        return true;
    }

    /// <summary>
    /// With no page yet, closing is allowed.
    /// </summary>
    public static bool ConfirmApplicationClose(Window? owner) => _activePage?.ConfirmApplicationClose(owner) ?? true;
}
