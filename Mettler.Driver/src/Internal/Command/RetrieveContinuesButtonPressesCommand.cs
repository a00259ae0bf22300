/*
 * Streams key presses. ExecuteCommand sends "K 3", and after that every line starting with "K " is
 * matched exactly against a fixed set of key codes and raised as ButtonPressed with the matching
 * ScaleButton. Only Stop, OnError or OnCompleted finish it, so it runs until MettlerScale stops
 * it.
 */
using System;
using System.Collections.Generic;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;

namespace Mettler.Driver.Internal.Command
{
    public class RetrieveContinuesButtonPressesCommand : AbstractCommand
    {
        /// <summary>
        /// Set by Stop so that lines still being delivered from an observer snapshot taken before
        /// Finish are dropped.
        /// </summary>
        private bool _stopCalled;
        public event EventHandler<ButtonPressedEventArgs> ButtonPressed;
        
        public RetrieveContinuesButtonPressesCommand(IScaleConnection scaleConnection) 
            : base(scaleConnection, new List<string> {"K "})
        {
        }

        public override void ExecuteCommand()
        {
            SendCommand("K 3");
        }

        public void Stop()
        {
            _stopCalled = true;
            SendCommand("K 1");
            // Finishing at once, without waiting for a reply, lets a later WaitForFinish return
            // without a single delay.
            base.Finish();
        }

        protected override void OnCommandResponseReceived(string command)
        {
            if(_stopCalled)
            {
                return;
            }

            ParseButtonPress(command);
        }

        private void ParseButtonPress(string command)
        {
            // "K A" and any unlisted code raise nothing, and matching is exact, so extra fields or
            // different spacing also drop a line.
            switch (command)
            {
                case "K A":
                    return;

                // Parse "Up" key
                case "K C 7":
                    ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(ScaleButton.Previous));
                    break;

                // Parse "Tare" key
                case "K C 4":
                    ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(ScaleButton.Tare));
                    break;

                // Parse "Down" key
                case "K C 3":
                    // The "Down" key is reported as Next.
                    ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(ScaleButton.Next));
                    break;

                // Parse "End" key
                case "K C 1":
                    ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(ScaleButton.Escape));
                    break;

                // Parse "Pause" key
                case "K C 2":
                    ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(ScaleButton.Hold));
                    break;
            }
        }
    }
}
