namespace AN.InstrumentManager.Common.Helpers
{
    using LegalText;
    using Properties;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    public static class ResourceHelper
    {
        /// <summary>
        /// Changes the UI culture of the calling thread only. An unknown culture name makes
        /// CultureInfo throw CultureNotFoundException.
        /// </summary>
        public static void SetCulture(string culture)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }

        /// <summary>
        /// Texts of Properties/Resource, in the UI culture set above.
        /// </summary>
        public static string Error => Resource.Error;
        public static string GetWorklistError => Resource.GetWorklistError;
        public static string SetWorklistError => Resource.SetWorklistError;
        public static string InstrumentManagerError => Resource.InstrumentManagerError;
        public static string InstrumentManagerNotConnected => Resource.InstrumentManagerNotConnected;
        public static string NoInstrumentConnected => Resource.NoInstrumentConnected;

        /// <summary>Gets the legal text resource for data privacy (EULA)</summary>
        /// <value>The legal text resource for data privacy (EULA).</value>
        public static Stream LegalTexts => typeof(LegalTexts).Assembly.GetManifestResourceStream("AN.InstrumentManager.Common.LegalText.LegalTexts.xml");
    }
}
