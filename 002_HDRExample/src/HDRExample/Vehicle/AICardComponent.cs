/*
 * Drives an AI racer's side of the poker race. Whenever the hand or the card set changes, it reads
 * the card numbers of the first four triggers in the current set and tries each one in each of the
 * five hand slots with ScoreHand. If a swap raises the score, it remembers that trigger and slot
 * and steers the driver controller toward the trigger's position. OnUpdate confirms or redirects
 * the steering once the car is close, and AddCard banks the hand after a randomly chosen run of
 * pickups. The controller is looked up on submission, so AddCard and OnUpdate need it to be set by
 * then.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Components;

namespace HDRExample.Vehicle
{
    public class AICardComponent : CardComponent
    {
        private GI_RaceDriverAIController controller;
        /// <summary>
        /// Card numbers of triggers 0-3 in CurrentSet, in trigger order, so nexttargetcard indexes
        /// both this array and the trigger list.
        /// </summary>
        private int[] nextcards;
        private bool shouldoverride;
        private Vector3 target;
        private int nexttargetcard;
        private int counter;
        private int waits = 3;
        /// <summary>
        /// Hand slot the best swap would replace, kept so OnUpdate can restore SelectedCard after
        /// it has been set to 5.
        /// </summary>
        private int backupselected;

        public AICardComponent()
            : base()
        {
            waits = CardTriggerComponent.Random.Next(1, 3);
            nextcards = new int[4];
        }

        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            controller = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(true);

            GetNextCards();
            ScorePossibleHands();

            if(shouldoverride)
            {
                target = CardTriggerComponent.CardTriggers[CurrentSet][nexttargetcard].ParentObject.World.Translation;
            }
        }

        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            controller = null;
            firstupdate = true;
        }

        /// <summary>
        /// Tries all 20 swaps (4 candidate cards × 5 slots) in place and puts each slot back, so
        /// Cards is unchanged afterwards. Only a strictly higher score wins, so ties keep the
        /// earlier swap. For example, if the hand already scores 3 for a pair and some swap gives
        /// two pair (5), that trigger and slot are recorded.
        /// </summary>
        private void ScorePossibleHands()
        {
            int curscore = ScoreHand();
            int tempscore;

            shouldoverride = false;

            for(int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    int oldcard = this.Cards[j];
                    this.Cards[j] = this.nextcards[i];
                    tempscore = ScoreHand();

                    if (tempscore > curscore)
                    {
                        curscore = tempscore;
                        nexttargetcard = i;
                        shouldoverride = true;

                        SelectedCard = backupselected = j;
                    }

                    Cards[j] = oldcard;
                }
            }
        }

        public override bool AddCard(int card, int @set)
        {
            if (base.AddCard(card, set))
            {
                // base.AddCard has already advanced CurrentSet, so the candidates read here come
                // from the next set of triggers.
                GetNextCards();
                ScorePossibleHands();

                if (shouldoverride)
                {
                    target = CardTriggerComponent.CardTriggers[CurrentSet][nexttargetcard].ParentObject.World.Translation;
                }

                controller.SetTargetOverride(target, false);
                counter++;

                if (counter == waits) //After a few cards (1-2), score the hand
                {
                    counter = 0;
                    waits = CardTriggerComponent.Random.Next(1, 3);
                    RegisterScore();

                    // RegisterScore has just dealt a fresh random hand, so the swaps are scored
                    // again against it.
                    ScorePossibleHands();

                    if (shouldoverride)
                    {
                        target = CardTriggerComponent.CardTriggers[CurrentSet][nexttargetcard].ParentObject.World.Translation;
                    }
                }

                return true;
            }
            return false;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            if (firstupdate)
            {
                firstupdate = false;
                ID = controller.TrackManagerID;
            }

            if (shouldoverride)
            {
                // 3600 is 60 squared, so this fires within 60 units of the target without taking a
                // square root.
                if ((target - ParentObject.World.Translation).LengthSquared() < 3600.0f)
                {
                    List<CardTriggerComponent> triggers = CardTriggerComponent.CardTriggers[CurrentSet];

                    // If the chosen trigger has been disabled, steer at the first enabled trigger
                    // in the set instead. SelectedCard is set to 5, the no-replace slot, so that
                    // pickup leaves the hand alone.
                    if (triggers[nexttargetcard].disable)
                    {
                        for (int i = 0; i < triggers.Count; i++)
                        {
                            if (!triggers[i].disable)
                            {
                                controller.SetTargetOverride(triggers[i].ParentObject.World.Translation, false);
                                break;
                            }
                        }
                        SelectedCard = 5;
                    }
                    else
                    {
                        controller.SetTargetOverride(target, true);
                        // Restores the slot ScorePossibleHands picked, in case an earlier pass had
                        // set it to 5.
                        SelectedCard = backupselected;
                    }
                }
            }
        }

        /// <summary>
        /// Only trigger indices 0-3 are read, so the current set needs at least four triggers.
        /// </summary>
        private void GetNextCards()
        {
            for (int i = 0; i < 4; i++)
            {
                nextcards[i] = CardTriggerComponent.CardTriggers[CurrentSet][i].cardnumber;
            }
        }
    }
}
