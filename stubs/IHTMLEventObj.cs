// Stand-in for MSHTML's IHTMLEventObj, the renderer's event object. The renderer (MSHTML) is not
// here and is not rebuilt; the sink helpers only hand this object on to their handlers and call
// none of its members, so the stand-in has none.
namespace MSHTML
{
	public interface IHTMLEventObj
	{
	}
}
