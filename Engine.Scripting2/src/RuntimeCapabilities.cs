/*
 * Combinable bit flags: Files is 1, Http 2, All both (3).
 */
using System;

namespace Engine.Scripting2;

[Flags]
public enum RuntimeCapabilities
{
    None = 0,
    Files = 1,
    Http = 1 << 1,
    All = Files | Http
}
