/*
 * Base for one request and reply exchange over a scale connection. The constructor subscribes to
 * the connection's lines, a subclass sends its request in ExecuteCommand, and each line whose
 * start matches a filter goes to OnCommandResponseReceived. The subclass calls Finish once it has
 * what it needs, which unsubscribes and sets the flag that WaitForFinish polls. Connection
 * completion also finishes the command, and an error stored by OnError is rethrown to the waiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Mettler.Driver.Internal.Command
{
    public abstract class AbstractCommand : IObserver<string>
    {
        private readonly IDisposable _subscription;
        private readonly IScaleConnection _connection;
        private readonly IEnumerable<string> _respondStartWithFilters;
        private bool _finished = false;
        private Exception _error;

        public abstract void ExecuteCommand();

        protected abstract void OnCommandResponseReceived(string command);

        internal AbstractCommand(IScaleConnection scaleConnection, IEnumerable<string> respondStartWithFilters)
        {
            _connection = scaleConnection;
            // Subscribing here, before ExecuteCommand sends anything, means a quick reply cannot
            // arrive before the command is listening.
            _subscription = scaleConnection.Subscribe(this);
            _respondStartWithFilters = respondStartWithFilters;
        }

        protected void SendCommand(string command)
        {
            _connection.SendCommand(command);
        }

        protected void Finish()
        {
            _subscription.Dispose();
            _finished = true;
        }

        /// <summary>
        /// Polls every 100 ms, and timeoutAfter (in ms) drops by 100 after each check: 1000 throws
        /// on the eleventh check, after about 1.1 s, and null waits indefinitely. A normal return
        /// is always true.
        /// </summary>
        public async Task<bool> WaitForFinish(int? timeoutAfter = null)
        {
            while (!_finished)
            {
                const int pollingIntervalInMs = 100;

                await Task.Delay(pollingIntervalInMs);

                if (timeoutAfter.HasValue)
                {
                    if (timeoutAfter <= 0)
                    {
                        _subscription?.Dispose();
                        throw new TimeoutException("Mettler command did not finish in time");
                    }

                    timeoutAfter = timeoutAfter == null ? (int?) null : timeoutAfter - pollingIntervalInMs;
                }
            }

            if (_error != null)
            {
                ExceptionDispatchInfo.Capture(_error).Throw();
            }

            return _finished; 
        }

        public void OnNext(string value)
        {
            // Simply drop messages that are not expected
            if (_respondStartWithFilters.Any(f => value.StartsWith(f, StringComparison.OrdinalIgnoreCase)))
            {
                OnCommandResponseReceived(value);
            }
        }

        public void OnError(Exception error)
        {
            _error = error;
            Finish();
        }

        public void OnCompleted()
        {
            Finish();
        }
    }
}
