using System.Runtime.CompilerServices;

// The designer's script editor (SciCodeEditorControl) parses modules with the internal
// ExpressionParser.ParseModule.
[assembly: InternalsVisibleTo("ElbeRix.Flow.Designer")]
