// Stand-in for the browser engine's COM object model (mshtml, assembly Microsoft.mshtml), which is
// not served: a plain stand-in with only the members the desktop program calls on a browser's
// Document. A document that is not one of these types fails the program's cast, which it catches.
namespace mshtml
{
    public interface IHTMLElement
    {
    }

    public interface HTMLInputElement : IHTMLElement
    {
        string value { get; set; }
    }

    public interface IHTMLDocument2
    {
        string cookie { get; set; }
        void clear();
    }

    public interface HTMLDocument : IHTMLDocument2
    {
        IHTMLElement getElementById(string v);
    }
}
