/*
 * These tests cover UI helpers and small game pieces: a button's click detection, text wrapping
 * with a font made in code, the award code encoding and a rumble's timeout. The button and
 * wrapping tests write the shared static globals (mouse states, resizeFactor) directly, just as
 * the game's frame loop would set them before the code runs. The award test registers awards
 * through a subclass built with null and compares encoded strings without decoding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceGame;
using torravan.Awards;
using Xunit;

namespace SolarStruggle.Tests
{
    public class UiTests
    {
        class Awards : AwardManager { public Awards() : base(null) { } }

        /// <summary>
        /// The helper feeds the button five frames of mouse state and counts how many Click events
        /// fire.
        /// </summary>
        static int ClicksAfterPressAndRelease(Point press, Point release)
        {
            // The button covers x 100 to 300 and y 100 to 150, so (150, 120) and (160, 125) are
            // inside, while (50, 120) and (50, 125) are outside.
            Button button = new Button(new Rectangle(100, 100, 200, 50), "OK", null, null);
            int clicks = 0;
            button.Click += (sender, args) => clicks++;

            MouseState released = new MouseState(press.X, press.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            MouseState pressed = new MouseState(press.X, press.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            MouseState let_go = new MouseState(release.X, release.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            // The sequence is released, pressed (the press edge), pressed again (held), released
            // (the release edge) and released again. The repeated frames show that holding the
            // button or staying released adds no click.
            foreach (MouseState state in new[] { released, pressed, pressed, let_go, let_go })
            {
                // The current state moves to old before the new one is set, so each UpdateInput
                // call sees the change between two consecutive frames.
                globals.oldMouseState = globals.curMouseState;
                globals.curMouseState = state;
                button.UpdateInput();
            }
            return clicks;
        }

        [Fact]
        public void ButtonClicksOnceForPressAndReleaseInsideOnly()
        {
            // Pressing and releasing inside gives 1 click; pressing outside gives 0; pressing
            // inside and releasing outside also gives 0.
            Assert.Equal(1, ClicksAfterPressAndRelease(new Point(150, 120), new Point(160, 125)));
            Assert.Equal(0, ClicksAfterPressAndRelease(new Point(50, 120), new Point(60, 125)));
            Assert.Equal(0, ClicksAfterPressAndRelease(new Point(150, 120), new Point(50, 125)));
        }

        [Fact]
        public void TextIsBrokenIntoLinesOfTheWidthAndAWordWiderThanItKeepsALineOfItsOwn()
        {
            // every glyph 10 pixels wide
            List<char> characters = " abcd".ToList();
            List<Rectangle> glyphs = characters.Select(c => new Rectangle(0, 0, 10, 10)).ToList();
            // Each kerning entry is (0, 10, 0), so every character advances 10 pixels, and the
            // 100-pixel width holds 10 characters.
            SpriteFont font = new SpriteFont(null, glyphs, glyphs, characters, 10, 0, characters.Select(c => new Vector3(0, 10, 0)).ToList(), ' ');
            // The shared resize factor is pinned to 1 so the result does not depend on a value
            // another test left behind.
            globals.resizeFactor = 1;

            // Running on a task with a 10-second wait makes a wrapping loop that never ends fail
            // the test instead of hanging it.
            Task<List<string>> lines = Task.Run(() => Functions.formatString(font, "aaa bbb cccccccccccccccccccc dd", 100));
            Assert.True(lines.Wait(10000));
            // "aaa bbb " is 8 characters (80 pixels). The 20-character c word is 200 pixels, wider
            // than the limit, so it takes a line of its own. Each word keeps its trailing space.
            Assert.Equal(new[] { "aaa bbb ", "cccccccccccccccccccc ", "dd " }, lines.Result);
        }

        [Fact]
        public void AwardCodeChangesWhenAnAwardIsAchieved()
        {
            Awards awards = new Awards();
            awards.RegisterAward("skirmishplayed", 17);
            awards.RegisterAward("skirmishlevel5", 31);
            string before = new AwardEncryption((byte)AwardEncryption.ReportReason.InGame, "Player", awards.AchieveInfo).EncodedData;

            awards.AchieveAward("skirmishlevel5");
            string after = new AwardEncryption((byte)AwardEncryption.ReportReason.InGame, "Player", awards.AchieveInfo).EncodedData;

            Assert.NotEqual(before, after);
            // Encoding the same state twice gives the same string, so the difference above comes
            // from the achieved award and not from per-call variation.
            Assert.Equal(after, new AwardEncryption((byte)AwardEncryption.ReportReason.InGame, "Player", awards.AchieveInfo).EncodedData);
        }

        [Fact]
        public void RumbleEndsAfterItsTime()
        {
            Rumble rumble = new Rumble();
            rumble.IsColision = true;
            rumble.Damage = 5f;

            // After 0.1 seconds elapsed, the collision and its damage are still in effect.
            rumble.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
            Assert.True(rumble.IsColision);
            Assert.Equal(5f, rumble.Damage);

            // A further 0.5 seconds elapsed ends the rumble, and the damage drops back to 0.
            rumble.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
            Assert.False(rumble.IsColision);
            Assert.Equal(0f, rumble.Damage);
        }
    }
}
