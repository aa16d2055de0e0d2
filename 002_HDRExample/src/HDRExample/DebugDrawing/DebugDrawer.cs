/*
 * Draws debug geometry on top of the scene as a game component. Draw switches the device to
 * wireframe, no culling and no depth testing, draws the stored primitives in red, green and blue
 * groups, then the LineDrawer's lines, all with the active camera's view and projection, and
 * finally restores the earlier states. AddTrack and RemoveTrack keep a list of track interfaces
 * without duplicates, which BuildPrimitives walks after clearing the primitive list.
 */
using BEPUphysics;
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysicsDrawer.Lines;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Primitives3D;
using System;
using System.Collections.Generic;
using HDRExample.Vehicle;

namespace HDRExample.DebugDrawing
{


    /// <summary>
    /// Mutable pair; here it holds a primitive and the world matrix it is drawn with.
    /// </summary>
    public class Tuple<T1, T2>
    {
        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }

        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }
    }

    public class DebugDrawer : DrawableGameComponent
    {
        /// <summary>
        /// Wireframe, no-cull state built once and reused on every Draw.
        /// </summary>
        RasterizerState state;
        List<TrackInterface> interfaces;
        /// <summary>
        /// Read in groups of three, drawn red, green, blue in that order, so the count should be a
        /// multiple of three.
        /// </summary>
        List<Tuple<GeometricPrimitive, Matrix>> primitives;

        /// <summary>
        /// Drawn after the primitives each frame with the same view and projection.
        /// </summary>
        public LineDrawer LineDrawer;

        public DebugDrawer(Microsoft.Xna.Framework.Game game): base(game)
        {
            state = new RasterizerState();
            state.FillMode = FillMode.WireFrame;
            state.CullMode = CullMode.None;
            interfaces = new List<TrackInterface>();
            primitives = new List<Tuple<GeometricPrimitive,Matrix>>();
            // Built from Application's graphics device, so Application.Instance must already be
            // set up when the drawer is constructed.
            LineDrawer = new LineDrawer(Application.Instance.GraphicsDeviceManager.GraphicsDevice);
            // Registering itself means the game calls Update and Draw without the caller adding
            // it.
            game.Components.Add(this);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            
            // Saving both states here and restoring them at the end keeps wireframe and disabled
            // depth from affecting later drawing.
            RasterizerState oldState = Application.Instance.GraphicsDeviceManager.GraphicsDevice.RasterizerState;
            DepthStencilState oldDepthState = Application.Instance.GraphicsDeviceManager.GraphicsDevice.DepthStencilState;
            DepthStencilState newDepthStencilState = new DepthStencilState();
            newDepthStencilState.DepthBufferEnable = false;
            Application.Instance.GraphicsDeviceManager.GraphicsDevice.DepthStencilState = newDepthStencilState;
            Application.Instance.GraphicsDeviceManager.GraphicsDevice.RasterizerState = state;

            GTAttack.Camera.ICameraManager camMgr = Application.Instance.ActiveGameState.SunBurn.GetManager< GTAttack.Camera.ICameraManager>(true);
            Matrix view = camMgr.ActiveCamera.SceneState.View;
            Matrix proj = camMgr.ActiveCamera.SceneState.Projection;

            for (int i = 0; i < primitives.Count; i+=3)
            {
                // With j = i - 1, the indices j + 1, j + 2 and j + 3 are i, i + 1 and i + 2; for
                // example i = 3 draws entries 3, 4 and 5.
                int j = i - 1;
                primitives[j + 1].Item1.Draw(primitives[j + 1].Item2, view, proj, Color.Red);
                primitives[j + 2].Item1.Draw(primitives[j + 2].Item2, view, proj, Color.Green);
                primitives[j + 3].Item1.Draw(primitives[j + 3].Item2, view, proj, Color.Blue);
            }

            LineDrawer.Draw(view, proj);

            Application.Instance.GraphicsDeviceManager.GraphicsDevice.DepthStencilState = oldDepthState;
            Application.Instance.GraphicsDeviceManager.GraphicsDevice.RasterizerState = oldState;
            // The depth state is created fresh each frame, so it is disposed once the old one is
            // back in place.
            newDepthStencilState.Dispose();
        }

        public void AddTrack(TrackInterface t)
        {
            // The Contains check keeps each track in the list at most once.
            if (!interfaces.Contains(t))
            {
                interfaces.Add(t);
            }
        }

        public void RemoveTrack(TrackInterface t)
        {
            if (interfaces.Contains(t))
            {
                interfaces.Remove(t);
            }
        }

        public void BuildPrimitives()
        {
            primitives.Clear();
            foreach(TrackInterface t in interfaces)
            {

            }

        }
                        
        /// <summary>
        /// Static access point; nothing in this class assigns it.
        /// </summary>
        public static DebugDrawer Instance;
    }
}
