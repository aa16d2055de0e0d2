using SynapseGaming.LightingSystem.Collision;

namespace GTAttack.Rendering
{
    /// <summary>
    /// Defines a <see cref="ICollisionMaterial"/> that uses default values
    /// for friction and elasticity.
    /// </summary>
    public sealed class DefaultCollisionMaterial : ICollisionMaterial
    {
        /// <summary>
        /// Constructs a new default collision material.
        /// </summary>
        public DefaultCollisionMaterial()
        {
            // Both are zero, so objects using this material get neither bounce nor friction unless
            // the values are set afterwards.
            Elasticity = 0f;
            Friction = 0f;
        }

        #region ICollisionMaterial Members

        /// <summary>
        /// Gets the unique identifier of this <see cref="ICollisionMaterial"/>.
        /// </summary>
        public int CollisionId
        {
            // Every instance reports id 0, so all default materials share one collision id.
            get { return 0; }
        }
        
        /// <summary>
        /// Gets and sets the elasticity of this <see cref="ICollisionMaterial"/>.
        /// </summary>
        public float Elasticity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the friction of this <see cref="ICollisionMaterial"/>.
        /// </summary>
        public float Friction
        {
            get;
            set;
        }

        #endregion
    }
}
