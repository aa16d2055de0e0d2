using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Components;

using GTAttack.GUI;
using GTAttack.Logic;
using GTAttack.Core;
using GTAttack.Input;
using GTAttack.Sessions;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Manages cards as the race happens
    /// </summary>
    public class CardComponent : BaseComponent<SynapseGaming.LightingSystem.Rendering.ISceneEntity>
    {
        //Set of numbers that indicate the card numbers; 0-12 are red, 13-25 are black, 26-38 are diamonds, 39-51 are spades
        //Aces have a double number mod 13 == 0 (0, 13, 26, 39), tens have a quintuple number mod 13 == 9
        public int[] Cards;

        //Temporary for assigning diamonds to red
        protected int[] Temp;

        //Temporary for checking things
        protected int[] Temp2;

        //Which card set we're on (card sets depend on the colors and position of the card trigger objects)
        public int CurrentSet;

        //Which card set, 0 to 4 is starting from left, 5 is none
        public int SelectedCard;


        //Total score in the game
        public int TotalScore;

        protected int ID;

        protected TrackManager trackmanager;

        protected bool firstupdate = true;

        protected bool canScore;

        public CardComponent()
        {
            Cards = new int[5];
            Temp = new int[5];
            Temp2 = new int[5];
        }

        public void setID(int id)
        {
            ID = id;
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            for (int k = 0; k < 5; k++)
            {
                // Each card is drawn independently from 0-51, so duplicates of the same card can
                // occur; that is why five of a kind is scored.
                Cards[k] = HDRExample.Vehicle.CardTriggerComponent.Random.Next(52);
            }
        }

        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            trackmanager = Application.SunBurn.GetManager<TrackManager>(true);
            CurrentSet = 0;
            SelectedCard = 0;
            TotalScore = 0;
            canScore = false;
            firstupdate = true;
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            trackmanager = null;
        }

        /// <summary>
        /// Attempts to replace the selected card in the set with the new card; returns false on fail
        /// 
        /// Overridden by human player because poker score needs to count for live multiplayer
        /// </summary>
        public virtual bool AddCard(int card, int set)
        {
            if (CurrentSet == set)
            {
                // SelectedCard 5 means no slot is chosen: the card is passed on but the hand is
                // unchanged, yet the set still advances.
                if (SelectedCard != 5)
                {
                    Cards[SelectedCard] = card;
                }
                
                // Sets rotate 0, 1, 2; a card from any other set is rejected and the caller gets
                // false.
                CurrentSet = (CurrentSet + 1) % 3;
                // Scoring is allowed only after at least one card has been taken since the last
                // score.
                canScore = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Deals new cards and figures out the score
        /// 
        /// This is now also overriden by human player because of live
        /// </summary>
        public virtual void RegisterScore()
        {
            int curscore = ScoreHand();
            // The hand is scored before new cards are dealt; the running total, not the hand
            // score, is reported.
            TotalScore += curscore;

            for (int i = 0; i < 5; i++)
            {
                Cards[i] = CardTriggerComponent.Random.Next(0, 52);
            }

            trackmanager.RegisterPokerScore(ID, TotalScore);

            canScore = false;
        }

        /// <summary>
        /// Actually calculates poker scores
        /// </summary>
        public int ScoreHand()
        {
            //Make copies of the Cards array
            Cards.CopyTo(Temp, 0);
            Cards.CopyTo(Temp2, 0);

            //Sort the cards
            SortCards();
            
            //Search for duplicates in pre-sorted array
            bool found = false;
            int start = 0;
            int index = 0;
            // Finds the first pair in the sorted ranks; count then measures how long that run is
            // from there.
            for (int i = 0; i < 4; i++)
            {
                if (Temp2[i] == Temp2[i + 1])
                {
                    index = i;
                    found = true;
                    start = Temp2[i];
                    break;
                }
            }

            bool found2 = false;

            int count = 0;
            if (found)
            {         
                for (int i = index; i < 5; i++)
                {
                    if (Temp2[i] != start)
                    {
                        break;
                    }
                    count++;
                }

                if (count == 5)
                {
                    return 30; //Five-of-a-kind
                }
                else if (count == 4) //4
                {
                    return 23; //Four of a kind
                }
                else if (count == 3)
                {
                    // Three of a kind found first plus a pair after it, e.g. ranks 3,3,3,7,7.
                    if((index == 0) && (Temp2[3] == Temp2[4]))
                    { 
                        return 18; //Full House
                    }
                    else if((index == 2) && (Temp2[0] == Temp2[1]))
                    {
                        return 18; //Full house
                    }
                    //Other 3-of-a-kind will be discovered when checking for pairs
                }
                else
                {
                    // Runs only for a first pair (count 2) to look for a second pair with a
                    // different rank.
                    for (int i = 0; i < 4; i++)
                    {
                        if (Temp2[i] == Temp2[i + 1] && Temp2[i] != start)
                        {
                            found2 = true;
                            break;
                        }
                    }
                }
                 
                //A 3-of-a-kind
                //must come before a 2-of-a-kind after sorted
                //besides royal flush
                
                if (found2)
                {                   
                    // A pair first followed by three of a kind, e.g. 2,3,3,4,4 is not this;
                    // 3,3,5,5,5 is (index 0, Temp2[2]==Temp2[4]).
                    if ((index == 0) && (Temp2[2] == Temp2[4]))//23344
                    {
                        return 18; //Full House
                    }
                    else if ((index == 3) && (Temp2[0] == Temp2[2]))//00122
                    {
                        return 18; //Full house
                    }
                }

            }

            // Suits are sorted, so all five share a suit exactly when the first and last match.
            bool suits = Temp[0] == Temp[Temp.Length - 1];
            bool straight = true;

            // Ace is rank 12 after SortCards, so only ace-high straights count; A-2-3-4-5 is not a
            // straight here.
            for(int i = 0; i < 4; i++)
            {
                if(Temp2[i] != Temp2[i+1] - 1)
                {
                    straight = false;
                    break;
                }
            }

            if (straight && suits)
            {
                return 28; // Straight flush
            }
            else if (suits)
            {
                return 15; // Flush
            }
            else if (straight)
            {
                return 13; // Straight
            }

            // Three of a kind ranks above two pair because count 3 is checked first.
            if (found)
            {
                if(count == 3)
                {
                    return 9; // Three of a kind
                }
                else if (found2)
                {
                    return 5; // Two pair
                }
                else
                {
                    return 3; //One Pair
                }
            }
            

            return 0;
        }

        /// <summary>
        /// Sorts the cards by value for ScoreHand
        /// </summary>
        private void SortCards()
        {
            for (int i = 0; i < 5; i++)
            {
                // Shifts ranks down one so an ace sorts highest: 0 (ace) becomes 12, 1 becomes 0,
                // 12 becomes 11.
                Temp2[i] = (Temp2[i] + 12) % 13; //And this fixes it so that the Ace is 12, and the others are one number lower
                Temp[i] = Temp[i] / 13;
            }

            //Sort the suits array
            int j;
            for (int i = 0; i < 4; i++)//BUBBLE SORTS OMFG ELEHY BUBBLE SORT
            {
                for (int x = 0; x < 4 - i; x++)
                {
                    if (Temp[x] > Temp[x + 1])
                    {
                        j = Temp[x];
                        Temp[x] = Temp[x + 1];
                        Temp[x + 1] = j;
                    }
                }
            }

            //Sort the values array
            for (int i = 0; i < 4; i++)
            {
                for (int x = 0; x < 4 - i; x++)
                {
                    if (Temp2[x] > Temp2[x+1])
                    {
                        j = Temp2[x];
                        Temp2[x] = Temp2[x + 1];
                        Temp2[x + 1] = j;
                    }
                }
            }
        }
    }
}
