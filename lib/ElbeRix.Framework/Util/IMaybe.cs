using System;

namespace ElbeRix.Framework.Util
{
    /// <summary>
    /// A value that may be there or not; read it only through Match.
    /// </summary>
    public interface IMaybe<out T>
    {
        TResult Match<TResult>(Func<T, TResult> onSome, Func<TResult> onNone);
    }
}
