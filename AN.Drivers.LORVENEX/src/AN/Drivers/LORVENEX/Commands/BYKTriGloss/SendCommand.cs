/*
 * Sends an arbitrary command written as text and stores the raw reply string in Result. Execute
 * splits the text on ';'. The first part is the numeric command id, sent as two bytes with the low
 * byte first. Any further parts are typed parameters, encoded into a 200-byte scratch buffer and
 * appended after the id. The connection is opened by ref, closed in finally and timed, and only
 * BYKConnectionException passes through unwrapped.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;
    using System.Diagnostics;
    using System.Text;

    using Base;

    using AN.Drivers.LORVENEX.Drivers;
    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;

    /// <summary>
    /// Sends a command to the instrument.
    /// </summary>
    public sealed class SendCommand : CustomExecutionCommand, ICommandWithResult<string>
    {
        #region Fields (1)

        /// <summary>
        /// Format is "id;param;param…", where each param is either a plain number or one of the
        /// letters B, W, I, F, D or S (any case) followed by its value.
        /// </summary>
        private readonly string _command;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="SendCommand" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        public SendCommand(BYKConnection connection, string command)
            : base(connection, 50)
        {
            _command = command;
        }

        #endregion Constructors

        #region Properties (3)

        public override string CommandDescription
        {
            get
            {
                return "This will send the specified command to the device.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SendCommand;
            }
        }

        public string Result
        {
            get;
            set;
        }
        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public override void Execute()
        {
            var connectionIndex = 0;

            var sw = DateTime.Now.Ticks;
            try
            {
                Open(ref connectionIndex);

                var cmdParts = _command.Split(';');
                if (cmdParts.Length == 1)
                {
                    var cmd = new byte[2];
                    // A single part yields exactly two bytes, low byte first; for example, "300"
                    // gives {44, 1}. Ids above 65535 lose their upper bits, and negative or
                    // non-numeric text makes uint.Parse throw, which is wrapped below.
                    var id = uint.Parse(cmdParts[0]);
                    cmd[0] = (byte)(id & 0xff);
                    cmd[1] = (byte)((id & 0xff00) >> 8);
                    Result = NativeWrapper.ExecuteFmtCommand(connectionIndex, cmd, 50);
                }
                else
                {
                    // Parameters that encode to more than 200 bytes throw from the indexer or
                    // CopyTo, and the exception is wrapped as an execution error.
                    var pBytes = new byte[200];
                    var dataLength = 0;
                    for (var i = 1; i < cmdParts.Length; i++)
                    {
                        // Empty parts, such as after a trailing ';', are skipped. A part made only
                        // of spaces trims to "" and then p[0] throws.
                        if (string.IsNullOrEmpty(cmdParts[i])) continue;
                        var p = cmdParts[i].Trim();

                        switch (char.ToUpper(p[0]))
                        {
                            // B and the unprefixed default keep only the low byte, so "B300" sends
                            // 44.
                            case 'B':
                                var d1 = uint.Parse(p.Substring(1));
                                pBytes[dataLength++] = (byte)(d1 & 0xff);
                                break;

                            // I, F and D use BitConverter, taking 4, 4 and 8 bytes in the
                            // machine's byte order. Their parsers use the current culture, so
                            // whether "D1.5" or "D1,5" is accepted depends on it.
                            case 'I':
                                var d2 = BitConverter.GetBytes(int.Parse(p.Substring(1)));
                                d2.CopyTo(pBytes, dataLength);
                                dataLength += d2.Length;
                                break;

                            // W sends two bytes, low byte first; "W513" gives {1, 2}.
                            case 'W':
                                var d3 = uint.Parse(p.Substring(1));
                                pBytes[dataLength++] = (byte)(d3 & 0xff);
                                pBytes[dataLength++] = (byte)((d3 & 0xff00) >> 8);
                                break;

                            case 'D':
                                var d4 = BitConverter.GetBytes(double.Parse(p.Substring(1)));
                                d4.CopyTo(pBytes, dataLength);
                                dataLength += d4.Length;
                                break;

                            case 'F':
                                var d5 = BitConverter.GetBytes(float.Parse(p.Substring(1)));
                                d5.CopyTo(pBytes, dataLength);
                                dataLength += d5.Length;
                                break;

                            // The UTF-8 bytes of the trimmed text are appended with no length
                            // prefix or terminator.
                            case 'S':
                                var d6 = p.Substring(1);
                                var d6b = Encoding.UTF8.GetBytes(d6);
                                d6b.CopyTo(pBytes, dataLength);
                                dataLength += d6b.Length;
                                break;
                            default:
                                var d7 = uint.Parse(p);
                                pBytes[dataLength++] = (byte)(d7 & 0xff);
                                break;
                        }
                    }


                    // The id bytes come first, then the parameters; for example, "300;W513;B7"
                    // becomes {44, 1, 1, 2, 7}.
                    var data = new byte[2 + dataLength];
                    var id2 = uint.Parse(cmdParts[0]);
                    data[0] = (byte)(id2 & 0xff);
                    data[1] = (byte)((id2 & 0xff00) >> 8);
                    for (var i = 0; i < dataLength; i++)
                    {
                        data[i + 2] = pBytes[i];
                    }

                    Result = NativeWrapper.ExecuteFmtCommand(connectionIndex, data, 50);

                }
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                Close(connectionIndex);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - sw).TotalSeconds));
            }
        }
        #endregion Methods
    }
}
