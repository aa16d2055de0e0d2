/*
 * Shows the race results screen: it loads a font, a backdrop and a looping song from whichever of
 * the two content managers HDRGame.Use1 selects, then draws the finishing order each frame. When
 * player one releases A, it stops the music, disposes the sprite batch, drops its logoff handler,
 * unloads the active content manager, flips Use1 and moves on. Quick, Live and split-screen races
 * go back to the main menu, and career races go to the standings screen. If player one logs off,
 * PlayerLogOff tears down the SunBurn scene and returns to the main menu instead. A null
 * spritebatch tells Draw that teardown has happened.
 */
using System;
using GTAttack.Input;
using GTAttack.Logic;
using Indiefreaks.AceOnSteroids;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GTAttack.Core;
using SynapseGaming.LightingSystem.Core;
using BEPUphysics;
using SynapseGaming.LightingSystem.Effects;
using HDRExample.Vehicle;
using BEPUphysics.BroadPhaseEntries;
using SynapseGaming.LightingSystem.Rendering;
using BEPUphysics.Entities.Prefabs;
using SynapseGaming.LightingSystem.Lights;
using BEPUphysics.Entities;
using GTAttack.Sessions;
using System.ComponentModel.Design.Serialization;

namespace HDRExample.Screens
{
    public class RaceResultsGameState : GameState
    {

        private SpriteBatch spritebatch;
        private RaceManager racemanager;
        private SpriteFont font;
        private Texture2D backdrop;
        private Song trophymusic;
        /// <summary>
        /// Lets Update start the fade-in from black only once, on the first frame.
        /// </summary>
        private bool firstupdate = true;
        /// <summary>
        /// Cleared by PlayerLogOff so that Update stops acting on input after the screen has been
        /// torn down.
        /// </summary>
        private bool playersignedin = true;
        public RaceResultsGameState()
            : base("Race Results", Application.Instance, 1280, 720, DetailPreference.Medium, DetailPreference.Medium)
        {
            HDRGame.useSplitScreen = false;
            spritebatch = new SpriteBatch(Application.GraphicsDevice);
            racemanager = SunBurn.GetManager<RaceManager>(true);
            // Both exit paths remove this handler before loading the next state, so a later logoff
            // does not reach this screen.
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff += new System.EventHandler<GTAttack.Sessions.IdentifiedPlayerEventArgs>(PlayerLogOff);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (firstupdate)
            {
                Application.FadeIn(Color.Black, 1f);
                firstupdate = false;
            }
            // Player one may not be identified, so the lookup is null-checked before its input is
            // read.
            if (playersignedin && (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One)) != null)
            {
                if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input.Buttons.A.IsReleased)
                {
                    MediaPlayer.Stop();
                    spritebatch.Dispose();
                    spritebatch = null;
                    // Removing with a new delegate works because delegates compare equal when
                    // their target and method match.
                    Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= new System.EventHandler<GTAttack.Sessions.IdentifiedPlayerEventArgs>(PlayerLogOff);
                    if (HDRGame.gameType == GameType.QuickRace || HDRGame.gameType == GameType.Live || HDRGame.gameType == GameType.SplitScreen)
                    {
                        // Unloads the manager Load read from. Flipping Use1 then points the next
                        // state at the other manager; for example, Use1 true unloads CManager1 and
                        // leaves Use1 false, so a next state that reads Use1 as Load does gets
                        // CManager2.
                        if (HDRGame.Use1)
                            HDRGame.CManager1.Unload();
                        else
                            HDRGame.CManager2.Unload();
                        HDRGame.Use1 = !HDRGame.Use1;
                        Application.LoadGameState(new MainMenuGameState(Application.Instance, true));
                    }
                    else if (HDRGame.gameType == GameType.Career)
                    {
                        if (HDRGame.Use1)
                            HDRGame.CManager1.Unload();
                        else
                            HDRGame.CManager2.Unload();
                        HDRGame.Use1 = !HDRGame.Use1;
                        Application.LoadGameState(new StandingsGameState());
                    }
                }
            }
        }

        private void PlayerLogOff(object sender, GTAttack.Sessions.IdentifiedPlayerEventArgs e)
        {
            // Tears down when player one is no longer identified, or when the player who logged
            // off is player one.
            if ((SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One)) == null || e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One)
            {
                playersignedin = false;
                // Empties the object and light managers and clears SunBurn before the main menu
                // loads, since this path leaves mid-screen.
                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();
                SunBurn.Clear();
                spritebatch.Dispose();
                spritebatch = null;
                Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= new System.EventHandler<GTAttack.Sessions.IdentifiedPlayerEventArgs>(PlayerLogOff);
                Application.LoadGameState(new MainMenuGameState(Application.Instance, false));
            }

        }



        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Once either exit path disposes and nulls the batch, Draw skips all sprite work.
            if (spritebatch != null)
            {
                spritebatch.Begin();
                spritebatch.Draw(backdrop, new Rectangle(0, 0, 1280, 720), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                // First and Second are drawn without a null check, while Third and Fourth only
                // appear when set. Rows step down 100 pixels each, at y = 200, 300, 400 and 500.
                spritebatch.DrawString(font, "1 - " + racemanager.First.DriverName, new Vector2(400, 200), Color.Green);
                spritebatch.DrawString(font, "2 - " + racemanager.Second.DriverName, new Vector2(400, 300), Color.Red);
                if (racemanager.Third != null)
                {
                    spritebatch.DrawString(font, "3 - " + racemanager.Third.DriverName, new Vector2(400, 400), Color.Red);
                }
                if (racemanager.Fourth != null)
                {
                    spritebatch.DrawString(font, "4 - " + racemanager.Fourth.DriverName, new Vector2(400, 500), Color.Red);
                }
                spritebatch.End();
            }
        }

        public override void Load()
        {

            // This must select the same manager that Update unloads on exit, and both read Use1 to
            // do so.
            if (HDRGame.Use1)
            {
                font = HDRGame.CManager1.Load<SpriteFont>("Fonts/GuiFontBig");
                backdrop = HDRGame.CManager1.Load<Texture2D>("Images/Chequered Flag Backdrop");
                trophymusic = HDRGame.CManager1.Load<Song>("Music/Trophy Music");

            }
            else
            {
                font = HDRGame.CManager2.Load<SpriteFont>("Fonts/GuiFontBig");
                backdrop = HDRGame.CManager2.Load<Texture2D>("Images/Chequered Flag Backdrop");
                trophymusic = HDRGame.CManager2.Load<Song>("Music/Trophy Music");
            }

            // Stops any song already playing so that the trophy music replaces it.
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }

            // The song loops until Update stops MediaPlayer when the player leaves.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(trophymusic);

            base.Load();
        }

        /// <summary>
        /// No setup happens here, because the constructor and Load do all of this screen's
        /// preparation.
        /// </summary>
        public override void Initialize()
        {

        }


    }
}
