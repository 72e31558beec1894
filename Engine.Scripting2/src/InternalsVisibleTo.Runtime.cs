using System.Runtime.CompilerServices;

// The runtime (Engine.Scripting2.Runtime) is built on this assembly's internal syntax
// nodes and environments.
[assembly: InternalsVisibleTo("Engine.Scripting2.Runtime")]
