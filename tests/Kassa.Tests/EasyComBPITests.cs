/*
 * Checks the generated event provider that connects managed BearbeiteAntwort handlers to a COM
 * connection point. TerminalConnectionPoint acts as both the container and the point and records
 * the sinks it is advised. The provider type is looked up by name and constructed with it. Adding
 * a handler advises a sink, Answer calls BearbeiteAntwort on every sink, removing a handler
 * unadvises its sink, and disposing the provider releases the sinks that remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using EasyComBPI;
using Xunit;

namespace Kassa.Tests
{
    public class EasyComBPITests
    {
        /// <summary>The terminal's side of the event glue: a managed connection point that keeps the advised sinks.</summary>
        private sealed class TerminalConnectionPoint : IConnectionPointContainer, IConnectionPoint
        {
            /// <summary>
            /// Keyed by the cookie that Advise hands out; the test reads the count to see how many
            /// sinks are still advised.
            /// </summary>
            public readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();
            /// <summary>
            /// Set by FindConnectionPoint; the test expects the provider to ask for the GUID of
            /// _IEventSink.
            /// </summary>
            public Guid RequestedIID;
            private int m_lastCookie;

            public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { RequestedIID = riid; ppCP = this; }
            /// <summary>
            /// Cookies start at 1 and only grow, so Dictionary.Add never meets a duplicate key.
            /// </summary>
            public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = ++m_lastCookie; Sinks.Add(pdwCookie, pUnkSink); }
            public void Unadvise(int dwCookie) { Sinks.Remove(dwCookie); }
            public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_IEventSink).GUID; }
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
            /// <summary>
            /// Both enumerations throw, so the test passes only if the provider never enumerates.
            /// </summary>
            public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException("the event glue does not enumerate"); }
            public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException("the event glue does not enumerate"); }

            /// <summary>The terminal answers: every advised sink gets BearbeiteAntwort.</summary>
            public void Answer(string antwort)
            {
                // ToList copies the sinks first, so a sink that is removed during a callback does
                // not break the loop.
                foreach (_IEventSink sink in Sinks.Values.ToList())
                    sink.BearbeiteAntwort(antwort);
            }
        }

        [Fact]
        public void Subscribing_AdvisesSinksThatForwardTerminalAnswersUntilUnsubscribed()
        {
            var terminal = new TerminalConnectionPoint();
            // The provider is found by its name in the interop assembly and is given the
            // connection point as its constructor argument.
            var events = (_IEventSink_Event)Activator.CreateInstance(
                typeof(_IEventSink_Event).Assembly.GetType("EasyComBPI._IEventSink_EventProvider"), terminal);
            var answers = new List<string>();
            _IEventSink_BearbeiteAntwortEventHandler first = a => answers.Add("1:" + a), second = a => answers.Add("2:" + a);

            events.BearbeiteAntwort += first;
            // Each handler gets its own sink: after the first one is removed, exactly one sink is
            // left.
            events.BearbeiteAntwort += second;
            terminal.Answer("OK");
            events.BearbeiteAntwort -= first;
            terminal.Answer("ABBRUCH");
            Assert.Single(terminal.Sinks);
            ((IDisposable)events).Dispose();

            Assert.Equal(typeof(_IEventSink).GUID, terminal.RequestedIID);
            // "OK" reached both handlers, while "ABBRUCH" came after the first handler was removed
            // and so reached only the second.
            Assert.Equal(new[] { "1:OK", "2:OK", "2:ABBRUCH" }, answers);
            Assert.Empty(terminal.Sinks);
        }
    }
}
