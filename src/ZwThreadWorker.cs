/*
 * Wraps a Thread that runs a parameterized entry in a single-threaded apartment, with start,
 * liveness, abort and wait helpers. The static Start builds and starts a worker in one call. The
 * packer base keeps that worker to tell whether a run is still going.
 */
using System;
using System.Linq;
using System.Threading;

namespace WelroVex
{
    public class ZwThreadWorker
    {
        private Thread m_workThread = null;
        private object m_threadParam = null;

        public ZwThreadWorker(ParameterizedThreadStart entry)
        {
            m_workThread = new Thread(entry);
            // The apartment state must be set before the thread starts, so both constructors set
            // it here.
            m_workThread.SetApartmentState(ApartmentState.STA);
        }

        public ZwThreadWorker(ParameterizedThreadStart entry, object param)
        {
            m_workThread = new Thread(entry);
            m_workThread.SetApartmentState(ApartmentState.STA);
            m_threadParam = param;
        }

        public object Parameter
        { get { return m_threadParam; } }

        public void Start()
        {
            m_workThread.Start(m_threadParam);
        }

        public void Start(object param)
        {
            m_workThread.Start(param);
        }

        public static ZwThreadWorker Start(ParameterizedThreadStart entry,object param)
        {
            ZwThreadWorker worker = new ZwThreadWorker(entry, param);
            worker.Start();
            return worker;
        }

        public bool IsWorking()
        {
            // A worker counts as working from Start until its thread stops or aborts. A worker
            // that was never started or has been cleared is not working.
            return m_workThread != null && !m_workThread.ThreadState.HasFlag(ThreadState.Unstarted) &&
                !m_workThread.ThreadState.HasFlag(ThreadState.Aborted) && !m_workThread.ThreadState.HasFlag(ThreadState.Stopped);
        }

        public void Abort()
        {
            // Only the first abort request aborts, joins and clears the worker. If an abort is
            // already pending, it waits without limit for the thread to end.
            if (IsWorking())
            {
                if (!m_workThread.ThreadState.HasFlag(ThreadState.AbortRequested))
                {
                    m_workThread.Abort();
                    m_workThread.Join();
                    m_workThread = null;
                    m_threadParam = null;
                }
                else
                { 
                    Wait(Timeout.InfiniteTimeSpan);
                }
            }
        }

        public bool Wait(TimeSpan timeOut)
        {
            // True when the thread ends within timeOut.
            return m_workThread.Join(timeOut);
        }
        public ThreadState ThreadState
        { get { return m_workThread.ThreadState; } }
    }
}
