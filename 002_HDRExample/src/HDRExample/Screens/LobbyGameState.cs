/*
 * Runs the networked lobby that gamers pass through before a race: it builds label and image
 * screens, polls player one's pad each frame, and mirrors the session's gamers into name, ready
 * and car rows. The local car pick and, on the host, the race style, laps or points and track live
 * in fields and in static HDRGame settings, and are sent to remote gamers as byte packets; SetCar
 * and SetRaceInfo are the public setters that take the same values back in. A join queues a
 * delayed send of the current choices, and the host can start only after that delay and once
 * everyone is ready. Each teardown path unhooks the session events, clears the GUI, frees the
 * screens and flips the content manager before loading the next state.
 */
using System;
using System.Collections.Generic;
using GTAttack.Sessions;
using GTAttack.Sessions.Live;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using GTAttack.GUI;
using GTAttack.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using GTAttack.Core;
using Indiefreaks.AceOnSteroids.UI;
using HDRExample.UI.Menus;
using Indiefreaks.AceOnSteroids;
using GTAttack.Logic;
using HDRExample.Vehicle;
using HDRExample.LiveSessions.Live;

namespace HDRExample.Screens
{
    public class LobbyGameState : GameState
    {

        /// <summary>
        /// Four screens stack to form the lobby view. The menus hide them together and show them
        /// again together, so all four must be toggled along with each other.
        /// </summary>
        Screen namesscreen, buttonsscreen, carselectscreen, raceinfo;
        ExitLobbyMenu exitmenu;
        RaceSelectMenu raceselect;

        /// <summary>
        /// Static handle to the lobby that is currently live. The constructor sets it, and each
        /// teardown path sets it back to null.
        /// </summary>
        public static LobbyGameState LobbyInstance;

        /// <summary>
        /// One row label per slot, four slots in all. Update rewrites the text of each row every
        /// frame, from AllGamers or as "EMPTY".
        /// </summary>
        Label[] playernames;
        IGuiManager gui;
        Label[] carselect;
        /// <summary>
        /// Display names for the six cars. They are indexed by a CarType cast to int, so CarType
        /// values 0 to 5 are the only ones that can be shown.
        /// </summary>
        string[] carnames;
        /// <summary>
        /// The B button and the "NOT READY" label share the Start button's position. Exactly one of
        /// the two pairs is meant to be visible, depending on whether the local gamer is ready.
        /// </summary>
        readonly Image BButton;
        readonly Label BLabel;
        /// <summary>
        /// True while the host's race-select menu is open. B then closes that menu instead of
        /// un-readying, and the D-pad no longer changes the car.
        /// </summary>
        bool israceselectshowing;

        /// <summary>
        /// Set once the host calls StartSession, so a second Start press cannot start the session
        /// again, and B can no longer un-ready.
        /// </summary>
        bool sessionstarted;

        /// <summary>
        /// While true, Update does nothing past base.Update, so pad input cannot reopen the exit
        /// menu or attach its handlers twice.
        /// </summary>
        bool isexitshowing;
        /// <summary>
        /// Maps a network gamer Id to that gamer's car. Update indexes this for every gamer in the
        /// session, so each gamer needs an entry before the next frame. The constructor adds the
        /// gamers already in the session and OnGamerJoined adds the ones who join later.
        /// </summary>
        Dictionary<int, CarType> carlist;
        /// <summary>
        /// The local gamer's car index, kept in 0 to 5 by wrapping. It is sent to peers as a single
        /// byte.
        /// </summary>
        int carcounter;

        readonly Image startbutton;
        readonly Label startlabel;
        readonly Image backbutton;
        readonly Label backlabel;
        /// <summary>
        /// A single writer shared by every outgoing packet. Each send writes the message type byte
        /// first and then its payload.
        /// </summary>
        PacketWriter writer;
        readonly Image dpad;

        /// <summary>
        /// Index into RaceStyle, cycled through three values. The switches treat any value other
        /// than Battle or Elimination as the poker style.
        /// </summary>
        int racestyle;
        /// <summary>
        /// Laps and points are stored zero-based and shown plus one. For example, laps 4 displays
        /// "LAPS: 5" and sets HDRGame.Laps to 5.
        /// </summary>
        int laps = 4;
        int points = 4;
        int track;
        Image xbutton;
        Label xlabel;
        Label racetype;
        Label tracklabel;
        Label lapslabel;

        /// <summary>
        /// Passed to the main menu from OnSessionClosed. It becomes false only when player one logs
        /// off.
        /// </summary>
        bool playersignedin = true;

        /// <summary>
        /// Sets the static race defaults that a race uses if the host never edits them. It then
        /// builds every widget from whichever content manager HDRGame.Use1 selects, and hooks the
        /// session and sign-in events that later teardown paths remove.
        /// </summary>
        public LobbyGameState()
            : base("Lobby", Application.Instance, 1280, 720, DetailPreference.Full, DetailPreference.Full)
        {
            needtosendmessage = new List<NetworkGamer>();
            HDRGame.raceStyle = RaceStyle.Battle;
            HDRGame.PokerPoints = 80;
            HDRGame.EliminationPoints = 5;
            HDRGame.Track = 0;
            HDRGame.Laps = 5;
            LobbyInstance = this;
            writer = new PacketWriter();
            carlist = new Dictionary<int, CarType>();
            // Every gamer already in the session starts on the default car, so the carlist lookup in
            // Update succeeds from the first frame; their GamerJoined came before this lobby existed.
            foreach (NetworkGamer gamer in LiveSessionManager._networkSession.AllGamers)
                carlist.Add(gamer.Id, CarType.Enzo); //default
            HDRGame.Car = CarType.Enzo;

            // The car display names. These are shown by index, not by CarType name.
            carnames = new string[6] {
                "GT9","Atilog","Liga","Mumati","Pakas","Paralo"
            };
            playernames = new Label[4];
            namesscreen = new Screen(true, false);
            buttonsscreen = new Screen(true, false);
            carselectscreen = new Screen(true, false);
            raceinfo = new Screen(true, false);

            raceselect = new RaceSelectMenu();
            raceselect.LoadContent();
            raceselect.IsVisible = false;

            // Rows sit 48 pixels apart starting at y 360, which gives 360, 408, 456 and 504. The
            // car labels and the D-pad marker use the same spacing.
            for (int i = 0; i < 4; i++)
            {
                playernames[i] = new Label("Fonts/GuiFont", "EMPTY");
                playernames[i].LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
                playernames[i].X = 120;
                playernames[i].Y = 360 + 48 * i;
                playernames[i].TextColor = Color.BlanchedAlmond;
                namesscreen.Add(playernames[i]);
            }



            // The B and NOT READY pair starts hidden because the local gamer starts out not ready.
            // Each label is placed 7 pixels right of its button image and 14 pixels below its top.
            BButton = new Image("Images/ButtonB");
            BButton.Scale = new Vector2(.6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 850;
            BButton.Y = 580;
            BButton.IsVisible = false;
            BLabel = new Label("Fonts/RaceText", "NOT READY");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;
            BLabel.IsVisible = false;

            startbutton = new Image("Images/Start");
            startbutton.Scale = new Vector2(.6f);
            startbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            startbutton.X = 850;
            startbutton.Y = 580;

            startlabel = new Label("Fonts/RaceText", "READY");
            startlabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            startlabel.X = 7 + startbutton.X + startbutton.Width;
            startlabel.Y = 14 + startbutton.Y;
            startlabel.TextColor = Color.White;
            startlabel.IsVisible = true;

            backbutton = new Image("Images/Back");
            backbutton.Scale = new Vector2(.6f);
            backbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            backbutton.X = 150;
            backbutton.Y = 580;

            backlabel = new Label("Fonts/RaceText", "EXIT");
            backlabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            backlabel.X = 7 + backbutton.X + backbutton.Width;
            backlabel.Y = 14 + backbutton.Y;
            backlabel.TextColor = Color.White;
            backlabel.IsVisible = true;

            buttonsscreen.Add(backbutton);
            buttonsscreen.Add(backlabel);

            buttonsscreen.Add(startbutton);
            buttonsscreen.Add(startlabel);
            buttonsscreen.Add(BButton);
            buttonsscreen.Add(BLabel);
            buttonsscreen.Add(startbutton);


            buttonsscreen.IsVisible = true;

            // Slots for gamers already present start on the first car name, and empty slots start
            // on "NONE". Update overwrites both every frame from carlist.
            carselect = new Label[4];
            int tempcounter = 0;
            for (tempcounter = 0; tempcounter < LiveSessionManager._networkSession.AllGamers.Count; tempcounter++)
            {
                carselect[tempcounter] = new Label("Fonts/GuiFont", carnames[0]);
                carselect[tempcounter].LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
                carselect[tempcounter].X = 600;
                carselect[tempcounter].Y = 360 + 48 * tempcounter;
                carselect[tempcounter].TextColor = Color.Red;
                carselectscreen.Add(carselect[tempcounter]);
            }
            for (; tempcounter < 4; tempcounter++)
            {
                carselect[tempcounter] = new Label("Fonts/GuiFont", "NONE");
                carselect[tempcounter].LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
                carselect[tempcounter].X = 600;
                carselect[tempcounter].Y = 360 + 48 * tempcounter;
                carselect[tempcounter].TextColor = Color.Red;
                carselectscreen.Add(carselect[tempcounter]);
            }

            // The D-pad icon marks the local gamer's row. Update sets its Y position, and it is
            // hidden while the gamer is ready.
            dpad = new Image("Images/DPad");
            dpad.Scale = new Vector2(.2f);
            dpad.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            dpad.X = 80;
            carselectscreen.Add(dpad);

            xbutton = new Image("Images/ButtonX");
            xbutton.Scale = new Vector2(.6f);
            xbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            xbutton.X = 700;
            xbutton.Y = 200;
            xlabel = new Label("Fonts/RaceText", "EDIT RACE");
            xlabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            xlabel.X = 7 + xbutton.Width + xbutton.X;
            xlabel.Y = 14 + xbutton.Y;
            xlabel.TextColor = Color.Blue;


            // Only the host gets the X "EDIT RACE" prompt. IsHost is read once here, and Update's
            // X branch checks IsHost again.
            xbutton.IsVisible = xlabel.IsVisible = LiveSessionManager._networkSession.IsHost;

            racetype = new Label("Fonts/GuiFont", "BATTLE");
            racetype.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            racetype.X = 400;
            racetype.Y = 100;
            racetype.TextColor = Color.Red;

            lapslabel = new Label("Fonts/GuiFont", "LAPS: 5");
            lapslabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            lapslabel.X = 400;
            lapslabel.Y = 148;
            lapslabel.TextColor = Color.Red;

            // The track label starts on track name 0, which matches the track field's default of 0
            // and HDRGame.Track.
            tracklabel = new Label("Fonts/GuiFont", SelectTrackGameState.tracknames[0]);
            tracklabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            tracklabel.X = 400;
            tracklabel.Y = 196;
            tracklabel.TextColor = Color.Red;

            raceinfo.Add(racetype);
            raceinfo.Add(lapslabel);
            raceinfo.Add(tracklabel);
            raceinfo.Add(xbutton);
            raceinfo.Add(xlabel);

            // All six screens register with the GUI manager. ClearMemory later frees them after
            // gui.Clear has detached them.
            gui = SunBurn.GetManager<IGuiManager>();
            gui.AddScreen(namesscreen);
            gui.AddScreen(buttonsscreen);
            gui.AddScreen(carselectscreen);
            gui.AddScreen(raceselect);
            gui.AddScreen(raceinfo);

            exitmenu = new ExitLobbyMenu();
            exitmenu.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            exitmenu.IsVisible = false;
            gui.AddScreen(exitmenu);


            // Only player one's pad drives this lobby, and Update stops acting if that player is
            // no longer identified.
            input = SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input;
            LiveSessionManager._networkSession.GameStarted += OnGameStarted;
            LiveSessionManager._networkSession.GamerLeft += OnGamerLeft;
            LiveSessionManager._networkSession.GamerJoined += OnGamerJoined;
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff += new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogin += new EventHandler<IdentifiedPlayerEventArgs>(OnPlayerSignIn);
        }

        /// <summary>
        /// Any player sign-in leaves the lobby for the main menu. It unhooks every handler, closes
        /// the session, frees the screens, unloads the active content manager and switches
        /// HDRGame.Use1 to the other one.
        /// </summary>
        private void OnPlayerSignIn(object sender, EventArgs e)
        {
            GamePlayNetworkManager.Status = GameStatus.MainMenu;
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= new EventHandler<IdentifiedPlayerEventArgs>(OnPlayerSignIn);
            // As on the other exits, nothing reaches this lobby once it is torn down.
            LobbyInstance = null;
            LiveSessionManager._networkSession.GameStarted -= OnGameStarted;
            LiveSessionManager._networkSession.GamerLeft -= OnGamerLeft;
            LiveSessionManager._networkSession.GamerJoined -= OnGamerJoined;
            SunBurn.GetManager<ISessionManager>().CloseSession();

            gui.Clear();
            SunBurn.Clear();
            ClearMemory();
            (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
            HDRGame.Use1 = !HDRGame.Use1;
            Application.LoadGameState(new Indiefreaks.AceOnSteroids.MainMenuGameState(Application.Instance, true));
        }


        /// <summary>
        /// Nothing happens here when a non-host gamer leaves, because Update rebuilds the rows from
        /// AllGamers every frame. A null Host means the host is gone, so the lobby shuts down and
        /// returns to the main menu.
        /// </summary>
        void OnGamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (LiveSessionManager._networkSession.Host == null)
            {
                GamePlayNetworkManager.Status = GameStatus.MainMenu;
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= new EventHandler<IdentifiedPlayerEventArgs>(OnPlayerSignIn);
                LobbyInstance = null;
                LiveSessionManager._networkSession.GameStarted -= OnGameStarted;
                LiveSessionManager._networkSession.GamerLeft -= OnGamerLeft;
                LiveSessionManager._networkSession.GamerJoined -= OnGamerJoined;
                SunBurn.GetManager<ISessionManager>().CloseSession();

                gui.Clear();
                SunBurn.Clear();
                ClearMemory();
                (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                HDRGame.Use1 = !HDRGame.Use1;
                Application.LoadGameState(new Indiefreaks.AceOnSteroids.MainMenuGameState(Application.Instance, true));
            }
        }

        /// <summary>
        /// Acts when player one is no longer identified or is the one logging off. It subscribes
        /// OnSessionClosed before calling CloseSession, so the return to the menu, with
        /// playersignedin false, happens in that handler.
        /// </summary>
        void PlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) == null
                || e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One)
            {
                playersignedin = false;
                SunBurn.GetManager<IGuiManager>().Clear();

                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();

                SunBurn.Clear();
                Application.SunBurn.GetManager<ISessionManager>().SessionClosed += new EventHandler(OnSessionClosed);
                Application.SunBurn.GetManager<ISessionManager>().CloseSession();
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= new EventHandler<IdentifiedPlayerEventArgs>(OnPlayerSignIn);
            }
        }

        /// <summary>
        /// Resetting the timer delays the queued sends until 6000 ms after the latest join. Because
        /// the host start test also needs the timer above 6000, a new join also blocks starting the
        /// match until the info is sent.
        /// </summary>
        void OnGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            sendupdatetimer = 0;
            needtosendmessage.Add(e.Gamer);
            if (!carlist.ContainsKey(e.Gamer.Id))
            {
                carlist.Add(e.Gamer.Id, CarType.Enzo);
            }
        }
        /// <summary>
        /// Gamers who joined and have not yet been sent the current car and race info. Update
        /// empties this list once the timer passes 6000 ms.
        /// </summary>
        List<NetworkGamer> needtosendmessage;

        /// <summary>
        /// Sends the local car index only to the joined gamer, as a CarSelect message of two bytes.
        /// If this machine is the host, it also resends the race info to every remote gamer, not
        /// just the new one.
        /// </summary>
        private void SendCurrentInfo(NetworkGamer gamer)
        {
            if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
            {
                writer.Write((byte)MessageTypes.CarSelect);
                writer.Write((byte)carcounter);
                LiveSessionManager._networkSession.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, gamer);
            }
            if (LiveSessionManager._networkSession.IsHost)
            {
                SendRaceInfo();
            }
        }

        /// <summary>
        /// Set by the GameStarted event. Update does the actual switch to the race on its next
        /// pass.
        /// </summary>
        bool loadnextframe;
        /// <summary>
        /// Turns off voice sending from the first local gamer to each remote gamer before the race
        /// loads.
        /// </summary>
        void OnGameStarted(object sender, GameStartedEventArgs e)
        {
            loadnextframe = true;
            foreach (NetworkGamer gamer in LiveSessionManager._networkSession.RemoteGamers)
                LiveSessionManager._networkSession.LocalGamers[0].EnableSendVoice(gamer, false);
        }

        /// <summary>
        /// Rejects a car outside the carnames range, so a value of 6 or -1 is ignored. Otherwise it
        /// overwrites or adds the entry, which keeps Update's carlist lookup valid for that gamer.
        /// </summary>
        public void SetCar(int netid, CarType car)
        {
            if ((int)car < 0 || (int)car >= carnames.Length)
            {
                return;
            }
            if (carlist.ContainsKey(netid))
            {
                carlist[netid] = car;
            }
            else
            {
                carlist.Add(netid, car);
            }
        }

        /// <summary>
        /// The input branches are an else-if chain, so only one button is handled per frame, with
        /// Start first. After the input branches, the code refreshes the labels, performs a pending
        /// race load, and flushes queued join messages.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Everything below is skipped while the exit menu is open, when player one is gone, or
            // when there is no host.
            if (!isexitshowing && SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null && LiveSessionManager._networkSession.Host != null)
            {

                // The host may start only with at least two gamers, everyone ready, and the
                // post-join timer above 6000 ms. The timer starts at 0 and only grows while a join
                // is pending, so at least one join must have been flushed before a start is
                // possible.
                if (LiveSessionManager._networkSession.AllGamers.Count > 1 && LiveSessionManager._networkSession.IsEveryoneReady && LiveSessionManager._networkSession.IsHost && sendupdatetimer > 6000)
                {
                    canhoststartgame = true;
                    // This check runs before the ready handling below, so the host's first Start
                    // press only marks it ready. A later press, once everyone is ready, starts the
                    // session.
                    if (!sessionstarted && input.Buttons.Start.IsReleased)
                    {
                        sessionstarted = true;
                        SessionManager.CurrentSession.StartSession();
                    }
                }
                else
                {
                    canhoststartgame = false;
                }

                // Start marks the first local gamer ready unless the game is already playing, and
                // swaps the Start and READY pair for the B and NOT READY pair.
                if (input.Buttons.Start.IsReleased)
                {
                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0 && LiveSessionManager._networkSession.SessionState != NetworkSessionState.Playing)
                        LiveSessionManager._networkSession.LocalGamers[0].IsReady = true;

                    BButton.IsVisible = true;
                    BLabel.IsVisible = true;
                    startlabel.IsVisible = false;
                    startbutton.IsVisible = false;
                    dpad.IsVisible = false;
                }
                else if (input.Buttons.B.IsReleased && !sessionstarted)
                {

                    if (!israceselectshowing)
                    {


                        if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                            LiveSessionManager._networkSession.LocalGamers[0].IsReady = false;


                        BButton.IsVisible = false;
                        BLabel.IsVisible = false;
                        startlabel.IsVisible = true;
                        startbutton.IsVisible = true;
                        dpad.IsVisible = true;
                    }
                    else
                    {
                        raceselect.lapspointsbutton.InputLeft -= OnLapsDecrease;
                        raceselect.lapspointsbutton.InputRight -= OnLapsIncrease;
                        raceselect.racetypebutton.InputLeft -= OnRaceTypeDecrease;
                        raceselect.racetypebutton.InputRight -= OnRaceTypeIncrease;
                        raceselect.trackbutton.InputLeft -= OnTrackDecrease;
                        raceselect.trackbutton.InputRight -= OnTrackIncrease;
                        buttonsscreen.IsVisible = true;
                        namesscreen.IsVisible = true;
                        raceselect.IsVisible = false;
                        israceselectshowing = false;
                        raceinfo.IsVisible = true;
                        raceselect.LoseFocus();
                        carselectscreen.IsVisible = true; ;
                    }
                }
                else if (input.Buttons.Back.IsReleased)
                {
                    buttonsscreen.IsVisible = false;
                    namesscreen.IsVisible = false;
                    raceinfo.IsVisible = false;
                    exitmenu.IsVisible = true;
                    isexitshowing = true;
                    exitmenu.SetFocus();

                    exitmenu.continuemenubutton.Clicked += OnContinueClicked;
                    exitmenu.quitmenubutton.Clicked += OnExitClicked;
                    carselectscreen.IsVisible = false;


                }
                else if (input.Buttons.DpadRight.IsReleased)
                {
                    // The car can change only while not ready, so a ready gamer's choice stays
                    // fixed, and not while race select takes left/right for its own values.
                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0 && !LiveSessionManager._networkSession.LocalGamers[0].IsReady && !israceselectshowing)
                    {
                        // Wraps forward through six cars, so 5 becomes 6, and 6 % 6 gives 0. The
                        // new pick goes into carlist, HDRGame.Car and one packet per remote gamer.
                        carcounter++;
                        carcounter %= 6;
                        carlist[LiveSessionManager._networkSession.LocalGamers[0].Id] = (CarType)carcounter;
                        HDRGame.Car = (CarType)carcounter;
                        foreach (NetworkGamer gamer in LiveSessionManager._networkSession.RemoteGamers)
                        {
                            writer.Write((byte)MessageTypes.CarSelect);
                            writer.Write((byte)carcounter);
                            LiveSessionManager._networkSession.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, gamer);
                        }
                    }
                }
                else if (input.Buttons.DpadLeft.IsReleased)
                {
                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0 && !LiveSessionManager._networkSession.LocalGamers[0].IsReady && !israceselectshowing)
                    {
                        // Wraps backward, so 0 becomes -1, which is reset to 5, the last of the
                        // six cars.
                        carcounter--;
                        if (carcounter < 0)
                            carcounter = 5;
                        carlist[LiveSessionManager._networkSession.LocalGamers[0].Id] = (CarType)carcounter;
                        HDRGame.Car = (CarType)carcounter;
                        foreach (NetworkGamer gamer in LiveSessionManager._networkSession.RemoteGamers)
                        {
                            writer.Write((byte)MessageTypes.CarSelect);
                            writer.Write((byte)carcounter);
                            LiveSessionManager._networkSession.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, gamer);
                        }
                    }
                }
                else if (input.Buttons.X.IsReleased)
                {
                    // Not again while race select is open, or its handlers would be attached twice.
                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0 && LiveSessionManager._networkSession.IsHost && !israceselectshowing)
                    {
                        buttonsscreen.IsVisible = false;
                        namesscreen.IsVisible = false;
                        raceselect.IsVisible = true;
                        israceselectshowing = true;
                        raceinfo.IsVisible = false;
                        raceselect.SetFocus();
                        carselectscreen.IsVisible = false;

                        // These handlers stay attached only while race select is open. B removes
                        // the same six handlers when it closes the menu.
                        raceselect.lapspointsbutton.InputLeft += OnLapsDecrease;
                        raceselect.lapspointsbutton.InputRight += OnLapsIncrease;
                        raceselect.racetypebutton.InputLeft += OnRaceTypeDecrease;
                        raceselect.racetypebutton.InputRight += OnRaceTypeIncrease;
                        raceselect.trackbutton.InputLeft += OnTrackDecrease;
                        raceselect.trackbutton.InputRight += OnTrackIncrease;

                    }
                }


                // Rewritten every frame. The host sees "START MATCH" when it can start, and every
                // gamer otherwise sees "READY".
                if (canhoststartgame)
                {
                    startlabel.Text = "START MATCH";
                    startlabel.IsVisible = true;
                    startbutton.IsVisible = true;
                    BButton.IsVisible = false;
                    BLabel.IsVisible = false;
                }
                else
                {
                    startlabel.Text = "READY";
                    // A ready host that cannot yet start is shown B and NOT READY instead of the
                    // Start prompt.
                    if (LiveSessionManager._networkSession.Host.IsReady && LiveSessionManager._networkSession.IsHost)
                    {
                        BButton.IsVisible = true;
                        BLabel.IsVisible = true;
                        startlabel.IsVisible = false;
                        startbutton.IsVisible = false;
                    }
                }
                int i;


                // Row i shows AllGamers[i]'s gamertag, ready state and car. Gamers without a
                // carlist entry would fail this lookup, which is why the constructor and
                // OnGamerJoined add default entries.
                for (i = 0; i < LiveSessionManager._networkSession.AllGamers.Count; i++)
                {
                    playernames[i].Text = LiveSessionManager._networkSession.AllGamers[i].Gamertag + "....." + (LiveSessionManager._networkSession.AllGamers[i].IsReady ? "READY" : "NOT READY");
                    carselect[i].Text = carnames[(int)carlist[LiveSessionManager._networkSession.AllGamers[i].Id]];
                }
                for (; i < 4; i++)
                {
                    playernames[i].Text = "EMPTY";
                    carselect[i].Text = "NONE";
                }

                if (LiveSessionManager._networkSession.AllGamers.Count > 0)
                {
                    // The D-pad marker moves to the first local gamer's row, 5 pixels above its
                    // text. For example, a local gamer in slot 1 puts it at y 403.
                    for (int j = 0; j < LiveSessionManager._networkSession.AllGamers.Count; j++)
                    {
                        if (LiveSessionManager._networkSession.AllGamers[j].IsLocal)
                        {
                            dpad.Y = 355 + 48 * j;
                            break;
                        }
                    }
                }

                // Stops the menu music, tears down the lobby like the other exits, and loads the
                // race with the track and lap count held in HDRGame.
                if (loadnextframe)
                {
                    MediaPlayer.Stop();
                    HDRGame.MenuSongContent.Unload();
                    loadnextframe = false;
                    gui.Clear();
                    SunBurn.Clear();
                    LobbyInstance = null;
                    LiveSessionManager._networkSession.GameStarted -= OnGameStarted;
                    LiveSessionManager._networkSession.GamerLeft -= OnGamerLeft;
                    LiveSessionManager._networkSession.GamerJoined -= OnGamerJoined;

                    ClearMemory();
                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;
                    Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
                    Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= new EventHandler<IdentifiedPlayerEventArgs>(OnPlayerSignIn);
                    Application.Instance.LoadGameState(new Track1(HDRGame.Track, HDRGame.Laps));
                }

                if (needtosendmessage.Count > 0)
                {
                    // Adds the frame's milliseconds to the timer. At about 16 ms a frame, the 6000
                    // ms threshold takes roughly 375 frames.
                    sendupdatetimer += gameTime.ElapsedGameTime.Milliseconds;
                    if (sendupdatetimer > 6000)
                    {
                        foreach (NetworkGamer gamer in needtosendmessage)
                        {
                            SendCurrentInfo(gamer); //needed because join event is fired before player ids are changed, so need to wait
                        }
                        needtosendmessage.Clear();
                    }
                }

            }
        }

        public override void Initialize()
        {

        }

        /// <summary>
        /// Restores the four lobby screens and detaches both exit handlers, so the next Back press
        /// attaches them exactly once.
        /// </summary>
        private void OnContinueClicked(object sender, EventArgs e)
        {
            buttonsscreen.IsVisible = true;
            namesscreen.IsVisible = true;
            exitmenu.IsVisible = false;
            isexitshowing = false;
            raceinfo.IsVisible = true;

            exitmenu.continuemenubutton.Clicked -= OnContinueClicked;
            exitmenu.quitmenubutton.Clicked -= OnExitClicked;
            carselectscreen.IsVisible = true;


        }



        /// <summary>
        /// OnSessionClosed is subscribed before CloseSession so that it sees the SessionClosed
        /// event that leads to the main menu.
        /// </summary>
        private void OnExitClicked(object sender, EventArgs e)
        {
            SunBurn.GetManager<ISessionManager>().SessionClosed += new EventHandler(OnSessionClosed);
            SunBurn.GetManager<ISessionManager>().CloseSession();
        }

        /// <summary>
        /// Detaches itself and the session and sign-in handlers, frees the screens, unloads the
        /// active content manager and switches Use1. It then opens the main menu with the current
        /// sign-in flag.
        /// </summary>
        private void OnSessionClosed(object sender, EventArgs e)
        {
            gui.Clear();
            SunBurn.Clear();


            SunBurn.GetManager<ISessionManager>().SessionClosed -= new EventHandler(OnSessionClosed);

            LobbyInstance = null;
            LiveSessionManager._networkSession.GameStarted -= OnGameStarted;
            GamePlayNetworkManager.Status = GameStatus.MainMenu;
            LiveSessionManager._networkSession.GamerLeft -= OnGamerLeft;

            LiveSessionManager._networkSession.GamerJoined -= OnGamerJoined;

            ClearMemory();
            (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
            HDRGame.Use1 = !HDRGame.Use1;
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= new EventHandler<IdentifiedPlayerEventArgs>(OnPlayerSignIn);
            Application.LoadGameState(new Indiefreaks.AceOnSteroids.MainMenuGameState(Application.Instance, playersignedin));
        }

        /// <summary>
        /// For each of the six screens, it removes the screen's children, disposes and clears its
        /// render target, and sets the field to null. No screen field can be used after this runs.
        /// </summary>
        private void ClearMemory()
        {
            namesscreen.RemoveAll();
            if (namesscreen._renderTarget2D != null)
            {
                namesscreen._renderTarget2D.Dispose();
                namesscreen._renderTarget2D = null;
            }
            namesscreen = null;

            buttonsscreen.RemoveAll();
            if (buttonsscreen._renderTarget2D != null)
            {
                buttonsscreen._renderTarget2D.Dispose();
                buttonsscreen._renderTarget2D = null;
            }
            buttonsscreen = null;
            carselectscreen.RemoveAll();
            if (carselectscreen._renderTarget2D != null)
            {
                carselectscreen._renderTarget2D.Dispose();
                carselectscreen._renderTarget2D = null;
            }
            carselectscreen = null;
            raceinfo.RemoveAll();
            if (raceinfo._renderTarget2D != null)
            {
                raceinfo._renderTarget2D.Dispose();
                raceinfo._renderTarget2D = null;
            }
            raceinfo = null;
            exitmenu.RemoveAll();
            if (exitmenu._renderTarget2D != null)
            {
                exitmenu._renderTarget2D.Dispose();
                exitmenu._renderTarget2D = null;
            }
            exitmenu = null;
            raceselect.RemoveAll();
            if (raceselect._renderTarget2D != null)
            {
                raceselect._renderTarget2D.Dispose();
                raceselect._renderTarget2D = null;
            }
            raceselect = null;
        }

        /// <summary>
        /// Battle steps laps through 0 to 9, which shows as 1 to 10. Elimination steps points the
        /// same way. Poker adds 10 modulo 200, so for example 194 becomes 204 % 200 = 4 and shows
        /// "POINTS: 5". The new value is then sent to every remote gamer.
        /// </summary>
        void OnLapsIncrease(object sender, EventArgs e)
        {
            switch ((RaceStyle)racestyle)
            {
                case RaceStyle.Battle:
                    laps++;
                    laps %= 10;
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "LAPS: " + (laps + 1);
                    HDRGame.Laps = laps + 1;
                    break;
                case RaceStyle.Elimination:
                    points++;
                    points %= 10;
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.EliminationPoints = points + 1;
                    break;
                default:
                    points += 10;
                    points %= 200;
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.PokerPoints = points + 1;
                    break;
            }
            CenterText();
            SendRaceInfo();
        }

        /// <summary>
        /// Re-centers all three race-select captions after any caption text changes.
        /// </summary>
        private void CenterText()
        {
            raceselect.lapspointsbutton.CenterTextOnBackground();
            raceselect.racetypebutton.CenterTextOnBackground();
            raceselect.trackbutton.CenterTextOnBackground();
        }

        /// <summary>
        /// The mirror of OnLapsIncrease, wrapping at the bottom. Battle and Elimination go from 0
        /// to 9. Poker goes from 4 to -6, is reset to 199, and shows "POINTS: 200".
        /// </summary>
        void OnLapsDecrease(object sender, EventArgs e)
        {
            switch ((RaceStyle)racestyle)
            {
                case RaceStyle.Battle:
                    laps--;

                    if (laps < 0)
                    {
                        laps = 9;
                    }
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "LAPS: " + (laps + 1);
                    HDRGame.Laps = laps + 1;
                    break;
                case RaceStyle.Elimination:
                    points--;

                    if (points < 0)
                    {
                        points = 9;
                    }
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.EliminationPoints = points + 1;
                    break;
                default:
                    points -= 10;

                    if (points < 0)
                    {
                        points = 199;
                    }
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.PokerPoints = points + 1;
                    break;
            }
            SendRaceInfo();
            CenterText();
        }

        /// <summary>
        /// Cycles the style through three values and refreshes the labels to the style's measure.
        /// Entering Elimination trims points into 0 to 9, for example 94 becomes 4 and shows 5.
        /// Entering poker keeps whatever points value is there.
        /// </summary>
        void OnRaceTypeIncrease(object sender, EventArgs e)
        {
            racestyle++;
            racestyle %= 3;
            HDRGame.raceStyle = (RaceStyle)racestyle;
            switch ((RaceStyle)racestyle)
            {
                case RaceStyle.Battle:
                    racetype.Text = raceselect.racetypebutton.Text = "BATTLE";

                    raceselect.lapspointsbutton.Text = lapslabel.Text = "LAPS: " + (laps + 1);
                    HDRGame.Laps = laps + 1;
                    break;
                case RaceStyle.Elimination:
                    racetype.Text = raceselect.racetypebutton.Text = "ELIMINATION";
                    points %= 10;
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.EliminationPoints = points + 1;
                    break;
                default:
                    racetype.Text = raceselect.racetypebutton.Text = "POKER";
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.PokerPoints = points + 1;
                    break;
            }
            SendRaceInfo();
            CenterText();
        }

        /// <summary>
        /// The same as OnRaceTypeIncrease, but cycling backward, so 0 becomes -1, which is reset to
        /// 2.
        /// </summary>
        void OnRaceTypeDecrease(object sender, EventArgs e)
        {
            racestyle--;
            if (racestyle < 0)
            {
                racestyle = 2;
            }
            HDRGame.raceStyle = (RaceStyle)racestyle;
            switch ((RaceStyle)racestyle)
            {
                case RaceStyle.Battle:
                    racetype.Text = raceselect.racetypebutton.Text = "BATTLE";

                    raceselect.lapspointsbutton.Text = lapslabel.Text = "LAPS: " + (laps + 1);
                    HDRGame.Laps = laps + 1;
                    break;
                case RaceStyle.Elimination:
                    racetype.Text = raceselect.racetypebutton.Text = "ELIMINATION";
                    points %= 10;
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.EliminationPoints = points + 1;
                    break;
                default:
                    racetype.Text = raceselect.racetypebutton.Text = "POKER";
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    HDRGame.PokerPoints = points + 1;
                    break;
            }
            SendRaceInfo();
            CenterText();
        }

        /// <summary>
        /// Cycles the track through four values, so 3 becomes 4, and 4 % 4 gives 0. It updates
        /// HDRGame.Track and both track labels, then broadcasts.
        /// </summary>
        void OnTrackIncrease(object sender, EventArgs e)
        {
            track++;
            track %= 4;
            HDRGame.Track = track;
            tracklabel.Text = raceselect.trackbutton.Text = SelectTrackGameState.tracknames[track];
            SendRaceInfo();
            CenterText();
        }

        /// <summary>
        /// Cycles the track backward, so 0 becomes -1, which is reset to 3.
        /// </summary>
        void OnTrackDecrease(object sender, EventArgs e)
        {
            track--;
            if (track < 0)
            {
                track = 3;
            }
            HDRGame.Track = track;
            tracklabel.Text = raceselect.trackbutton.Text = SelectTrackGameState.tracknames[track];
            SendRaceInfo();
            CenterText();
        }

        /// <summary>
        /// Sends one RaceInfo packet to each remote gamer with the bytes style, laps, points and
        /// track, in that order. All four values fit a byte, since points tops out at 199. Nothing
        /// is sent without a local gamer.
        /// </summary>
        void SendRaceInfo()
        {
            if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
            {
                foreach (NetworkGamer gamer in LiveSessionManager._networkSession.RemoteGamers)
                {
                    writer.Write((byte)MessageTypes.RaceInfo);
                    writer.Write((byte)racestyle);
                    writer.Write((byte)laps);
                    writer.Write((byte)points);
                    writer.Write((byte)track);
                    LiveSessionManager._networkSession.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, gamer);
                }
            }
        }

        /// <summary>
        /// Takes values in SendRaceInfo's order. A style outside 0 to 2 or a track outside 0 to 3
        /// drops the whole update. Laps and points are used as given. HDRGame.Laps is always set to
        /// laps plus one, while points go to only the elimination or poker setting, matching the
        /// style.
        /// </summary>
        public void SetRaceInfo(int style, int lps, int pnts, int trk)
        {
            if (style < 0 || style > 2 || trk < 0 || trk > 3)
            {
                return;
            }
            racestyle = style;
            laps = lps;
            points = pnts;
            track = trk;
            HDRGame.raceStyle = (RaceStyle)racestyle;
            HDRGame.Track = track;
            HDRGame.Laps = laps + 1;
            tracklabel.Text = raceselect.trackbutton.Text = SelectTrackGameState.tracknames[track];
            switch ((RaceStyle)racestyle)
            {
                case RaceStyle.Battle:
                    racetype.Text = raceselect.racetypebutton.Text = "BATTLE";

                    raceselect.lapspointsbutton.Text = lapslabel.Text = "LAPS: " + (laps + 1);
                    break;
                case RaceStyle.Elimination:
                    racetype.Text = raceselect.racetypebutton.Text = "ELIMINATION";
                    HDRGame.EliminationPoints = points + 1;
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    break;
                default:
                    HDRGame.PokerPoints = points + 1;
                    racetype.Text = raceselect.racetypebutton.Text = "POKER";
                    raceselect.lapspointsbutton.Text = lapslabel.Text = "POINTS: " + (points + 1);
                    break;
            }
            CenterText();
        }
        PlayerInput input;
        /// <summary>
        /// Recomputed at the top of every Update pass. It controls whether the Start prompt reads
        /// "START MATCH".
        /// </summary>
        bool canhoststartgame;
        /// <summary>
        /// Milliseconds since the latest join. OnGamerJoined resets it, and it grows only while a
        /// join is still waiting to be sent.
        /// </summary>
        int sendupdatetimer;
    }
}
