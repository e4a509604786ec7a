/*
 * Drives engine pieces directly with hand-built inputs and checks the exact results: XML save and
 * load through GenericIO in temporary folders, the events InputManager raises from successive
 * keyboard, mouse and pad states, progress ranges nested inside one another, segment intersection,
 * clipping and distance, and the digits AppendInt writes. Input states are built in code and
 * passed to Update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Shared.GameStateMachine;
using Shared.Input;
using Shared.Utils;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// Rules of the engine's core: Shared.Utils, Shared.Input and Shared.GameStateMachine.
    /// </summary>
    public class EngineTests
    {
        private static string NewTempDir()
        {
            // A fresh GUID-named folder under the temp path, so no two calls share a folder.
            return Path.Combine(Path.GetTempPath(), "EcoFishEngine" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void GenericIO_SavesIntoANewFolderAndLoadsBack_AndAMissingFileLoadsAsNull()
        {
            string dir = NewTempDir();
            try
            {
                // Two levels below a folder that does not exist yet, so Save has to create the
                // folders.
                string file = Path.Combine(dir, "Saves", "list.xml");
                List<string> saved = new List<string> { "one", "two" };

                Assert.True(GenericIO<List<string>>.Save(saved, file));
                Assert.Equal(saved, GenericIO<List<string>>.Load(file));
                // A file that was never written loads as null rather than throwing.
                Assert.Null(GenericIO<List<string>>.Load(Path.Combine(dir, "missing.xml")));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GenericIO_AnUnreadableFileLoadsAsNull()
        {
            string file = Path.GetTempFileName();
            try
            {
                // XML cut off mid-element, which the reader cannot finish.
                File.WriteAllText(file, "<ArrayOfString><string>cut");
                Assert.Null(GenericIO<List<string>>.Load(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static MouseState Mouse(int x, int y, bool leftDown)
        {
            ButtonState left = leftDown ? ButtonState.Pressed : ButtonState.Released;
            return new MouseState(x, y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        private static GamePadState[] NoPads()
        {
            return new GamePadState[InputManager.NumGamePads];
        }

        [Fact]
        public void InputManager_RaisesKeyReleasedAndMouseEventsFromStateChanges()
        {
            InputManager input = new InputManager(new Rectangle(0, 0, 1280, 720));
            input.MouseEnabled = true;
            List<Keys> released = new List<Keys>();
            List<string> mouse = new List<string>();
            input.KeyReleasedEvent += (s, a) => released.Add(a.key);
            input.MouseUpdateEvent += (s, a) => mouse.Add("move " + a.X + "," + a.Y);
            input.LeftMouseButtonPressedEvent += (s, a) => mouse.Add("down " + a.X + "," + a.Y);
            input.LeftMouseButtonReleasedEvent += (s, a) => mouse.Add("up " + a.X + "," + a.Y);

            // Three frames: Enter goes up between the first and second, and A between the second
            // and third, so the releases come in that order. The left button goes down in the
            // second frame and up in the third.
            input.Update(0.1f, new KeyboardState(Keys.A, Keys.Enter), Mouse(10, 20, false), NoPads());
            input.Update(0.1f, new KeyboardState(Keys.A), Mouse(10, 20, true), NoPads());
            // x = 2000 lies past the right edge and is reported as 1279, the last column. A move
            // is raised every frame, even when the position has not changed, and comes before the
            // button event.
            input.Update(0.1f, new KeyboardState(), Mouse(2000, 30, false), NoPads());

            Assert.Equal(new[] { Keys.Enter, Keys.A }, released);
            // Positions outside the viewport are kept inside it.
            Assert.Equal(new[] { "move 10,20", "move 10,20", "down 10,20", "move 1279,30", "up 1279,30" }, mouse);

            // With the mouse off, a click raises nothing.
            mouse.Clear();
            input.MouseEnabled = false;
            // A pressed button with MouseEnabled off raises no event, not even a move.
            input.Update(0.1f, new KeyboardState(), Mouse(5, 5, true), NoPads());
            Assert.Empty(mouse);
        }

        [Fact]
        public void InputManager_PadButtonEventsCarryThePadsInputType()
        {
            InputManager input = new InputManager(new Rectangle(0, 0, 1280, 720));
            List<InputType> releasedBy = new List<InputType>();
            // playerIndex carries an InputType value here, not a PlayerIndex.
            input.AGamePadButtonReleasedEvent += (s, a) => releasedBy.Add(a.playerIndex);

            GamePadState[] pads = NoPads();
            // Pad slot 1 presses A in one frame and releases it in the next, which reports
            // Gamepad2.
            pads[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.A), new GamePadDPad());
            input.Update(0.1f, new KeyboardState(), Mouse(0, 0, false), pads);
            pads[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
            input.Update(0.1f, new KeyboardState(), Mouse(0, 0, false), pads);

            Assert.Equal(new[] { InputType.Gamepad2 }, releasedBy);
        }

        [Fact]
        public void NestedLoadingProgressMgr_MapsEachRangeIntoItsParent_AndNullIsIgnored()
        {
            NestedLoadingProgressMgr root = new NestedLoadingProgressMgr();
            // child maps its 0..100 onto the root's 40..60, and grandChild maps its 0..100 onto
            // child's 50..100.
            ILoadingProgressMgr child = NestedLoadingProgressMgr.StartRange(root, 40f, 60f);
            ILoadingProgressMgr grandChild = NestedLoadingProgressMgr.StartRange(child, 50f, 100f);

            NestedLoadingProgressMgr.ReportPercentage(child, 25f);
            // 40 + 25% of 20 = 45.
            Assert.Equal(45f, root.FinishPercentage, 3);

            NestedLoadingProgressMgr.ReportPercentage(grandChild, 100f);
            Assert.Equal(100f, child.FinishPercentage, 3);
            // grandChild's 100 gives child 50 + 100% of 50 = 100, which the root sees as 40 + 100%
            // of 20 = 60.
            Assert.Equal(60f, root.FinishPercentage, 3);

            // A null parent gives a null range, and reporting to null must not throw.
            Assert.Null(NestedLoadingProgressMgr.StartRange(null, 0f, 50f));
            NestedLoadingProgressMgr.ReportPercentage(null, 50f);
        }

        [Fact]
        public void Segment2D_IntersectionAndDistance()
        {
            Segment2D horizontal = new Segment2D(new Vector2(0, 0), new Vector2(10, 0));
            Vector2? at;

            // The vertical segment at x = 4 crosses the horizontal one, and at receives the
            // crossing point (4, 0).
            Assert.True(GeometryUtils2D.DoIntersect(horizontal, new Segment2D(new Vector2(4, -2), new Vector2(4, 2)), out at));
            Assert.Equal(new Vector2(4, 0), at.Value);
            // Crossing the line beyond the segment's end is no intersection; nor is a parallel one.
            Assert.False(GeometryUtils2D.DoIntersect(horizontal, new Segment2D(new Vector2(12, -2), new Vector2(12, 2)), out at));
            Assert.False(GeometryUtils2D.DoIntersect(horizontal, new Segment2D(new Vector2(0, 1), new Vector2(10, 1)), out at));

            // Beside the segment the distance is perpendicular, past its end it is to the end point.
            Assert.Equal(3f, horizontal.DistanceToPoint(new Vector2(5, 3)), 4);
            // (13, 4) projects to t = 1.3, which is clamped to 1, so the nearest point is (10, 0)
            // and the distance is sqrt(9 + 16) = 5; for (5, 3), t = 0.5 gives (5, 0) and a
            // distance of 3.
            Assert.Equal(5f, horizontal.DistanceToPoint(new Vector2(13, 4)), 4);
        }

        [Fact]
        public void GeometryUtils2D_ClipsASegmentWithARectangle()
        {
            Vector2[] rect = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10) };
            float u1, u2;

            Assert.True(GeometryUtils2D.DoIntersect(new Segment2D(new Vector2(-10, 5), new Vector2(30, 5)), rect, out u1, out u2));
            // u1 and u2 are fractions of the segment, which is 40 long from x = -10: it enters at
            // x = 0, (0 - -10) / 40 = 0.25, and leaves at x = 10, 20 / 40 = 0.5.
            Assert.Equal(0.25f, u1, 4);
            Assert.Equal(0.5f, u2, 4);

            Assert.False(GeometryUtils2D.DoIntersect(new Segment2D(new Vector2(-10, 20), new Vector2(30, 20)), rect, out u1, out u2));
        }

        [Fact]
        public void StringUtils_AppendIntWritesTheDecimalDigits()
        {
            StringBuilder s = new StringBuilder("x");
            StringUtils.AppendInt(ref s, 0);
            // For 1205 the divisor grows from -1 to -1000 against the negated value -1205, then
            // the digits 1, 2, 0 and 5 fall out by dividing by -1000, -100, -10 and -1. A 0 alone
            // writes one "0", and -37 writes '-' and then 37.
            StringUtils.AppendInt(ref s, 1205);
            StringUtils.AppendInt(ref s, -37);

            Assert.Equal("x01205-37", s.ToString());
        }
    }
}
