using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using privitix.classes.interop;

namespace Kassa.Tests
{
    /// <summary>
    /// The web page's side of frmWebTouch, as WebView2 plays it: one STA thread running a WinForms message loop (the
    /// window's UI thread), on which wbv is made, frmWebTouch.InitAsync's Init calls are made and every call of the page
    /// is delivered (and awaited there). Scripts sent to the page are kept in <see cref="Js"/>.
    /// </summary>
    public sealed class Page : IDisposable
    {
        private static readonly TimeSpan s_timeout = TimeSpan.FromSeconds(90);
        private static Form s_window;
        public WebTouchInterop Wbv { get; private set; }
        public readonly List<string> Js = new List<string>();

        /// <summary>The window's UI thread, started before any test touches WinForms, as Program.Main's thread is in the program.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StartUiThread()
        {
            // Mono lacks OleDb (the legacy screens' Access connection, e.g. closed by SelectCustomerAsync): a connection it
            // made throws again when the finalizer disposes it, which ends the test process; only there it is let be
            var harmony = new HarmonyLib.Harmony("Kassa.Tests.Page");
            harmony.Patch(HarmonyLib.AccessTools.Method(typeof(System.Data.OleDb.OleDbConnection), "Dispose", new[] { typeof(bool) }),
                finalizer: new HarmonyLib.HarmonyMethod(typeof(Page), nameof(NoOleDb)));
            // Mono's X11 driver opens the display once, in XplatUI's type initializer, and is lost for the whole process
            // when that one XOpenDisplay fails, as it now and then does in a test process under Xvfb: there it is tried again
            harmony.Patch(HarmonyLib.AccessTools.Method(typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11"), "SetDisplay"),
                prefix: new HarmonyLib.HarmonyMethod(typeof(Page), nameof(OpenDisplayAgain)));
            var ready = new ManualResetEventSlim();
            Exception failed = null;
            var thread = new Thread(() =>
            {
                try { s_window = new Form { ShowInTaskbar = false, Opacity = 0 }; }
                catch (Exception ex) { failed = ex; ready.Set(); return; }
                s_window.Show(); // the first open form: the till shows its message boxes on its thread
                // the awaits of the page's calls continue on this thread, as WindowsFormsSynchronizationContext makes them
                // on Windows; Mono's posts through one control of the thread that happened to make the first context
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                ready.Set();
                Application.Run(s_window);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            if (failed != null) throw new InvalidOperationException("the UI thread could not make its window", failed);
        }

        private sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => s_window.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => s_window.Invoke(d, state);
            public override SynchronizationContext CreateCopy() => this;
        }

        private static Exception NoOleDb(Exception __exception) => __exception is NotImplementedException ? null : __exception;

        private static void OpenDisplayAgain(ref IntPtr display_handle)
        {
            for (int i = 0; display_handle == IntPtr.Zero && i < 50; i++)
            {
                Thread.Sleep(100);
                display_handle = XOpenDisplay(IntPtr.Zero);
            }
        }

        [System.Runtime.InteropServices.DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        /// <summary>The page opened: wbv made on the UI thread and frmWebTouch.InitAsync's Init calls made there.</summary>
        public Page()
        {
            Run(() =>
            {
                Wbv = new WebTouchInterop();
                Wbv.InteropFinished += (s, e) => { lock (Js) Js.Add(e.JavaScriptAction); };
                Wbv.RunJavaScriptOnWebView += (s, e) => { lock (Js) Js.Add(e.JavaScriptAction); };
                Wbv.InitLogin();
                Wbv.InitCustomerCard();
                Wbv.InitTimer();
                Wbv.InitPaymentControll();
                return Task.FromResult(0);
            });
        }

        /// <summary>The last script sent to the page.</summary>
        public string Last { get { lock (Js) return Js.Last(); } }

        public void Call(Action<WebTouchInterop> call) => Call(w => { call(w); return Task.FromResult(0); });

        public T Call<T>(Func<WebTouchInterop, T> call) => Call(w => Task.FromResult(call(w)));

        public void Call(Func<WebTouchInterop, Task> call) => Call(async w => { await call(w); return 0; });

        /// <summary>A call of the page on the UI thread, its awaits continuing there; its exception is thrown here.</summary>
        public T Call<T>(Func<WebTouchInterop, Task<T>> call) => Run(() => call(Wbv));

        /// <summary>A step on the window's UI thread (awaited there), as the program makes it there.</summary>
        public static T Run<T>(Func<Task<T>> step)
        {
            var done = new TaskCompletionSource<T>();
            s_window.BeginInvoke(new Action(async () =>
            {
                try { done.SetResult(await step()); }
                catch (Exception ex) { done.SetException(ex); }
            }));
            if (!done.Task.Wait(s_timeout))
                throw new TimeoutException("the call on the UI thread did not end");
            return done.Task.Result;
        }

        public void Dispose() => Call(w => w.StopAllTimers());
    }

    /// <summary>Closes the till's message boxes as a cashier would, answering <c>answer</c>, and keeps their text (the
    /// program shows them modal on the UI thread).</summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        private readonly DialogResult m_answer;
        private readonly System.Threading.Timer m_timer;

        public Dialogs(DialogResult answer = DialogResult.OK)
        {
            m_answer = answer;
            m_timer = new System.Threading.Timer(_ => CloseAll(), null, 200, 200);
        }

        private void CloseAll()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                if (f.IsHandleCreated && f.Modal)
                    f.BeginInvoke(new Action(() =>
                    {
                        lock (Texts) Texts.Add((f as privitix.frmMessageBox)?.MessageText ?? f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string
                            ?? f.Text + string.Concat(f.Controls.Cast<Control>().Select(c => " " + c.Text)));
                        if (f is privitix.frmMessageBox box) box.Result = m_answer;
                        // Mono's MessageBox: its button of the answer (Yes stands for OK and back)
                        Button button = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == m_answer.ToString())
                            ?? f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == (m_answer == DialogResult.Yes ? "OK" : m_answer == DialogResult.OK ? "Yes" : null));
                        if (button != null) button.PerformClick();
                        else f.Close();
                    }));
        }

        public void Dispose() => m_timer.Dispose();
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
