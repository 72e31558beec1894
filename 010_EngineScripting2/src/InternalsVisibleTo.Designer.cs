using System.Runtime.CompilerServices;

// The designer's script editor (part 004, SciCodeEditorControl) parses modules with the internal
// ExpressionParser.ParseModule.
[assembly: InternalsVisibleTo("ElbeRix.Flow.Designer")]
