/*
 * A tray-resident window that lists cached worklists and connected instruments and reports their
 * state through a system-tray icon. The constructor prepares the tray icon, templates, position,
 * hidden state and fade storyboards. OnLoaded loads the cache and starts the services, then
 * subscribes to the engine UI service so each instruments update rebuilds the options menu and
 * both trees on the main dispatcher. Messenger messages and driver sync requests show balloons,
 * recolour the icon or rebuild trees. OnClosed undoes this and shuts the application down. The
 * static _icon is shared with the static helpers and guarded by IconLock for balloons and icon
 * swaps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Caching;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.UI;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using AN.InstrumentManager.UI.Messages;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.UI.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Application = System.Windows.Application;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ItemsControl = System.Windows.Controls.ItemsControl;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace AN.InstrumentManager.UI.Views
{
    public partial class MainView
    {
        #region Var / Props / Enum

        private readonly object _lockObject = new object();

        /// <summary>
        /// Both fade storyboards come from resources in InitStoryBoards. Their Completed handlers
        /// set the window's own Opacity, so the window is fully hidden or shown only once the grid
        /// animation ends.
        /// </summary>
        private Storyboard _gridFadeInStoryBoard;

        private Storyboard _gridFadeOutStoryBoard;

        /// <summary>
        /// Resolved from SimpleIoc in field initializers, which run before the constructor body, so
        /// these services must be registered before MainView is created.
        /// </summary>
        private readonly IStoreManager _storeManager = SimpleIoc.Default.GetInstance<IStoreManager>();
        private readonly IInstrumentEngineUiService _instrumentEngineUiService = SimpleIoc.Default.GetInstance<IInstrumentEngineUiService>();
        private readonly ILogger _logger = SimpleIoc.Default.GetInstance<ILogger>();
        /// <summary>
        /// Passed to every worklist sync in OnSynchronize. It is cancelled, disposed and nulled in
        /// OnClosed.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Toggled by the balloons menu item and read only by ShowInfo. Errors, warnings and
        /// ShowInfoForced balloons ignore it.
        /// </summary>
        private bool _showInfoNotifications;
        /// <summary>
        /// Static so the static ShowError and SetNotifyIcon can reach it. It is created in
        /// InitNotifyIcon and disposed and nulled in OnClosed, which removes it from the tray.
        /// </summary>
        private static NotifyIcon _icon;
        /// <summary>
        /// Balloon display time passed to ShowBalloonTip, in milliseconds.
        /// </summary>
        private const int IconPopupTimeout = 5000;
        private static readonly object IconLock = new object();

        private DataTemplate _headerTemplateWl;
        private DataTemplate _itemTemplate;

        private DataTemplate _headerTemplateInstr;

        private bool _initialized;
        /// <summary>
        /// True unless the pin button is checked. OnMouseLeave does nothing while it is false.
        /// </summary>
        private bool _autoHide;

        /// <summary>
        /// Snapshot of the Options menu items declared in XAML. PopulateOptionsMenu clears the menu
        /// and adds these back after the engine's items, so the fixed entries always stay at the
        /// bottom.
        /// </summary>
        private object[] _defaultOptions;

        #endregion Var / Props / Enum

        public MainView()
        {
            // InitializeComponent must run first because every Init step below touches named
            // elements or resources.
            InitializeComponent();

            MnuEnableInfoLogs.IsChecked = _logger.ShowInfoLogs;
            MnuTelemetryEnabled.IsChecked = _logger.IsTelemetryEnabled;

            // The icon starts red. ResetNotifyIcon at the end of the constructor switches it to
            // green if an instrument is already connected.
            InitNotifyIcon();

            InitTemplates();
            InitWindowToBottomRightOfScreen();
            InitVisibility();
            InitStoryBoards();

            _autoHide = true;

            // Captures the constructor's (UI) dispatcher. Every ExecuteThreadSafe call in this
            // class passes it, so service, messenger and driver callbacks update controls on this
            // thread.
            IMThreadHelper.MainDispatcher = Dispatcher.CurrentDispatcher;

            _tokenSource = new CancellationTokenSource();

            ResetNotifyIcon(_logger);
        }

        #region Methods

        #region Tools

        /// <summary>
        /// Runs once at the end of OnLoaded and again on every OnInstrumentsUpdated. It rebuilds
        /// the options menu and both trees, and hides the loader that ShowLoader shows when the
        /// instruments are cleared.
        /// </summary>
        private void LoadInstrumentRelatedUi()
        {
            // A sync asked for at an AMV is carried out here; the drivers are new after each
            // rebuild of the engine, so they are subscribed once each time.
            foreach (var driver in SimpleIoc.Default.GetInstance<InstrumentEngine.IInstrumentEngine>().GetDrivers().OfType<AutomatchicVisionDriver>())
            {
                // Removing first keeps a driver instance that survives into a later call from
                // gaining a second handler, which would run the same sync twice.
                driver.Synchronize -= OnSynchronize;
                driver.Synchronize += OnSynchronize;
            }

            IMThreadHelper.ExecuteThreadSafe(() =>
            {
                PopulateOptionsMenu();
                PopulateTreeWorklists();
                PopulateTreeInstruments();

                // The loader stays visible until the first full build, then again from
                // OnInstrumentsCleared until the next update.
                Loader.Visibility = Visibility.Hidden;

                // The connected-instrument set may have changed, so the icon colour is chosen
                // again.
                ResetNotifyIcon(_logger);
            }, IMThreadHelper.MainDispatcher);
        }

        private void ShowLoader()
        {
            IMThreadHelper.ExecuteThreadSafe(() =>
            {
                Loader.Visibility = Visibility.Visible;
            }, IMThreadHelper.MainDispatcher);
        }

        private void InitWindowToBottomRightOfScreen()
        {
            // Puts the window 10 units in from the right edge and flush with the bottom of the
            // work area, which excludes the taskbar. Example: a work area 1920 wide with Width 300
            // gives Left 1610.
            Left = SystemParameters.WorkArea.Width - Width - 10;
            Top = SystemParameters.WorkArea.Height - Height;
        }

        private void InitTemplates()
        {
            // TryFindResource returns null rather than throwing when a key is missing.
            _itemTemplate = (DataTemplate)TryFindResource("WorklistDataTemplate");
            _headerTemplateWl = (DataTemplate)TryFindResource("HeaderDataTemplateWorklist");
            _headerTemplateInstr = (DataTemplate)TryFindResource("HeaderDataTemplateInstrument");
            // This copy must be taken before PopulateOptionsMenu first clears Options.Items, or
            // the XAML entries would be lost.
            _defaultOptions = new object[Options.Items.Count];
            Options.Items.CopyTo(_defaultOptions, 0);
        }

        private void InitVisibility()
        {
            // The window starts fully transparent with the loader shown. It becomes visible
            // through a tray-icon click.
            Opacity = 0;
            MainGrid.Opacity = 0;
            Loader.Visibility = Visibility.Visible;
        }

        private void InitStoryBoards()
        {
            _gridFadeOutStoryBoard = (Storyboard)TryFindResource("GridFadeOutStoryBoard");

            if (_gridFadeOutStoryBoard != null)
            {
                _gridFadeOutStoryBoard.Completed += gridFadeOutStoryBoard_Completed;
            }

            _gridFadeInStoryBoard = (Storyboard)TryFindResource("GridFadeInStoryBoard");

            if (_gridFadeInStoryBoard != null)
            {
                _gridFadeInStoryBoard.Completed += gridFadeInStoryBoard_Completed;
            }
        }

        private void InitNotifyIcon()
        {
            var exitMenuItem = new System.Windows.Forms.MenuItem
            {
                Text = TranslationHelper.Exit
            };

            // Exit from the tray goes through CloseButton_Click, so it asks for the same
            // confirmation as the window's close button.
            exitMenuItem.Click += (sender, e) => CloseButton_Click(null, null);

            var menu = new System.Windows.Forms.ContextMenu(new[] { exitMenuItem });

            _icon = new NotifyIcon
            {
                Visible = true,
                ContextMenu = menu
            };

            // A tray click cancels any fade-out and forces the window opaque and topmost. If the
            // grid is mid-fade, for example at 0.4, it snaps to 1. If it is fully transparent, it
            // fades in. If it is already 1, nothing more happens.
            _icon.Click += (sender, e) =>
            {
                _gridFadeOutStoryBoard.Stop();
                Opacity = 1;
                Topmost = true;

                if (MainGrid.Opacity > 0 && MainGrid.Opacity < 1)
                {
                    MainGrid.Opacity = 1;
                }
                else if (MainGrid.Opacity.Equals(0))
                {
                    _gridFadeInStoryBoard.Begin();
                }
            };

            SetRedNotifyIcon(_logger);
        }

        #endregion Tools

        #region Events

        /// <summary>
        /// Order matters. The cache is loaded before Initialize because ResetNotifyIcon reads
        /// cached worklists when picking the icon. The service events are subscribed only after the
        /// services start, and the first UI build is then run directly. If Initialize throws, none
        /// of the later steps run.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            IMCache.Cache.Deserialize();

            await Initialize();

            _instrumentEngineUiService.OnInstrumentsUpdated += LoadInstrumentRelatedUi;
            _instrumentEngineUiService.OnInstrumentsCleared += ShowLoader;

            LoadInstrumentRelatedUi();

            _initialized = true;
        }

        /// <summary>
        /// Tears down in reverse: services and messages, event handlers, cache saved then disposed,
        /// then the token is cancelled. Any exception is only logged, and the finally block still
        /// removes the tray icon and shuts the application down.
        /// </summary>
        private async void OnClosed(object sender, EventArgs e)
        {
            try
            {
                await Deinitialize();

                _instrumentEngineUiService.OnInstrumentsUpdated -= LoadInstrumentRelatedUi;
                _instrumentEngineUiService.OnInstrumentsCleared -= ShowLoader;

                IMCache.Cache.Serialize();
                IMCache.Cache.Dispose();

                if (_tokenSource != null)
                {
                    _tokenSource.Cancel();
                    _tokenSource.Dispose();
                    _tokenSource = null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
            }
            finally
            {
                if (_icon != null)
                {
                    _icon.Dispose();
                    _icon = null;
                }

                Application.Current?.Shutdown();
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Stops a fade-out in progress so a pointer returning mid-fade restores the grid at
            // once.
            _gridFadeOutStoryBoard.Stop();
            MainGrid.Opacity = 1;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_autoHide)
            {
                return;
            }

            _gridFadeInStoryBoard.Stop();

            // A fully shown window fades out, and its Completed handler then zeroes the window
            // Opacity. A window caught mid-fade or already hidden is hidden at once instead.
            if (MainGrid.Opacity.Equals(1) && Opacity.Equals(1))
            {
                _gridFadeOutStoryBoard.Begin();
            }
            else
            {
                MainGrid.Opacity = 0;
                Opacity = 0;
            }
        }

        #endregion Events

        #region Overrides

        /// <summary>
        /// The window handle exists only from this point. The message hook and USB device
        /// notification registration therefore happen here rather than in the constructor, and they
        /// are skipped if the window has no HwndSource.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (!(PresentationSource.FromVisual(this) is HwndSource source))
            {
                return;
            }

            source.AddHook(WndProcHelper.WndProc);
            UsbNotification.RegisterUsbDeviceNotification(source.Handle);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Lets the borderless window be dragged by pressing the left button anywhere on it.
            DragMove();
        }

        #endregion Overrides

        #region Buttons and checkBoxes

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Yes is the default button here. The restart prompt below defaults to No instead.
            if (MessageBox.Show(this, TranslationManager.Translate(TranslationKeys.MessageboxExitManager), TranslationManager.Translate(TranslationKeys.CaptionConfirm),
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                Close();
            }
        }

        private void RestartButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(this, TranslationManager.Translate(TranslationKeys.MessageboxRestartManager), TranslationManager.Translate(TranslationKeys.CaptionConfirm),
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Close starts the OnClosed teardown before the updater is launched.
                Close();
                UpdaterHelper.StartUpdater();
            }
        }

        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            // A pinned window ignores the hide button.
            if (PinButton.IsChecked == true)
            {
                return;
            }

            // Stops any fade-in first so it cannot raise the opacity again after the instant hide.
            _gridFadeInStoryBoard.Stop();
            MainGrid.Opacity = 0;
            Opacity = 0;
        }

        private async void Language_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new LanguageSetup(_logger);

            // Labels are reloaded only when the language dialog is confirmed.
            if (dlg.ShowDialog() == true)
            {
                await ReloadLabels();
            }
        }

        private void Update_OnClick(object sender, RoutedEventArgs e)
        {
            StartUpdate();
        }

        private void PinButton_Checked(object sender, RoutedEventArgs e)
        {
            // Pinning disables auto-hide on mouse leave and swaps the pin image.
            _autoHide = false;
            PinImage.Source = new BitmapImage(new Uri("pack://application:,,/Images/Pinned.png"));
        }

        private void PinButton_Unchecked(object sender, RoutedEventArgs e)
        {
            _autoHide = true;
            PinImage.Source = new BitmapImage(new Uri("pack://application:,,/Images/Un-Pinned.png"));
        }

        private void Log_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The logger's event source decides which saved Event Viewer view is opened from
                // the _logger folder under the bin folder. A failure to start the viewer is logged
                // and nothing else happens.
                var view = _logger.HasCustomEventSource ? "CustomView" : "ApplicationView";
                Process.Start("eventvwr.exe", $"/v:\"{DirectoryHelper.GetBinFolder()}/_logger/{view}.xml\"");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
            }
        }

        private void ShowBalloons_Checked(object sender, RoutedEventArgs e)
        {
            _showInfoNotifications = true;
        }

        private void ShowBalloons_Unchecked(object sender, RoutedEventArgs e)
        {
            _showInfoNotifications = false;
        }

        private void EnableInfoLogs_Checked(object sender, RoutedEventArgs e)
        {
            // The setting is saved as well as applied to the logger, so the choice carries over to
            // the next start, when the constructor reads it back through _logger.ShowInfoLogs.
            AN.InstrumentManager.UI.Properties.Settings.Default.ShowInfoLogs = true;
            _logger.ToggleInfoLogs(AN.InstrumentManager.UI.Properties.Settings.Default.ShowInfoLogs);
            AN.InstrumentManager.UI.Properties.Settings.Default.Save();
        }

        private void EnableInfoLogs_Unchecked(object sender, RoutedEventArgs e)
        {
            AN.InstrumentManager.UI.Properties.Settings.Default.ShowInfoLogs = false;
            _logger.ToggleInfoLogs(AN.InstrumentManager.UI.Properties.Settings.Default.ShowInfoLogs);
            AN.InstrumentManager.UI.Properties.Settings.Default.Save();
        }

        private void EnableTelemetry_Checked(object sender, RoutedEventArgs e)
        {
            // Same pattern as the info-log toggle: store, apply to the logger, persist.
            AN.InstrumentManager.UI.Properties.Settings.Default.TelemetryEnabled = true;
            _logger.ToggleTelemetry(AN.InstrumentManager.UI.Properties.Settings.Default.TelemetryEnabled);
            AN.InstrumentManager.UI.Properties.Settings.Default.Save();
        }

        private void EnableTelemetry_Unchecked(object sender, RoutedEventArgs e)
        {
            AN.InstrumentManager.UI.Properties.Settings.Default.TelemetryEnabled = false;
            _logger.ToggleTelemetry(AN.InstrumentManager.UI.Properties.Settings.Default.TelemetryEnabled);
            AN.InstrumentManager.UI.Properties.Settings.Default.Save();
        }

        private void MnuPrint_OnClick(object sender, RoutedEventArgs e)
        {
            var dlg = new PrintSetup(_logger);

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            _logger.LogInfo("Start");

            // The icon shows red while the settings are written, then ResetNotifyIcon restores
            // green or red from the connection state.
            SetRedNotifyIcon(_logger);

            // A selection that is not a string is stored as null.
            AN.InstrumentManager.UI.Properties.Settings.Default.DefaultPrinter = dlg.CmbPrinter.SelectedItem as string;
            AN.InstrumentManager.UI.Properties.Settings.Default.DefaultPrintFormat = dlg.CmbFormat.SelectedItem as string;
            AN.InstrumentManager.UI.Properties.Settings.Default.Save();

            ResetNotifyIcon(_logger);

            _logger.LogInfo("Finish");
        }

        #endregion Buttons and checkBoxes

        /// <summary>
        /// The view model refreshes its bound labels. The WinForms tray menu is not bound, so its
        /// exit item is renamed here. Index 0 is the exit item, the only item InitNotifyIcon adds,
        /// and the count check guards the index.
        /// </summary>
        private async Task ReloadLabels()
        {
            (DataContext as CommonViewModel).InvalidateTranslationsLabels();

            if (_icon.ContextMenu != null && _icon.ContextMenu.MenuItems.Count > 0)
            {
                _icon.ContextMenu.MenuItems[0].Text = TranslationHelper.Exit;
            }
        }

        #endregion Methods

        #region Story Boards

        private void gridFadeOutStoryBoard_Completed(object sender, EventArgs e)
        {
            Opacity = 0;
        }

        private void gridFadeInStoryBoard_Completed(object sender, EventArgs e)
        {
            Opacity = 1;
        }

        #endregion Story Boards

        #region Messaging

        /// <summary>
        /// Called from Initialize. UnregisterMessages in Deinitialize removes the same five message
        /// types. The icon and tree handlers are marshalled to the main dispatcher because messages
        /// can arrive from other threads.
        /// </summary>
        private void RegisterMessages()
        {
            Messenger.Default.Register<NotifyTrayUIMessage>(this, msg =>
            {
                // Error and Warning map to their own balloons. Every other level falls to ShowInfo
                // and is therefore subject to the info-balloon toggle.
                switch (msg.NotifyLevel)
                {
                    case EventLogEntryType.Error:
                        ShowError(msg.NotifyText);
                        break;

                    case EventLogEntryType.Warning:
                        ShowWarning(msg.NotifyText);
                        break;

                    default:
                        ShowInfo(msg.NotifyText);
                        break;
                }
            });

            Messenger.Default.Register<SetTrayUIIconMessage>(this, msg =>
            {
                IMThreadHelper.ExecuteThreadSafe(() =>
                {
                    // Blue marks a sync in progress. Leaving the sync state restores green or red
                    // from the connection state.
                    if (msg.InSyncState)
                    {
                        SetBlueNotifyIcon(_logger);
                    }
                    else
                    {
                        ResetNotifyIcon(_logger);
                    }
                }, IMThreadHelper.MainDispatcher);
            });

            // A synced worklist changes the cache, so the worklist tree and the icon's "_New" are
            // read again.
            Messenger.Default.Register<UpdateTrayUIWorkListMessage>(this, msg =>
            {
                IMThreadHelper.ExecuteThreadSafe(() =>
                {
                    PopulateTreeWorklists();
                    ResetNotifyIcon(_logger);
                }, IMThreadHelper.MainDispatcher);
            });

            Messenger.Default.Register<UpdateTrayUIInstrumentListMessage>(this, msg =>
            {
                IMThreadHelper.ExecuteThreadSafe(PopulateTreeInstruments, IMThreadHelper.MainDispatcher);
            });

            Messenger.Default.Register<UpdateMessage>(this, msg =>
            {
                IMThreadHelper.ExecuteThreadSafe(() =>
                {
                    // The version from the message is passed through to the updater. A
                    // menu-started check passes null.
                    StartUpdate(msg.Version);
                }, IMThreadHelper.MainDispatcher);
            });
        }

        /// <summary>
        /// Balloons are shown regardless of the info toggle. An empty title falls back to the
        /// translated main window title, so omitting the title and passing "" behave alike.
        /// </summary>
        private static void ShowError(string err, string title = "")
        {
            lock (IconLock)
            {
                _icon.ShowBalloonTip(IconPopupTimeout, title == "" ? TranslationManager.Translate(TranslationKeys.MainWindowTitle) : title, err, ToolTipIcon.Error);
            }
        }

        /// <summary>
        /// Warnings are logged and always shown as a balloon.
        /// </summary>
        private void ShowWarning(string warn, string title = "")
        {
            _logger.LogWarning(warn);

            lock (IconLock)
            {
                _icon.ShowBalloonTip(IconPopupTimeout, title == "" ? TranslationManager.Translate(TranslationKeys.MainWindowTitle) : title, warn, ToolTipIcon.Warning);
            }
        }

        /// <summary>
        /// Info is always logged, but it appears as a balloon only when info notifications are
        /// switched on.
        /// </summary>
        private void ShowInfo(string info, string title = "")
        {
            _logger.LogInfo(info);

            if (_showInfoNotifications)
            {
                lock (IconLock)
                {
                    _icon.ShowBalloonTip(IconPopupTimeout, title == "" ? TranslationManager.Translate(TranslationKeys.MainWindowTitle) : title, info, ToolTipIcon.Info);
                }
            }
        }

        /// <summary>
        /// Like ShowInfo but ignores the toggle. It is used where the user asked for the result,
        /// such as the "up to date" reply to an update check.
        /// </summary>
        private void ShowInfoForced(string info, string title = "")
        {
            _logger.LogInfo(info);

            lock (IconLock)
            {
                _icon.ShowBalloonTip(IconPopupTimeout, title == "" ? TranslationManager.Translate(TranslationKeys.MainWindowTitle) : title, info, ToolTipIcon.Info);
            }
        }

        private void UnregisterMessages()
        {
            Messenger.Default.Unregister<NotifyTrayUIMessage>(this);
            Messenger.Default.Unregister<UpdateTrayUIInstrumentListMessage>(this);
            Messenger.Default.Unregister<UpdateTrayUIWorkListMessage>(this);
            Messenger.Default.Unregister<SetTrayUIIconMessage>(this);
            Messenger.Default.Unregister<UpdateMessage>(this);
        }

        #endregion Messaging

        #region NotifyIcon

        /// <summary>
        /// The search indicator stays visible until the callback runs. The callback hides it after
        /// either outcome. When an update is found and the dialog is confirmed, the window closes
        /// and the updater starts with the given version.
        /// </summary>
        private void StartUpdate(string version = null)
        {
            _logger.LogInfo("Start");

            SearchUpdates.Visibility = Visibility.Visible;

            UpdaterHelper.CheckForUpdates(updateAvailable =>
            {
                if (updateAvailable)
                {
                    _logger.LogInfo("Update Required");

                    var dlg = new UpdateDialog();

                    if (dlg.ShowDialog() == true)
                    {
                        Close();

                        _logger.LogInfo("Update process started");

                        UpdaterHelper.StartUpdater(version);
                    }
                }
                else
                {
                    ShowInfoForced(TranslationManager.Translate(TranslationKeys.TextUpToDate));
                    _logger.LogInfo("Up to date");
                }

                SearchUpdates.Visibility = Visibility.Hidden;
            });

            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Each colour name becomes the first part of an .ico resource name in SetNotifyIcon.
        /// </summary>
        private static void SetBlueNotifyIcon(ILogger logger) => SetNotifyIcon("Blue", logger);

        private static void SetGreenNotifyIcon(ILogger logger) => SetNotifyIcon("Green", logger);

        private static void SetRedNotifyIcon(ILogger logger) => SetNotifyIcon("Red", logger);

        /// <summary>
        /// Green when the engine service reports any connected instrument, otherwise red. Callers
        /// use it to leave the blue sync state or the red busy state.
        /// </summary>
        private void ResetNotifyIcon(ILogger logger)
        {
            if (_instrumentEngineUiService.HasConnectedInstruments())
            {
                SetGreenNotifyIcon(logger);
            }
            else
            {
                SetRedNotifyIcon(logger);
            }
        }

        /// <summary>
        /// Builds the resource name from the colour plus "_New" when the cache holds an instrument
        /// worklist. Example: "Blue" with a cached worklist gives Images/Blue_New.ico, and "Red"
        /// without one gives Images/Red.ico. If loading fails it is logged, and if the stream is
        /// null the icon is left unchanged.
        /// </summary>
        private static void SetNotifyIcon(string iconPrefix, ILogger logger)
        {
            var postFix = string.Empty;

            if (IMCache.Cache.HasWorklist(CacheKeys.WorklistInstrument))
            {
                postFix = "_New";
            }

            StreamResourceInfo info = null;
            var path = "pack://application:,,/Images/" + iconPrefix + postFix + ".ico";

            try
            {
                info = Application.GetResourceStream(new Uri(path));

            }
            catch (Exception ex)
            {
                logger.LogError($"{ex.Message}\n icon: {path}", ex);
            }

            if (info == null)
            {
                return;
            }

            var iconStream = info.Stream;

            lock (IconLock)
            {
                // The swap is locked so it cannot interleave with a balloon being shown on the
                // same icon.
                _icon.Icon = new Icon(iconStream);
            }
        }

        #endregion NotifyIcon

        #region MainMenu Items

        private void PopulateOptionsMenu()
        {
            // Clearing also drops the default items; they are appended again after the engine's
            // options below.
            Options.Items.Clear();

            var options = _instrumentEngineUiService.GetOptionMenuItems();
            foreach (var instrumentItem in options)
            {
                var instrumentMenu = new MenuItem
                {
                    Header = instrumentItem.Label,
                    Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 83, 145)),
                    IsEnabled = instrumentItem.Disabled == false
                };

                // The foreach variable is scoped to each iteration, so each menu item runs its own
                // entry's Action.
                instrumentMenu.Click += (sender, args) => instrumentItem.Action();

                Options.Items.Add(instrumentMenu);
            }

            foreach (var item in _defaultOptions)
            {
                Options.Items.Add(item);
            }
        }

        #endregion MainMenu Items

        #region TreeViewItems

        /// <summary>
        /// Builds one expandable node per storage item, with a WorklistItem child for each of its
        /// entries. ShowImage false uses Hidden, so the image slot still takes up space and the
        /// rows stay aligned.
        /// </summary>
        private void PopulateTreeWorklists()
        {
            _logger.LogInfo("Start get cached instrument worklists");

            TreeWorklists.Items.Clear();

            foreach (var item in _instrumentEngineUiService.GetStorageItems())
            {
                var instrumentItem = new TreeViewItem()
                {
                    Header = item.Label,
                    HeaderTemplate = _headerTemplateWl,
                    ItemTemplate = _itemTemplate
                };

                foreach (var childItem in item.Items)
                {
                    instrumentItem.Items.Add(new WorklistItem
                    {
                        Description = childItem.Label,
                        ImageVisibility = childItem.ShowImage ? Visibility.Visible : Visibility.Hidden
                    });
                }

                TreeWorklists.Items.Add(instrumentItem);
            }

            _logger.LogInfo("Finish get cached website worklists");
        }

        private void PopulateTreeInstruments()
        {
            _logger.LogInfo("Start");

            TreeInstruments.Items.Clear();

            // Each category becomes a top-level node. A category with a connection error shows a
            // single red message child instead of its instruments.
            var result = _instrumentEngineUiService.GetInstrumentCategories();
            foreach (var item in result)
            {
                var instrumentItem = new TreeViewItem()
                {
                    Header = new InstrumentHeaderItem { Type = item.Label },
                    HeaderTemplate = _headerTemplateInstr
                };

                // A context menu is attached only when there is at least one action, so empty
                // categories get no right-click menu.
                if (item.MenuActions?.Any() == true)
                {
                    SetContextMenu(instrumentItem, item.MenuActions);
                }

                if (item.ConnectionStateError != null)
                {
                    SetInstrumentError(instrumentItem, item.ConnectionStateError.Value);
                }
                else
                {
                    SetInstruments(instrumentItem, item.Instruments);
                }

                TreeInstruments.Items.Add(instrumentItem);
            }

            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Turns the node red and adds one message child. An error value outside the three cases
        /// yields a child with an empty header.
        /// </summary>
        private static void SetInstrumentError(ItemsControl item, ConnectionStateError error)
        {
            item.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            var msg = "";
            switch (error)
            {
                case ConnectionStateError.NotConnected:
                    msg = TranslationManager.Translate(TranslationKeys.InstrumentNothingConnected);
                    break;

                case ConnectionStateError.NotAdminRights:
                    msg = TranslationManager.Translate(TranslationKeys.ConnectionNoAdmin);
                    break;

                case ConnectionStateError.DriverNotInstalled:
                    msg = TranslationManager.Translate(TranslationKeys.ConnectionNoDriver);
                    break;
            }

            var childItem = new TreeViewItem
            {
                Header = msg
            };

            item.Items.Add(childItem);
        }

        #endregion TreeViewItems

        #region ContextMenus

        private static void SetInstruments(ItemsControl item, IEnumerable<Instrument> instruments)
        {
            foreach (var childItem in instruments)
            {
                var instrument = new TreeViewItem()
                {
                    Header = childItem.Label,
                    Foreground = childItem.IsActive ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.DarkGray,
                };

                if (childItem.MenuActions?.Any() == true)
                {
                    SetContextMenu(instrument, childItem.MenuActions);
                }

                item.Items.Add(instrument);
            }
        }

        private static void SetContextMenu(ItemsControl item, IEnumerable<MenuAction> actions)
        {
            // A fresh menu replaces any existing one, so calling this again does not duplicate
            // items.
            item.ContextMenu = new ContextMenu();

            foreach (var menuAction in actions)
            {
                var contextMenuItem = new MenuItem { Header = menuAction.Label, IsEnabled = menuAction.Disabled == false };

                // Disabled actions are shown greyed out. The click runs only the action for its
                // own entry.
                contextMenuItem.Click += (sender, args) => menuAction.Action();

                item.ContextMenu.Items.Add(contextMenuItem);
            }
        }

        #endregion ContextMenus
    }
}
