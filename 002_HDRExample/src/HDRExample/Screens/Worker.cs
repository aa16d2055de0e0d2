using System.Threading;
using Microsoft.Xna.Framework.Net;
using GTAttack.Sessions.Live;

namespace HDRExample.Screens
{
    /// <summary>
    /// Runs on its own thread while Track1 loads a LIVE race. Load holds the game loop for a
    /// while, so the worker keeps updating the network session meanwhile, and the other gamers'
    /// packets keep flowing until the race is loaded.
    /// </summary>
    public class Worker
    {
        private volatile bool _shouldStop;

        /// <summary>
        /// Updates the session about 30 times a second (the game's update rate) until
        /// RequestStop is called.
        /// </summary>
        public void DoWork()
        {
            while (!_shouldStop)
            {
                NetworkSession session = LiveSessionManager._networkSession;
                if (session != null)
                {
                    session.Update();
                }
                Thread.Sleep(33);
            }
        }

        public void RequestStop()
        {
            _shouldStop = true;
        }
    }
}
