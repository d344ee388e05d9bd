/*
 * Exercises both event sinks by assigning handler lambdas to their public delegate fields and then
 * calling the like-named event methods, printing what each one returns; some events are called
 * with no handler set.
 */
using System;

namespace MSHTML
{
	/// <summary>
	/// Does the renderer's part: creates a button sink and a text input sink, attaches a few
	/// handlers and fires events on them, printing what each event answers.
	/// </summary>
	class Program
	{
		/// <summary>
		/// An empty implementation, used only as an object whose identity the input handlers
		/// compare against.
		/// </summary>
		class EventObj : IHTMLEventObj
		{
		}

		static void Main()
		{
			HTMLButtonElementEvents_SinkHelper button = new HTMLButtonElementEvents_SinkHelper();
			button.m_onclickDelegate = () => { Console.WriteLine("button: click handler runs"); return true; };
			button.m_oncontextmenuDelegate = () => false;
			button.m_onmouseoverDelegate = () => Console.WriteLine("button: mouseover handler runs");
			Console.WriteLine("button onclick -> " + button.onclick());
			Console.WriteLine("button oncontextmenu -> " + button.oncontextmenu());
			// m_ondblclickDelegate is never assigned, so this line prints whatever ondblclick
			// returns when its slot is null.
			Console.WriteLine("button ondblclick (no handler) -> " + button.ondblclick());
			button.onmouseover();
			button.onmouseout();
			Console.WriteLine("button onmouseout (no handler) -> dropped");

			HTMLInputTextElementEvents2_SinkHelper input = new HTMLInputTextElementEvents2_SinkHelper();
			IHTMLEventObj e = new EventObj();
			// a == e compares references, so this prints true only if the handler gets the very
			// object passed to onchange.
			input.m_onchangeDelegate = a => { Console.WriteLine("input: change handler got the event object: " + (a == e)); return true; };
			input.m_onkeydownDelegate = a => Console.WriteLine("input: keydown handler got the event object: " + (a == e));
			Console.WriteLine("input onchange -> " + input.onchange(e));
			Console.WriteLine("input onkeypress (no handler) -> " + input.onkeypress(e));
			input.onkeydown(e);
			input.onselect(e);
			Console.WriteLine("input onselect (no handler) -> dropped");
		}
	}
}
