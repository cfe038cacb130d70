/*
 * Shared random-number helpers and a console timer for the game.
 */
using System;
using System.Diagnostics;

namespace Cubixx_Mobile
{
    public static class CUtility
    {
        static readonly Random m_random = new Random();
        static Stopwatch m_TestStopWatch = new Stopwatch();
        static double m_LastTimer = 0.0;

        /// <summary>
        /// Random.Next excludes its upper bound, so the +1 makes iMax reachable: RandRange(0, 3)
        /// gives 0 to 3.
        /// </summary>
        public static int RandRange( int iMin, int iMax )
        {
            return m_random.Next( iMin, iMax + 1 );
        }

        /// <summary>
        /// NextDouble lies in [0, 1), so the result runs from iMin up to, but not including, iMax.
        /// </summary>
        public static float RandRange( float iMin, float iMax )
        {
            return ( float )m_random.NextDouble() * ( iMax - iMin ) + iMin;
        }

        /// <summary>
        /// Prints the seconds since the previous call. The stopwatch only starts on a restart call,
        /// so before one every reading is 0.
        /// </summary>
        public static void DEBUG_TIMER( string message , bool restart = false )
        {
            if ( restart == true )
            {
                m_LastTimer = 0.0;
                m_TestStopWatch.Stop();
                m_TestStopWatch.Reset();
                m_TestStopWatch.Start();
                Console.WriteLine( "   ------   " );
            }

            Console.WriteLine( "TIMER DEBUG - " + message + " Since Last " + Convert.ToString( m_TestStopWatch.Elapsed.TotalSeconds - m_LastTimer ) );
            m_LastTimer = m_TestStopWatch.Elapsed.TotalSeconds;


        }
    }
}
