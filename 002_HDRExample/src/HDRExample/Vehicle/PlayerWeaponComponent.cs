/*
 * Handles the human player's weapon: it shows a newly drawn or absorbed weapon on a HUD screen and
 * fires the weapon when the A button is released. The game type picks both the input and the
 * screen. A non-split game uses HDRGame.screen and the session input of logical player one. In
 * split-screen, the competitor whose GameManagerID is 0 gets that same screen and input, and the
 * other competitor gets screen2 and the Player2 gamepad. OnAddedToParentObject must run before
 * OnSubmittedToManager, which uses the gui manager it fetches. Screens.Track1's visibility flags
 * are set together with each screen's IsVisible.
 */
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using BEPUphysics;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Input;
using Indiefreaks.AceOnSteroids;
using Microsoft.Xna.Framework.Input;

namespace HDRExample.Vehicle
{
    public class PlayerWeaponComponent : WeaponComponent
    {
        IGuiManager gui;
        /// <summary>
        /// Indexed by (int)CurrentWeapon, so the order of these nine names has to follow the
        /// Weapons enum values.
        /// </summary>
        string[] weaponnames = new string[9];
        GamePadState previousinput;


        public PlayerWeaponComponent()
        {

            weaponnames[0] = "Horsepower";
            weaponnames[1] = "Cannon";
            weaponnames[2] = "Shield";
            weaponnames[3] = "Mine";
            weaponnames[4] = "Absorb";
            weaponnames[5] = "Pace Car";
            weaponnames[6] = "Reset Lap";
            weaponnames[7] = "Reverse";
            weaponnames[8] = "Invert";

            // Seeds the previous pad state so the first split-screen update compares against a
            // real reading.
            if (HDRGame.gameType == GameType.SplitScreen)
                previousinput = GamePad.GetState(HDRGame.Player2);
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            
            base.OnSubmittedToManager(manager);

            // Non-split games add the first screen, and split-screen adds both unless the race
            // style is Elimination, in which case no weapon screen is added here. Both track flags
            // then start hidden.
            if (HDRGame.gameType != GameType.SplitScreen)
                gui.AddScreen(HDRGame.screen);
            else if(HDRGame.gameType == GameType.SplitScreen)
            {
                if (HDRGame.raceStyle != RaceStyle.Elimination)
                {
                    gui.AddScreen(HDRGame.screen);
                    gui.AddScreen(HDRGame.screen2);
                }
            }
            Screens.Track1.screenvisible = false;
            Screens.Track1.screen2visible = false;
        }
        
        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            HDRGame.screen.IsVisible = false;
            HDRGame.screen2.IsVisible = false;
            Screens.Track1.screenvisible = false;
            Screens.Track1.screen2visible = false;
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            gui = Application.SunBurn.GetManager<IGuiManager>();
        }
        public override void AbsorbWeapon(Weapons weapontype)
        {
            base.AbsorbWeapon(weapontype);

            // The parent's PlayerControl gives the track id whose competitor's GameManagerID picks
            // the HUD. Outside split-screen, or with id 0, the first screen shows the name, and
            // any other id uses the second.
            if (HDRGame.gameType != GameType.SplitScreen || (HDRGame.gameType == GameType.SplitScreen && trackmanager.GetCompetitorInfo(ParentObject.Components.GetComponent<PlayerControl>().TrackManagerID).GetGameManagerID() == 0))
            {
                HDRGame.wname.Text = weaponnames[((int)CurrentWeapon)];
                HDRGame.screen.IsVisible = true;
                Screens.Track1.screenvisible = true;
            }
            else
            {
                HDRGame.wname2.Text = weaponnames[((int)CurrentWeapon)];
                HDRGame.screen2.IsVisible = true;
                Screens.Track1.screen2visible = true;
            }
        }

        public override void WeaponAdded()
        {
            base.WeaponAdded();

            if (HDRGame.gameType != GameType.Live && HDRGame.gameType != GameType.SplitScreen)
            {
                if (this.CurrentWeaponState == WeaponState.Ready)
                {
                    // Each InvertControls or InvertView draw is thrown back: the state goes to
                    // None and base.WeaponAdded draws again, repeating until another weapon comes
                    // up.
                    while (this.CurrentWeapon == Weapons.InvertControls || this.CurrentWeapon == Weapons.InvertView)
                    {
                        this.CurrentWeaponState = WeaponState.None;
                        base.WeaponAdded();
                    }
                }
            }

            // The name is shown only when the draw left a weapon Ready, using the same screen
            // choice as AbsorbWeapon.
            if (this.CurrentWeaponState == WeaponState.Ready)
            {
                if (HDRGame.gameType != GameType.SplitScreen || (HDRGame.gameType == GameType.SplitScreen && trackmanager.GetCompetitorInfo(ParentObject.Components.GetComponent<PlayerControl>().TrackManagerID).GetGameManagerID() == 0))
                {
                    HDRGame.wname.Text = weaponnames[((int)CurrentWeapon)];
                    HDRGame.screen.IsVisible = true;
                    Screens.Track1.screenvisible = true;
                }
                else
                {
                    HDRGame.wname2.Text = weaponnames[((int)CurrentWeapon)];
                    HDRGame.screen2.IsVisible = true;
                    Screens.Track1.screen2visible = true;
                }
            }

        }
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            if (controller == null)
                controller = this.ParentObject.Components.GetComponent<PlayerControl>();

            // Firing needs a Ready weapon, engaged gear, an unpaused race and an identified
            // logical player one; in split-screen that last check applies to both players.
            if ((this.CurrentWeaponState == WeaponState.Ready) && (this.controller.GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged) && (!trackmanager.RacePaused))
            {           
                PlayerInput input = null;

                if (GTAttack.Sessions.SessionManager.GetIdentifiedPlayer(GTAttack.Logic.LogicalPlayerIndex.One) != null)
                {
                    if (HDRGame.gameType != GameType.SplitScreen || (HDRGame.gameType == GameType.SplitScreen && Application.SunBurn.GetManager<TrackManager>().GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID() == 0))
                    {
                        input = GTAttack.Sessions.SessionManager.GetIdentifiedPlayer(GTAttack.Logic.LogicalPlayerIndex.One).Input;

                        if (input != null)
                        {
                            // Fires once on the frame the A button is released, then hides the
                            // first screen.
                            if (input.Buttons.A.IsReleased)
                            {

                                this.ActivateWeapon();

                                HDRGame.screen.IsVisible = false;
                                Screens.Track1.screenvisible = false;

                            }
                        }
                    }
                    else
                    {
                        GamePadState gs = GamePad.GetState(HDRGame.Player2);

                        // A disconnected pad returns without touching previousinput, so the last
                        // connected reading stays.
                        if (gs.IsConnected == false)
                            return;

                        // A release is detected as an edge, down in the previous reading and up
                        // now: for example, down, down, up fires on the third frame only.
                        if (previousinput.IsButtonDown(Buttons.A) && gs.IsButtonUp(Buttons.A))
                        {
                            ActivateWeapon();
                            HDRGame.screen2.IsVisible = false;
                            Screens.Track1.screen2visible = false;
                        }

                        previousinput = gs;
                    }
                }
            }
            // Outside firing the pad is still followed, so a press from then is not taken for
            // a release later.
            else
                previousinput = GamePad.GetState(HDRGame.Player2);
        }
    }
}
