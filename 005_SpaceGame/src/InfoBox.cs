/*
 * Draws the pop-up box that describes the scenario under the pointer on a map, animating it open
 * and closed. `Update` must run each frame with the current scenario (or null). When the scenario
 * changes, it places the box beside the new map point and chooses whether to grow or shrink. It
 * then advances a 0–300 ms timer, and once an old box has shrunk to zero it starts growing the new
 * one. `Draw` scales and fades the box by that timer and writes the title and wrapped description
 * only when the box is fully open.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace SpaceGame
{
    class InfoBox
    {
        /// <summary>
        /// Length of the open/close animation in milliseconds. It is the upper bound for
        /// `animationState`.
        /// </summary>
        const float _MaxAnimationTime = 300.0f;
        private float animationState = 0;
        /// <summary>
        /// +1 while the box is growing, -1 while it is shrinking.
        /// </summary>
        private float animationDirection = 1.0f;
        public Rectangle position;

        public Scenario scenario;
        /// <summary>
        /// Set while a previous box is still shrinking. While it is set, `Draw` shows only an
        /// empty, shrinking box.
        /// </summary>
        public Scenario oldScenario;

        public InfoBox()
        {

        }

        public void Update(Scenario pScenario)
        {
            if (pScenario != scenario)
            {
                oldScenario = scenario;
                scenario = pScenario;
                // The box is 500x350 scaled pixels, anchored at the title-safe corner before being
                // moved next to the map point.
                position = new Rectangle(globals.TitleSafe.Left, globals.TitleSafe.Top, (int)Math.Round(500 * globals.resizeFactor), (int)Math.Round(350 * globals.resizeFactor));

                if (scenario != null)
                {
                    // If another box was open, shrink it first; the new one grows once the timer
                    // reaches 0.
                    animationDirection = (oldScenario != null) ? -1 : 1;

                    // Put the box 100 scaled pixels left of the point if it fits there, otherwise
                    // 100 to the right. At resizeFactor 1, a point at X 700 gives X 100, and a
                    // point at X 400 gives X 500.
                    if (scenario.mapPosition.X > position.Width + (int)Math.Round(100 * globals.resizeFactor))
                    {
                        position.X = (int)scenario.mapPosition.X - (int)Math.Round(100 * globals.resizeFactor) - position.Width;
                    }
                    else
                    {
                        position.X = (int)scenario.mapPosition.X + (int)Math.Round(100 * globals.resizeFactor);
                    }

                    // Vertically, the box sits 25 scaled pixels above the point when the point is
                    // lower than the box height plus 25, otherwise 25 below it.
                    if (scenario.mapPosition.Y > position.Height + (int)Math.Round(25 * globals.resizeFactor))
                    {
                        position.Y = (int)scenario.mapPosition.Y - (int)Math.Round(25 * globals.resizeFactor);
                    }
                    else
                    {
                        position.Y = (int)scenario.mapPosition.Y + (int)Math.Round(25 * globals.resizeFactor);
                    }
                }
                else
                {
                    if (oldScenario != null)
                    {
                        // With no new scenario, the old box shrinks in place at the position
                        // recomputed from its own map point.
                        animationDirection = -1;
                        if (oldScenario.mapPosition.X > position.Width + (int)Math.Round(100 * globals.resizeFactor))
                        {
                            position.X = (int)oldScenario.mapPosition.X - (int)Math.Round(100 * globals.resizeFactor) - position.Width;
                        }
                        else
                        {
                            position.X = (int)oldScenario.mapPosition.X + (int)Math.Round(100 * globals.resizeFactor);
                        }

                        if (oldScenario.mapPosition.Y > position.Height + (int)Math.Round(25 * globals.resizeFactor))
                        {
                            position.Y = (int)oldScenario.mapPosition.Y - (int)Math.Round(25 * globals.resizeFactor);
                        }
                        else
                        {
                            position.Y = (int)oldScenario.mapPosition.Y + (int)Math.Round(25 * globals.resizeFactor);
                        }
                    }
                    else
                    {
                        animationDirection = -1;
                    }
                }
            }

            // Growth needs a scenario. With scenario null and direction +1, the timer stays where
            // it is.
            if (scenario != null && animationDirection > 0)
            {
                // This adds the frame's elapsed-time millisecond component to the timer.
                animationState += globals.gameTime.ElapsedGameTime.Milliseconds;
            }
            if (animationDirection < 0)
            {
                animationState -= globals.gameTime.ElapsedGameTime.Milliseconds;
            }

            // When the box has fully closed and a new scenario is waiting, switch to growing it
            // and drop the old one. With no scenario, `oldScenario` stays set and the box stays at
            // size zero.
            if (animationState <= 0f)
            {
                animationState = 0;
                if (scenario != null)
                {
                    animationDirection = 1;
                    oldScenario = null;
                }
            }

            // Clamping makes exactly 300 reachable, which `Draw` needs before it shows text.
            if (animationState > _MaxAnimationTime)
            {
                animationState = _MaxAnimationTime;
            }
        }

        public void Draw()
        {
            if (scenario != null && oldScenario == null)
            {
                // Size and opacity both scale with `animationState` / 300. At 150 ms and
                // resizeFactor 1, the box is 250x175 with alpha 127.
                globals.ForegroundBatch.Draw(globals.textures["Box1_H"],
                    new Rectangle(position.X,
                        position.Y,
                        (int)Math.Round(position.Width * (animationState / _MaxAnimationTime)),
                        (int)Math.Round(position.Height * (animationState / _MaxAnimationTime))), new Color(255, 255, 255, (int)(255f * (animationState / _MaxAnimationTime))));
                // Text appears only when the box is fully open, so it never overflows a partly
                // grown box.
                if (animationState == _MaxAnimationTime)
                {
                    globals.ForegroundBatch.DrawString(globals.Titillium22, scenario.title, new Vector2(position.X + 10f, position.Y + 10f), Color.Gold, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                    // A 1-pixel separator runs under the title, inset 10 pixels on each side.
                    globals.ForegroundBatch.Draw(globals.textures["Dot_LightGray"], new Rectangle(position.X + 10, position.Y + 10 + (int)(globals.Titillium22.MeasureString(scenario.title).Y), position.Width - 20, 1), new Color(255, 255, 255, (int)(255f * (animationState / _MaxAnimationTime))));

                    // The description is wrapped to 480 scaled pixels. Lines start 5 pixels below
                    // the title and are spaced a fixed 25 pixels apart.
                    List<string> descLines = Functions.formatString(globals.Titillium22, scenario.description, (int)Math.Round(480 * globals.resizeFactor));
                    for (int i = 0; i < descLines.Count; i++)
                    {
                        globals.ForegroundBatch.DrawString(globals.Titillium22, descLines[i], new Vector2(position.X + 10f, position.Y + 10f + (int)(globals.Titillium22.MeasureString(scenario.title).Y) + 5 + (i * 25)), Color.Silver, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
                    }
                }
            }
            else if (oldScenario != null)
            {
                // A closing box is drawn untinted and without text.
                globals.ForegroundBatch.Draw(globals.textures["Box1_H"], new Rectangle(position.X, position.Y, (int)Math.Round(position.Width * (animationState / _MaxAnimationTime)), (int)Math.Round(position.Height * (animationState / _MaxAnimationTime))), Color.White);
            }
        }
    }
}
