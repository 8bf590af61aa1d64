/*
 * Places the game camera each frame. update picks one placement method by cameraType, builds an
 * eye point (in most modes from the first player's ship) using the offset chosen by switchCamera
 * and the public position and cameraTarget fields, and writes the results into globals.view and
 * globals.proj, enabling globals.skyBox on the way. switchCamera must set the type and offset
 * before update runs, which both constructors do. setShake stores a shake duration and intensity
 * that the methods turn into random jitter on the eye, and update counts the duration down each
 * frame and clears both when it runs out.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    public enum CameraType { FixedThirdPerson, RotatingThirdPerson, FixedTopDown, Test, FirstPerson, TrackTargetFromFixedLocation, RotatingThirdPerson2 };

    public class Camera
    {
        public Vector3 cameraDistance = Vector3.Zero;
        public Vector3 position = Vector3.Zero;
        /// <summary>
        /// Look-at point for the fixed, rotating and track modes. UpdateCameraFirstPerson
        /// overwrites it, so a value set earlier is lost after a first-person frame.
        /// </summary>
        public Vector3 cameraTarget = Vector3.Zero;
        public Vector3 offset;

        private Matrix rotationMatrix;
        private Vector3 transformedReference;
        /// <summary>
        /// Jitter size in world units: each eye axis gets a random shift from 0 up to this value,
        /// always positive. setShake stores whole numbers up to 4.
        /// </summary>
        public float shakeIntensity;
        public int shakeDuration;
        public CameraType cameraType;
        private Vector3 forward = Vector3.Forward;
        public Vector3 Forward { get { return forward; } set { forward = value; } }

        private Vector3 up = Vector3.Up;
        public Vector3 Up { get { return up; } set { up = value; } }

        private Vector3 velocity = Vector3.Zero;
        public Vector3 Velocity { get { return velocity; } set { velocity = value; } }


        public float FOV = 45;
        /// <summary>
        /// Smoothed roll value kept across frames by UpdateCameraTest. It drives the extra yaw, the
        /// eye shift and the view roll, and switchCamera does not reset it.
        /// </summary>
        private float additional_rotation_factor = 0.0f;

        float my_far_plane = 10000000.0f;
        public float FarPlane { get { return my_far_plane; } set { my_far_plane = value; } }
        public void ResetFarPlane() { my_far_plane = 10000000.0f; }

        public Camera()
        {
            this.switchCamera(CameraType.TrackTargetFromFixedLocation);
        }

        public Camera(CameraType pCameraType)
        {
            this.switchCamera(pCameraType);
        }

        public CameraType getCameraType()
        {
            return cameraType;
        }

        /// <summary>
        /// Only raises the pending shake, apart from the caps. The duration keeps the larger of the
        /// current and requested values, then is capped at 700 ms. The intensity is rounded to a
        /// whole number only when the request is larger, then capped at 4. Example from rest:
        /// setShake(500, 2.6) gives 500 ms and 3, and a later setShake(900, 1) gives 700 ms and
        /// keeps 3.
        /// </summary>
        public void setShake(int pDuration, float pIntensity)
        {
            if (pDuration > this.shakeDuration)
            {
                this.shakeDuration = pDuration;
            }
            if (this.shakeDuration > 700)
            {
                this.shakeDuration = 700;
            }
            if (pIntensity > shakeIntensity)
            {
                this.shakeIntensity = (int)Math.Round(pIntensity);
            }
            if (this.shakeIntensity > 4)
            {
                this.shakeIntensity = 4;
            }
        }

        /// <summary>
        /// Only sets the type and the offset. position, cameraTarget and the shake state carry over
        /// into the new mode.
        /// </summary>
        public void switchCamera(CameraType pNewType)
        {
            cameraType = pNewType;
            switch (cameraType)
            {
                case CameraType.FixedThirdPerson:
                    offset = new Vector3(0, 300, 600);
                    break;
                case CameraType.Test:
                    offset = new Vector3(0, 80, 184);
                    break;
                case CameraType.RotatingThirdPerson:
                    offset = new Vector3(0, 80, 150);
                    break;
                case CameraType.RotatingThirdPerson2:
                    offset = new Vector3(0, 105, 250);
                    break;
                case CameraType.FixedTopDown:
                    // The Z of 1 keeps the eye from sitting exactly above the target, where the
                    // view direction would be parallel to Vector3.Up and CreateLookAt would have
                    // no defined orientation.
                    offset = new Vector3(0, 50, 1);
                    break;
                case CameraType.FirstPerson:
                    offset = new Vector3(0, 0, -100);
                    break;
                case CameraType.TrackTargetFromFixedLocation:
                    offset = new Vector3(0, 0, -100);
                    break;
            }
        }

        /// <summary>
        /// Note the pairing in this switch: Test runs UpdateCameraRotatingThirdPerson, and
        /// RotatingThirdPerson runs UpdateCameraTest.
        /// </summary>
        public void update()
        {
            switch (cameraType)
            {
                case CameraType.FixedThirdPerson:
                    this.UpdateCameraFixedThirdPerson();
                    break;
                case CameraType.Test:
                    this.UpdateCameraRotatingThirdPerson();
                    break;
                case CameraType.RotatingThirdPerson2:
                    this.UpdateCameraRotatingThirdPerson2();
                    break;
                case CameraType.FixedTopDown:
                    this.UpdateCameraFixedTopDown();
                    break;
                case CameraType.FirstPerson:
                    this.UpdateCameraFirstPerson();
                    break;
                case CameraType.TrackTargetFromFixedLocation:
                    this.UpdateCameraTrackTargetFromFixedLocation();
                    break;
                case CameraType.RotatingThirdPerson:
                    this.UpdateCameraTest();
                    break;
            }
                // Subtracts this frame's elapsed milliseconds. Once the count drops below zero,
                // both duration and intensity are cleared so the jitter stops.
                this.shakeDuration -= globals.gameTime.ElapsedGameTime.Milliseconds;
                if (this.shakeDuration < 0)
                {
                    this.shakeDuration = 0;
                    this.shakeIntensity = 0;
                }
        }

        /// <summary>
        /// The jittered offset is stretched on Y and Z by 1 + CurVel*0.05 and turned by the ship's
        /// yaw. With the Test offset (0,80,184) and CurVel 10, the local offset is (0,120,276)
        /// before rotation, ignoring jitter. The target is cameraTarget, which this method does not
        /// set.
        /// </summary>
        public void UpdateCameraRotatingThirdPerson()
        {
            globals.skyBox.isEnabled = true;

            rotationMatrix = Matrix.CreateRotationY(globals.players[0].ship.rotation.Y);
            transformedReference = Vector3.Transform(new Vector3(offset.X + (float)(globals.rand.NextDouble() * this.shakeIntensity),
                                         (offset.Y + (float)(globals.rand.NextDouble() * this.shakeIntensity)) * (1+globals.players[0].ship.CurVel*0.05f), 
                                         (offset.Z + (float)(globals.rand.NextDouble() * this.shakeIntensity)) * (1+globals.players[0].ship.CurVel*0.05f)
                                         ), rotationMatrix);
            position = transformedReference + globals.players[0].ship.Position;

            this.Forward = globals.players[0].ship.Velocity;
            this.Velocity = globals.players[0].ship.Velocity;

            globals.view = Matrix.CreateLookAt(position, cameraTarget, Vector3.Up);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }

        public void UpdateCameraTest()
        {
            globals.skyBox.isEnabled = true;

            // The factor eases toward -curRollAmount*25 by a fraction of dt*5 each frame (about
            // 0.083 at 60 frames per second), so the camera follows a roll gradually instead of
            // snapping.
            float rotation_factor = -(globals.players[0].ship.curRollAmount * 25.0f);
            additional_rotation_factor = MathHelper.Lerp(additional_rotation_factor, rotation_factor,
                (float)globals.gameTime.ElapsedGameTime.TotalSeconds * 5.0f);



            // determine the rotation matrix to use for the view
            rotationMatrix = Matrix.CreateRotationY(globals.players[0].ship.rotation.Y + additional_rotation_factor / 125.0f);


            // calculate the cameras position in the local coordinate space
            transformedReference = Vector3.Transform(new Vector3(offset.X + (float)(globals.rand.NextDouble() * this.shakeIntensity),
                                         offset.Y + 90.0f - (globals.players[0].ship.CurVel) * 2.0f + (float)(globals.rand.NextDouble() * this.shakeIntensity), 
                                         offset.Z + 30.0f + (globals.players[0].ship.CurVel) * 2.0f + (float)(globals.rand.NextDouble() * this.shakeIntensity))
                                         + new Vector3(0.0f, 0.0f, 50.0f), rotationMatrix);

            // calculate the world space position of the camera
            Vector3 up_vector = Vector3.Up;
            // The local offset before rotation is (X, Y+90-CurVel*2, Z+30+CurVel*2+50) plus
            // jitter. With offset (0,80,150) and CurVel 10 that is (0,150,250), so speed lowers
            // the eye and pulls it back. The getDirectionVector term at yaw minus 90 degrees,
            // scaled by the smoothed factor, shifts the eye. The look-at target gets the same
            // shift plus 150 units along getDirectionVector(yaw) and 20 up.
            position = transformedReference + globals.players[0].ship.Position + Functions.getDirectionVector(globals.players[0].ship.rotation.Y - MathHelper.ToRadians(90.0f)) * additional_rotation_factor;


            this.Forward = globals.players[0].ship.Velocity;
            this.Velocity = globals.players[0].ship.Velocity;

            globals.view = Matrix.CreateLookAt(position, globals.players[0].ship.Position + Functions.getDirectionVector(globals.players[0].ship.rotation.Y - MathHelper.ToRadians(90.0f)) * additional_rotation_factor + Functions.getDirectionVector(globals.players[0].ship.rotation.Y) * 150 + new Vector3(0, 20, 0), up_vector);

            // apply the role matrix to the camera view
            Matrix roll_rotation = Matrix.CreateFromYawPitchRoll(0, 0, additional_rotation_factor / 75.0f);
            // Multiplying the finished view by a roll about Z tilts the picture by factor/75
            // radians around the view direction.
            globals.view = Matrix.Multiply(globals.view, roll_rotation);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(this.FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }

        /// <summary>
        /// Only Y scales with speed, by 1 - CurVel*0.02, while Z is multiplied by 1. With offset
        /// (0,105,250) and CurVel 10 the local offset is (0,84,250), so the eye drops as speed
        /// rises.
        /// </summary>
        public void UpdateCameraRotatingThirdPerson2()
        {
            globals.skyBox.isEnabled = true;

            rotationMatrix = Matrix.CreateRotationY(globals.players[0].ship.rotation.Y);
            transformedReference = Vector3.Transform(new Vector3(offset.X + (float)(globals.rand.NextDouble() * this.shakeIntensity),
                                         (offset.Y + (float)(globals.rand.NextDouble() * this.shakeIntensity)) * (1-globals.players[0].ship.CurVel*0.02f),
                                         (offset.Z + (float)(globals.rand.NextDouble() * this.shakeIntensity)) * (1+globals.players[0].ship.CurVel*0.00f)
                                         ), rotationMatrix);
            position = transformedReference + globals.players[0].ship.Position;

            this.Forward = globals.players[0].ship.Velocity;
            this.Velocity = globals.players[0].ship.Velocity;

            globals.view = Matrix.CreateLookAt(position, cameraTarget, Vector3.Up);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }

        /// <summary>
        /// No rotation here: the eye sits at cameraTarget plus offset and jitter, raised and pulled
        /// back by 100 per unit of positive CurVel. With offset (0,300,600) and CurVel 2 the eye is
        /// cameraTarget + (0,500,800), and negative speed adds nothing.
        /// </summary>
        public void UpdateCameraFixedThirdPerson()
        {
            globals.skyBox.isEnabled = true;

            position =
                        cameraTarget +
                        new Vector3(offset.X + (float)(globals.rand.NextDouble() * this.shakeIntensity),
                                    offset.Y + (float)(globals.rand.NextDouble() * this.shakeIntensity) +
                                        (globals.players[0].ship.CurVel > 0 ? globals.players[0].ship.CurVel : 0) * 100,
                                    offset.Z + (float)(globals.rand.NextDouble() * this.shakeIntensity) +
                                        (globals.players[0].ship.CurVel > 0 ? globals.players[0].ship.CurVel : 0) * 100);

            globals.view = Matrix.CreateLookAt(position, cameraTarget, Vector3.Up);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }

        /// <summary>
        /// Adds no jitter, so shaking has no effect in this mode. Only Y grows with speed, and
        /// cameraDistance is added: offset (0,50,1) with CurVel 1 gives cameraTarget + (0,150,1) +
        /// cameraDistance.
        /// </summary>
        public void UpdateCameraFixedTopDown()
        {
            globals.skyBox.isEnabled = true;
            position =
                           cameraTarget+
                           new Vector3(offset.X, offset.Y + (globals.players[0].ship.CurVel > 0 ? globals.players[0].ship.CurVel : 0) * 100, offset.Z) +
                           this.cameraDistance;
            globals.view = Matrix.CreateLookAt(position, cameraTarget, Vector3.Up);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }

        /// <summary>
        /// The rotation uses yaw rotation.Y, pitch rotation.X and roll curRollAmount. Roll turns
        /// about the Z axis, so the (0,0,-100) offset from switchCamera is moved only by yaw and
        /// pitch.
        /// </summary>
        public void UpdateCameraFirstPerson()
        {
            globals.skyBox.isEnabled = true;
            rotationMatrix = Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(globals.players[0].ship.rotation.Y, globals.players[0].ship.rotation.X, globals.players[0].ship.curRollAmount));
            transformedReference = Vector3.Transform(offset, rotationMatrix);

            position = -transformedReference + globals.players[0].ship.Position + globals.players[0].ship.Velocity;

            // The eye sits on the far side of the ship from the rotated offset, plus one step of
            // ship velocity, and the target on the near side. This writes the shared cameraTarget
            // field.
            cameraTarget = transformedReference + globals.players[0].ship.Position;
            globals.view = Matrix.CreateLookAt(position, cameraTarget, Vector3.Up);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }

        /// <summary>
        /// Looks from the externally set position toward cameraTarget. Jitter goes only into the
        /// eye passed to CreateLookAt, so the position field does not drift while shaking.
        /// </summary>
        public void UpdateCameraTrackTargetFromFixedLocation()
        {
            globals.skyBox.isEnabled = true;
            globals.camera.Velocity = Vector3.Zero;
            globals.view = Matrix.CreateLookAt(position + new Vector3((float)(globals.rand.NextDouble() * this.shakeIntensity), (float)(globals.rand.NextDouble() * this.shakeIntensity), (float)(globals.rand.NextDouble() * this.shakeIntensity)), cameraTarget, Vector3.Up);
            globals.proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), globals.aspectRatio, 1.0f, my_far_plane);
        }
    }
}
