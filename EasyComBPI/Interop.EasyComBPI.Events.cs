/*
 * Lets managed code subscribe to the BearbeiteAntwort callback of a COM event source through the
 * _IEventSink_Event event. Adding or removing a handler goes through add_BearbeiteAntwort and
 * remove_BearbeiteAntwort of _IEventSink_EventProvider. The COM object then calls BearbeiteAntwort
 * on an _IEventSink_SinkHelper, which hands the answer string to its stored delegate. When the
 * provider is finalized, Release unadvises every helper in m_aEventSinkHelpers by its cookie and
 * lets go of m_ConnectionPoint.
 */
namespace EasyComBPI {
    using System;
    using System.Runtime.InteropServices;

    // The rest of the event glue that the type-library importer generates for the _IEventSink
    // source interface: the sink interface, its event interface and delegate, and the sink helper
    // that the connection point calls back.

    [ComImport, Guid("B3DA6524-9293-4140-B9E3-E7F7AD220DE1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IEventSink {
        /// <summary>
        /// The COM source fires this by dispatch ID 1 and passes the answer as a BSTR.
        /// </summary>
        [DispId(1)]
        void BearbeiteAntwort([MarshalAs(UnmanagedType.BStr)] string antwort);
    }

    public delegate void _IEventSink_BearbeiteAntwortEventHandler(string antwort);

    [ComEventInterface(typeof(_IEventSink), typeof(_IEventSink_EventProvider)), ComVisible(false)]
    public interface _IEventSink_Event {
        event _IEventSink_BearbeiteAntwortEventHandler BearbeiteAntwort;
    }

    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IEventSink_SinkHelper : _IEventSink {
        /// <summary>
        /// Release passes this cookie to Unadvise. It stays 0 until the helper has been advised.
        /// </summary>
        public int m_dwCookie;
        public _IEventSink_BearbeiteAntwortEventHandler m_BearbeiteAntwortDelegate;

        internal _IEventSink_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_BearbeiteAntwortDelegate = null;
        }

        /// <summary>
        /// Runs when the COM object calls back. With no delegate stored, the answer is dropped.
        /// </summary>
        public void BearbeiteAntwort(string antwort) {
            if ((this.m_BearbeiteAntwortDelegate != null)) {
                this.m_BearbeiteAntwortDelegate(antwort);
            }
        }
    }

    internal sealed partial class _IEventSink_EventProvider {
        event _IEventSink_BearbeiteAntwortEventHandler _IEventSink_Event.BearbeiteAntwort {
            add { this.add_BearbeiteAntwort(value); }
            remove { this.remove_BearbeiteAntwort(value); }
        }

        /// <summary>
        /// A finalizer must not throw, which is why Release swallows every exception.
        /// </summary>
        ~_IEventSink_EventProvider() {
            this.Release();
        }

        // Detaches every sink that is still advised and releases the connection point.
        private void Release() {
            // Locks on the provider itself, so Release cannot interleave with other code that
            // locks the same instance.
            System.Threading.Monitor.Enter(this);
            try {
                // This is null after a first Release, so a second call does nothing.
                if ((this.m_ConnectionPoint != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) {
                        _IEventSink_SinkHelper sinkHelper = ((_IEventSink_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    if (Marshal.IsComObject(this.m_ConnectionPoint)) {
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    }
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            } catch (System.Exception) {
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
