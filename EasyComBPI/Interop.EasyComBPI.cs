/*
 * Bridges .NET handlers for the BearbeiteAntwort event to a COM connection point found on the
 * container passed to the constructor. Each add creates a sink helper, advises it on the
 * connection point and keeps it with its cookie and delegate. Remove unadvises the first helper
 * holding an equal delegate. When that helper was the last one, remove releases the connection
 * point and clears the list, so the next add runs Init again. Both add and remove lock on this
 * instance.
 */
namespace EasyComBPI {
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _IEventSink_EventProvider : _IEventSink_Event, IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler, in the order they were added.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Stays null until the first add, and is set back to null after the last handler is
        /// removed; add checks it to decide whether Init must run.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            // Interface ID used to look up the matching connection point on the container.
            System.Guid IID = new System.Guid(new byte[] { 
            36,101,218,179,147,146,64,65,185,227,231, 247,173,34,13,225});
            m_ConnectionPointContainer.FindConnectionPoint(ref IID, out connectionPoint);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)connectionPoint;
            // Creates a new empty list each time Init runs, so helpers left over from an earlier
            // cycle are not reused.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_BearbeiteAntwort(_IEventSink_BearbeiteAntwortEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IEventSink_SinkHelper sinkHelper = new _IEventSink_SinkHelper();
                int cookie = 0;
                // The cookie returned here is the only handle that Unadvise in remove accepts for
                // this sink.
                m_ConnectionPoint.Advise(sinkHelper, out cookie); // add a connection point and return a token
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_BearbeiteAntwortDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_BearbeiteAntwort(_IEventSink_BearbeiteAntwortEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < count)) {
                        do {
                            _IEventSink_SinkHelper sinkHelper = ((_IEventSink_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Matches by delegate equality, so adding the same handler twice needs
                            // two removes.
                            if (((sinkHelper.m_BearbeiteAntwortDelegate != null) && sinkHelper.m_BearbeiteAntwortDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Count was read before RemoveAt, so a value above 1 means other
                                // helpers remain and the connection point stays open.
                                if ((1 < count)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < count));
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The container is cast right away, so an object without IConnectionPointContainer fails
        /// here rather than on the first add.
        /// </summary>
        public _IEventSink_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() 
        {
            this.Release();
            System.GC.SuppressFinalize(this);
        }
    }
}
