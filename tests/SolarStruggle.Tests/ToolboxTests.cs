/*
 * These tests check three toolbox components without running a game: the storage manager's
 * asynchronous save and load, the award manager's single announcement, and the input mediator's
 * per-frame key presses. Each component is built through a small subclass that hands its base
 * constructor either a bare Game or null. The storage test gets its answers only by calling Update
 * in a loop until a callback fires. It saves, loads, deletes the file, and then loads again to get
 * the missing-file reason.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using torravan.Awards;
using torravan.Storage;
using Xunit;

namespace SolarStruggle.Tests
{
    public class ToolboxTests
    {
        // The toolbox's components only need a Game to belong to; none of these tests runs one.
        class Storage : StorageManager { public Storage() : base((Game)RuntimeHelpers.GetUninitializedObject(typeof(Game))) { } }
        /// <summary>
        /// Built with null, so the award test needs no game object at all.
        /// </summary>
        class Awards : AwardManager { public Awards() : base(null) { } }
        class Input : InputMediator { public Input() : base(null) { } }

        // Updates the manager each frame, as the game does, until the request has answered.
        static void UpdateUntil(StorageManager storage, Func<bool> answered)
        {
            // The loop stops at this deadline even without an answer, so a request that never
            // answers fails the assert below instead of hanging the test run.
            DateTime give_up = DateTime.Now.AddSeconds(10);
            while (!answered() && DateTime.Now < give_up)
            {
                storage.Update(new GameTime());
                // Pausing a millisecond each frame keeps the polling loop from spinning at full
                // speed.
                Thread.Sleep(1);
            }
            Assert.True(answered());
        }

        [Fact]
        public void SavedBytesLoadBackAndNeverSavedFileReportsWhy()
        {
            // A fresh GUID in the name keeps repeated or parallel runs from loading each other's
            // leftover file.
            string name = "toolbox_test_" + Guid.NewGuid().ToString("N");
            // 250 is above 127, so the round trip also shows that a high byte comes back
            // unchanged.
            byte[] bytes = { 1, 2, 3, 250 };
            MemoryStream save = new MemoryStream();
            save.Write(bytes, 0, bytes.Length);
            using (Storage storage = new Storage())
            {
                storage.Initialize();
                // A null value means there is no answer yet; the callback sets it to the save's
                // success flag.
                bool? saved = null;
                storage.AsyncSaveRequest(save, name, null, (ok, state) => saved = ok);
                UpdateUntil(storage, () => saved != null);

                MemoryStream loaded = null;
                StorageManager.LoadFailedReason? reason = null;
                storage.AsyncLoadRequest(name, null, (data, why, state) => { loaded = data; reason = why; });
                UpdateUntil(storage, () => reason != null);
                // The file is deleted before any assertion, so a failing assert still leaves
                // nothing on disk, and the second load below then has no file to find.
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Solar Struggle/" + name);
                Assert.True(saved);
                Assert.Equal(StorageManager.LoadFailedReason.Success, reason);
                Assert.Equal(bytes, loaded.ToArray());

                // The reason is cleared so that UpdateUntil waits for the new answer instead of
                // seeing the earlier Success.
                reason = null;
                storage.AsyncLoadRequest(name, null, (data, why, state) => { loaded = data; reason = why; });
                UpdateUntil(storage, () => reason != null);
                Assert.Equal(StorageManager.LoadFailedReason.FileDoesNotExist, reason);
                // The callback overwrites loaded, so a null here came from the failed load itself.
                Assert.Null(loaded);
            }
        }

        [Fact]
        public void AwardAchievedTwiceIsAnnouncedOnce()
        {
            Awards awards = new Awards();
            awards.RegisterAward("first", 0);
            // The second award is never achieved, so a count of 1 shows that only "first"
            // unlocked.
            awards.RegisterAward("second", 1);
            List<string> announced = new List<string>();
            awards.OnAwardAchieved += announced.Add;
            awards.AchieveAward("first");
            // Achieving the award again must neither raise the event nor increase the unlocked
            // count.
            awards.AchieveAward("first");
            Assert.Equal(new[] { "first" }, announced);
            Assert.Equal(1, awards.NumUnlockedAwards);
        }

        [Fact]
        public void KeyIsPressedOnlyOnTheFrameItWentDown()
        {
            Input input = new Input();
            // The same empty pad is passed every frame, so only the keyboard changes.
            GamePadState pad = new GamePadState();
            input.Update(new KeyboardState(), pad);
            Assert.False(input.WasKeyPressed(Keys.Enter));
            // Enter is up in the previous state and down in this one, which counts as a press.
            input.Update(new KeyboardState(Keys.Enter), pad);
            Assert.True(input.WasKeyPressed(Keys.Enter));
            // Enter is held down in both states, so this frame is not a press.
            input.Update(new KeyboardState(Keys.Enter), pad);
            Assert.False(input.WasKeyPressed(Keys.Enter));
        }
    }
}
