/*
 * Tracks one point for player 0's HUD: a followed ship or a fixed waypoint position. Update copies
 * the ship's position into position and stores in angleBuffer the bearing from player 0's ship to
 * that point, relative to the ship's yaw. Draw shows an on-screen waypoint marker with its
 * distance, or calls DrawDirection, which places an arrow rotated by that bearing at the screen
 * edge. Draw uses the values Update last set, so Update should run first each frame.
 */
using SpaceGame;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    class TargetTracker
    {
        public SpaceShip target;
        
        public Vector3 position;
        Vector3 screenCoord;
        /// <summary>
        /// Selects Draw's waypoint branch even when a target is set; neither constructor sets it.
        /// </summary>
        public bool isWayPoint;

        /// <summary>
        /// Radians; the remainder in Update keeps the sign of the difference, so the value lies
        /// strictly between -2π and 2π.
        /// </summary>
        float angleBuffer;
        Vector3 scale =  new Vector3(10.1f);
        public Vector3 Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        public TargetTracker(SpaceShip pTarget)
        {
            target = pTarget;
        }
        public TargetTracker(Vector3 pPosition)
        {
            position = pPosition;
        }
        public void newTarget(SpaceShip pTarget)
        {
            target = pTarget;
        }
        public void Draw(Color pColor)
        {
            if (isWayPoint)
            {
                screenCoord = globals.graphics.GraphicsDevice.Viewport.Project(position, globals.proj, globals.view, Matrix.Identity);
                // The Z < 1 test keeps points behind the camera, which can still project inside
                // the rectangle, from being drawn as markers.
                if (new Rectangle(0, 0, globals.resX, globals.resY).Contains(new Point((int)Math.Round(screenCoord.X), (int)Math.Round(screenCoord.Y))) && screenCoord.Z < 1)
                {
                    globals.ForegroundBatch.Draw(globals.textures["Waypoint_Marker"], new Rectangle((int)screenCoord.X - globals.textures["Waypoint_Marker"].Width / 2, (int)screenCoord.Y - globals.textures["Waypoint_Marker"].Height / 2, (int)Math.Round((globals.textures["Waypoint_Marker"].Width * globals.resizeFactor)), (int)Math.Round((globals.textures["Waypoint_Marker"].Height * globals.resizeFactor))), Color.White);
                    // Distance is rounded to whole metres, centred horizontally under the marker
                    // and scaled by resizeFactor.
                    globals.ForegroundBatch.DrawString(globals.Titillium34, Math.Round(Vector3.Distance(globals.players[0].ship.Position, position))+"m", new Vector2(screenCoord.X - globals.Titillium34.MeasureString(Math.Round(Vector3.Distance(globals.players[0].ship.Position, position)) + "m").X*0.5f*globals.resizeFactor, screenCoord.Y + globals.textures["Waypoint_Marker"].Height * 0.5f*globals.resizeFactor), Color.LightGray, 0f, Vector2.Zero, globals.resizeFactor, 0, 0);
                }
                else
                {
                    DrawDirection(pColor);
                }
                return;
            }
            if (target != null && target.isActive && target.showTargetRect)
            {
                screenCoord = globals.graphics.GraphicsDevice.Viewport.Project(target.Position, globals.proj, globals.view, Matrix.Identity);
                // For ships, only the off-screen case draws anything here.
                if (!new Rectangle(0, 0, globals.resX, globals.resY).Contains(new Point((int)Math.Round(screenCoord.X), (int)Math.Round(screenCoord.Y))))
                {
                    DrawDirection(pColor);
                }
            }
        }
        public void DrawDirection(Color pColor)
        {
            Vector2 dir = Vector2.Zero;
            
            // Bearing 0 gives (0, -1), pointing straight up the screen; the minus signs make
            // positive angles point left.
            dir.X = -(float)Math.Sin(angleBuffer);
            dir.Y = -(float)Math.Cos(angleBuffer);

            // Scaling by the full resolution usually pushes the point off screen, so the clamps
            // below pin it to the TitleSafe edge: with 1280x720, factor 1 and bearing 0, Y becomes
            // 360 - 720 = -360 and is clamped to TitleSafe.Top.
            dir = new Vector2(globals.resX / 2 + dir.X * (globals.resX) * globals.resizeFactor, globals.resY / 2 + dir.Y * (globals.resY) * globals.resizeFactor);
            //keep the target arrow in TItleSafe zone
            if (dir.X < globals.TitleSafe.Left)
                dir.X = globals.TitleSafe.Left;
            if (dir.X > globals.TitleSafe.Right)
                dir.X = globals.TitleSafe.Right;
            if (dir.Y < globals.TitleSafe.Top)
                dir.Y = globals.TitleSafe.Top;
            if (dir.Y > globals.TitleSafe.Bottom)
                dir.Y = globals.TitleSafe.Bottom;

            // The rotation is negated to match the flipped direction vector, and the origin is the
            // centre of the scaled arrow.
            globals.ForegroundBatch.Draw(globals.textures["TargetArrow"], new Rectangle((int)Math.Round(dir.X), (int)Math.Round(dir.Y), (int)Math.Round(globals.textures["TargetArrow"].Width * globals.resizeFactor), (int)Math.Round(globals.textures["TargetArrow"].Height * globals.resizeFactor)), null, pColor, -angleBuffer, new Vector2((globals.textures["TargetArrow"].Width * globals.resizeFactor) * 0.5f, (globals.textures["TargetArrow"].Height * globals.resizeFactor) * 0.5f), 0, 0);
        }
        public void Update()
        {
            // Waypoints without a target keep the position given to the constructor.
            if (target != null)
                position = target.Position;
            // Subtracting the ship's yaw makes the bearing relative to where the player's ship
            // faces.
            angleBuffer = GameObject.getAngle(globals.players[0].ship.Position, position) - globals.players[0].ship.rotation.Y;
            angleBuffer %= MathHelper.ToRadians(360);
        }
    }
}
