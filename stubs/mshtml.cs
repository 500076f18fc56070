// Stand-in for Internet Explorer's mshtml document types, which do not exist outside Windows.
// Types only: nothing here renders or parses a page.

namespace mshtml
{
    public interface HTMLDocument
    {
    }

    public interface HTMLBody
    {
    }

    public interface DispHTMLDocument
    {
        object body { get; }
    }
}
