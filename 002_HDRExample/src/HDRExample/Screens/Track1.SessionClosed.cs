using System;
using Microsoft.Xna.Framework.Media;
using GTAttack.GUI;
using GTAttack.Sessions;
using Indiefreaks.AceOnSteroids;

namespace HDRExample.Screens
{
    public partial class Track1
    {
        /// <summary>
        /// Runs once the race's session has closed: after the results timer, a pause menu choice,
        /// or NeedToExit. It undoes what the constructor and Load set up, then loads the state
        /// that next names. next is still MainMenu when NeedToExit closed the session.
        /// </summary>
        private void OnSessionClosed(object sender, EventArgs e)
        {
            ISessionManager sessionManager = SunBurn.GetManager<ISessionManager>();
            sessionManager.SessionClosed -= OnSessionClosed;
            sessionManager.PlayerLogoff -= PlayerLogOff;
            sessionManager.PlayerLogin -= OnPlayerSignIn;

            // The pause menu may still be up (a sign-out while paused). A paused race is resumed,
            // so physics and the shared particle emitters are not left switched off for the next
            // state.
            _pauseMenuLayer.Deactivate();
            if (_paused)
            {
                ResumeSession();
            }

            // The race song comes from the content manager unloaded below.
            MediaPlayer.Stop();

            SunBurn.GetManager<IGuiManager>().Clear();
            SunBurn.Clear();
            SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
            // Load adds a new track manager each race, and GetManager finds the first one added.
            SunBurn.RemoveManager(trackmanager);

            spriteBatch.Dispose();
            Instance = null;

            (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
            HDRGame.Use1 = !HDRGame.Use1;

            switch (next)
            {
                case NextScene.RaceResults:
                    Application.LoadGameState(new RaceResultsGameState());
                    break;
                case NextScene.Track:
                    // Initialize starts the current session, so the same track is loaded again
                    // once a new session exists.
                    sessionManager.SessionCreated += OnRestartSessionCreated;
                    sessionManager.CreateSinglePlayerSession();
                    break;
                default:
                    Application.LoadGameState(new MainMenuGameState(Application, playersignedin));
                    break;
            }
        }

        private void OnRestartSessionCreated(object sender, EventArgs e)
        {
            SunBurn.GetManager<ISessionManager>().SessionCreated -= OnRestartSessionCreated;
            Application.LoadGameState(new Track1(track, laps));
        }
    }
}
