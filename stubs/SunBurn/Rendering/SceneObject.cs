// Stand-in for SunBurn's SceneObject (SynapseGaming.LightingSystem.Rendering): a scene entity with
// meshes. It keeps one RenderableMesh per model mesh part (or per effect given) and the object bounds;
// vertex data is not kept and nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class SceneObject : SceneEntity
    {
        private List<RenderableMesh> _renderableMeshes = new List<RenderableMesh>();

        public SceneObject()
        {
        }

        /// <summary>
        /// The mesh data is ignored in this stub, so no RenderableMesh is added and
        /// ObjectBoundingBox keeps its default, while SunBurn builds the object's meshes from it.
        /// </summary>
        public SceneObject(MeshData meshdata)
        {
        }

        public SceneObject(Model model)
        {
            AddModel(model, null);
        }

        public SceneObject(ModelMesh mesh)
        {
            AddMesh(mesh, null);
        }

        /// <summary>
        /// The mesh data is ignored here as well, and only the name is kept.
        /// </summary>
        public SceneObject(MeshData meshdata, string name)
            : base(name, false)
        {
        }

        public SceneObject(Model model, string name)
            : base(name, false)
        {
            AddModel(model, null);
        }

        public SceneObject(ModelMesh modelmesh, string name)
            : base(name, false)
        {
            AddMesh(modelmesh, null);
        }

        public SceneObject(string name, bool infinitebounds)
            : base(name, infinitebounds)
        {
        }

        public SceneObject(Model model, Effect overrideeffect, string name)
            : base(name, false)
        {
            AddModel(model, overrideeffect);
        }

        public SceneObject(ModelMesh modelmesh, Effect overrideeffect, string name)
            : base(name, false)
        {
            AddMesh(modelmesh, overrideeffect);
        }

        /// <summary>
        /// This stub keeps only the effect and the box, and ignores the buffers, sphere,
        /// object-space matrix and primitive settings, while SunBurn renders that geometry.
        /// </summary>
        public SceneObject(Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, VertexBuffer vertexbuffer, PrimitiveType primitivetype, int primitivecount, int vertexstart, int vertexstreamoffset)
        {
            AddEffect(effect, meshboundingbox);
        }

        public SceneObject(string name, bool infinitebounds, Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, VertexBuffer vertexbuffer, PrimitiveType primitivetype, int primitivecount, int vertexstart, int vertexstreamoffset)
            : base(name, infinitebounds)
        {
            AddEffect(effect, meshboundingbox);
        }

        public SceneObject(Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, IndexBuffer indexbuffer, VertexBuffer vertexbuffer, int indexstart, PrimitiveType primitivetype, int primitivecount, int vertexbase, int vertexcount, int vertexstreamoffset)
        {
            AddEffect(effect, meshboundingbox);
        }

        public SceneObject(string name, bool infinitebounds, Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, IndexBuffer indexbuffer, VertexBuffer vertexbuffer, int indexstart, PrimitiveType primitivetype, int primitivecount, int vertexbase, int vertexcount, int vertexstreamoffset)
            : base(name, infinitebounds)
        {
            AddEffect(effect, meshboundingbox);
        }

        public ObjectVisibility Visibility { get; set; } = ObjectVisibility.Rendered;

        public IList<RenderableMesh> RenderableMeshes
        {
            get { return _renderableMeshes; }
        }

        internal override void CopyOwnState()
        {
            List<RenderableMesh> meshes = new List<RenderableMesh>();
            foreach (RenderableMesh mesh in _renderableMeshes)
                meshes.Add(new RenderableMesh(mesh.Effect));
            _renderableMeshes = meshes;
        }

        private void AddModel(Model model, Effect overrideeffect)
        {
            foreach (ModelMesh mesh in model.Meshes)
                AddMesh(mesh, overrideeffect);
            if (model.Meshes.Count > 0)
                ObjectBoundingBox = model.Meshes.Select(mesh => BoundingBox.CreateFromSphere(mesh.BoundingSphere)).Aggregate(BoundingBox.CreateMerged);
        }

        private void AddMesh(ModelMesh mesh, Effect overrideeffect)
        {
            foreach (ModelMeshPart part in mesh.MeshParts)
                _renderableMeshes.Add(new RenderableMesh(overrideeffect ?? part.Effect));
            ObjectBoundingBox = BoundingBox.CreateFromSphere(mesh.BoundingSphere);
        }

        private void AddEffect(Effect effect, BoundingBox meshboundingbox)
        {
            _renderableMeshes.Add(new RenderableMesh(effect));
            ObjectBoundingBox = meshboundingbox;
        }
    }
}
