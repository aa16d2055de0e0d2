/*
 * Holds one driver's race standing and scoring as public fields that other code writes directly,
 * with getters that read them back. Most getters return their field unchanged. GetLap,
 * GetTotalDistance and GetCurrentLapTime adjust early-race values so callers never get lap 0, a
 * negative distance or a lap time before lap 1.
 */
using System;
using Microsoft.Xna.Framework;
using Indiefreaks.AceOnSteroids;
using BEPUphysics.Entities;

namespace HDRExample.Vehicle
{
    public class GI_RaceTrackManager_Competitor : RaceTrackManager_CompetitorInfo
    {
        public RaceDriverAbstractController Controller;
        public CardComponent CardComponent;
        public int CurrentLap;
        public float CurrentLapDistance;
        public int CurrentPosition;
        public float TotalDistance;
        public float BestLapTime;
        public float CurrentLapTime;
        public int FinalPosition;
        public string DriverName;
        public int GameManagerID;
        public int EliminationPoints;
        public int Points;
        public int FinalPoints;
        public bool Retired;

        public GI_RaceTrackManager_Competitor()
        {
            Controller = null;
            CurrentLap = 0;
            CurrentLapDistance = 0.0f;
            CurrentPosition = 0;
            TotalDistance = 0.0f;
            BestLapTime = 0.0f;
            CurrentLapTime = 0.0f;
            FinalPosition = 0;
            FinalPoints = 0;
            Points = 0;
            DriverName = "";
            Retired = false;
            // Starts at -1, which never equals the id 0 that PlayerWeaponComponent checks to pick
            // the first split-screen HUD.
            GameManagerID = -1;
        }
        public int GetPosition()
        {
            return CurrentPosition;
        }
        public int GetEliminationPoints()
        {
            return EliminationPoints;
        }
        public int GetFinalPosition()
        {
            return FinalPosition;
        }
        public int GetGameManagerID()
        {
            return GameManagerID;
        }

        public int GetLap()
        {
            // A lap of 0 or below reads as 1: for example, 0 gives 1 and 3 gives 3.
            return System.Math.Max(1, CurrentLap);
        }

        public float GetLapDistance()
        {
            return CurrentLapDistance;
        }

        public float GetTotalDistance()
        {
            // A negative total, for example -4.2, is returned as 0.
            return System.Math.Max(TotalDistance, 0.0f);
        }

        public float GetBestLapTime()
        {
            return BestLapTime;
        }

        public float GetCurrentLapTime()
        {
            // Until CurrentLap reaches 1 the stored lap time is ignored and 0 is returned.
            if (CurrentLap < 1) return 0.0f;

            return CurrentLapTime;
        }

        public string GetDriverName()
        {
            return DriverName;
        }
    }
}
