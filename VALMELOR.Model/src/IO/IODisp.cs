/*
 * Runs work on one background IO thread fed by a blocking queue. Invoke queues a job and blocks
 * until it has run, then returns its result or rethrows its exception. Post queues the work and
 * returns at once. The thread starts on first use, and calls made on the IO thread itself run
 * inline. Sync jobs signal completion through a ManualResetEvent that the waiting caller disposes.
 */
using System.Collections.Concurrent;

namespace VALMELOR.Model.IO {
    public abstract class Job {
        /// <summary>
        /// Set when the work throws, for the waiting caller or the callback to inspect.
        /// </summary>
        public Exception Exc { get; set; }

        protected Job() { }

        public abstract void Do();
    }

    public abstract class SyncJob:Job {
        protected readonly ManualResetEvent _event;

        protected SyncJob(){
            _event = new ManualResetEvent(false);
        }

        /// <summary>
        /// Blocks until Do has finished, then disposes the event, so this must be the last wait on
        /// the job.
        /// </summary>
        public void Sync() {
            _event.WaitOne();
            _event.Dispose();
        }
    }

    public class InvokeJob<T>:SyncJob {
        public InvokeJob() { }

        public Func<T?> Func { get; set; }

        /// <summary>
        /// The event is set on both paths so a waiting caller is never left blocked; on failure
        /// Result keeps its default.
        /// </summary>
        public override void Do() {
            try {
                Result = Func.Invoke();
                _event.Set();
            }
            catch (Exception e) {
                Exc = e;
                _event.Set();
            }
        }

        public T? Result {
            get {
                // Reading the result blocks until the job has run.
                _event.WaitOne();
                return _result;
            }
            set {
                _result = value;
            }
        }

        private T? _result;
    }

    public class ActionJob :SyncJob{
        public Action? Action { get; set; }

        public override void Do() {
            try {
                Action?.Invoke();
                _event.Set();
            }
            catch (Exception e) {
                Exc = e;
                _event.Set();
            }
        }

        public ActionJob() { }
    }

    public class CallbackJob : Job {
        public CallbackJob(Action? act, Action<Job>? cb) {
            _act = act;
            _cb = cb;
        }

        public override void Do() {
            _act?.Invoke();
        }

        public void Callback(Job job) {
            _cb?.Invoke(job);
        }

        private Action? _act;
        private Action<Job>? _cb;
    }

    public class IODisp {
        private IODisp() { }

        public static IODisp Get() {
            return _instance;
        }

        private void _StartLoopIfNeed() {
            // The check is repeated under the lock so that concurrent first callers start only one
            // thread. IsBackground keeps the thread from holding the process open.
            if (_ioThd == null) {
                lock (_iolock) {
                    if (_ioThd == null) {
                        _ioThd = new Thread(loop) { IsBackground = true };
                        _ioThd.Start();
                    }
                }
            }
        }

        private void _Sched(object? job) {
            if (job is not null) {
                _jobs.Add(job);
            }
        }

        private bool _CheckAccess()
            => (Thread.CurrentThread.ManagedThreadId == _ioThd.ManagedThreadId);

        public T? Invoke<T>(Func<T?> func) {
            _StartLoopIfNeed();
            // On the IO thread the function runs directly, because queuing it and waiting would
            // block the only thread that could run it.
            if(_CheckAccess()) {
                return func.Invoke();
            }

            InvokeJob<T> job = new InvokeJob<T> {
                Func = func
            };

            _Sched(job);//传递给IO处理线程

            //等待结果
            T? ret = job.Result;
            // Reading Result already waited for Do, so Sync returns at once and disposes the
            // event; this is why Result is read first.
            job.Sync();
            if (job.Exc != null) {
                throw job.Exc;
            }

            return ret;
        }

        public void Invoke(Action act) {
            _StartLoopIfNeed();
            if (_CheckAccess()) {
                act.Invoke();
                return;
            }

            ActionJob job = new ActionJob{
                Action = act
            };

            _Sched(job);

            //等待结果
            job.Sync();
            if(job.Exc != null) {
                throw job.Exc;
            }
        }

        public void Post(Action? func) {
            _StartLoopIfNeed();
            // A bare Action is queued as it is; the loop catches anything it throws and keeps no
            // record of it.
            _Sched(func);
        }

        public void Post(Action? func, Action<Job>? cb) {
            _StartLoopIfNeed();
            _Sched(new CallbackJob(func, cb));
        }

        public void Flush() {
            // An empty job waits behind everything already queued, so this returns once those jobs
            // have run.
            Invoke(() => { });
        }

        private void loop() {
            while (true) {
                object? job = _jobs.Take();
                if (job == null) {
                    break;
                }

                try {
                    if (job is Job j) {
                        j.Do();
                    }
                    else if (job is Action action) {
                        action.Invoke();
                    }
                }
                catch(Exception e) {
                    if (job is Job j) {
                        j.Exc = e;
                    }
                }
                finally {
                    // The callback runs even when the action threw, and in that case receives the
                    // job with Exc set.
                    if(job is CallbackJob cbJob) {
                        cbJob.Callback(cbJob);
                    }
                }
            }
        }

        private static IODisp _instance = new IODisp();
        private Thread? _ioThd;
        private readonly object _iolock = new object();
        private readonly BlockingCollection<object?> _jobs = new BlockingCollection<object?>();
    }

}
