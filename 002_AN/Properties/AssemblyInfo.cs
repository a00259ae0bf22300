using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AN.Drivers.Variable.Tests")]
