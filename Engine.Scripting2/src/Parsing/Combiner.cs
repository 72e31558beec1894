/*
 * Delegates that build one plain value from one or two located values.
 */
namespace Engine.Scripting2.Parsing;

internal delegate T Combiner<T>(Located<T> left, Located<T> right);
internal delegate T UnaryCombiner<T>(Located<T> left);
