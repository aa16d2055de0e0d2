/*
 * Keeps career-cup progress and the racers for a race. It holds six cups and builds the competitor
 * array for the chosen game type. After each career race it awards placement points, ranks
 * competitors by accumulated points, moves to the next track or finishes the cup, and saves.
 * Setting CurrentCup either resumes the in-progress cup with saved points or starts it fresh, and
 * copies the cup's laps, track, style and points value into HDRGame. SavedPoints, ContinueCup and
 * ContinueTrack carry progress through the SaveManager, while Update, Clear and ApplyPreferences
 * do nothing.
 */
using System;
using System.Collections.Generic;

using Indiefreaks.AceOnSteroids;
using GTAttack.Sessions;
using GTAttack.Logic;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Core;


namespace HDRExample.Vehicle
{
    public class RaceManager : IUpdatableManager
    {
        #region Managed interface

        /// <summary>
        /// Order value reported to the scene's manager system; it is 100 unless changed through
        /// ManagerProcessOrder.
        /// </summary>
        private int _ManagerProcessOrder = 100;
        public Type ManagerType
        {
            get { return typeof(RaceManager); }
        }

        public int ManagerProcessOrder
        {
            get { return _ManagerProcessOrder; }
            set { _ManagerProcessOrder = value; }
        }

        public IGraphicsDeviceService GraphicsDeviceManager { get; private set; }

        /// <summary>
        /// The owning scene interface this manager is associated with.
        /// </summary>
        public IManagerServiceProvider OwnerSceneInterface { get; private set; }
        #endregion Managed interface



        /// <summary>
        /// Hehe, list!
        /// </summary>
        public List<Cup> CupList;

        /// <summary>
        /// Type of race, chosen on select screen
        /// </summary>
        private GameType RaceType;


        /// <summary>
        /// String array containing AI names
        /// </summary>
        public string[] AINames
        {
            get;
            set;
        }

        /// <summary>
        /// Array containing pointers to Competitor objects for the AI computers
        /// </summary>
        private GI_RaceTrackManager_Competitor[] Competitors;

        /// <summary>
        /// If the current cup is done
        /// </summary>
        public bool IsCupFinished;

        
        //What's the currently selected cup?
        private Screens.Cups currentcup;
        /// <summary>
        /// Setting a cup is what starts or resumes it. CupList is indexed by (int)Screens.Cups, so
        /// the constructor's add order must line up with those enum values.
        /// </summary>
        public Screens.Cups CurrentCup
        {
            get
            {
                return currentcup;
            }
            set
            {
                currentcup = value;

                //Are we continuing a cup?
                if (currentcup == ContinueCup)
                {
                    CurrentTrack = (Screens.Tracks)ContinueTrack;
                    // This must come before setRaceType, which reads it to decide whether the
                    // fresh Career competitors get SavedPoints.
                    usesavedvalues = true;
                    setRaceType(GameType.Career);
                }
                //or starting a new one?
                else
                {
                    CurrentTrack = (Screens.Tracks)CupList[(int)currentcup].firsttrack;
                    ContinueTrack = (int)CurrentTrack;
                    usesavedvalues = false;

                    // A new cup zeros the four saved totals and records itself as the cup to
                    // continue, so a later session can resume it.
                    for (int i = 0; i < 4; i++)
                    {
                        SavedPoints[i] = 0;
                    }

                    setRaceType(GameType.Career);

                    ContinueCup = currentcup;
                }

                HDRGame.Laps = CupList[(int)currentcup].Laps;
                HDRGame.Track = (int)CurrentTrack;

                IsCupFinished = false;

                HDRGame.raceStyle = CupList[(int)currentcup].racestyle;

                // Only Elimination and Poker cups copy their Points value into HDRGame; Battle
                // cups leave those settings as they were.
                if (CupList[(int)currentcup].racestyle == RaceStyle.Elimination)
                {
                    HDRGame.EliminationPoints = CupList[(int)currentcup].Points;
                }
                else if (CupList[(int)currentcup].racestyle == RaceStyle.Poker)
                {
                    HDRGame.PokerPoints = CupList[(int)currentcup].Points;
                }
            }
        }

        //How far a player has gotten with this and all their cups
        private Screens.Cups farthestcup;
        public Screens.Cups FarthestCup
        {
            get
            {
                return farthestcup;
            }
            set
            {
                farthestcup = value;
            }
        }

        //Currently in-progress cup, if any
        private Screens.Cups continuecup = Screens.Cups.Count;
        /// <summary>
        /// Screens.Cups.Count means no cup is in progress. It is the starting value and is restored
        /// when a cup finishes, so IsCupInProgress is then false for every real cup.
        /// </summary>
        public Screens.Cups ContinueCup
        {
            get
            {
                return continuecup;
            }
            set
            {
                continuecup = value;
            }
        }

        //Saved points, so we can track points across sessions
        private bool usesavedvalues;
        /// <summary>
        /// One total per Career competitor, indexed like Competitors (0-2 AI, 3 player one),
        /// written at the end of each career race.
        /// </summary>
        public int[] SavedPoints;


        //Track of currently (or to, if continuing) cup
        public int ContinueTrack;
        public Screens.Tracks CurrentTrack;


        //Live multiplayer stuff
        private int numLivePlayers;
        /// <summary>
        /// Setting the count allocates a new, empty LiveCompetitors array. It must therefore be set
        /// before createPlayer fills slots and before setRaceType(GameType.Live) copies them.
        /// </summary>
        public int NumberLivePlayers
        {
            private get { return numLivePlayers; }
            set
            {
                numLivePlayers = value;
                LiveCompetitors = new GI_RaceTrackManager_Competitor[numLivePlayers];
            }
        }
        private GI_RaceTrackManager_Competitor[] LiveCompetitors;

        #region Points Ranking Structure

        /// <summary>
        /// Standings by accumulated Points, filled by EndCareerRace. These are separate from First
        /// to Fourth, which go by finishing position in the last race.
        /// </summary>
        private GI_RaceTrackManager_Competitor firstpoints;
        public GI_RaceTrackManager_Competitor FirstPoints
        {
            get { return firstpoints; }
            private set { firstpoints = value; }
        }
        
        private GI_RaceTrackManager_Competitor secondpoints;
        public GI_RaceTrackManager_Competitor SecondPoints
        {
            get { return secondpoints; }
            private set { secondpoints = value; }
        }

        private GI_RaceTrackManager_Competitor thirdpoints;
        public GI_RaceTrackManager_Competitor ThirdPoints
        {
            get { return thirdpoints; }
            private set { thirdpoints = value; }
        }

        private GI_RaceTrackManager_Competitor fourthpoints;
        public GI_RaceTrackManager_Competitor FourthPoints
        {
            get { return fourthpoints; }
            private set { fourthpoints = value; }
        }
        #endregion

        /// <summary>
        /// Sets up three AI names and six cups, in pairs of Battle, Elimination and Poker;
        /// Competitors stays unset until setRaceType runs.
        /// </summary>
        public RaceManager(SynapseGaming.LightingSystem.Core.IManagerServiceProvider sceneinterface)
        {
            GraphicsDeviceManager = SunBurnCoreSystem.Instance.GraphicsDeviceManager;

            OwnerSceneInterface = sceneinterface;

            AINames = new string[3];
            AINames[0] = "G Stranelli";
            AINames[1] = "J Hunter";
            AINames[2] = "S Danovic";
            CupList = new List<Cup>();
            Cup basecup;

            //Battle and Battle2, used to be Career and Career2
            basecup = new Cup(0, 3, "cup02", "Battle Cup", Screens.Cups.BattleCup, 3, 0, RaceStyle.Battle);
            CupList.Add(basecup);
            basecup = new Cup(0, 3, "cup01", "Battle Cup Endurance", Screens.Cups.BattleCupExtreme, 6, 0, RaceStyle.Battle);
            CupList.Add(basecup);

            //Elimination and Elimination2, used to be Career3 and Career4
            basecup = new Cup(0, 3, " ", "Elimination Cup", Screens.Cups.EliminationCup, 20, 4, RaceStyle.Elimination);
            CupList.Add(basecup);
            basecup = new Cup(0, 3, " ", "Elimination Cup Endurance", Screens.Cups.EliminationCupEndurance, 20, 8, RaceStyle.Elimination);
            CupList.Add(basecup);

            //Poker and Poker2, used to be Career5 and Career6
            basecup = new Cup(0, 3, " ", "Poker Cup", Screens.Cups.PokerCup, 200, 80, RaceStyle.Poker);
            CupList.Add(basecup);
            basecup = new Cup(0, 3, " ", "Poker Cup Endurance", Screens.Cups.PokerCupEndurance, 200, 160, RaceStyle.Poker);
            CupList.Add(basecup);

            SavedPoints = new int[4];
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {

        }
        #region Updating stuff

        public void Update(GameTime gametime)
        {
            
        }


        /// <summary>
        /// Used in Battle and Elimination modes to update points
        /// </summary>
        public void EndCareerRace()
        {
            // Placement points of 10, 6 and 2 go to the racers with FinalPosition 1 to 3, so those
            // positions must be filled before this runs.
            First.Points += 10;
            Second.Points += 6;
            Third.Points += 2;
            
            //Find first points
            GI_RaceTrackManager_Competitor mostpoints = Competitors[0];
            // Strict > keeps the lower index on a tie.
            for (int i = 1; i < Competitors.Length; i++)
            {
                if (Competitors[i].Points > mostpoints.Points)
                {
                    mostpoints = Competitors[i];
                }
            }

            FirstPoints = mostpoints;

            //Next highest
            GI_RaceTrackManager_Competitor secondmostpoints = Competitors[0] == mostpoints ? Competitors[1] : Competitors[0];

            // The seed is whichever of the first two entries is not the leader, so at least two
            // competitors are needed. Example with Points [16, 10, 16, 12]: the leader is index 0
            // (its tie with index 2 keeps index 0), second becomes index 2, third becomes index 3,
            // and index 1 is left for fourth.
            for (int i = 0; i < Competitors.Length; i++)
            {
                if(Competitors[i] == mostpoints)
                {
                    continue;
                }

                if (Competitors[i].Points > secondmostpoints.Points)
                {
                    secondmostpoints = Competitors[i];
                }
            }

            SecondPoints = secondmostpoints;

            // Third stays null when there are only two competitors.
            GI_RaceTrackManager_Competitor thirdmostpoints = null;

            for (int i = 0; i < Competitors.Length; i++)
            {
                if (Competitors[i] == mostpoints || Competitors[i] == secondmostpoints)
                {
                    continue;
                }

                if (thirdmostpoints == null)
                {
                    thirdmostpoints = Competitors[i];
                    continue;
                }

                if (Competitors[i].Points > thirdmostpoints.Points)
                {
                    thirdmostpoints = Competitors[i];
                }
            }

            ThirdPoints = thirdmostpoints;

            //Which one is left over?
            for (int i = 0; i < Competitors.Length; i++)
            {
                if (Competitors[i] == mostpoints || Competitors[i] == secondmostpoints || Competitors[i] == thirdmostpoints)
                {
                    continue;
                }
                // The first competitor not already ranked is fourth. With three or fewer
                // competitors none is left, and FourthPoints keeps its previous value.
                FourthPoints = Competitors[i];
                break;
            }

            //Next track
            CurrentTrack = CurrentTrack + 1;

            //Hit the end of the cup
            if ((int)CurrentTrack > CupList[(int)CurrentCup].lasttrack)
            {
                //Increment as far as possible
                if (CurrentCup == FarthestCup && FarthestCup < Screens.Cups.PokerCupEndurance && Competitors[3] == FirstPoints)
                {
                    // Unlocks the next cup only when the finished cup is the farthest reached, it
                    // is not the last cup, and Competitors[3] (player one in Career) leads on
                    // points.
                    FarthestCup = FarthestCup + 1;
                }
                
                IsCupFinished = true;
                // With no cup in progress, setting CurrentCup to this cup later starts it fresh
                // from its first track.
                ContinueCup = Screens.Cups.Count;
                ContinueTrack = 0;
            }
            else
            {
                HDRGame.Track = (int)CurrentTrack;
                ContinueTrack = (int)CurrentTrack;
            }


            // ResetCompetitors clears race state but not Points, so the totals copied into
            // SavedPoints below are the running cup totals.
            ResetCompetitors();

            // SavedPoints is what CONTINUE loads back into the competitors.
            for (int i = 0; i < SavedPoints.Length; i++)
            {
                // SavedPoints has four slots, so this needs at least four competitors, as in
                // Career.
                SavedPoints[i] = Competitors[i].Points;
            }

            // The save runs after every career race, including the last one of a cup.
            OwnerSceneInterface.GetManager<HDRExample.Storage.SaveManager>(true).SaveGame();                      
        }


        /// <summary>
        /// Resets all competitors
        /// </summary>
        public void ResetCompetitors()
        {
            // Points is not reset here, so it keeps accumulating across a cup's races.
            for (int i = 0; i < Competitors.Length; i++)
            {
                Competitors[i].BestLapTime = 0;
                Competitors[i].CurrentLap = 0;
                Competitors[i].CurrentLapDistance = 0;
                Competitors[i].CurrentLapTime = 0;
                Competitors[i].FinalPosition = 0;
                Competitors[i].Retired = false;
                Competitors[i].TotalDistance = 0;
                Competitors[i].EliminationPoints = 0;
            }
        }
        #endregion

        public void Clear()
        {
            
        }

        /// <summary>
        /// Sets the type of race, creates competitor objects
        /// 
        /// Using string previously
        /// </summary>
        public void setRaceType(GameType gametype)
        {
            // QuickRace, Career and SplitScreen build new competitor objects, while Live reuses
            // the ones from createPlayer. Any other game type leaves Competitors as it was.
            RaceType = gametype;

            //Create new pointer array of four people
            if (( RaceType == GameType.QuickRace ) || ( RaceType == GameType.Career ))
            {
                Competitors = new GI_RaceTrackManager_Competitor[4];
                // Player one is always slot 3 with GameManagerID 3; the AI take slots 0-2 with IDs
                // equal to their index and names from AINames.
                Competitors[3] = new GI_RaceTrackManager_Competitor();
                Competitors[3].GameManagerID = 3;
                Competitors[3].DriverName = SessionManager.CurrentSession.PlayerOne.DisplayName;

                for(int i = 0; i < 3; i++){
                    Competitors[i] = new GI_RaceTrackManager_Competitor();
                    Competitors[i].DriverName = AINames[i];
                    Competitors[i].GameManagerID = i;
                }

                //Use saved points if needed
                if (RaceType == GameType.Career && usesavedvalues)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Competitors[i].Points = SavedPoints[i];
                    }
                }
            }
            else if (RaceType == GameType.Live)
            {
                // This copies references, so every id below NumberLivePlayers must have been
                // filled by createPlayer, or that slot stays null.
                Competitors = new GI_RaceTrackManager_Competitor[NumberLivePlayers];

                for (int i = 0; i < NumberLivePlayers; i++)
                {
                    Competitors[i] = LiveCompetitors[i];
                }
            }
            else if (RaceType == GameType.SplitScreen)
            {
                Competitors = new GI_RaceTrackManager_Competitor[2];

                Competitors[0] = new GI_RaceTrackManager_Competitor();
                Competitors[0].GameManagerID = 0;
                Competitors[0].DriverName = SessionManager.CurrentSession.PlayerOne.DisplayName;

                Competitors[1] = new GI_RaceTrackManager_Competitor();
                Competitors[1].GameManagerID = 1;
                Competitors[1].DriverName = "Player 2";
            }

        }

        /// <summary>
        /// Creaets a live player at specified point
        /// </summary>
        public void createPlayer(int id, string name)
        {
            // id must be below NumberLivePlayers, and the entry's GameManagerID equals its slot.
            LiveCompetitors[id] = new GI_RaceTrackManager_Competitor();
            LiveCompetitors[id].GameManagerID = id;
            LiveCompetitors[id].DriverName = name;
        }

        /// <summary>
        /// Called by the game object when it leaves the scene.
        /// </summary>
        public void Unload()
        {
            Clear();
        }

        public string getCompetitorName(int i)
        {
            // Only three AI names exist, so i must be 0 to 2.
            return AINames[i];
        }

        public GI_RaceTrackManager_Competitor getCompetitor(int i)
        {
            return Competitors[i];
        }


        /// <summary>
        /// Clears player object pointers, used when restarting level
        /// </summary>
        public void clearPointers()
        {
            // Drops the links to the previous run's controller and card component while keeping
            // each competitor's points.
            for (int i = 0; i < Competitors.Length; i++)
            {
                Competitors[i].Controller = null;
                Competitors[i].CardComponent = null;
            }
        }

        public GI_RaceTrackManager_Competitor First
        {
            get
            {
                // A linear scan for the competitor with FinalPosition 1: if several match, the
                // last one wins, and if none does it returns null. Second, Third and Fourth work
                // the same way for positions 2, 3 and 4.
                GI_RaceTrackManager_Competitor winner = null;

                for (int i = 0; i < Competitors.Length; i++)
                {
                    if (Competitors[i].FinalPosition == 1)
                    {
                        winner = Competitors[i];
                    }
                }

                return winner;
            }
        }

        public GI_RaceTrackManager_Competitor Second
        {
            get
            {
                GI_RaceTrackManager_Competitor winner = null;

                for (int i = 0; i < Competitors.Length; i++)
                {
                    if (Competitors[i].FinalPosition == 2)
                    {
                        winner = Competitors[i];
                    }
                }

                return winner;
            }
        }

        public GI_RaceTrackManager_Competitor Third
        {
            get
            {
                GI_RaceTrackManager_Competitor winner = null;

                for (int i = 0; i < Competitors.Length; i++)
                {
                    if (Competitors[i].FinalPosition == 3)
                    {
                        winner = Competitors[i];
                    }
                }

                return winner;
            }
        }

        public GI_RaceTrackManager_Competitor Fourth
        {
            get
            {
                GI_RaceTrackManager_Competitor winner = null;

                for (int i = 0; i < Competitors.Length; i++)
                {
                    if (Competitors[i].FinalPosition == 4)
                    {
                        winner = Competitors[i];
                    }
                }

                return winner;
            }
        }

        public bool IsCupInProgress(Screens.Cups cup)
        {
            // Matches only the cup stored by CurrentCup when it was started fresh, until
            // EndCareerRace finishes that cup.
            return (cup == ContinueCup);
        }
    }

}
