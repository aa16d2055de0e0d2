using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// Base of the debug shapes. A subclass adds its vertices and triangle indices, then calls
    /// InitializePrimitive, which copies them into a vertex and an index buffer; Draw renders the
    /// triangles with a lit BasicEffect.
    /// </summary>
    public abstract class GeometricPrimitive
    {
        private readonly List<VertexPositionNormalTexture> vertices = new List<VertexPositionNormalTexture>();
        private readonly List<ushort> indices = new List<ushort>();

        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private BasicEffect basicEffect;

        /// <summary>
        /// Index the next added vertex gets.
        /// </summary>
        protected int CurrentVertex
        {
            get { return vertices.Count; }
        }

        protected void AddVertex(Vector3 position, Vector3 normal)
        {
            vertices.Add(new VertexPositionNormalTexture(position, normal, Vector2.Zero));
        }

        /// <summary>
        /// Adds one corner of a triangle; every three indices make a triangle.
        /// </summary>
        protected void AddIndex(int index)
        {
            indices.Add((ushort)index);
        }

        /// <summary>
        /// Creates the buffers from the vertices and indices added so far, and the effect.
        /// </summary>
        protected void InitializePrimitive(GraphicsDevice graphicsDevice)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture), vertices.Count, BufferUsage.None);
            vertexBuffer.SetData(vertices.ToArray());

            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Count, BufferUsage.None);
            indexBuffer.SetData(indices.ToArray());

            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.EnableDefaultLighting();
        }

        /// <summary>
        /// Draws the primitive in one colour (its alpha sets the effect's alpha) with the
        /// device's current blend, depth and raster states.
        /// </summary>
        public void Draw(Matrix world, Matrix view, Matrix projection, Color color)
        {
            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            basicEffect.DiffuseColor = color.ToVector3();
            basicEffect.Alpha = color.A / 255.0f;

            GraphicsDevice device = basicEffect.GraphicsDevice;
            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indices.Count / 3);
            }
        }
    }
}
