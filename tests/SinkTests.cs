/*
 * Drives MSHTML event sink helpers directly: an event with no handler assigned does nothing and
 * returns false, and an assigned delegate field receives the call, decides the return value and
 * gets any event object.
 */
using MSHTML;
using Xunit;

/// <summary>The MSHTML sinks, fired as the renderer fires them.</summary>
public class SinkTests
{
    /// <summary>
    /// Empty event object; only its identity matters, since the tests check that the same instance
    /// reaches the handler.
    /// </summary>
    class EventObj : IHTMLEventObj
    {
    }

    [Fact]
    public void Button_events_call_their_handlers()
    {
        HTMLButtonElementEvents_SinkHelper sink = new HTMLButtonElementEvents_SinkHelper();
        Assert.False(sink.onclick());
        sink.m_onclickDelegate = () => true;
        sink.m_onhelpDelegate = () => false;
        Assert.True(sink.onclick());
        Assert.False(sink.onhelp());

        // With no keydown handler assigned, the call must not throw.
        sink.onkeydown();
        int calls = 0;
        sink.m_onkeydownDelegate = () => calls++;
        sink.onkeydown();
        Assert.Equal(1, calls);
    }

    [Fact]
    public void Text_input_handlers_get_the_event_object()
    {
        HTMLInputTextElementEvents2_SinkHelper sink = new HTMLInputTextElementEvents2_SinkHelper();
        EventObj e = new EventObj();
        Assert.False(sink.onchange(e));
        sink.onselect(e);

        IHTMLEventObj got = null;
        sink.m_onchangeDelegate = a => { got = a; return true; };
        Assert.True(sink.onchange(e));
        Assert.Same(e, got);
        sink.m_onkeypressDelegate = a => false;
        Assert.False(sink.onkeypress(e));

        got = null;
        sink.m_onselectDelegate = a => got = a;
        sink.onselect(e);
        Assert.Same(e, got);
    }
}
