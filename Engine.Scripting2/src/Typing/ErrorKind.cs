/*
 * Separates errors raised while parsing from those raised by type checking.
 */
namespace Engine.Scripting2.Typing;

public enum ErrorKind { Parse, Type }
