/*
 * Wraps another paginator and exposes only the pages of a PageRange, renumbered from zero.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TalbeRia.Controls
{
    /// <summary>
    /// Represents a paginator that is configurable for a range of pages to print.
    /// </summary>
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private int _pageStart;
        private int _pageEnd;

        private DocumentPaginator _wrappedPage;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            // PageRange is one-based, so both ends become zero-based indices, and the end is then
            // capped at the wrapped document's last page. With PageFrom 3, PageTo 10 and six
            // pages, start is 2 and end is 5.
            _pageStart = pageRange.PageFrom - 1;
            _pageEnd = pageRange.PageTo - 1;
            _wrappedPage = paginator;

            _pageEnd = Math.Min(_pageEnd, _wrappedPage.PageCount - 1);
        }

        public override bool IsPageCountValid => true;

        public override DocumentPage GetPage(int pageNumber)
        {
            // Page 0 of this paginator is page _pageStart of the wrapped one.
            return _wrappedPage.GetPage(pageNumber + _pageStart);
        }

        public override int PageCount
        {
            get
            {
                // Gives 0 when the start lies past the document or after the end; otherwise gives
                // the inclusive span, which is 4 in the example above.
                if (_pageStart > _wrappedPage.PageCount - 1 || _pageStart > _pageEnd)
                {
                    return 0;
                }
                return _pageEnd - _pageStart + 1;
            }
        }

        public override Size PageSize
        {
            get => _wrappedPage.PageSize;
            set => _wrappedPage.PageSize = value;
        }

        public override IDocumentPaginatorSource Source => _wrappedPage.Source;
    }
}
