using System.Runtime.CompilerServices;

// The SFTP module (Connector.EdgeService.EngineScripting) reads script values through
// the runtime's internal To* conversions.
[assembly: InternalsVisibleTo("Connector.EdgeService.EngineScripting")]
