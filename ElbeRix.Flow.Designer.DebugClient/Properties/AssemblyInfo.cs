using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ElbeRix.Flow.Designer.DebugClient.Tests")]
