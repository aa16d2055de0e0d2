/*
 * Decides each frame whether an AI car fires the weapon it holds. OnUpdate acts only after the
 * base update has run, the weapon is Ready and the driver controller reports its gear Engaged; the
 * weapon type then picks the rule. Outside code calls RegisterFrontThreat and
 * UnRegisterFrontThreat to keep the car ahead that the aimed weapons wait for.
 */
using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;

using GTAttack.Core;

namespace HDRExample.Vehicle
{
    public class AIWeaponComponent : WeaponComponent
    {
        /// <summary>
        /// Only the most recently registered car is kept, because a new registration replaces the
        /// old one.
        /// </summary>
        SceneObject frontthreat;
        GI_RaceDriverAIController aicontroller;
        public AIWeaponComponent()
        {
        
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // The driver controller is fetched from the parent object on first use and kept in the
            // inherited field.
            if (controller == null)
                controller = this.ParentObject.Components.GetComponent<GI_RaceDriverAIController>();

            if ((this.CurrentWeaponState == WeaponState.Ready) && (this.controller.GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged))
            {
                // Cannon, ResetLap, InvertControls and InvertView fire only while a car ahead is
                // registered, PaceCar fires unless this driver is in first place, and any other
                // weapon fires at once.
                switch (this.CurrentWeapon)
                {
                    case Weapons.Cannon:
                    case Weapons.ResetLap:
                    case Weapons.InvertControls:
                    case Weapons.InvertView:

                        if (frontthreat != null)
                        {
                            this.ActivateWeapon();
                        }
                        break;

                    case Weapons.PaceCar:

                        if (aicontroller == null)
                            aicontroller = this.ParentObject.Components.GetComponent<GI_RaceDriverAIController>();

                        if (aicontroller == trackmanager.getFirstPlace())
                        {
                            break;
                        }
                        this.ActivateWeapon();
                        break;

                    default:

                        this.ActivateWeapon();
                        break;
                }
            }
        }
        public void RegisterFrontThreat(RaceDriverAbstractController other)
        {
            frontthreat = (SceneObject)other.ParentObject;
        }

        public void UnRegisterFrontThreat(RaceDriverAbstractController other)
        {
            // Clears the threat only when it is this driver's car, so another driver's stays.
            if (other != null && frontthreat == other.ParentObject)
                frontthreat = null;
        }
    }
}
