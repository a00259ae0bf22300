/*
 * Sends one request built by GetCommandData through the shared serial driver and retries until
 * SetResult accepts a response, up to CommandTrials attempts. Execute opens the connection, loops,
 * records an error message when no reply is accepted, and closes in finally. Any exception,
 * including one thrown by SetResult or by the driver, becomes a CommandException for this
 * command's DriverCommand.
 */
using System;
using System.Diagnostics;

using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands.BaseCommands
{
    internal abstract class SingleCommand<T> : BaseCommand<T>
    {
        protected readonly int CommandTrials;

        protected abstract BaseCommandData GetCommandData();

        /// <summary>
        /// With the default of 2 trials, a rejected first reply triggers one retry; 0 trials sends
        /// nothing and returns false with ErrorMessage set.
        /// </summary>
        protected SingleCommand(IVariableConnection connection, int trials = 2) : base(connection)
        {
            CommandTrials = trials;
        }

        protected abstract bool SetResult(string[] jsonResponse);

        public override bool Execute()
        {
            var start = DateTime.Now.Ticks;
            try
            {
                Open();
                var cd = GetCommandData();
                bool success = false;
                for (int i = 0; i < CommandTrials; i++)
                {
                    var response = SerialJsonDeviceDriver.Instance.ExecuteCommand(cd, true, HasMultilineResponse);
                    if (SetResult(response))
                    {
                        success = true;
                        break;
                    }

                    // The retry notice is skipped after the final attempt, so with 2 trials it is
                    // logged once, as (1/2).
                    if (i < CommandTrials - 1)
                    {
                        Trace.WriteLine($@"Command {cd} failed. Attempting to try again...({i + 1}/{CommandTrials})");
                    }
                }
                Trace.WriteLine($@"Command {cd.Cmd} execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
                ErrorMessage = success ? null : $"No accepted reply to {cd.Cmd} after {CommandTrials} trials.";
                return success;
            }
            catch (Exception e)
            {
                throw new CommandException("An exception occured during the execution of the command.", this.DriverCommand, e);
            }
            finally
            {
                Close();
                Trace.WriteLine($@"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
            }
        }
    }
}
