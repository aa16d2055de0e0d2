/*
 * Gives cached access to the game's track and menu scenes. Each accessor loads its scene from
 * HDRGame.ContentRepository on the first call, keeps it in a static field, and returns that same
 * instance on every later call. Callers therefore share one Scene object per asset for the life of
 * the process.
 */
using SynapseGaming.LightingSystem.Rendering;

namespace HDRExample.Vehicle
{
   public static class SceneFactory
    {
        /// <summary>
        /// Each field stays null until its accessor first runs; it is never reset here.
        /// </summary>
        private static Scene carselect;
        private static Scene cupselect;
        private static Scene track1;
        private static Scene track2;
        private static Scene track3;
        private static Scene track4;
        private static Scene track5;
        private static Scene track6;
        private static Scene track7;
        private static Scene track8;


     
      public static Scene Track1Instance()
      {
          // If Load throws, track1 stays null, so the next call tries the load again.
          if (track1 == null)
          {
              track1 = HDRGame.ContentRepository.Load<Scene>("Scenes/Track1");
          }

          return track1;
      }

      public static Scene Track2Instance()
      {
          if (track2 == null)
          {
              track2 = HDRGame.ContentRepository.Load<Scene>("Scenes/Track2");
          }

          return track2;
      }

      public static Scene Track3Instance()
      {
          if (track3 == null)
          {
              track3 = HDRGame.ContentRepository.Load<Scene>("Scenes/Track3");
          }

          return track3;
      }

      public static Scene Track4Instance()
      {
          if (track4 == null)
          {
              track4 = HDRGame.ContentRepository.Load<Scene>("Scenes/Track4");
          }

          return track4;
      }



      public static Scene CarSelectInstance()
      {

          if (carselect == null)
          {
              carselect = HDRGame.ContentRepository.Load<Scene>("Scenes/CarSelect");
          }
          return carselect;
      }

      public static Scene CupSelectInstance()
      {

          if (cupselect == null)
          {
              // The asset path is "Scenes/CupSelectScreen", unlike the field name, which lacks the
              // "Screen" suffix.
              cupselect = HDRGame.ContentRepository.Load<Scene>("Scenes/CupSelectScreen");
          }
          return cupselect;
      }



        
    }
}
