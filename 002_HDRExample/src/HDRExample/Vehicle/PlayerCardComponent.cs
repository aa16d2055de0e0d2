/*
 * Handles the local player's poker hand. It draws the five cards onto GUI card sprites, moves a
 * highlight across the slots with the D-pad, and banks the hand with X. In single-screen play,
 * input comes from player one's PlayerInput during the race. In split-screen, the competitor with
 * game-manager ID 0 uses that path, and the other reads the second gamepad directly, each with its
 * own sprite row and highlight. Pickups and scoring both redraw the sprites, and in Live games
 * each banked total is sent to every remote gamer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Components;

using Indiefreaks.AceOnSteroids;

using GTAttack.GUI;
using GTAttack.Logic;
using GTAttack.Core;
using GTAttack.Input;
using GTAttack.Sessions;

using GTAttack.Sessions.Live;

namespace HDRExample.Vehicle
{
    public class PlayerCardComponent : CardComponent
    {
        /// <summary>
        /// A single writer is reused for every score packet.
        /// </summary>
        private PacketWriter writer;
        private PlayerInput input;
        private GamePadState previousinput;

        public PlayerCardComponent()
            : base()
        {
            writer = new PacketWriter();
        }

        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            input = SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input;
            
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(HDRGame.cardscreen);

            if (HDRGame.useSplitScreen)
            {
                Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(HDRGame.cardscreen2);
                previousinput = GamePad.GetState(HDRGame.Player2);
            }
            // 322 is the x of slot 0 in the highlight formula used in OnUpdate, so both highlights
            // start on the first card, matching SelectedCard = 0.
            HDRGame.backinggui.X = HDRGame.backinggui2.X = 322;
        }

        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            input = null;
            firstupdate = true;
        }

        //Assigns the card numbers to the thingies
        private void AssignCards()
        {
            // In split-screen, only the competitor with game-manager ID 0 draws into cardsheet;
            // the other uses cardsheet2.
            if(!HDRGame.useSplitScreen || trackmanager.GetCompetitorInfo(ParentObject.Components.GetComponent<PlayerControl>(true).TrackManagerID).GetGameManagerID() == 0)
            {
                // The sheet is 13 columns by 4 rows. For example, card 27 on a 1300×400 texture
                // gives column 1 and row 2, so the source rectangle is (100, 200, 100, 100).
                for (int i = 0; i < 5; i++)
                {
                    //Rectangle(num % 13 (0-12 horz) * sheetwidth / 13, num / 13 (0-3 vert) * sheetheight / 4, ...
                    HDRGame.cardsheet[i].Rectangle = new Rectangle((int)(HDRGame.cardsheet[i].AlternateTexture.Width * ((Cards[i] % 13) / 13.0f)),
                                                           (int)(HDRGame.cardsheet[i].AlternateTexture.Height * ((Cards[i] / 13) / 4.0f)),
                                                           HDRGame.cardsheet[i].AlternateTexture.Width / 13,
                                                           HDRGame.cardsheet[i].AlternateTexture.Height / 4);
                    HDRGame.cardsheet[i].Invalidate();
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    //Rectangle(num % 13 (0-12 horz) * sheetwidth / 13, num / 13 (0-3 vert) * sheetheight / 4, ...
                    HDRGame.cardsheet2[i].Rectangle = new Rectangle((int)(HDRGame.cardsheet2[i].AlternateTexture.Width * ((Cards[i] % 13) / 13.0f)),
                                                           (int)(HDRGame.cardsheet2[i].AlternateTexture.Height * ((Cards[i] / 13) / 4.0f)),
                                                           HDRGame.cardsheet2[i].AlternateTexture.Width / 13,
                                                           HDRGame.cardsheet2[i].AlternateTexture.Height / 4);
                    HDRGame.cardsheet2[i].Invalidate();
                }
            }
        }

        public override void OnUpdate(Microsoft.Xna.Framework.GameTime gametime)
        {
            base.OnUpdate(gametime);

            // The first update both draws the starting hand and takes ID from PlayerControl;
            // RegisterScore needs that ID to report to the track manager.
            if (firstupdate)
            {
                AssignCards();
                firstupdate = false;
                ID = ParentObject.Components.GetComponent<PlayerControl>(true).TrackManagerID;
            }            
            
            //Update input control for card game
            if ((trackmanager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing) &&
                (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null) && (!HDRGame.useSplitScreen) ||
                (HDRGame.useSplitScreen && trackmanager.GetCompetitorInfo(ParentObject.Components.GetComponent<PlayerControl>(true).TrackManagerID).GetGameManagerID() == 0))
            {
                // The enclosing test groups as (racing, player one identified and not
                // split-screen) or (split-screen and game-manager ID 0), because && binds tighter
                // than ||.
                if (input.Buttons.DpadRight.IsReleased) //Not same as input.Buttons.A.IsPressed
                {
                    //Sets selected card
                    SelectedCard = (SelectedCard + 1) % 6;

                    // Slots step by the sprite width plus 15. For example, a width of 80 puts slot
                    // 2 at 322 + 2 × 95 = 512. Slot 5 is the no-replace position past the last
                    // card.
                    HDRGame.backinggui.X = 322 + ( SelectedCard * ( HDRGame.cardsheet[0].Width + 15 ) );
                }
                else if (input.Buttons.DpadLeft.IsReleased)
                {
                    //Sets selected card
                    if (--SelectedCard < 0)
                    {
                        // Moving left from slot 0 wraps to 5, mirroring the modulo-6 wrap on the
                        // right.
                        SelectedCard = 5;
                    }

                    HDRGame.backinggui.X = 322 + (SelectedCard * (HDRGame.cardsheet[0].Width + 15));
                }
                else if (input.Buttons.X.IsReleased && canScore)
                {
                    // canScore is set by a successful AddCard and cleared by RegisterScore, so a
                    // hand can be banked only after a new pickup.
                    RegisterScore();
                    
                    if (HDRGame.gameType == GameType.Live && LiveSessionManager._networkSession.LocalGamers.Count > 0)
                    {
                        foreach (NetworkGamer remote in LiveSessionManager._networkSession.RemoteGamers)
                        {
                            // Each packet is the byte 10 followed by the new TotalScore, sent
                            // reliably to one remote gamer at a time.
                            writer.Write((byte)10);
                            writer.Write(TotalScore);
                            LiveSessionManager._networkSession.LocalGamers[0].SendData(writer, SendDataOptions.Reliable, remote);
                        }
                    }
                }
            }
            else if(HDRGame.useSplitScreen)
            {
                // The second player has no PlayerInput, so a press is detected as down in the
                // previous state and up in this one, that is, on release.
                GamePadState newstate = GamePad.GetState(HDRGame.Player2);

                if (newstate.IsConnected)
                {
                    if (previousinput.IsButtonDown(Buttons.DPadRight) && newstate.IsButtonUp(Buttons.DPadRight))
                    {
                        //Sets selected card
                        SelectedCard = (SelectedCard + 1) % 6;

                        HDRGame.backinggui2.X = 322 + (SelectedCard * (HDRGame.cardsheet2[0].Width + 15));
                    }
                    else if (previousinput.IsButtonDown(Buttons.DPadLeft) && newstate.IsButtonUp(Buttons.DPadLeft))
                    {
                        //Sets selected card
                        if (--SelectedCard < 0)
                        {
                            SelectedCard = 5;
                        }

                        HDRGame.backinggui2.X = 322 + (SelectedCard * (HDRGame.cardsheet2[0].Width + 15));
                    }
                    else if (previousinput.IsButtonDown(Buttons.X) && newstate.IsButtonUp(Buttons.X) && canScore)
                    {
                        RegisterScore();
                    }

                    // previousinput only advances while the pad is connected, so the state from
                    // before a disconnect is kept.
                    previousinput = newstate;
                }
            }
        }

        public override bool AddCard(int card, int set)
        {
            if (base.AddCard(card, set))
            {
                // Redraws after the base class has put the new card in the selected slot.
                AssignCards();
                return true;
            }
            return false;
        }

        public override void RegisterScore()
        {
            base.RegisterScore();
            // base.RegisterScore deals five new random cards, so the sprites are redrawn to show
            // them.
            AssignCards();
        }
    }
}
