/*
 * Runs a timer-driven cycle as a Windows service: each tick runs the connector's upsert pass, then
 * EvalSync logs a Redemption MAPI session on and queues one mailbox-monitor job per configured
 * user. OnStart arms the timer at 50 ms. The first tick waits for a connection string without the
 * %ServerName% token, then InitSync builds the collaborators and rearms the timer at SyncInterval
 * seconds. _syncInProcess, guarded by _syncLock, marks a cycle from the upsert pass until its jobs
 * are queued, and ticks that find it set count toward a forced restart. Job callbacks record
 * results and can flag the session for release before the next EvalSync.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Timers;
using System.Threading;
using System.Diagnostics;

using NLog;
using Redemption;
using MbxMonitor;

namespace welvitec.Upsync
{
    public partial class UpsyncService : ServiceBase
    {
        /// <summary>
        /// Source label passed as the first argument to every CreateAlert call in this class, for
        /// logon failures and hung-cycle restarts alike.
        /// </summary>
        const string Alert_Source = "TalnoRex";

        private Logger _logger = LogManager.GetLogger( "UpsyncService" );
        private System.Timers.Timer _timer;
        /// <summary>
        /// Obtained once through QueueManager.GetInstance in InitSync and kept across
        /// re-initializations; monitor jobs are queued on it and removed from its active set by the
        /// job callbacks.
        /// </summary>
        private QueueManager _manager;
        private DataHandler _dataHandler;
        private RDOSession _rdoSession;
        /// <summary>
        /// Set only by ValidateCxnString; while it is false, each tick re-reads the settings and
        /// retries instead of syncing.
        /// </summary>
        private bool _validCxnString = false;
        /// <summary>
        /// Captured or created in InitSync; the tick posts EvalSync through it and falls back to a
        /// direct call when it is null.
        /// </summary>
        private SynchronizationContext _syncContext;
        private SfConnector _sfConnector;
        /// <summary>
        /// Guards _syncInProcess. Ticks hold upgradeable read mode for their whole body, so only
        /// one tick at a time can inspect and set the flag; EvalSync and OnPause take write mode.
        /// </summary>
        private ReaderWriterLockSlim _syncLock = new ReaderWriterLockSlim();
        /// <summary>
        /// True from the moment a tick starts the upsert pass until EvalSync has queued monitor
        /// jobs on a valid session; while true, later ticks only count toward a forced restart.
        /// </summary>
        private bool _syncInProcess;
        /// <summary>
        /// False until InitSync completes; OnStart, OnPause and OnContinue clear it, and a tick
        /// that sees it false stops the timer and runs InitSync, which rearms the timer.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Number of consecutive ticks that found a cycle still in process; the first tick that
        /// finds the flag clear resets it to 0.
        /// </summary>
        private Int32 _restartCounter = 0;
        /// <summary>
        /// Set by a job callback whose error text contains "catastrophic failure"; EvalSync then
        /// logs the session off and clears the flag before ValidateSession logs on again.
        /// </summary>
        private bool _releaseSession;

        public enum UpsyncServiceCommands
        {
            /// <summary>
            /// Custom control code handled by OnCustomCommand: it either completes deferred
            /// initialization or restarts the timer with the configured SyncInterval.
            /// </summary>
            ChangeTimer = 100
        }

        #region constructor


        public UpsyncService()
        {
            InitializeComponent();

            // Created with no interval and not started; InitTimer reuses this instance because the
            // field is not null, so there is a single Elapsed subscription.
            _timer = new System.Timers.Timer();
            ( (System.ComponentModel.ISupportInitialize)( this._timer ) ).BeginInit();
            this._timer.Elapsed += new ElapsedEventHandler( _timer_Elapsed );
            
            this.ServiceName = "welvitec TalnoRex";

            ( (System.ComponentModel.ISupportInitialize)( this._timer ) ).EndInit();
        }

        #endregion

        #region Service Control Event Handlers

        // OnStart: trigger InitTimer with arbitrary interval
        //                  timer elapses, InitSync executed
        // InitSync: create DataHandler, SFConnector
        //                      store current syncContext instance
        //                      set timer interval 
        //
        // timer elapses: read lock, inspect/handle _syncInProcess flag (support counting to eventually catch a hang)
        //                      validate connection string, InitSync once it becomes valid
        //                      write lock, set flag
        //                      start SF connector
        //                      post sf sync complete callback

        #region OnStart


        protected override void OnStart( string[] args )
        {
            try
            {
                _logger.Info( new string( '=', 40 ) );
                // Version is read from the executing assembly, so the log records which build is
                // running.
                _logger.Info( "OnStart v.{0}", this.Version );

                // assume after reboot that uncompleted processing is irrelevant
                _syncInProcess = false;
                // Forces the first tick through InitSync even if an earlier start had completed
                // it.
                _initialized = false;

                // start up the on-process timer
                InitTimer( 50 );
            }
            catch ( Exception ex )
            {
                // The exception is logged and swallowed, so the start request itself does not
                // fail.
                _logger.Error<Exception>( "OnStart error: {0}", ex );
            }
        }


        /// <summary>
        /// Builds the data handler and connector from the current connection setting, makes sure a
        /// synchronization context exists for posting EvalSync, applies MaxExThreads to the shared
        /// queue manager, and finally rearms the timer. It runs on the first tick with a valid
        /// connection string, on a tick after Pause/Continue, and from the ChangeTimer command.
        /// </summary>
        private void InitSync()
        {
            #region create dataHandler, sfconnector instances

            _dataHandler = new DataHandler( Properties.Settings.Default.DbConnection );
            _sfConnector = new SfConnector( Properties.Settings.Default.DbConnection );

            #endregion

            #region syncContext

            // touchpoint with main thread to launch post events
            _syncContext = SynchronizationContext.Current;
            if ( _syncContext != null )
            {
                _logger.Info( "retrieved current syncContext" );
            }
            else
            {
                // When the calling thread has no context, a base SynchronizationContext is
                // installed on that thread; its Post queues the callback to the thread pool, so
                // EvalSync then runs on a different thread from the tick.
                _syncContext = new SynchronizationContext();
                SynchronizationContext.SetSynchronizationContext( _syncContext );
                _logger.Info( "instantiated new syncContext" );
            }


            Configuration config = _dataHandler.GetConfiguration();

            _logger.Debug( "InitSync: initializing QueueManager" );

            // Fetched only once, so later InitSync calls keep the same queue; a MaxExThreads of 0
            // or less leaves the limit already set on it unchanged.
            if ( _manager == null )
            {
                _manager = QueueManager.GetInstance();
            }

            if ( ( config.MaxExThreads ) > 0 )
            {
                _logger.Debug( "Setting MaxThreads = {0}", config.MaxExThreads );
                _manager.MaxThreads = config.MaxExThreads;
            }

            if ( config.SyncInterval.Equals( 0 ) )
            {
                _logger.Info( "SyncInterval = 0, nothing to do" );
            }
            else
            {
                _logger.Info( "Launching timer with SyncInterval {0} seconds", config.SyncInterval );
            }
            #endregion
            
            // Set before the timer is rearmed so a tick fired by the new interval takes the normal
            // path instead of re-running InitSync. Example: SyncInterval 300 gives
            // InitTimer(300000), a tick every five minutes.
            _initialized = true;

            // init timer with current sync interval
            InitTimer( config.SyncInterval * 1000 );
        }


        #endregion

        /// <summary>
        /// Only logs the session off; any error from that step is swallowed so the completion
        /// message is always logged.
        /// </summary>
        protected override void OnStop()
        {
            _logger.Info( "OnStop" );
            try
            {
                ReleaseSession();
            }
            catch
            {}

            _logger.Info( "OnStop: complete" );
        }

        protected override bool CanRaiseEvents
        {
            get
            {
                // there's a behavior which basically shuts down the service if we yield false here
                //    there's no need, just leave it true
                return base.CanRaiseEvents;
            }
        }

        /// <summary>
        /// A 1 ms interval with _initialized cleared makes the first tick after resuming stop the
        /// timer and re-run InitSync, which then restores the configured interval.
        /// </summary>
        protected override void OnContinue()
        {

            _logger.Debug( "OnContinue" );
            _initialized = false;
            InitTimer( 1 );
        }

        /// <summary>
        /// Any integer is cast to the enum without a range check, so codes other than ChangeTimer
        /// are only logged. Before the connection string is valid, the command retries validation
        /// and runs InitSync on success; afterwards it reloads configuration and restarts the
        /// timer, dropping whatever time had passed in the current interval.
        /// </summary>
        protected override void OnCustomCommand( int command )
        {
            _logger.Debug( "OnCustomCommand: {0}", command );

            // just restart the timer with new sync interval
            try
            {

                UpsyncServiceCommands supportedCommand = (UpsyncServiceCommands)command;
                if ( supportedCommand == UpsyncServiceCommands.ChangeTimer )
                {
                    if ( !_validCxnString )
                    {
                        ValidateCxnString();
                        if ( _validCxnString )
                        {
                            InitSync();
                        }
                    }
                    else
                    {
                        // Uses the DataHandler most recently created by InitSync or
                        // ValidateSession.
                        Configuration config = _dataHandler.GetConfiguration();;
                        _logger.Info( "OnCustomCommand: resetting timer to current SyncInterval {0}", config.SyncInterval );
                        InitTimer( config.SyncInterval * 1000 );
                        _timer.Start();
                    }
                }
            }
            catch ( Exception ex )
            {
                _logger.Error<int, Exception>( "error responding to command {0}: {1}", command, ex );
            }


        }

        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }



        /// <summary>
        /// Stops new ticks, empties the job queue, clears the in-process flag under the write lock
        /// so a stale cycle does not count toward a restart later, logs the session off and marks
        /// the service uninitialized so resuming rebuilds everything through InitSync.
        /// </summary>
        protected override void OnPause()
        {
            _logger.Debug( "OnPause" );

            if ( _timer != null  )
            {
                _timer.Stop();
            }

            if ( _manager != null )
            {
                _manager.ClearQueue( true );
            }

            _syncLock.EnterWriteLock();
            try
            {
                _syncInProcess = false;
            }
            finally
            {
                _syncLock.ExitWriteLock();
            }

            ReleaseSession();

            _initialized = false;
            
            GC.Collect();
        }

        protected override bool OnPowerEvent( PowerBroadcastStatus powerStatus )
        {
            // I know PBT_SUSPEND fires. Wasn't able to locate the others in the ServiceBase class
            return base.OnPowerEvent( powerStatus );
        }

        protected override void OnSessionChange( SessionChangeDescription changeDescription )
        {
            _logger.Debug( "OnSessionChange" );
            // would fire if service executed with interactive = true, and supported user interaction.
            //    Then it would fire when someone logged on or off the console session
            base.OnSessionChange( changeDescription );
        }

        protected override void OnShutdown()
        {
            _logger.Debug( "OnShutdown" );
            base.OnShutdown();
        }

        #endregion

        #region EventHandlers



        /// <summary>
        /// Raised by a finished monitor job. Detaches the service from that monitor, removes the
        /// job from the manager's active set and records the outcome, error text included, through
        /// SetLastSyncEX; an error containing "catastrophic failure" also schedules a session
        /// release for the next EvalSync.
        /// </summary>
        internal void monitor_OnCompleted( object sender, QueueJobEventArgs e )
        {
            ReleaseHandlers( sender );

            _manager.RemoveActive( e.Job );

            if ( String.IsNullOrEmpty( e.Job.Error ) )
            {
                _logger.Debug( "OnCompleted fired for {0} ({1})", e.Job.Id, e.Job.Name );
            }
            else
            {
                _logger.Debug( "Job {0} ({1}) completed with error", e.Job.Id, e.Job.Name );
                if ( e.Job.Error.Contains( "catastrophic failure" ) )
                {
                    _logger.Info( "setting flag to release and restore session" );
                    _releaseSession = true;
                }
            }

            _dataHandler.SetLastSyncEX( e.Job.Id, e.Job.Name, e.Job.Error );
        }

        /// <summary>
        /// Same cleanup as monitor_OnCompleted, but SetLastSyncEX is called only when the job
        /// carries error text, so an error event with an empty message leaves the last-sync record
        /// unchanged.
        /// </summary>
        internal void monitor_OnError( object sender, QueueJobEventArgs e )
        {
            ReleaseHandlers( sender );

            _manager.RemoveActive( e.Job );

            _logger.Debug( "OnError fired for {0} ({1})", e.Job.Id, e.Job.Name );
            if ( !String.IsNullOrEmpty( e.Job.Error ) )
            {
                _dataHandler.SetLastSyncEX( e.Job.Id, e.Job.Name, e.Job.Error );
                
                if ( e.Job.Error.Contains( "catastrophic failure" ) )
                {
                    _logger.Info( "setting flag to release and restore session" );
                    _releaseSession = true;
                }
            }
        }

        internal void monitor_OnStarted( object sender, QueueJobEventArgs e )
        {
            _logger.Debug( "OnStarted fired for {0} ({1})", e.Job.Id, e.Job.Name );
        }


        /// <summary>
        /// The sender is cast with as, so a sender that is not an MbxMonitor yields null and the
        /// resulting exception is swallowed; otherwise all three handlers are detached so the
        /// finished monitor no longer references the service.
        /// </summary>
        private void ReleaseHandlers( object sender )
        {
            try
            {
                MbxMonitor.MbxMonitor m = sender as MbxMonitor.MbxMonitor;
                m.OnCompleted -= new EventHandler<QueueJobEventArgs>( monitor_OnCompleted );
                m.OnStarted -= new EventHandler<QueueJobEventArgs>( monitor_OnStarted );
                m.OnError -= new EventHandler<QueueJobEventArgs>( monitor_OnError );
                m = null;
            }
            catch
            { }


        }
        #endregion

        #region private methods

        /// <summary>
        /// A connection string still containing the literal %ServerName% token counts as invalid:
        /// "Server=%ServerName%;..." fails, while any string without that token passes.
        /// </summary>
        private void ValidateCxnString()
        {
            // just make sure we're not inspecting some cached version
            Properties.Settings.Default.Reload();

            _validCxnString = !Properties.Settings.Default.DbConnection.Contains( "%ServerName%" );
        }

        /// <summary>
        /// Returns true when the session is already logged on and its inbox opens, or when a fresh
        /// logon succeeds. A logged-on session whose inbox is missing or throws is logged off and
        /// reported false in the same call, without a logon attempt. A logon tries ExProfile first;
        /// without it, ExMbx and ExServer are both required, and each failure raises an alert. Any
        /// other exception is logged and gives false.
        /// </summary>
        private bool ValidateSession()
        {
            try
            {
                if ( _rdoSession == null )
                {
                    _logger.Debug( "instantiated new RDOSession" );
                    _rdoSession = RedemptionLoader.new_RDOSession();
                }

                if ( _rdoSession == null )
                {
                    _logger.Error( "failed to instantiate RDOSession" );
                    return false;
                }

                if ( _rdoSession.LoggedOn )
                {
                    _logger.Debug( "currently logged on" );

                    // ensure it's really logged on and can 'do' something
                    try
                    {
                        RDOFolder inbox = _rdoSession.GetDefaultFolder( rdoDefaultFolders.olFolderInbox );

                        if ( inbox != null )
                        {
                            _logger.Debug( "inbox is available, session is valid" );
                            return true;
                        }
                        else
                        {
                            _logger.Info( "inbox not available, logging off session to force relogon" );

                            // just for good measure, to be sure it releases a reference
                            _rdoSession.Logoff();
                            return false;
                        }
                    }
                    catch ( Exception ex )
                    {
                        _logger.Error( "error accessing inbox ({0}), logging off session to force relogon", ex.Message );
                        _rdoSession.Logoff();
                        return false;
                    }
                }

                // Reached only when the session is not logged on; the new DataHandler reads fresh
                // configuration for the logon and also replaces the one the job callbacks write
                // through.
                _dataHandler = new DataHandler( Properties.Settings.Default.DbConnection );

                // use soft logons to avoid stoqing up a queue
                Configuration config = _dataHandler.GetConfiguration();

                if ( !string.IsNullOrEmpty( config.ExProfile ) )
                {
                    _logger.Info( "Logging on using profile {0}", config.ExProfile );
                    _rdoSession.Logon( config.ExProfile, System.Type.Missing, false, true, System.Type.Missing, true );
                }
                else
                {
                    if ( string.IsNullOrEmpty( config.ExMbx ) )
                    {
                        // there's no 'soft' logon to down, they need to look at the settings
                        _logger.Warn( "Unable to logon: no value for ExProfile or ExMbx" );
                        _dataHandler.CreateAlert( Alert_Source, "MAPI Logon Failure", "", "Unable to logon: no value for ExProfile or ExMbx" );
                        return false;
                    }

                    if ( string.IsNullOrEmpty( config.ExServer ) )
                    {
                        _logger.Warn( "Unable to logon: no parameters specified" );
                        _dataHandler.CreateAlert( Alert_Source, "MAPI Logon Failure", "", "Unable to logon: no parameters specified" );
                        return false;
                    }

                    // def results in 'hard logon'
                    _logger.Info( "Logging on using {0}\\{1}", config.ExServer, config.ExMbx );
                    // Reached only when ExProfile is empty and both ExMbx and ExServer have
                    // values.
                    _rdoSession.LogonExchangeMailbox( config.ExMbx, config.ExServer );
                }


                // Success is judged by LoggedOn after the logon call; an exception thrown by the
                // logon goes to the outer catch and yields false.
                if ( _rdoSession.LoggedOn )
                {
                    _logger.Debug( "Logged on using supplied parameters" );
                    return true;
                }
                else
                {
                    _logger.Warn( "Unable to logon using supplied parameters" );
                    _dataHandler.CreateAlert( Alert_Source, "MAPI Logon Failure", "", "Unable to logon using supplied parameters" );
                    return false;
                }
            }
            catch ( Exception ex )
            {
                _logger.Error<Exception>( "ValidateSession error: {0}", ex );
            }

            return false;
        }

        /// <summary>
        /// Logs off only a session that exists and is logged on; the RDOSession object itself is
        /// kept, so ValidateSession logs the same object back on. Errors are swallowed.
        /// </summary>
        private void ReleaseSession()
        {
            try
            {
                if ( _rdoSession != null )
                {
                    _logger.Info( "releasing session" );

                    if ( _rdoSession.LoggedOn )
                    {
                        _rdoSession.Logoff();
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Stops a running timer before changing Interval so the new period counts from the
        /// restart; a new timer with its Elapsed subscription is built only if the field is null.
        /// Failures are logged and rethrown as a generic exception, which OnStart and
        /// OnCustomCommand catch and log.
        /// </summary>
        private void InitTimer( int milliseconds )
        {

            try
            {
                if ( _timer != null )
                {
                    _timer.Stop();
                }
                else
                {
                    _timer = new System.Timers.Timer();
                    _timer.Elapsed += new ElapsedEventHandler( _timer_Elapsed );
                }

                // Example: InitTimer(60000) from a tick with an invalid connection string retries
                // validation once a minute; InitTimer(50) from OnStart fires the first tick almost
                // at once.
                _timer.Interval = milliseconds;  // ms
                if ( milliseconds > 0 )
                {
                    _timer.Start();
                }

            }
            catch ( Exception ex )
            {
                _logger.Error<Exception>( "InitTimer error: {0}", ex );
                throw new Exception( "timer initialization failure" );
            }
        }

        /// <summary>
        /// A tick first stops the timer when the service is uninitialized. Under the upgradeable
        /// read lock it then counts a still-running cycle, waits for a valid connection string or
        /// initializes. Finally it sets _syncInProcess, runs the upserts synchronously and hands
        /// the session work to EvalSync.
        /// </summary>
        private void _timer_Elapsed( object sender, ElapsedEventArgs e )
        {
            _logger.Debug( "Timer_Elapsed" );

            if ( !_initialized )
            {
                _timer.Stop();
            }

            _syncLock.EnterUpgradeableReadLock();
            try
            {
                if ( _syncInProcess )
                {
                    _restartCounter++;
                    Upsync.Properties.Settings.Default.Reload();
                    int restartTrigger = Upsync.Properties.Settings.Default.RestartTrigger;
                    // Example: with RestartTrigger 5, the fifth consecutive tick that finds the
                    // previous cycle unfinished raises a "Hung Thread" alert and restarts the
                    // service; a value of 0 or less turns this off. The setting is re-read on
                    // every such tick.
                    if ( restartTrigger > 0 && _restartCounter >= restartTrigger )
                    {
                        _logger.Info( "calling ForceRestart" );
                        _dataHandler.CreateAlert( Alert_Source, "Hung Thread", "", string.Format( "forcing restart after {0} timer cycles", _restartCounter ) );
                        ForceRestart();
                    }


                    // the timer will elapse and remain enabled while it's processing the SF sync
                    return;
                }
                else
                {
                    _restartCounter = 0;
                }

                if ( !_validCxnString )
                {
                    ValidateCxnString();
                    if ( _validCxnString )
                    {
                        _logger.Info( "Found valid connection string, initiating sync" );
                        InitSync();
                    }
                    else
                    {
                        // first time to start service with dbcreation, the connection string may be temporarily invalid/unavailable
                        InitTimer( 60000 );
                        return;
                    }
                }
                else if ( !_initialized )
                {
                    InitSync();
                }

                // Write mode upgrades the upgradeable read lock this thread already holds, so no
                // other tick can get in between the check above and setting the flag.
                _syncLock.EnterWriteLock();
                try
                {
                    _syncInProcess = true;
                }
                finally
                {
                    _syncLock.ExitWriteLock();
                }

                // synchronous, leaves delta queries and queues up any necessary contact updates, which are
                //   executed on a background thread
                _sfConnector.PerformUpserts();

                // defer to the main thread
                if ( _syncContext != null )
                {
                    _logger.Debug( "invoking callback to eval sync" );
                    // The posted EvalSync runs on another thread, and its EnterWriteLock waits
                    // until this tick leaves the upgradeable lock in the finally block; with no
                    // context, EvalSync runs inline and upgrades the lock this thread holds.
                    SendOrPostCallback d = new SendOrPostCallback( EvalSync );
                    _syncContext.Post( d, null );
                }
                else
                {
                    EvalSync( null );
                }

            }
            finally
            {
                _syncLock.ExitUpgradeableReadLock();
            }


        }

        /// <summary>
        /// Clears _syncInProcess only when ValidateSession succeeds; on failure the flag stays set,
        /// so later ticks return early and count toward RestartTrigger instead of starting another
        /// upsert pass. Any pending release runs first, so ValidateSession finds the session logged
        /// off and performs a fresh logon.
        /// </summary>
        private void EvalSync( object arg )
        {
            if ( _releaseSession )
            {
                ReleaseSession();
                _releaseSession = false;
            }

            if ( ValidateSession() )
            {
                // launch monitor for each configured user
                LaunchMonitorJobs();

                _syncLock.EnterWriteLock();
                try
                {
                    _syncInProcess = false;
                }
                finally
                {
                    _syncLock.ExitWriteLock();
                }
            }

        }


        /// <summary>
        /// Queues one MbxMonitor per user returned by GetExSyncUsers, keyed by UserId and
        /// MailboxId. Each job gets the connection string and the session's MAPIOBJECT, so the jobs
        /// use the service's single logged-on session. The handlers are attached before QueueItem
        /// so they are in place when the manager runs the job. An exception stops further queuing,
        /// but jobs already queued stay in place.
        /// </summary>
        private void LaunchMonitorJobs()
        {
            try
            {
                IEnumerable<User> users = _dataHandler.GetExSyncUsers();

                _logger.Debug( "LaunchMonitorJobs: queuing jobs for {0} enabled users", users.Count() );

                foreach ( User user in users )
                {
                    MbxMonitor.MbxMonitor monitor = new MbxMonitor.MbxMonitor()
                                                            {
                                                                Id = user.UserId,
                                                                Name = user.MailboxId
                                                            };

                    monitor.OnStarted += new EventHandler<QueueJobEventArgs>( monitor_OnStarted );
                    monitor.OnError += new EventHandler<QueueJobEventArgs>( monitor_OnError );
                    monitor.OnCompleted += new EventHandler<QueueJobEventArgs>( monitor_OnCompleted );

                    // MAPIOBJECT: Gets the MAPIOBJECT of the session specified by the Session parameter
                    monitor.Args = new object[] {
                                                    Properties.Settings.Default.DbConnection, 
                                                    _rdoSession.MAPIOBJECT
                                                };

                    _manager.QueueItem( monitor );

                }

            }
            catch ( Exception ex )
            {
                _logger.Error<Exception>( "LaunchMonitorJobs error: {0}", ex );
            }


        }

        /// <summary>
        /// Starts a hidden cmd.exe that stops the service named in the installer's ServiceName and
        /// then starts it again; net start runs only if net stop succeeds (&amp;&amp;). The method
        /// returns at once without waiting for either command.
        /// </summary>
        private void ForceRestart()
        {
            Process p = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.CreateNoWindow = true;
            psi.FileName = "cmd.exe";
            psi.Arguments = "/C net stop welvitecUpsync && net start welvitecUpsync";
            psi.LoadUserProfile = false;
            psi.UseShellExecute = false;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo = psi;

            p.Start();
        }

        #endregion

        #region private/protected properties

        private string Version
        {
            get
            {
                System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format( "{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision );
            }
        }

        #endregion
    }
}
