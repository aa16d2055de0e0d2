/*
 * Card component whose total score is supplied from outside through SetGhostScore and passed on to
 * the track manager, and which registers itself with the gameplay network manager under its NetID.
 */
using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

using HDRExample.LiveSessions.Live;

namespace HDRExample.Vehicle
{
    public class GhostCardComponent : CardComponent
    {
        private int netid;
        public int NetID
        {
            get 
            { 
                return netid;
            }
            // networkmanager is fetched in OnAddedToParentObject, so NetID can only be assigned
            // after that.
            set
            {
                netid = value;
                networkmanager.Submit(netid, this);
            }
        }

        private GamePlayNetworkManager networkmanager;

        public void SetGhostScore(int score)
        {
            TotalScore = score;
            trackmanager.RegisterPokerScore(ID, TotalScore);
        }
        
        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            networkmanager = Application.SunBurn.GetManager<GamePlayNetworkManager>(true);
        }
    }
}
