/*
 * Holds a printed library text with its description and optional module name.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Lib;


public record LibraryPrintout(Maybe<string> ModuleName, string Printed, string Description);
