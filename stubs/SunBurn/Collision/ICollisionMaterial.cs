// Stand-in for SunBurn's ICollisionMaterial (SynapseGaming.LightingSystem.Collision): the surface
// settings a collision material exposes.

namespace SynapseGaming.LightingSystem.Collision
{
    /// <summary>
    /// Friction and elasticity of a surface, with an id shared by equal materials.
    /// </summary>
    public interface ICollisionMaterial
    {
        int CollisionId { get; }

        float Elasticity { get; set; }

        float Friction { get; set; }
    }
}
