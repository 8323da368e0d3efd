// Stand-in for the host's automation plumbing (STA invoker, automation flag, tool automation lock,
// enumerator wrapper). Not the host's code: written from how src/ calls it.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace torneTec.Common.Automation
{
    /// <summary>Marshals automation calls onto the thread that created the invoker.</summary>
    public class STAInvoker
    {
        public delegate T STACallWrapper<T>();
        public delegate TResult STACallWrapper<TResult, TArg>(TArg arg);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<T>(T arg);

        [ThreadStatic]
        private static STAInvoker runningFor;

        private readonly Thread ownerThread = Thread.CurrentThread;
        private readonly SynchronizationContext ownerContext = SynchronizationContext.Current;

        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != ownerThread && runningFor != this; }
        }

        public T Call<T>(STACallWrapper<T> call)
        {
            T result = default(T);
            Run(() => result = call());
            return result;
        }

        public TResult Call<TResult, TArg>(STACallWrapper<TResult, TArg> call, TArg arg)
        {
            TResult result = default(TResult);
            Run(() => result = call(arg));
            return result;
        }

        public void Call(STACallWrapperVoid call)
        {
            Run(() => call());
        }

        public void Call<T>(STACallWrapperVoid<T> call, T arg)
        {
            Run(() => call(arg));
        }

        private void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            SendOrPostCallback body = state =>
            {
                STAInvoker outer = runningFor;
                runningFor = this;
                try { action(); }
                catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                finally { runningFor = outer; }
            };
            // Without a message loop on the owner thread, the call runs here as if it were there.
            if (ownerContext != null && ownerThread.IsAlive)
                ownerContext.Send(body, null);
            else
                body(null);
            error?.Throw();
        }
    }

    /// <summary>Marks the calls made on this thread, while the scope is open, as automation calls.</summary>
    public sealed class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static bool isAutomated;

        private readonly bool outer;
        private bool disposed;

        public AutomationFlag(bool automated)
        {
            outer = isAutomated;
            isAutomated = automated;
        }

        public static bool IsAutomated
        {
            get { return isAutomated; }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                isAutomated = outer;
            }
        }
    }
}

namespace torneTec.ControlDesk.ReentrancyLib.Sync
{
    /// <summary>The tool automation lock: one holder at a time, re-entrant on its thread.</summary>
    public static class ReentrancyLock
    {
        private static readonly object toolAutomation = new object();

        public static IDisposable GetToolautomationLock()
        {
            return new Holder(toolAutomation);
        }

        private sealed class Holder : IDisposable
        {
            private object held;

            public Holder(object lockObject)
            {
                Monitor.Enter(lockObject);
                held = lockObject;
            }

            public void Dispose()
            {
                if (held != null)
                {
                    Monitor.Exit(held);
                    held = null;
                }
            }
        }
    }
}

namespace torneTec.Common.Types.Automation
{
    /// <summary>Hands an enumerator to automation clients.</summary>
    public class GenericEnumeratorWrapper : IEnumerator
    {
        private readonly IEnumerator inner;

        public GenericEnumeratorWrapper(IEnumerator inner)
        {
            this.inner = inner;
        }

        public object Current
        {
            get { return inner.Current; }
        }

        public bool MoveNext()
        {
            return inner.MoveNext();
        }

        public void Reset()
        {
            inner.Reset();
        }
    }
}
