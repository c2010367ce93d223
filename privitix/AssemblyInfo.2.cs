using System.Reflection;
using System.Runtime.CompilerServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden 
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die einer Assembly zugeordnet sind.


// Stellen Sie Werte für die Attribute auf Assemblyebene ein.
[assembly: AssemblyVersion("6.0.19.0")]
[assembly: AssemblyFileVersion("20241216.6.0.19.0")]
[assembly: System.Resources.SatelliteContractVersion("6.0.18.0")]
