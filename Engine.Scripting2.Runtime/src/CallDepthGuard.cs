/*
 * Bounds script recursion with one mutable counter: each call must Enter before running and Exit
 * after. Enter rejects any depth beyond the configured maximum and, above a small floor, also asks
 * the runtime whether enough stack remains.
 */
using System.Runtime.CompilerServices;

using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Runtime
{
    internal sealed class CallDepthGuard
    {
        private const int StackProbeFloor = 8;

        private readonly int _maxDepth;
        private int _depth;

        public CallDepthGuard(int maxDepth)
        {
            _maxDepth = maxDepth;
        }

        public void Enter(Location location)
        {
            var depth = _depth + 1;

            if (depth > _maxDepth)
            {
                throw new ScriptException(location.Replace($"Maximum call depth of {_maxDepth} exceeded, likely due to unbounded recursion."));
            }

            if (depth > StackProbeFloor
                && !RuntimeHelpers.TryEnsureSufficientExecutionStack())
            {
                throw new ScriptException(location.Replace("The script ran out of stack space, likely due to unbounded recursion."));
            }

            // The counter advances only after both checks pass, so an Enter that throws needs no
            // matching Exit.
            _depth = depth;
        }

        public void Exit() => _depth--;
    }
}
