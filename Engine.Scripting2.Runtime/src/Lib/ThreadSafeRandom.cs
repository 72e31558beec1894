/*
 * Gives each thread its own Random, seeded from one shared generator, so NextDouble can be called
 * from many threads without sharing unsynchronized state.
 */
using System;
namespace Engine.Scripting2.Runtime.Lib
{
    public class ThreadSafeRandom
    {
        static readonly Random _global = new();
        [ThreadStatic] static Random? _local;

        public double NextDouble()
        {
            if (_local == null)
            {
                // The shared generator is locked only while a thread draws its seed, since Random
                // itself is not safe for concurrent use.
                lock (_global)
                {
                    if (_local == null)
                    {
                        _local = new Random(_global.Next());
                    }
                }
            }
            return _local.NextDouble();
        }
    }
}
