/*
 * Holds one SignalR hub connection for the whole process and exposes blocking calls over it.
 * Register must run first. It opens the connection and creates the hub proxy, relays two server
 * events to static events, and registers the client. It also stores the client name, connection id
 * and cancellation source that later calls send or wait on. The other methods invoke hub methods
 * by name, and most of them block up to Timeout, wrapping failures in a new Exception with a
 * resource message. UnregisterClient ends the session and resets all shared state so that Register
 * can run again.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Helpers;
using AN.InstrumentManager.Common.Infos;
using Newtonsoft.Json;
using SignalR.Client.Hubs;

namespace AN.InstrumentManager.Common.Proxies
{
    ///<summary>
    /// Class which manages and administrate the connection to the instrument manager
    /// </summary>
    public static class InstrumentManagerProxy
    {
        #region Private fields

        /// <summary>
        /// Set by Register and stopped and cleared by UnregisterClient; because the field is
        /// static, only one session exists per process.
        /// </summary>
        private static HubConnection _hubConnection;
        /// <summary>
        /// Used by every call after Register; it is null before Register and after
        /// UnregisterClient, so calls made then fail inside their try and surface as the wrapped
        /// exception.
        /// </summary>
        private static IHubProxy _imHubProxy;
        /// <summary>
        /// Sent as the first argument of every hub call so the server can tell which client is
        /// calling.
        /// </summary>
        private static string _clientName;
        /// <summary>
        /// Every Wait and continuation takes this token, so UnregisterClient's Cancel makes pending
        /// waits throw OperationCanceledException and cancels continuations that have not started.
        /// </summary>
        private static CancellationTokenSource _tokenSource;
        /// <summary>
        /// Task.Wait reads this value in milliseconds: 3,000,000 ms is 3,000 s, which is 50
        /// minutes.
        /// </summary>
        private const int Timeout = 3000000;
        /// <summary>
        /// Id returned by registration and sent with later calls; UnregisterClient treats an empty
        /// value as not registered.
        /// </summary>
        private static string _connectionId;

        #endregion

        #region Client Events
        public static event EventHandler<UnobservedTaskExceptionEventArgs> ExceptionOccurred;
        public static event EventHandler<SetActiveInstrumentEventArgs> ActiveInstrumentSet;
        public static event EventHandler<SetActiveInstrumentEventArgs> ActiveInstrumentChanged;
        public static event EventHandler<ProxyEventArgs<JsonInstrument>> ConnectionChanged;
        public static event EventHandler InstrumentManagerClosed;

        #endregion

        #region Public Methods

        ///<summary>
        ///Is called by client in order to attempt to register itself at Instrument Manager
        ///<param name="clientName">Client Name</param>
        ///<param name="culture">Culture</param>
        ///<param name="callbackAction">Callback Action</param>
        ///<param name="hubUrl">Hub Url</param>
        ///<remarks>  </remarks>
        /// </summary>
        public static void Register(string clientName, string culture, Action<ClientRegistrationData> callbackAction = null, string hubUrl = "")
        {
            // Created before anything waits, because every Wait below takes its token.
            _tokenSource = new CancellationTokenSource();

            ResourceHelper.SetCulture(culture);
            _clientName = clientName;
            // A non-empty hubUrl wins; a null or empty one falls back to the configured server
            // address.
            string url = !string.IsNullOrEmpty(hubUrl) ? hubUrl : SignalRServerInfo.Url;
            Trace.WriteLine(String.Format("IMProxy: Register called with from {0} on url {1} with culture {2}", clientName, url, culture));

            Task<ClientRegistrationData> task;
            try
            {
                _hubConnection = new HubConnection(url);
                _imHubProxy = _hubConnection.CreateProxy(SignalRServerInfo.HubName);

                // Wait returns false on timeout, and that becomes the not-connected error; a
                // failed start makes Wait throw, which the catch below wraps.
                if (!_hubConnection.Start().Wait(Timeout, _tokenSource.Token))
                {
                    throw new Exception(ResourceHelper.InstrumentManagerNotConnected);
                }

                // Handlers are attached after the connection starts but before registration is
                // invoked; each one re-raises with a null sender, because there is no instance,
                // and nothing happens if no one has subscribed.
                _imHubProxy.On<JsonInstrument>(SignalRServerInfo.Events.ConnectionChangedEvent.ToString(),
                    instrument =>
                    {
                        if (ConnectionChanged != null)
                        {
                            ConnectionChanged(null, new ProxyEventArgs<JsonInstrument>(instrument));
                        }
                    });
                _imHubProxy.On(SignalRServerInfo.Events.CloseEvent.ToString(), () =>
                {
                    if (InstrumentManagerClosed != null)
                    {
                        InstrumentManagerClosed(null, System.EventArgs.Empty);
                    }
                });


                // Only the invocation starts inside the try; waiting happens below, so a fault
                // seen while waiting propagates without the not-connected wrapper.
                task = _imHubProxy.Invoke<ClientRegistrationData>(SignalRServerInfo.Methods.Register.ToString(), clientName, culture);
            }
            catch (Exception e)
            {
                // Any failure while connecting, starting or subscribing surfaces as not-connected,
                // with the original exception kept as the inner one.
                throw new Exception(ResourceHelper.InstrumentManagerNotConnected, e);
            }


            task?.ContinueWith(t =>
            {
                if (t.IsFaulted || t.Exception != null || t.Result.Exception != null)
                {
                    throw new Exception(ResourceHelper.InstrumentManagerError, t.Exception ?? t.Result.Exception);
                }
            }, _tokenSource.Token);

            // The checks run in order: timeout gives not-connected, an exception reported by the
            // server gives a general error, and an empty driver list gives no-instrument; the id
            // is stored only after all of them pass.
            if (task != null && !task.Wait(Timeout, _tokenSource.Token))
            {
                throw new Exception(ResourceHelper.InstrumentManagerNotConnected);
            }
            if (task != null && task.Result != null && task.Result.Exception != null)
            {
                throw new Exception(ResourceHelper.InstrumentManagerError, task.Result.Exception);
            }
            if (task != null && task.Result != null && !task.Result.Drivers.Any())
            {
                throw new Exception(ResourceHelper.NoInstrumentConnected);
            }

            // Later calls send this id, and UnregisterClient skips the server call when it is
            // empty.
            _connectionId = task != null && task.Result != null ? task.Result.ConnectionId : string.Empty;
            // The callback runs once, here, after the checks pass.
            if (callbackAction != null)
            {
                callbackAction(task.Result);
            }
        }

        ///<summary>
        ///Is called by Client in order to obtain worklist
        ///<param name="instrumentType">Instrument Type</param>
        ///<param name="callback">Callback Action</param>
        ///<remarks>  </remarks>
        /// </summary>
        public static void GetWorklist(string instrumentType, Action<SyncWorklistData> callback)
        {
            Trace.WriteLine(String.Format("IMProxy: GetWorklist called with instrumentType {0}", instrumentType));
            try
            {
                // Blocks up to Timeout; on a timeout Wait returns false and IsCompleted stays
                // false, so the callback is skipped without an error.
                Task<SyncWorklistData> task = _imHubProxy.Invoke<SyncWorklistData>(SignalRServerInfo.Methods.GetWorklist.ToString(), _clientName, _connectionId, instrumentType);
                task.Wait(Timeout, _tokenSource.Token);
                if (task.IsCompleted && callback != null)
                {
                    callback(task.Result);
                }
            }
            catch (Exception e)
            {
                // Failures thrown by Wait, such as a faulted invocation or a cancelled token,
                // arrive here wrapped as GetWorklistError.
                throw new Exception(ResourceHelper.GetWorklistError, e);
            }
        }

        ///<summary>
        ///Is called to show a notification
        ///<param name="message">Message</param>        
        ///<param name="isError">Boolean</param>
        ///<remarks>  </remarks>
        /// </summary>
        public static void ShowNotification(string message, bool isError)
        {
            try
            {
                // The bool from Wait is not checked, so a timeout returns normally; only a faulted
                // call or cancellation throws.
                _imHubProxy.Invoke(SignalRServerInfo.Methods.ShowNotification.ToString(), _clientName, message, isError).Wait(Timeout, _tokenSource.Token);
            }
            catch (Exception e)
            {
                throw new Exception(ResourceHelper.InstrumentManagerError, e);
            }
        }

        ///<summary>
        ///Is called by Client in order to exit Instrument Manager
        ///<remarks>  </remarks>
        /// </summary>
        public static void ExitInstrumentManager()
        {
            Trace.WriteLine("IMProxy: ExitInstrumentManager called.");
            try
            {
                // Uses a 10,000 ms (10 s) limit instead of Timeout; a timeout here also returns
                // normally.
                _imHubProxy.Invoke(SignalRServerInfo.Methods.ExitInstrumentManager.ToString(), _clientName).Wait(10000, _tokenSource.Token);
            }
            catch (Exception e)
            {
                throw new Exception(ResourceHelper.InstrumentManagerError, e);
            }
        }

        ///<summary>
        ///Is used by client in order to select an active instrument
        ///<param name="instrumentType">Instrument Type</param>        
        ///<param name="serialNumber">Serial Number</param>
        ///<param name="callback">Callback Action</param>
        ///<remarks>  </remarks>
        /// </summary>
        public static void SetActiveInstrument(string instrumentType, string serialNumber, Action<string, Exception> callback)
        {
            try
            {
                // Not awaited: the method returns at once, and the result reaches callback from
                // the continuation; if the token is cancelled first, callback is never invoked.
                _imHubProxy.Invoke(SignalRServerInfo.Methods.SetActiveInstrument.ToString(), _clientName, _connectionId, instrumentType, serialNumber)
                .ContinueWith(t =>
                {
                    // IsCompleted is also true for faulted tasks, so the Exception check decides
                    // between success (null passed) and failure (the AggregateException passed).
                    if (t.IsCompleted && t.Exception == null && callback != null)
                    {
                        callback(serialNumber, null);
                    }
                    else if (t.Exception != null && callback != null)
                    {
                        callback(serialNumber, t.Exception);
                    }
                }, _tokenSource.Token);
            }
            catch (Exception e)
            {
                // Only failures thrown synchronously by Invoke, such as a null proxy before
                // Register, reach this catch.
                throw new Exception(ResourceHelper.Error, e);
            }
        }

        ///<summary>
        ///Is called by Client when active worklist chjaned
        ///<param name="instrumentType">Instrument Type</param>
        ///<param name="newWorklist">New Worklist</param>
        ///<param name ="callback">Callback Action</param>
        ///<remarks>  </remarks>
        /// </summary>
        public static void SetWorklist(string instrumentType, IWorklist newWorklist, Action<SyncWorklistData> callback = null)
        {
            // Dereferences newWorklist and its WorklistRecords before the try, so a null at either
            // level throws without the SetWorklistError wrapper.
            Trace.WriteLine(String.Format("IMProxy: SetWorklist called with instrumentType {0} and {1} worklist items.", instrumentType, newWorklist.WorklistRecords.Count));
            // The worklist goes to the hub as a Json.NET string, not as an object.
            string serializedWorklist = JsonConvert.SerializeObject(newWorklist);
            try
            {
                // Here the worklist comes before instrumentType, the reverse of the order
                // GetWorklist uses.
                Task<SyncWorklistData> task = _imHubProxy.Invoke<SyncWorklistData>(SignalRServerInfo.Methods.SetWorklist.ToString(), _clientName, _connectionId, serializedWorklist, instrumentType);
                task.Wait(Timeout, _tokenSource.Token);
                if (task.IsCompleted && callback != null)
                {
                    callback(task.Result);
                }
            }
            catch (Exception e)
            {
                throw new Exception(ResourceHelper.SetWorklistError, e);
            }
        }


        ///<summary>
        ///Is called by Client when it's closed - cleans up all the resources
        ///<remarks>  </remarks>
        /// </summary>
        public static void UnregisterClient()
        {
            Trace.WriteLine("IMProxy: UnregisterClient command called.");
            try
            {
                // A return inside the try still runs finally, so the state is reset even when no
                // registration happened.
                if (String.IsNullOrEmpty(_connectionId)) return;

                // A timeout becomes an exception only for the empty catch to swallow; the cleanup
                // in finally runs either way.
                bool completed = _imHubProxy.Invoke<SyncWorklistData>(SignalRServerInfo.Methods.Unregister.ToString(), _clientName, _connectionId).Wait(Timeout, _tokenSource.Token);
                if (!completed)
                {
                    throw new Exception(ResourceHelper.InstrumentManagerError);
                }
            }
            catch
            {
                //on error do nothing it's the end of messaging 
            }
            finally
            {
                // Clears every static field, so a later Register starts fresh and calls made
                // before it fail on the null proxy.
                _imHubProxy = null;
                if (_hubConnection != null)
                {
                    _hubConnection.Stop();
                }
                _hubConnection = null;
                if (_tokenSource != null)
                {
                    // Cancelling makes any other thread still blocked in Wait on this token throw
                    // OperationCanceledException.
                    _tokenSource.Cancel();
                }
                _tokenSource = null;
                _clientName = String.Empty;
                _connectionId = String.Empty;
            }
        }

        #endregion
    }

    ///<summary>
    ///ProxyEventArgs class, inherits EventArgs class, class holds variable Argument
    ///<param name="arg">Argument</param>    
    ///<remarks></remarks>
    ///<seealso cref="T:System.EventArgumens.EventArgs"/>
    /// </summary>
    public class ProxyEventArgs<TArgument> : System.EventArgs
    {
        /// <summary>
        /// Wraps one value of any type; Argument can be set only through this constructor.
        /// </summary>
        public ProxyEventArgs(TArgument arg)
        {
            Argument = arg;
        }
        public TArgument Argument { get; private set; }
    }
    ///<summary>
    ///SetActiveInstrumentEventArgs class, inherits EventArgs class, class holds variable Serial Number, Exception
    ///<param name="serialNr">Serial Number</param>
    ///<param name = "ex">Exception</param>
    ///<remarks></remarks>
    ///<seealso cref="T:System.EventArgumens.EventArgs"/>
    /// </summary>
    public class SetActiveInstrumentEventArgs : ProxyEventArgs<string>
    {
        /// <summary>
        /// Success form: Exception stays null.
        /// </summary>
        public SetActiveInstrumentEventArgs(string serialNr) : base(serialNr) { }
        /// <summary>
        /// Failure form: holds the same serial number and exception pair that SetActiveInstrument
        /// passes to its callback.
        /// </summary>
        public SetActiveInstrumentEventArgs(string serialNr, Exception ex) : base(serialNr)
        {
            Exception = ex;
        }
        public Exception Exception { get; private set; }
    }
}
