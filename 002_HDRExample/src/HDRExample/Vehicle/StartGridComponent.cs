/*
 * Scene-entity component that stores which starting race line the entity belongs to. The
 * [SerializeMember] attribute saves the value with the scene, and the editor shows it with
 * number-pad options. The value starts at 0, and both the add and update hooks only defer to the
 * base class.
 */
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Components;

using GTAttack.Logic;

namespace HDRExample.Vehicle
{
    public class StartGridComponent : BaseComponentAutoSerialization<ISceneEntity>
    {   
        [EditorNumberPadOptions(0,0,2,1)]
      [SerializeMember]
      public int StartingRaceLine { get; set; }
     
      public StartGridComponent()
      {
            
          // Serialized scene data can overwrite this default of 0 after construction.
          this.StartingRaceLine = 0;
         
      }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
       
        }



        public override void OnUpdate(GameTime gametime)
        {
           
          
           
            // The base update must still run, because no behavior of its own is added here.
            base.OnUpdate(gametime);

      }

    }
}
