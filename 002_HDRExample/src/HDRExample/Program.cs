using System;
using HDRExample;
using Microsoft.Xna.Framework;

namespace HDRExample
{
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Run blocks until the game exits, then the using block disposes the game.
            using (var game = new HDRGame())
                game.Run();
        }
    }
}
