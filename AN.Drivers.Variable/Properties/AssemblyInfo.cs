using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AN.Drivers.Variable.Tests")]
[assembly: InternalsVisibleTo("AN.InstrumentManager.UI.Tests")]
