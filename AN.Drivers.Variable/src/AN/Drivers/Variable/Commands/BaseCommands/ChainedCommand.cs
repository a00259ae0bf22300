/*
 * Runs a sequence of sub-commands as one command. Execute walks the keyed list from Commands in
 * order. It stops at the first sub-command that reports failure or whose result CommandResult
 * rejects, and returns true only when every step passes. Any exception is wrapped in a
 * CommandException tagged with this command's DriverCommand, and Close runs in every case.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands.BaseCommands
{
    internal abstract class ChainedCommand<T> : BaseCommand<T>
    {
        protected abstract IEnumerable<(string key, ICommand command)> Commands();

        protected abstract bool CommandResult(string key, BaseCommandData commandResult);

        protected ChainedCommand(IVariableConnection connection) : base(connection) { }

        public override bool Execute()
        {
            var start = DateTime.Now.Ticks;
            try
            {
                var fail = false;
                foreach (var (key, command) in Commands())
                {
                    var success = command.Execute();
                    if (!success)
                    {
                        fail = true;
                        break;
                    }

                    // Only sub-commands whose result can be read as BaseCommandData, through the
                    // covariant interface, go to CommandResult; the others are judged by Execute
                    // alone.
                    if (command is ICommandWithResult<BaseCommandData> c)
                        if (!CommandResult(key, c.Result))
                        {
                            fail = true;
                            break;
                        }
                }
                return !fail;
            }
            catch (Exception e)
            {
                throw new CommandException("An exception occured during the execution of the commnand.", this.DriverCommand, e);
            }
            finally
            {
                Close();
                Trace.WriteLine($@"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
            }
        }
    }
}
