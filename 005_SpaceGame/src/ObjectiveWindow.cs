/*
 * Draws the HUD for the scenario's current objective and points a TargetTracker toward it. Draw
 * walks globals.scenario.objectives in order and stops at the first unresolved or succeeding
 * objective. It draws that objective's images, then either a centred box with its name and wrapped
 * description when showList is set, or a short HUD label, and aims the tracker at the objective's
 * target or waypoint. update only advances the tracker, working with the position the previous
 * Draw assigned, and zeroes that position when the scenario has no objectives. A zero tracker
 * position means nothing is tracked, and Draw then skips the tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpaceGame
{

    class ObjectiveWindow
    {
        private Texture2D texture;
        private Rectangle position;
        /// <summary>
        /// The tracker's position is set only by Draw and update. Vector3.Zero means no objective
        /// is being tracked.
        /// </summary>
        public TargetTracker objectiveTracker;
        public bool showList;
        /// <summary>
        /// Colour of the last objective Draw examined. It tints the tracker as well as the text.
        /// </summary>
        private Color curColor = Color.White;

        /// <summary>
        /// Loop index kept as a field. Draw resets it to 0 on each call.
        /// </summary>
        private int i;

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Rectangle Position
        {
            get { return position; }
            set { position = value; }
        }
        
        public ObjectiveWindow(Rectangle pPosition)
        {
            this.Position = pPosition;
            objectiveTracker = new TargetTracker(Vector3.Zero);
        }

        public void Draw()
        {
            i = 0;

            while ( i < globals.scenario.objectives.Count)
            {
                // Picks the colour by state: red for failure, green for success or closed, gold
                // for other primary objectives, white otherwise. State is checked before primacy,
                // so a failed primary objective is red.
                if (globals.scenario.objectives[i].state == Objective.ObjectiveState._FAILURE)
                {
                    curColor = Color.Red;
                }
                else if (globals.scenario.objectives[i].state == Objective.ObjectiveState._SUCCESS || globals.scenario.objectives[i].state == Objective.ObjectiveState._CLOSED)
                {
                    curColor = Color.Green;
                }
                else if (globals.scenario.objectives[i].isPrimary) 
                {
                        curColor = Color.Gold;
                }
                else
                {
                    curColor = Color.White;
                }
                // Only the first objective in one of these states is shown, because the break
                // below ends the scan.
                if (globals.scenario.objectives[i].state == Objective.ObjectiveState._UNRESOLVED || globals.scenario.objectives[i].state == Objective.ObjectiveState._SUCCEEDING)
                {
                    if (globals.scenario.objectives[i].images != null)
                    {
                        for(int j = 0; j < globals.scenario.objectives[i].images.Count; j++)
                        {
                            // Images sit in a row spaced by the first image's width plus 20, then
                            // scaled. With a 64-pixel image and resizeFactor 1, the third image (j
                            // = 2) lands at TitleSafe.Left + 168.
                            globals.ForegroundBatch.Draw(globals.scenario.objectives[i].images[j],
                                           new Vector2(
                                               globals.TitleSafe.Left + (globals.scenario.objectives[i].images[0].Width + 20) * j * globals.resizeFactor,
                                               globals.TitleSafe.Top + (100 * globals.resizeFactor)),
                                               null,
                                               new Color(255, 255, 255, 255),
                                               0,
                                               Vector2.Zero,
                                               globals.resizeFactor,
                                               SpriteEffects.None,
                                               0);                        
                        }
                    }

                    if (showList)
                    {
                        // An 800 by 400 box scaled by resizeFactor and centred on the screen. At
                        // resizeFactor 1 on a 1280x720 screen it spans (240,160) to (1040,560).
                        Rectangle rectangle = new Rectangle((int)Math.Round(( globals.resX * 0.5f) - ( 400 * globals.resizeFactor)),
                            (int)Math.Round(( globals.resY * 0.5f) - ( 200 * globals.resizeFactor)),
                            (int)Math.Round( 800 * globals.resizeFactor ),
                            (int)Math.Round( 400 * globals.resizeFactor ));

                        globals.ForegroundBatch.Draw(globals.textures["Box1_H"], rectangle, null, new Color(255, 255, 255, 255), 0, Vector2.Zero, SpriteEffects.None, 0);

                        // The description wraps at 600 scaled pixels inside the 800-wide box. Its
                        // lines start 60 scaled pixels below the box top and are 25 apart.
                        List<string> descStrings = Functions.formatString(globals.Titillium34, globals.scenario.objectives[i].description, (int)Math.Round( 600 * globals.resizeFactor ) );

                            globals.ForegroundBatch.DrawString(globals.Titillium40, globals.scenario.objectives[i].name,
                            new Vector2(rectangle.Left + (20 * globals.resizeFactor),
                                rectangle.Top + (20 * globals.resizeFactor )),
                            curColor, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                        for (int j = 0; j < descStrings.Count; j++)
                        {
                            globals.ForegroundBatch.DrawString(globals.Titillium34, descStrings[j],
                                new Vector2(rectangle.Left + (20f * globals.resizeFactor),
                                   rectangle.Top + (int)Math.Round((60 + (j * 25)) * globals.resizeFactor)),
                                new Color(Color.Silver, 255),
                                0,
                                Vector2.Zero,
                                globals.resizeFactor,
                                SpriteEffects.None,
                                0.5f);
                        }

                    }
                    else
                    {
                        if (!BattleScreen.HideMessages)
                        {
                            // While globals.counter is active, the label and name start 65 scaled
                            // pixels lower than otherwise.
                            if (globals.counter.isActive)
                            {
                                globals.ForegroundBatch.DrawString(globals.Titillium31_hud, Functions.getString("hud_objective"),
                                    new Vector2(globals.TitleSafe.Left,
                                        globals.TitleSafe.Top + (65 * globals.resizeFactor)),
                                    Color.White, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                                globals.ForegroundBatch.DrawString(globals.Titillium31_hud, (globals.scenario.objectives[i].name),
                                    new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top + (99 * globals.resizeFactor)),
                                        curColor, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                            }
                            else
                            {
                                globals.ForegroundBatch.DrawString(globals.Titillium31_hud, Functions.getString("hud_objective"),
                                    new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top ),
                                    Color.White, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                                globals.ForegroundBatch.DrawString(globals.Titillium31_hud, (globals.scenario.objectives[i].name),
                                    new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top + (34 * globals.resizeFactor)),
                                        curColor, 0, Vector2.Zero, globals.resizeFactor, SpriteEffects.None, 0.5f);
                            }
                        }
                    }
                    
                    objectiveTracker.position = globals.scenario.objectives[i].getTrackerInfo();
                    // The cast requires getTargetInfo to return null or a SpaceShip. A null target
                    // marks the tracker as a waypoint, which follows the position from
                    // getTrackerInfo.
                    objectiveTracker.target = (SpaceShip)globals.scenario.objectives[i].getTargetInfo();
                    if (globals.scenario.objectives[i].getTargetInfo() != null)
                    {
                        objectiveTracker.isWayPoint = false;
                    }
                    else
                    {
                        objectiveTracker.isWayPoint = true;
                    }
                    break;
                }
                // Objectives passed over clear the tracker position. If none is shown, the loop
                // ends at Vector3.Zero and the tracker is not drawn.
                objectiveTracker.position = Vector3.Zero;
                i++;
            }

            if (objectiveTracker.position != Vector3.Zero)
            {
                // Because the break leaves curColor set, this is the chosen objective's colour.
                objectiveTracker.Draw(curColor);
            }
        }

        public void update()
        {
            if (globals.scenario.objectives.Count > 0)
            {
                objectiveTracker.Update();
            }
            else
            {
                objectiveTracker.position = Vector3.Zero;
            }
        }
    }
}
