/*
 * Writes a chosen subset of device settings, then judges success by comparing them with the
 * settings the device sends back. The constructor stores each optional argument as given.
 * GetCommandData copies all seven into one SettingsCommandData. SetResult reads the reply into
 * that same type and compares it field by field. A null field stands for a setting the caller left
 * out and is never compared.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    /// <summary>
    /// Writes only the settings given as non-null arguments and then checks the device's echoed
    /// settings.
    /// </summary>
    internal class SetSettingsCommand : SingleCommand<bool>
    {
        /// <summary>
        /// For each of these seven fields, null means "not supplied"; SetResult skips the
        /// comparison for that field.
        /// </summary>
        private readonly string _wliKey1;
        private readonly string _wliKey2;
        private readonly int? _userCalibrationLimit;
        private readonly int? _userVerificationLimit;
        private readonly bool? _silentMode;
        private readonly bool? _forceNoStrictMode;
        private readonly bool? _scanOnContact;

        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        /// <summary>
        /// Every argument defaults to null. A call that passes only silentMode: true writes and
        /// checks just that one setting.
        /// </summary>
        public SetSettingsCommand(IVariableConnection connection, string worklistItemLabel1 = null, string worklistItemLabel2 = null, int? userCalibrationLimit = null, int? userVerificationLimit = null, bool? silentMode = null, bool? forceNoStrictMode = null, bool? scanOnContact = null) : base(connection, 2)
        {
            _wliKey1 = worklistItemLabel1;
            _wliKey2 = worklistItemLabel2;
            _userCalibrationLimit = userCalibrationLimit;
            _userVerificationLimit = userVerificationLimit;
            _silentMode = silentMode;
            _forceNoStrictMode = forceNoStrictMode;
            _scanOnContact = scanOnContact;
        }

        public override string CommandDescription
        {
            get { return "This command updates settings on the device"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetSettings; }
        }

        protected override BaseCommandData GetCommandData()
        {
            // All seven properties are assigned whatever was supplied, so unsupplied ones pass
            // through as null.
            return new SettingsCommandData
            {
                WorklistItemKey1 = _wliKey1,
                WorklistItemKey2 = _wliKey2,
                UserCalibrationLimit = _userCalibrationLimit,
                UserVerificationLimit = _userVerificationLimit,
                SilentMode = _silentMode,
                ForceNoStrictMode = _forceNoStrictMode,
                ScanOnContact = _scanOnContact
            };
        }

        /// <summary>
        /// Every supplied value must match the echoed setting for the result to be true.
        /// With no values supplied, the result keeps its default.
        /// </summary>
        protected override bool SetResult(string[] jsonResponse)
        {
            var settings = BaseCommandData.DeserializeOneLine<SettingsCommandData>(jsonResponse);
            // Seeding true only when something was supplied lets each check below AND into it, so
            // a single mismatch keeps it false.
            if (_wliKey1 != null || _wliKey2 != null || _userCalibrationLimit != null || _userVerificationLimit != null
                || _silentMode != null || _forceNoStrictMode != null || _scanOnContact != null)
            {
                Result = true;
            }
            if (_wliKey1 != null)
            {
                // string.Equals is ordinal, so case counts: writing "A1" and reading back "a1"
                // gives false.
                Result = Result && string.Equals(_wliKey1, settings.WorklistItemKey1);
            }
            if (_wliKey2 != null)
            {
                Result = Result && string.Equals(_wliKey2, settings.WorklistItemKey2);
            }
            if (_userCalibrationLimit != null)
            {
                // Lifted int? equality: if 50 was written but the device echoes null for this
                // limit, the comparison is false.
                Result = Result && _userCalibrationLimit == settings.UserCalibrationLimit;
            }
            if (_userVerificationLimit != null)
            {
                Result = Result && _userVerificationLimit == settings.UserVerificationLimit;
            }
            if (_silentMode != null)
            {
                // The same holds for bool?: a requested true against an echoed null compares as
                // false.
                Result = Result && _silentMode == settings.SilentMode;
            }
            if (_forceNoStrictMode != null)
            {
                Result = Result && _forceNoStrictMode == settings.ForceNoStrictMode;
            }
            if (_scanOnContact != null)
            {
                Result = Result && _scanOnContact == settings.ScanOnContact;
            }
            // Example: silentMode true and scanOnContact false are sent, and both come back true.
            // Result goes true, stays true after silentMode, turns false at scanOnContact, and
            // false is returned.
            return Result;
        }
    }
}
