/*
 * Static helpers shared across the game: text preparation for on-screen display, rectangle and
 * direction math, Euler angles from quaternions, single-part mesh drawing with a chosen effect,
 * and opening the purchase flow. The text helpers read global state: formatString substitutes key
 * names from globals.myMap and the first player's name, and getString looks up globals.strings.
 * Mesh drawing goes straight to globals.graphics.GraphicsDevice. The class holds no state of its
 * own, and every member is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace SpaceGame
{
    public class Functions
    {

        /// <summary>
        /// Turns each backslash followed by n into a real newline. For the four characters a, \, n,
        /// b, the backslash is appended first and then removed when the n arrives, giving a,
        /// newline, b. Empty input returns "".
        /// </summary>
        public static string stringFormation(string data)
        {
            string result = "";

            for(int i = 0; i < data.Length; ++i)
            {
                if(i >= 1 && data[i] == 'n' && data[i-1] == '\\')
                {
                    result = result.Substring(0, result.Length-1);
                    result += '\n';
                }
                else
                {
                    result += data[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Word-wraps pInput into lines narrower than pWidth pixels after scaling by
        /// globals.resizeFactor, splitting only on single spaces. Each added word keeps a trailing
        /// space.
        /// </summary>
        public static List<string> formatString(SpriteFont pFont, string pInput, int pWidth)
        {
            List<string> result = new List<string>();

            // Null input or a non-positive width yields an empty list rather than an exception.
            if (pInput == null || pWidth <= 0)
                return result;

            string[] paragraphs;
            string tmp;
            int i;

            tmp = "";
            i = 0;
            paragraphs = pInput.Split(' ');

            while (i < paragraphs.Length)
            {
                tmp = "";

                // The tmp == "" test lets the first word of each line in regardless of width, so
                // an over-wide word gets a line to itself and the outer loop always advances.
                while (i < paragraphs.Length && (tmp == "" || pFont.MeasureString(tmp + paragraphs[i]).X * globals.resizeFactor < pWidth))
                {
                    // Placeholders are replaced with the names of the current key bindings, or
                    // with the first player's name, before the word joins the line.
                    if (paragraphs[i].Contains("#KeyLeft#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyLeft#", globals.myMap.Left.ToString());

                    if (paragraphs[i].Contains("#KeyRight#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyRight#", globals.myMap.Right.ToString());

                    if (paragraphs[i].Contains("#KeyStrafeLeft#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyStrafeLeft#", globals.myMap.StrafeLeft.ToString());

                    if (paragraphs[i].Contains("#KeyStrafeRight#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyStrafeRight#", globals.myMap.StrafeRight.ToString());

                    if (paragraphs[i].Contains("#KeyAfterburner#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyAfterburner#", globals.myMap.Afterburner.ToString());

                    if (paragraphs[i].Contains("#KeyIncreaseSpeed#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyIncreaseSpeed#", globals.myMap.IncreaseSpeed.ToString());

                    if (paragraphs[i].Contains("#KeyDecreaseSpeed#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyDecreaseSpeed#", globals.myMap.DecreaseSpeed.ToString());

                    if (paragraphs[i].Contains("#KeyPrimary#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyPrimary#", globals.myMap.PrimWeapon.ToString());

                    if (paragraphs[i].Contains("#KeySecondary#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeySecondary#", globals.myMap.SecondaryWeapon.ToString());

                    if (paragraphs[i].Contains("#KeyNextEnemy#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyNextEnemy#", globals.myMap.SelectTarget.ToString());

                    if (paragraphs[i].Contains("#KeyNextRocket#"))
                        paragraphs[i] = paragraphs[i].Replace("#KeyNextRocket#", globals.myMap.switchSecondary.ToString());

                    if (paragraphs[i].Contains("#Player#"))
                        paragraphs[i] = paragraphs[i].Replace("#Player#", globals.players[0].name);

                    tmp += paragraphs[i] + " ";

                    // A word that still holds '#' forces a line break, and every '#' is removed
                    // from that line. "##" also adds an empty line after it. For example, "Done##
                    // Next" gives "Done ", "", then "Next ".
                    if (paragraphs[i].Contains("##"))
                    {
                        tmp = tmp.Replace("#", "");
                        result.Add(tmp);
                        tmp = "";
                        result.Add(tmp);
                    }
                    else if (paragraphs[i].Contains("#"))
                    {
                        tmp = tmp.Replace("#", "");
                        result.Add(tmp);
                        tmp = "";
                    }

                    i++;
                }

                // Adds the finished line. When the last word forced a break, this adds an empty
                // string.
                result.Add(tmp);
            }

            return result;
        }

        /// <summary>
        /// Cuts pInput into fixed pWidth-character chunks without regard to words. With 10
        /// characters and width 4 it gives characters 0-3, 4-7 and 8-9. A length that divides
        /// evenly ends with an empty string: 8 characters at width 4 give two chunks and "".
        /// </summary>
        public static List<string> formatString2(string pInput, int pWidth)
        {
            List<string> result = new List<string>();

            for (int i = 0; i < pInput.Length / pWidth; i++)
            {
                result.Add(pInput.Substring(i * pWidth, pWidth));
            }

            result.Add(pInput.Substring(pInput.Length / pWidth * pWidth));
            return result;
        }

        /// <summary>
        /// An empty name short-circuits to "". A missing key returns a visible "not found" message
        /// instead of throwing.
        /// </summary>
        public static string getString(string pName)
        {
            if (pName == "")
                return "";

            try
            {
                return globals.strings[pName];
            }
            catch (KeyNotFoundException)
            {
                return "String " + pName + " not found!";
            }
        }

        /// <summary>
        /// Shrinks pSource about its centre by pProgress, where 1 keeps the rectangle and 0
        /// collapses it to its centre. For (0,0,100,50) at 0.5, left is 50-25 = 25 and top is
        /// 25-12.5, which Math.Round rounds half-to-even to 12, giving (25,12,50,25).
        /// </summary>
        public static Rectangle getAnimatedRectangle(Rectangle pSource, float pProgress)
        {
            return new Rectangle((int)Math.Round(pSource.Left + (pSource.Width * 0.5f) - ((pSource.Width * 0.5f) * pProgress)),
                                    (int)Math.Round(pSource.Top + (pSource.Height * 0.5f) - ((pSource.Height * 0.5f) * pProgress)),
                                    (int)Math.Round(pSource.Width * pProgress),
                                    (int)Math.Round(pSource.Height * pProgress));
        }

        /// <summary>
        /// Converts a rotation about the Y axis into a unit direction in the XZ plane. A rotation
        /// of 0 gives (0,0,-1), and π/2 gives (-1,0,0).
        /// </summary>
        public static Vector3 getDirectionVector(float pRotation)
        {
            return new Vector3(-(float)Math.Sin(pRotation), 0, -(float)Math.Cos(pRotation));
        }

        /// <summary>
        /// Returns the pitch angle from a quaternion.
        /// </summary>
        /// <param name="quaternion">The quaternion to get the angle from.</param>
        /// <returns>The pitch angle.</returns>
        public static double getPitchFromQuaternion(Quaternion quaternion)
        {
            return Math.Atan2(2 * (quaternion.Y * quaternion.Z + quaternion.W * quaternion.X),
                   quaternion.W * quaternion.W - quaternion.X * quaternion.X - quaternion.Y * quaternion.Y + quaternion.Z * quaternion.Z);
        }
        /// <summary>
        /// Returns the yaw angle from a quaternion.
        /// </summary>
        /// <param name="quaternion">The quaternion to get the angle from.</param>
        /// <returns>The yaw angle.</returns>
        public static double getYawFromQuaternion(Quaternion quaternion)
        {
            // Math.Asin returns only values in [-π/2, π/2]. It returns NaN if a non-unit
            // quaternion pushes the argument outside [-1, 1].
            return Math.Asin(-2 * (quaternion.X * quaternion.Z - quaternion.W * quaternion.Y));
        }
        /// <summary>
        /// Returns the roll angle from a quaternion.
        /// </summary>
        /// <param name="quaternion">The quaternion to get the angle from.</param>
        /// <returns>The roll angle.</returns>
        public static double getRollFromQuaternion(Quaternion quaternion)
        {
            return Math.Atan2(2 * (quaternion.X * quaternion.Y + quaternion.W * quaternion.Z), 
                    quaternion.W * quaternion.W + quaternion.X * quaternion.X - quaternion.Y * quaternion.Y - quaternion.Z * quaternion.Z);
        }


        /// <summary> 
        /// Draws a mesh with a custom effect. 
        /// </summary> 
        public static void DrawMesh(Model sampleMesh, Effect pEffect)
        {
            // Passes the effect's current technique name, so the technique stays as it was.
            DrawMesh(sampleMesh, pEffect, pEffect.CurrentTechnique.Name);
        }

        /// <summary> 
        /// Draws a mesh with a custom effect. 
        /// </summary> 
        public static void DrawMesh(Model sampleMesh, Effect pEffect, string technique)
        {
            if (sampleMesh == null)
                return;

            ModelMesh mesh = sampleMesh.Meshes[0];
            ModelMeshPart meshPart = mesh.MeshParts[0];

            globals.graphics.GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer);
            globals.graphics.GraphicsDevice.Indices = meshPart.IndexBuffer;


            Effect effect = pEffect;

            EffectTechnique newTechnique = string.IsNullOrEmpty(technique) ? effect.Techniques[0] : effect.Techniques[technique];

            effect.CurrentTechnique = newTechnique;

            // Each pass is applied and then draws the same indexed triangle list, so the part is
            // rendered once per pass.
            for (int p = 0; p < newTechnique.Passes.Count; p++)
            {
                newTechnique.Passes[p].Apply();

                globals.graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset, meshPart.StartIndex, meshPart.PrimitiveCount);
            }
        }


        /// <summary>
        /// Opens the marketplace for globals.playerIndex when the first player may buy content.
        /// Otherwise it asks the player, and on accept opens sign-in with one pane for online
        /// profiles only. Any exception from these steps is caught and dropped.
        /// </summary>
        public static void ShowMarketplace()
        {
            try
            {
                if (globals.players[0].Gamer.Privileges.AllowPurchaseContent)
                {
                    Guide.ShowMarketplace(globals.playerIndex);

                    // Save the players to avoid some stupid xbox things.
                    if (!Guide.IsTrialMode && globals.players.Count > 0 && globals.players[0] != null)
                    {
                        globals.players[0].AsyncSaveData();
                    }
                }
                else
                {
                    globals.info_screen.ShowAcceptCancel(globals.strings["buy_need_live"], globals.strings["buy_need_live_txt"], delegate(InfoScreen.Choice c)
                    {
                        if (c == InfoScreen.Choice._ACCEPT)
                        {
                            Guide.ShowSignIn(1, true);
                        }

                        globals.input_mediator.ResetStates();
                        globals.input_mediator.SkipNextFrame();
                    });
                }

            }
            catch (Exception ex)
            {
                GC.KeepAlive(ex);
            }
        }
    }
}
