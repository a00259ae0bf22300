using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AN.InstrumentManager.Common.Extensions
{
    /// <summary>
    /// Добавляет функциональность в класс <see cref="NotifyIcon"/>, доступа к событию MouseLeave и установки контекста для события BalloonClick
    /// </summary>
    public class ExtendedNotifyIcon : IDisposable
    {
        /// <summary>
        /// Событие, вызываемое при уходе указателя мыши за пределы иконки в системном трее (не гарантируется точное место вызова)
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseLeave;
        /// <summary>
        /// Событие, вызываемое при перемещении указателя мыши над иконкой системного трея
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMove;
        /// <summary>
        /// Событие, вызываемое при клике левой кнопкой мыши по иконке системного трея
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseClick;
        /// <summary>
        /// Событие, вызываемое при клике правой кнопкой мыши по иконке системного трея
        /// </summary>
        public event EventHandler<MouseEventArgs> RightMouseClick;
        /// <summary>
        /// Событие, вызываемое при клике по баллунну
        /// </summary>
        public event EventHandler<NotifyContextEventArgs> BalloonClick
        {
            add
            {
                // Subscribing marks the handlers to survive the next shown balloon.
                // TryClearBalloonClick then resets the flag, so every handler is dropped at the
                // show after that. A subscription serves only the balloon shown next.
                clearBalloonClickOnShow = false;
                balloonClicked += value;
            }
            remove
            {
                balloonClicked -= value;
            }
        }
        /// <summary>
        /// Устанавливает контекст для следующего нажатия на балун
        /// </summary>
        /// <param name="context"></param>
        public void SetBalloonClickContext(string context)
        {
            // A context can be set only while someone is subscribed. With no subscribers this
            // throws, so subscribe to BalloonClick before calling it.
            if (balloonClicked != null)
            {
                balloonClickContext = context;
            }
            else
            {
                throw new Exception("Cannot set context for BalloonClick event when the event does not have subscribers");
            }

        }

        private string balloonClickContext;
        public NotifyIcon TargetNotifyIcon;
        private Point _notifyIconMousePosition;
        private readonly Timer _delayMouseLeaveEventTimer;

        private bool _showInfoBalloon = true;
        private bool _showWarningBalloon = true;
        private bool _showErrorBalloon = true;

        /// <summary>
        /// This is passed to ShowBalloonTip as the timeout in milliseconds.
        /// </summary>
        private int _popupBalloonTimeout = 45;


        /// <summary>
        /// Сброс контекста баллуна до нажатия на него 
        /// <remarks>Сбрасывает контекст при появлении нового баллуна и при вызове <see cref="TargetNotifyIcon"/>.ShowBalloonTip</remarks>
        /// </summary>
        private bool clearBalloonClickOnShow = true;



        /// <summary>
        /// Добавляет функциональность к иконке системного трея
        /// </summary>
        /// <param name="visible">Иконка видна сразу</param>
        public ExtendedNotifyIcon(bool visible)
        {
            TargetNotifyIcon = new NotifyIcon { Visible = visible };
            TargetNotifyIcon.BalloonTipClicked += TargetNotifyIcon_BalloonTipClicked;
            TargetNotifyIcon.MouseClick += TargetNotifyIcon_Click;
            _delayMouseLeaveEventTimer = new Timer();
            _delayMouseLeaveEventTimer.Tick += delayMouseLeaveEventTimer_Tick;
            // The cursor is checked every 100 ms, so MouseLeave arrives up to about that long
            // after the cursor leaves.
            _delayMouseLeaveEventTimer.Interval = 100;
        }

        #region Click


        void TargetNotifyIcon_Click(object sender, MouseEventArgs e)
        {
            // Only left and right clicks are forwarded. Other buttons raise nothing.
            switch (e.Button)
            {
                case MouseButtons.Left:
                    if (MouseClick != null)
                    {
                        MouseClick(sender, e);
                    }
                    break;
                case MouseButtons.Right:
                    if (RightMouseClick != null)
                    {
                        RightMouseClick(sender, e);
                    }
                    break;
            }
        }

        #endregion


        /// <summary>
        /// Отображать всплывашки с сообщениями
        /// </summary>
        public bool ShowInfoBalloon
        {
            get { return _showInfoBalloon; }
            set { _showInfoBalloon = value; }
        }

        /// <summary>
        /// Отображать предупреждения
        /// </summary>
        public bool ShowWarningBalloon
        {
            get { return _showWarningBalloon; }
            set { _showWarningBalloon = value; }
        }

        /// <summary>
        /// Отображать ошибки
        /// </summary>
        public bool ShowErrorBalloon
        {
            get { return _showErrorBalloon; }
            set { _showErrorBalloon = value; }
        }

        /// <summary>
        /// Таймаут баллуна
        /// </summary>
        public int PopupBalloonTimeout
        {
            get { return _popupBalloonTimeout; }
            set { _popupBalloonTimeout = value; }
        }

        public bool Visible
        {
            get { return TargetNotifyIcon.Visible; }
            set { TargetNotifyIcon.Visible = value; }
        }

        /// <summary>
        /// Запускает таймер после которого вызывается событие, возникающее при уходе мыши
        /// <remarks>Используется костыль, т.е. 100 миллисекунд после получения события перемещени мышки по иконке вызывается событие об уходе мышки. Связано с тем, что не генерируется событие ухода мыши с иконки в трее. (не гарантируется точное место вызова)</remarks>
        /// </summary>
        public void StartMouseLeaveTimer()
        {
            _delayMouseLeaveEventTimer.Start();
        }

        /// <summary>
        /// Останавливает событие MouseLeave
        /// </summary>
        public void StopMouseLeaveEventFromFiring()
        {
            _delayMouseLeaveEventTimer.Stop();
        }

        /// <summary>
        /// This is not attached in the constructor. It has an effect only once attached to
        /// TargetNotifyIcon.MouseMove.
        /// </summary>
        public void targetNotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            // This stores the cursor position at the last move. The timer tick compares against it
            // to detect that the cursor has left.
            _notifyIconMousePosition = Control.MousePosition;
            if (MouseMove != null)
            {
                MouseMove(sender, e);
            }
            _delayMouseLeaveEventTimer.Start();
        }

        #region BalloonContextClick

        private void TargetNotifyIcon_BalloonTipClicked(object sender, System.EventArgs e)
        {
            if (balloonClicked != null)
            {
                 balloonClicked(sender, new NotifyContextEventArgs(balloonClickContext));
            }
            // The context is consumed by one click. A later click without a new
            // SetBalloonClickContext passes string.Empty.
            balloonClickContext = string.Empty;
        }


        private void TryClearBalloonClick()
        {
            // Handlers are dropped only when nobody subscribed since the last show. A fresh
            // subscription skips one clear and re-arms clearing for the following show.
            if (clearBalloonClickOnShow && balloonClicked != null)
            {
                balloonClicked = null;
            }
            if (!clearBalloonClickOnShow)
            {
                clearBalloonClickOnShow = true;
            }
        }
        #endregion

        /// <summary>
        /// Отображает всплывашку с ошибкой
        /// </summary>
        /// <param name="error">Главный текст сообщения</param>
        /// <param name="title">Заголовок сообщения</param>
        public void ShowError(string error, string title)
        {
            // When this kind is switched off, nothing is shown and the handlers and flag stay as
            // they are. A pending subscription then carries over to the next balloon that is
            // shown.
            if (_showErrorBalloon)
            {
                // This runs before the balloon is shown, so handlers left from an earlier balloon
                // cannot receive clicks on this one.
                TryClearBalloonClick();
                TargetNotifyIcon.ShowBalloonTip(_popupBalloonTimeout, title, error, ToolTipIcon.Error);
            }
        }

        /// <summary>
        /// Отображает всплывашку с предупреждением
        /// </summary>
        /// <param name="warn">Главный текст сообщения</param>
        /// <param name="title">Заголовок сообщения</param>
        public void ShowWarning(string warn, string title)
        {
            if (_showWarningBalloon)
            {
                TryClearBalloonClick();
                TargetNotifyIcon.ShowBalloonTip(_popupBalloonTimeout, title, warn, ToolTipIcon.Warning);
            }

        }

        /// <summary>
        /// Отображает информационную всплывашку
        /// </summary>
        /// <param name="info">Главный текст сообщения</param>
        /// <param name="title">Заголовок сообщения</param>
        public void ShowInfo(string info, string title)
        {
            if (_showInfoBalloon)
            {
                TryClearBalloonClick();
                TargetNotifyIcon.ShowBalloonTip(_popupBalloonTimeout, title, info, ToolTipIcon.Info);
            }

        }
        /// <summary>
        /// Устанваливает иконку в трее 
        /// </summary>
        /// <param name="iconStream">Поток, хранящий данные об иконке</param>
        public void SetIcon(Stream iconStream)
        {
            // The stream must contain icon data from its current position.
            TargetNotifyIcon.Icon = new Icon(iconStream);
        }

        private void delayMouseLeaveEventTimer_Tick(object sender, System.EventArgs e)
        {
            // The tick fires MouseLeave only after the cursor has moved away from the last
            // recorded point. While the cursor stays still, the timer keeps ticking every 100 ms
            // without firing.
            if (_notifyIconMousePosition != Control.MousePosition)
            {
                if (MouseLeave != null)
                {
                    // The event args are always null here, so MouseLeave handlers must not read
                    // them.
                    MouseLeave(sender, null);
                }
                _delayMouseLeaveEventTimer.Stop();
            }
        }


        /// <summary>
        /// Публичный финалайзер
        /// </summary>
		~ExtendedNotifyIcon()
        {
            Dispose(false);
        }


        #region IDisposable Members

        public void Dispose()
        {
            // All subscribers are detached before resources are released, so no handler runs
            // against a disposed icon.
            balloonClicked = null;
            MouseClick = null;
            MouseLeave = null;
            MouseMove = null;
            RightMouseClick = null;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Repeated Dispose calls do nothing.
            if (_isDisposed) return;

            if (_delayMouseLeaveEventTimer.Enabled) _delayMouseLeaveEventTimer.Stop();

            // Managed objects are released only on an explicit Dispose, not from the finalizer.
            if (isDisposing)
            {
                _delayMouseLeaveEventTimer.Dispose();
                TargetNotifyIcon.Dispose();
            }

            _isDisposed = true;
        }

        private bool _isDisposed;
        /// <summary>
        /// This is the private backing event behind BalloonClick's accessors. It lets
        /// TryClearBalloonClick remove all subscribers at once by setting it to null.
        /// </summary>
        private event EventHandler<NotifyContextEventArgs> balloonClicked;

        #endregion IDisposable Members
    }
}
