using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;

namespace GTAttack.Particles
{
    /// <summary>
    /// Base for components that can be hosted by a ParticleTrigger; subclasses get the host through
    /// the ParticleTrigger field.
    /// </summary>
    public abstract class ParticleTriggerComponent : BaseComponent<ISceneEntity>
    {
        #region Properties

        private bool _isHostedByParticleTrigger = false;

        #region ParticleTrigger

        /// <summary>
        /// Reference when the component has been added in a ParticleTrigger (if _IsHostedByParticleTrigger == true)
        /// </summary>
        protected ParticleTrigger ParticleTrigger;

        #endregion

        #region Enabled

        /// <summary>
        /// True if the component is enabled
        /// </summary>
        public bool Enabled { get; set; }

        #endregion

        #endregion
        #region Constructors
        /// <summary>
        /// Creates a new instance of ParticleTriggerComponent
        /// </summary>
        protected ParticleTriggerComponent()
        {
            // Components start enabled.
            Enabled = true;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Initializes the component
        /// </summary>
        public override void OnInitialize()
        {
            base.OnInitialize();

            // Get trigger if attached to a trigger
            _isHostedByParticleTrigger = ParentObject is ParticleTrigger;
            // The host is read once, at initialization. ParticleTrigger stays null for any other
            // parent, so subclasses must check it before use.
            if (_isHostedByParticleTrigger)
            {
                ParticleTrigger = ParentObject as ParticleTrigger;
            }
        }

        /// <summary>
        /// Updates component
        /// </summary>
        /// <param name="gametime"></param>
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
        }

        #endregion
    }
}
