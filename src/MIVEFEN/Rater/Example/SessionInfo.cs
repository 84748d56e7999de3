/*
 * Holds mutable static session counters that start at zero and are shared by all code that reads
 * them.
 */
using UnityEngine;

namespace MIVEFEN.Rater.Example
{
    public static class SessionInfo
    {
        public static int Session = 0;
        public static int GameCounter = 0;
        public static int GameBalance = 0;
        public static int WonInARow = 0;
    }
}
