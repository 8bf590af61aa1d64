/*
 * Checks the game's core systems through their public calls: segment and sphere/polygon geometry,
 * the collision manager pairing objects across grid cells, GridManager neighbour queries, the job
 * system's ordering and error reporting, and the tracker's HTTP post. The collision and grid tests
 * use Probe, a game object holding one sphere that records every object it is told it collides
 * with. Tests that start threads or listeners stop them in finally blocks, so a failed assert does
 * not leave them running for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using SolarStruggle.col;
using SpaceGame;
using Xunit;

namespace SolarStruggle.Tests
{
    public class CoreTests
    {
        // a sphere of radius 10 at (x, 0, z) that records what it collides with
        class Probe : GameObject
        {
            /// <summary>
            /// Filled only by CollidesWith, so it lists the objects the collision manager reported,
            /// in order of delivery.
            /// </summary>
            public List<GameObject> Hits = new List<GameObject>();

            public Probe(float x, float z)
            {
                Position = new Vector3(x, 0, z);
                AddCollisionSphere(Vector3.Zero, 10);
                // Runs one object update in the constructor, before any manager or grid sees the
                // probe.
                UpdateObject(new GameTime());
            }

            protected override void update(GameTime gameTime) { }

            public override void CollidesWith(CollisionInformation ci) { Hits.Add(ci.OtherObject); }
        }

        [Fact]
        public void ClosestPointOnSegmentIsClampedToItsEnds()
        {
            LineSegment line = new LineSegment { start = Vector3.Zero, end = new Vector3(0, 0, 10) };
            // (0,0,-10) lies before start and clamps to (0,0,0), (0,0,20) lies past end and clamps
            // to (0,0,10), and (5,0,5) projects straight onto (0,0,5).
            Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, -10), new Vector3(0, 0, 20), new Vector3(5, 0, 5) };
            Vector3[] expected = { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 5) };
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 result;
                IntersectionHelper.ClosestPointOnLineSegment(ref points[i], ref line.start, ref line.end, out result);
                Assert.Equal(expected[i], result);
            }
        }

        [Fact]
        public void SphereHitsPolygonItOverlapsAndPolygonFollowsItsObject()
        {
            ConvexPolygon triangle = new ConvexPolygon(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1));
            // The unit triangle's interior includes (0.5, 0.5), so a sphere of radius 2 centred
            // there overlaps it.
            CollisionSphere near = new CollisionSphere(new Vector3(0.5f, 0, 0.5f), 2) { DisplacedPosition = new Vector3(0.5f, 0, 0.5f) };
            // Centre is zero but DisplacedPosition is (10,0,10), about 14 units from the triangle,
            // so a miss shows that the displaced position is what gets tested.
            CollisionSphere far = new CollisionSphere(Vector3.Zero, 2) { DisplacedPosition = new Vector3(10, 0, 10) };
            Vector3 penetration = Vector3.Zero;
            Assert.True(near.CheckCollision(triangle, ref penetration));
            Assert.NotEqual(Vector3.Zero, penetration);
            Assert.False(far.CheckCollision(triangle, ref penetration));

            // moved and turned like a game object's model: (x, y) of the polygon is (x, z) in the world
            triangle.DisplacedPosition = new Vector3(5, 0, 2);
            triangle.DisplacedRotation = MathHelper.PiOver2;
            triangle.TransformGeometry();
            // XNA multiplies row vectors, so this rotates first and translates after. Local point
            // (1,0) becomes (1,0,0), rotates to about (0,0,-1) and moves to (5,0,1), so
            // WorldPoints[1] should be near (5,1).
            Matrix world = Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(5, 0, 2);
            Vector2[] local = triangle.LocalPoints;
            for (int i = 0; i < local.Length; i++)
            {
                Vector3 w = Vector3.Transform(new Vector3(local[i].X, 0, local[i].Y), world);
                // A tolerance, not equality, because the float cosine of PiOver2 is not exactly
                // zero.
                Assert.True(Vector2.Distance(new Vector2(w.X, w.Z), triangle.WorldPoints[i]) < 1e-5f);
            }
        }

        [Fact]
        public void SegmentInsideASphereAndPolygonsOverlappingAwayFromTheOriginCollide()
        {
            CollisionSphere sphere = new CollisionSphere(Vector3.Zero, 10) { DisplacedPosition = new Vector3(100, 0, 100) };
            // Both ends lie 1 and 2 units from a centre of radius 10, so the segment never crosses
            // the surface and must still count as a hit.
            LineSegment inside = new LineSegment { start = new Vector3(101, 0, 100), end = new Vector3(102, 0, 100) };
            Assert.True(sphere.CheckCollision(ref inside));

            ConvexPolygon square = new ConvexPolygon(new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10)) { DisplacedPosition = new Vector3(1000, 0, 1000) };
            ConvexPolygon overlapping = new ConvexPolygon(new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10)) { DisplacedPosition = new Vector3(1005, 0, 1005) };
            ConvexPolygon apart = new ConvexPolygon(new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10)) { DisplacedPosition = new Vector3(1020, 0, 1000) };
            Vector3 penetration = Vector3.Zero;
            Assert.True(square.CheckCollision(overlapping, ref penetration));
            // The squares span 1000..1010 and 1005..1015 on both axes, so each axis overlaps by 5
            // and the smallest push-out is 5.
            Assert.Equal(5, penetration.Length(), 3);
            // apart starts at X 1020, leaving a 10-unit gap after square ends at 1010.
            Assert.False(square.CheckCollision(apart, ref penetration));
        }

        [Fact]
        public void GridPairsOverlappingObjectsInNeighbourCellsOnly()
        {
            // a and b overlap across the border of two grid cells (x = 0), c is far away;
            // d and e overlap across the corner of four cells, e one column right and one row up of d
            Probe a = new Probe(-5, 100), b = new Probe(10, 100), c = new Probe(1000, 100), d = new Probe(-5, 5), e = new Probe(5, -5);
            CollisionManager manager = new CollisionManager();
            foreach (Probe p in new[] { a, b, c, d, e })
                manager.RegisterCollidable(p.Collidable);

            // The manager runs its work on the shared globals job system, which has to be running
            // while the calculation is pending.
            globals.jobSystem.Start();
            try
            {
                manager.StartCalculation();
                // Waits on another task with a 10-second limit, so a hang fails the test instead
                // of blocking it.
                Assert.True(Task.Run(manager.WaitForCollision).Wait(10000));
            }
            finally
            {
                globals.jobSystem.Stop();
            }
            // CollidesWith is only called here, after the calculation has finished.
            manager.SendCollectedEvents();

            // Exactly one entry per probe, so a pair seen from more than one cell must still be
            // reported once per side.
            Assert.Equal(new GameObject[] { b }, a.Hits);
            Assert.Equal(new GameObject[] { a }, b.Hits);
            Assert.Empty(c.Hits);
            Assert.Equal(new GameObject[] { e }, d.Hits);
            Assert.Equal(new GameObject[] { d }, e.Hits);
        }

        [Fact]
        public void GridManagerFindsNoNeighboursForAnObjectOutsideItsField()
        {
            Probe a = new Probe(10, 10), b = new Probe(20, 20), outside = new Probe(5000, 0);
            GridManager grid = new GridManager();
            // The field spans -500..500 with one cell, so a and b share column and row 0.
            grid.reset(Vector3.Zero, 1000);
            grid.registerObject(a);
            grid.registerObject(b);

            // The result is checked before the next getObjects call reuses the same list.
            Assert.Equal(new GameObject[] { b }, grid.getObjects(a, 1));
            // X 5000 lies outside the field, so the query returns the emptied buffer.
            Assert.Empty(grid.getObjects(outside, 1));
        }

        [Fact]
        public void JobSystemRunsQueuedJobsToCompletionInOrder()
        {
            List<string> ran = new List<string>();
            // ran is locked because jobs may run on different worker threads.
            DelegateJob first = new DelegateJob("first", () => { lock (ran) ran.Add("first"); });
            // continuation waits for first, and after waits for preparation, which holds first;
            // root adds them out of that order, so the expected run order comes from these
            // dependencies.
            DelegateJob continuation = new DelegateJob("continuation", () => { lock (ran) ran.Add("continuation"); }, first);
            Job preparation = new Job("preparation");
            preparation.AddSubTask(first);
            DelegateJob after = new DelegateJob("after", () => { lock (ran) ran.Add("after"); }, preparation);
            Job root = new Job("root");
            root.AddSubTask(continuation);
            root.AddSubTask(preparation);
            root.AddSubTask(after);
            Job failing = new Job("failing");
            failing.AddSubTask(new DelegateJob("throws", () => { throw new InvalidDataException("job failed"); }));

            JobSystem jobs = new JobSystem();
            jobs.Start();
            try
            {
                // twice, as the collision job runs each frame
                for (int frame = 0; frame < 2; frame++)
                {
                    jobs.AddJob(root);
                    // Adding the same root twice checks that a finished job can be queued and
                    // joined again.
                    root.Join();
                }
                jobs.AddJob(failing);
                // The exception thrown inside the job comes out of Join with its own type.
                Assert.Throws<InvalidDataException>(() => failing.Join());
            }
            finally
            {
                jobs.Stop();
            }
            Assert.Equal(new[] { "first", "continuation", "after", "first", "continuation", "after" }, ran);
        }

        [Fact]
        public void TrackerPostsEventWithGameIdAndKeyAndSurvivesFailedSend()
        {
            // Binding port 0 lets the system pick a free port, which is released again for
            // HttpListener to take.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/tracker/");
            listener.Start();
            try
            {
                Task<HttpListenerContext> request = listener.GetContextAsync();
                using (dotgametracker.Tracker tracker = new dotgametracker.Tracker(4, "127.0.0.1", port, "tracker/", "KEY"))
                {
                    tracker.track(11, new Dictionary<string, object> { { "screenx", 1024 }, { "cputype", "Arm 64" } });
                    Assert.True(request.Wait(10000));
                    HttpListenerContext context = request.Result;
                    Assert.Equal("POST", context.Request.HttpMethod);
                    Assert.Equal("/tracker/", context.Request.Url.AbsolutePath);
                    // Form encoding puts game and key before the event and its fields, and the
                    // space in "Arm 64" becomes +.
                    Assert.Equal("game=4&key=KEY&event=11&screenx=1024&cputype=Arm+64", new StreamReader(context.Request.InputStream).ReadToEnd());
                    // Closing the response answers the tracker's request before the tracker is
                    // disposed.
                    context.Response.Close();
                }
            }
            finally
            {
                listener.Stop();
            }

            // nothing listens there any more
            using (dotgametracker.Tracker tracker = new dotgametracker.Tracker(4, "127.0.0.1", port, "tracker/", "KEY"))
                tracker.track(14, new Dictionary<string, object> { { "message", null } });
        }
    }
}
