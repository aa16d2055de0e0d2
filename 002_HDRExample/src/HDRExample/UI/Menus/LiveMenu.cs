/*
 * Builds the online menu screen with HOST and JOIN buttons, a BACK hint and four red message
 * labels. The constructor loads everything and adds the hint and labels, InitializeStart adds the
 * buttons and hides the labels, and LoadContent centres it all on the back buffer. A click on
 * either button checks, in order, trial mode, more than one local player, and player one's online
 * privileges. A failed check removes both buttons and shows the matching label. Otherwise hosting
 * requests a wide-area session, and joining starts a search whose result OnSessionsFound either
 * joins or reports as empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using GTAttack.Core;
using GTAttack.Input;
using GTAttack.Sessions;
using GTAttack.GUI;
using Indiefreaks.AceOnSteroids.UI;
using GTAttack.Logic;
using GTAttack.Sessions.Live;

namespace HDRExample.UI.Menus
{
    public class LiveMenu : Screen
    {
        /// <summary>
        /// Both buttons are added only in InitializeStart and are removed again by any failed check
        /// or an empty search. Their Clicked handlers are attached once, in the constructor.
        /// </summary>
        MenuButton hostbutton;
        MenuButton joinbutton;

        readonly Image BButton;
        readonly Label BLabel;

        /// <summary>
        /// All four messages share the same centre position, so each handler shows just one of
        /// them. They are added once in the constructor and switched only through IsVisible.
        /// </summary>
        Label OneLocalPlayerMessage;
        Label NoLivePrivileges;
        Label NoSessionsFound;
        Label NotInDemo;

        /// <summary>
        /// Screen input comes from the player identified as LogicalPlayerIndex.One. Every element
        /// loads through CManager1 or CManager2, chosen by HDRGame.Use1.
        /// </summary>
        public LiveMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            hostbutton = new MenuButton("HOST", true);
            hostbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            hostbutton.Clicked += OnHostClicked;

            joinbutton = new MenuButton("JOIN", true);
            joinbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            joinbutton.Clicked += OnJoinClicked;

            BButton = new Image("Images/ButtonB");
            BButton.Scale = new Vector2(0.6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580;

            BLabel = new Label("Fonts/RaceText", "BACK");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // The label is placed 7 pixels right of the image's reported width and 14 pixels below
            // its top. With X 105 and a width W, the label lands at 112 + W.
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;

            OneLocalPlayerMessage = new Label("Fonts/RaceText", "ONLY ONE PLAYER MAY BE SIGNED IN");
            OneLocalPlayerMessage.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            NoLivePrivileges = new Label("Fonts/RaceText", "YOU DO NOT HAVE LIVE PRIVILEGES");
            NoLivePrivileges.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            NoSessionsFound = new Label("Fonts/RaceText", "NO SESSIONS FOUND");
            NoSessionsFound.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            NotInDemo = new Label("Fonts/RaceText", "ONLINE NOT ALLOWED IN DEMO");
            NotInDemo.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);

            this.Add(BButton);
            this.Add(BLabel);
            this.Add(OneLocalPlayerMessage);
            this.Add(NoLivePrivileges);
            this.Add(NoSessionsFound);
            this.Add(NotInDemo);
        }
        /// <summary>
        /// Detaches both Clicked handlers, but only when the garbage collector finalizes the menu.
        /// </summary>
        ~LiveMenu()
        {
            hostbutton.Clicked -= OnHostClicked;
            joinbutton.Clicked -= OnJoinClicked;
        }
        /// <summary>
        /// Restores the menu after a failed check or an empty search by putting both buttons back
        /// and hiding every message.
        /// </summary>
        public void InitializeStart()
        {
            this.Add(hostbutton);
            this.Add(joinbutton);

            this.OneLocalPlayerMessage.IsVisible = false;
            this.NoLivePrivileges.IsVisible = false;
            this.NoSessionsFound.IsVisible = false;
            this.NotInDemo.IsVisible = false;
        }
        /// <summary>
        /// Positions come from PreferredBackBufferWidth and PreferredBackBufferHeight, so the back
        /// buffer size must be set first. At 1280x720 the centre is (640, 360), which puts HOST at
        /// Y 288 and JOIN at Y 336. Each button's X is moved left by half its selected background
        /// texture width.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, Microsoft.Xna.Framework.Content.ContentManager manager)
        {
            int CenterWidth = (Application.Graphics.PreferredBackBufferWidth / 2);
            int CenterHeight = (Application.Graphics.PreferredBackBufferHeight / 2);

            hostbutton.X = CenterWidth - (hostbutton.Selected.BackgroundTexture.Width / 2);
            hostbutton.Y = CenterHeight - 72;
            hostbutton.CenterTextOnBackground();

            joinbutton.X = CenterWidth - (joinbutton.Selected.BackgroundTexture.Width / 2);
            joinbutton.Y = CenterHeight - 24;
            joinbutton.CenterTextOnBackground();

            // The cast to int binds before the division. A measured width of 301.5 becomes 301,
            // then 301 / 2 = 150, so the label's X is the centre minus 150.
            OneLocalPlayerMessage.X = CenterWidth - (int)OneLocalPlayerMessage.Font.MeasureString(OneLocalPlayerMessage.Text).X / 2;
            OneLocalPlayerMessage.Y = CenterHeight;
            OneLocalPlayerMessage.TextColor = Color.Red;
            OneLocalPlayerMessage.IsVisible = false;

            NoLivePrivileges.X = CenterWidth - (int)NoLivePrivileges.Font.MeasureString(NoLivePrivileges.Text).X / 2;
            NoLivePrivileges.Y = CenterHeight;
            NoLivePrivileges.TextColor = Color.Red;
            NoLivePrivileges.IsVisible = false;

            NoSessionsFound.X = CenterWidth - (int)NoSessionsFound.Font.MeasureString(NoSessionsFound.Text).X / 2;
            NoSessionsFound.Y = CenterHeight;
            NoSessionsFound.TextColor = Color.Red;
            NoSessionsFound.IsVisible = false;

            NotInDemo.X = CenterWidth - (int)NotInDemo.Font.MeasureString(NotInDemo.Text).X / 2;
            NotInDemo.Y = CenterHeight;
            NotInDemo.TextColor = Color.Red;
            NotInDemo.IsVisible = false;
        }

        private void OnHostClicked(object sender, EventArgs e)
        {
            // This empty set is what CreateWanSession receives when every check passes.
            SessionProperties properties = new SessionProperties();

            //Host Live session
            if (Guide.IsTrialMode)
            {
                // Trial mode is tested before the other checks. As with them, the buttons are
                // replaced by the matching message.
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.NotInDemo.IsVisible = true;
            }
            else if (SessionManager.LocalPlayers.Count > 1)
            {
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.OneLocalPlayerMessage.IsVisible = true;
                return;
            }
            else if (!(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) as LiveIdentifiedPlayer).Gamer.Privileges.AllowOnlineSessions)
            {
                // Reached when player one's gamer lacks AllowOnlineSessions. That check needs
                // player one to be a LiveIdentifiedPlayer, because the as-cast result is used
                // without a null test.
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.NoLivePrivileges.IsVisible = true;
                return;
            }
            else
            {
                // Sets the global mode to Live and Battle before calling CreateWanSession with the
                // argument 4 and the empty property set.
                HDRGame.gameType = Indiefreaks.AceOnSteroids.GameType.Live;
                HDRGame.raceStyle = Indiefreaks.AceOnSteroids.RaceStyle.Battle;
                Application.SunBurn.GetManager<ISessionManager>(true).CreateWanSession(4, properties);
            }
        }
        private void OnJoinClicked(object sender, EventArgs e)
        {
            // Joining is guarded by the same three checks as hosting, in the same order.
            if (Guide.IsTrialMode)
            {
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.NotInDemo.IsVisible = true;
            }
            else if (SessionManager.LocalPlayers.Count > 1)
            {
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.OneLocalPlayerMessage.IsVisible = true;
                return;
            }
            else if (!(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) as LiveIdentifiedPlayer).Gamer.Privileges.AllowOnlineSessions)
            {
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.NoLivePrivileges.IsVisible = true;
                return;
            }
            else
            {
                //Join online session like a boss.
                Application.SunBurn.GetManager<ISessionManager>(true).SessionsFound += OnSessionsFound;
                // The handler is attached before the search starts, so a result raised during
                // FindSessions still reaches it. The search asks for WideAreaNetwork sessions,
                // with 1 as the byte argument and an empty property set.
                Application.SunBurn.GetManager<ISessionManager>(true).FindSessions(SessionType.WideAreaNetwork, (byte)1, new SessionProperties());
            }
        }
        private void OnSessionsFound(object sender, SessionsFoundEventArgs e)
        {
            // Detached on every answer, so the next JOIN does not add a second handler that would
            // join the session twice.
            Application.SunBurn.GetManager<ISessionManager>(true).SessionsFound -= OnSessionsFound;
            // Only the first session found is joined, and any others are ignored.
            if (e.SessionsFound.Count > 0)
            {
                HDRGame.raceStyle = Indiefreaks.AceOnSteroids.RaceStyle.Battle;
                HDRGame.gameType = Indiefreaks.AceOnSteroids.GameType.Live;
                // The SunBurn scene is cleared after the mode globals are set and before the join
                // is requested.
                Application.SunBurn.Clear();
                Application.SunBurn.GetManager<ISessionManager>(true).JoinSession(e.SessionsFound[0]);
            }
            else
            {
                // An empty result leaves the menu showing only NO SESSIONS FOUND until
                // InitializeStart runs again.
                this.Remove(hostbutton);
                this.Remove(joinbutton);
                this.NoSessionsFound.IsVisible = true;
            }
        }
    }
}
