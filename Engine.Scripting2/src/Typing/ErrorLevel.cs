/*
 * Two severity levels for a reported problem.
 */
namespace Engine.Scripting2.Typing;

public enum ErrorLevel { Error, Warning }
