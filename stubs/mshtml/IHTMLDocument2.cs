// Stand-in for the MSHTML document interface; no browser document implements it here, so callers find none.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        bool execCommand(string cmdID, bool showUI, object value);
    }
}
