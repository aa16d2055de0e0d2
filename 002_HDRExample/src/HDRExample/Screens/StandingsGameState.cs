/*
 * Shows the championship standings after a career race and decides where player one goes next. The
 * constructor ends the career race and subscribes to session-created and player-logoff events.
 * Update waits for player one to release A. A finished cup returns to the main menu; otherwise it
 * starts a new single-player session, whose creation event fades out and loads car select after
 * one second. If player one signs out, the scene is cleared and the main menu loads instead. Each
 * exit path unsubscribes the handlers and disposes the sprite batch, which also stops Draw.
 */
using System;
using GTAttack.Core;
using GTAttack.Logic;
using GTAttack.Sessions;
using HDRExample.Vehicle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Rendering;

namespace HDRExample.Screens
{
	public class StandingsGameState : GameState
	{
		private SpriteBatch spritebatch;
		private RaceManager racemanager;
		private SpriteFont font;
		private Texture2D backdrop;
		/// <summary>
		/// Lets the A-button exit run only once, even if the release is reported again on later
		/// frames.
		/// </summary>
		private bool firstrelease = true;
		/// <summary>
		/// Cleared by PlayerLogOff, so Update and a pending fade timer do nothing after the screen
		/// has already left for the menu.
		/// </summary>
		private bool playersignedin = true;

		public StandingsGameState() : base( "Race Results", Application.Instance, 1280, 720, DetailPreference.High,
		                                  DetailPreference.High )
		{
			spritebatch = new SpriteBatch( Application.GraphicsDevice );

			racemanager = SunBurn.GetManager<RaceManager>( true );
			// Runs at construction, before any Draw reads the four point entries.
			racemanager.EndCareerRace();

			SunBurn.GetManager<ISessionManager>( true ).SessionCreated += OnSessionCreated;
			Application.SunBurn.GetManager<ISessionManager>( true ).PlayerLogoff += PlayerLogOff;
		}

		public override void Update( GameTime gameTime )
		{
			base.Update( gameTime );

			if ( playersignedin )
			{
				if ( SessionManager.GetIdentifiedPlayer( LogicalPlayerIndex.One ) != null )
				{
					if ( SessionManager.GetIdentifiedPlayer( LogicalPlayerIndex.One ).Input.Buttons.A.IsReleased )
					{
						if ( firstrelease )
						{
							firstrelease = false;

							MediaPlayer.Stop();

							// Nulling the batch makes Draw skip its whole block, so nothing
							// renders while the next state loads.
							spritebatch.Dispose();
							spritebatch = null;

							if ( racemanager.IsCupFinished )
							{
								SunBurn.GetManager<ISessionManager>( true ).SessionCreated -= OnSessionCreated;

								// unload all that was loaded
								( ( HDRGame.Use1 ) ? HDRGame.CManager1 : HDRGame.CManager2 ).Unload();
								// Unloading the current manager and flipping the flag makes the
								// next screen load through the other one. For example, with Use1
								// true, CManager1 is unloaded and the menu's content comes from
								// CManager2.
								HDRGame.Use1 = !HDRGame.Use1;

                                Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= PlayerLogOff;

								Application.LoadGameState( new Indiefreaks.AceOnSteroids.MainMenuGameState( Application.Instance, true ) );
							}
							else
							{
								// Creating the session raises SessionCreated, and OnSessionCreated
								// carries the game on to car select.
								SunBurn.GetManager<ISessionManager>( true ).CreateSinglePlayerSession();
							}
						}
					}
				}
			}
		}

		private void PlayerLogOff( object sender, IdentifiedPlayerEventArgs e )
		{
			// Ignores other players signing out. It acts only when player one is gone or is the
			// one leaving.
			if ( SessionManager.GetIdentifiedPlayer( LogicalPlayerIndex.One ) == null ||
			    e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One )
			{
				playersignedin = false;

				// Empties the scene's objects and lights before the menu loads.
				SunBurn.ObjectManager.Unload();
				SunBurn.LightManager.Unload();
				SunBurn.Clear();

				if ( spritebatch != null )
				{
					spritebatch.Dispose();
					spritebatch = null;
				}
                
                // Unsubscribed here so a later sign-out does not load the menu again from this
                // screen, and a later session does not load car select from it.
                Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= PlayerLogOff;
                SunBurn.GetManager<ISessionManager>( true ).SessionCreated -= OnSessionCreated;

				Application.LoadGameState( new Indiefreaks.AceOnSteroids.MainMenuGameState( Application.Instance, false ) );
			}
		}

		public override void Draw( GameTime gameTime )
		{
			base.Draw( gameTime );

			if ( spritebatch != null )
			{
				spritebatch.Begin( );
				spritebatch.Draw( backdrop, new Rectangle( 0, 0, 1280, 720 ), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1f );
				// Rows are 100 pixels apart, starting at y = 200. First place is green and the
				// rest are red.
				spritebatch.DrawString( font, "1 - " + racemanager.FirstPoints.DriverName + "  " + racemanager.FirstPoints.Points + "PTS",
				                        new Vector2( 400, 200 ), Color.Green );
				spritebatch.DrawString( font, "2 - " + racemanager.SecondPoints.DriverName + "  " + racemanager.SecondPoints.Points +
				                        "PTS", new Vector2( 400, 300 ), Color.Red );
				spritebatch.DrawString( font, "3 - " + racemanager.ThirdPoints.DriverName + "  " + racemanager.ThirdPoints.Points + "PTS",
				                        new Vector2( 400, 400 ), Color.Red );
				spritebatch.DrawString( font, "4 - " + racemanager.FourthPoints.DriverName + "  " + racemanager.FourthPoints.Points +
				                        "PTS", new Vector2( 400, 500 ), Color.Red );
				spritebatch.End( );
			}
		}

		public override void Load()
		{
			// Loads through the manager chosen by Use1, so these assets are released when Update
			// or the timer unloads that manager.
			font = ( ( HDRGame.Use1 ) ? HDRGame.CManager1 : HDRGame.CManager2 ).Load<SpriteFont>( "Fonts/GuiFontBig" );
			backdrop = ( ( HDRGame.Use1 ) ? HDRGame.CManager1 : HDRGame.CManager2 ).Load<Texture2D>( "Images/Chequered Flag Backdrop" );

			base.Load();
		}

		public override void Initialize()
		{
		}

		private void OnSessionCreated( object sender, EventArgs e )
		{
			Application.FadeOut( Color.Black, 1f );

			// The one-second delay matches the one-second fade, so car select loads once the
			// screen is black.
			Timer.Create( 1.0f, false, tick =>
				{
					// A sign-out during the fade has already left for the title.
					if ( !playersignedin )
						return;
					Application.SunBurn.GetManager<ISessionManager>( true ).PlayerLogoff -= PlayerLogOff;

					// unload all that was loaded
					( ( HDRGame.Use1 ) ? HDRGame.CManager1 : HDRGame.CManager2 ).Unload();
					HDRGame.Use1 = !HDRGame.Use1;

					if ( spritebatch != null )
					{
						spritebatch.Dispose();
						spritebatch = null;
					}

					Application.LoadGameState( new CarSelectGameState() );

				} );

			// Unsubscribing at once keeps a later session from starting a second fade and timer.
			SunBurn.GetManager<ISessionManager>( true ).SessionCreated -= OnSessionCreated;
		}
	}
}
