/*
 * Hands each thread its own cached Random, seeded on that thread's first use from a shared counter
 * that starts at the tick count, is raised by pseed and is incremented for each new Random.
 */
namespace SeldaTra
{
    using System;
    using System.Threading;
    public static class RandomNumberProvider
    {
        public static int seed = Environment.TickCount;

        private static ThreadLocal<Random> randomWrapper = new ThreadLocal<Random>(() =>
        {
            return new Random(Interlocked.Increment(ref seed));
        });

        public static Random GetThreadRandom(int pseed)
        {
            seed = seed + pseed;
            return randomWrapper.Value;
        }
    }
}
