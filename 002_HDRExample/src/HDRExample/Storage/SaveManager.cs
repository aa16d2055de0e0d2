using System;
using System.IO;
using GTAttack.Core;
using GTAttack.Storage;
using HDRExample.Screens;
using HDRExample.Vehicle;
using SynapseGaming.LightingSystem.Core;

namespace HDRExample.Storage
{
    /// <summary>
    /// Keeps the career progress of the RaceManager (FarthestCup, ContinueCup, ContinueTrack,
    /// SavedPoints) in a file on the shared save device, so that a career survives a restart.
    /// </summary>
    public class SaveManager : IManagerService
    {
        private const string ContainerName = "SaveGame";
        private const string FileName = "Career.sav";

        private readonly IManagerServiceProvider _sceneInterface;

        public SaveManager(IManagerServiceProvider sceneinterface)
        {
            _sceneInterface = sceneinterface;
        }

        public Type ManagerType
        {
            get { return typeof(SaveManager); }
        }

        public int ManagerProcessOrder { get; set; }

        /// <summary>
        /// Reads the saved progress into the RaceManager; without a save file the RaceManager
        /// keeps its defaults.
        /// </summary>
        public void LoadGame()
        {
            SaveDevice device = Application.Storage.SharedDevice;
            if (!device.FileExists(ContainerName, FileName))
            {
                return;
            }

            RaceManager raceManager = _sceneInterface.GetManager<RaceManager>(true);
            device.Load(ContainerName, FileName, stream =>
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    raceManager.FarthestCup = (Cups)reader.ReadInt32();
                    raceManager.ContinueCup = (Cups)reader.ReadInt32();
                    raceManager.ContinueTrack = reader.ReadInt32();
                    for (int i = 0; i < raceManager.SavedPoints.Length; i++)
                    {
                        raceManager.SavedPoints[i] = reader.ReadInt32();
                    }
                }
            });
        }

        /// <summary>
        /// Writes the RaceManager's progress over the save file.
        /// </summary>
        public void SaveGame()
        {
            RaceManager raceManager = _sceneInterface.GetManager<RaceManager>(true);
            Application.Storage.SharedDevice.Save(ContainerName, FileName, stream =>
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write((int)raceManager.FarthestCup);
                    writer.Write((int)raceManager.ContinueCup);
                    writer.Write(raceManager.ContinueTrack);
                    for (int i = 0; i < raceManager.SavedPoints.Length; i++)
                    {
                        writer.Write(raceManager.SavedPoints[i]);
                    }
                }
            });
        }
    }
}
