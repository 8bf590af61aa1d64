/*
 * Collects debug primitives (lines, arcs, circles, spheres, arrows, crosses) and text labels from
 * preallocated pools, keeps each alive for a lifetime in seconds, and draws them with XNA. Every
 * shape is broken into AddLine calls, which move a Line from FreeLines into UsedLines; Update
 * subtracts elapsed time and returns expired entries to their pools. In each frame, Update expires
 * entries, Prepare copies the live lines into a vertex array, Draw renders that array and all live
 * texts, and Finish resets the vertex count. LoadContent must have run before Draw. The 2D
 * overloads map (x, y) to (x, 0, y) on the ground plane.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class DebugRenderer
    {
        /// <summary>
        /// Size of the line pool and of the vertex array, which holds two vertices per line. Once
        /// the pool is empty, new lines are silently dropped.
        /// </summary>
        private const int LinesAllocated = 10000;
        /// <summary>
        /// Capacity of each of the two text pools. AddText and AddScreenText do nothing once their
        /// pool is empty.
        /// </summary>
        private const int TextsAllocated = 200;
        private static DebugRenderer the_instance;
        
        /// <summary>
        /// Lazily created single instance. The constructor is protected, so callers reach the
        /// renderer through this property.
        /// </summary>
        public static DebugRenderer Instance
        {
            get {
                if (the_instance == null) {
                    the_instance = new DebugRenderer();
                }
                return the_instance;
            }
        }

        /// <summary>
        /// Shared fields of pooled entries. lifetime_left is in seconds and counts down in Update,
        /// and the entry is recycled once it reaches zero or less, so a lifetime of 0 lasts until
        /// the next Update.
        /// </summary>
        private class DebugObject
        {
            public float lifetime_left;
            public Color color;
        }

        private class Line : DebugObject
        {
            public Vector3 start;
            public Vector3 end;
        }

        private class Text : DebugObject
        {
            public string text;
            public Vector3 position;
        }


        /// <summary>
        /// Lines move between these two collections: they are popped from FreeLines when added and
        /// pushed back when they expire. The methods that lock FreeLines use that lock to guard
        /// both collections.
        /// </summary>
        private Stack<Line> FreeLines = new Stack<Line>();
        private List<Line> UsedLines = new List<Line>();

        /// <summary>
        /// One text pool with its own free stack and live list. World texts and screen texts each
        /// get one, so each kind has its own limit of TextsAllocated entries.
        /// </summary>
        private class TextRealm
        {
            private Stack<Text> FreeTexts = new Stack<Text>();
            public List<Text> UsedTexts = new List<Text>();

            public TextRealm()
            {
                for (int i = 0; i < TextsAllocated; i++)
                {
                    FreeTexts.Push(new Text());
                }
            }

            /// <summary>
            /// Returns a recycled Text that is already in UsedTexts, or null when every entry is in
            /// use. Callers must check for null and then fill the fields.
            /// </summary>
            public Text AllocText()
            {
                if (FreeTexts.Count > 0)
                {
                    Text t = FreeTexts.Pop();
                    UsedTexts.Add(t);
                    return t;
                }

                return null;
            }

            /// <summary>
            /// Removes by reference, which is a linear search over the live list.
            /// </summary>
            public void FreeText(Text t)
            {
                UsedTexts.Remove(t);
                FreeTexts.Push(t);
            }

            /// <summary>
            /// The index advances only when an entry is kept. RemoveAt shifts the next entry into
            /// the current slot, so advancing after a removal would skip that entry.
            /// </summary>
            public void Update(float delta_time) {
	            int i = 0;
	            while (i < UsedTexts.Count) {
		            Text t = UsedTexts[i];
                    t.lifetime_left -= delta_time;

		            if (t.lifetime_left <= 0) {
			            UsedTexts.RemoveAt(i);
			            FreeTexts.Push(t);
		            } else {
			            i++;
		            }
                }
            }
        }

        private TextRealm world_text = new TextRealm();
        private TextRealm screen_text = new TextRealm();

        /// <summary>
        /// Vertex pairs for LineList drawing. Line n occupies slots 2n and 2n+1; DrawLine fills
        /// them and LinesUsed counts them.
        /// </summary>
        private VertexPositionColor[] my_line_buffer = new VertexPositionColor[2 * LinesAllocated];
        private VertexDeclaration vpc_declaration;
        private SpriteBatch my_batch;
        private SpriteFont my_font;

        /// <summary>
        /// Number of lines written into my_line_buffer since the last Finish. Draw uses it as the
        /// primitive count.
        /// </summary>
        private int LinesUsed;

        /// <summary>
        /// Fills the pool up front, so adding a line takes an existing object instead of allocating
        /// one.
        /// </summary>
        protected DebugRenderer() 
        {
            for (int i = 0; i < LinesAllocated; i++)
            {
                FreeLines.Push(new Line());
            }
        }

        /// <summary>
        /// Maps the 2D points onto the y = 0 plane, so (3, 4) becomes (3, 0, 4).
        /// </summary>
        public void AddLine(Vector2 from, Vector2 to, Color color, float lifetime = 0)
        {
            if (FreeLines.Count == 0)
            {
                return;
            }

            Line l = FreeLines.Pop();
            l.start = new Vector3(from.X, 0, from.Y);
            l.end = new Vector3(to.X, 0, to.Y);
            l.color = color;
            l.lifetime_left = lifetime;

            UsedLines.Add(l);
        }

        public void AddAngle(Vector2 center, float radius, float begin_angle, float end_angle, Color color, float lifetime)
        {
            AddAngle(new Vector3(center.X, 0, center.Y), radius, begin_angle, end_angle, color, lifetime);
        }

        /// <summary>
        /// Draws an arc at 90% of the radius plus two full-length spokes at the begin and end
        /// angles, so the arc sits just inside the spoke ends. Angles are radians in the XZ plane,
        /// measured from +X toward +Z.
        /// </summary>
        public void AddAngle(Vector3 center, float radius, float begin_angle, float end_angle, Color color, float lifetime)
        {   
            AddCircleSegment(center, radius * 0.9f, begin_angle, end_angle, color, lifetime);
            AddLine(center, center + new Vector3((float)Math.Cos(begin_angle), 0, (float)Math.Sin(begin_angle)) * radius, color, lifetime);
            AddLine(center, center + new Vector3((float)Math.Cos(end_angle), 0, (float)Math.Sin(end_angle)) * radius, color, lifetime);
        }

        public void AddCircle(Vector2 center, float radius, Color color, float lifetime)
        {
            AddCircle(new Vector3(center.X, 0, center.Y), radius, color, lifetime);
        }

        public void AddCircle(Vector3 center, float radius, Color color, float lifetime = 0) 
        {
            AddCircleSegment(center, radius, 0, (float)Math.PI * 2, color, lifetime);
        }

        public void AddCircleSegment(Vector2 center, float radius, float begin_angle, float end_angle, Color color, float lifetime)
        {
            AddCircleSegment(new Vector3(center.X, 0, center.Y), radius, begin_angle, end_angle, color, lifetime);
        }


        /// <summary>
        /// Approximates the arc with straight chords of pi/3.5 radians each, about 51 degrees, so a
        /// full turn takes seven chords.
        /// </summary>
        public void AddCircleSegment(Vector3 center, float radius, float begin_angle, float end_angle, Color color, float lifetime)
        {   
            Vector3 start = new Vector3((float)Math.Cos(begin_angle) * radius, 0, (float)Math.Sin(begin_angle) * radius) + center;
            // end trails start by one step. On the first pass both sit at begin_angle, so the
            // first line added has zero length.
            Vector3 end = start;


            // Swapping the angles makes the loop always run upward, whatever order the arguments
            // come in.
            if (end_angle < begin_angle) {
                float temp = end_angle;
                end_angle = begin_angle;
                begin_angle = temp;
            }

            // Raising the limit by one step lets the loop reach or pass the requested end despite
            // float accumulation, so the arc can overshoot by up to one step. For a full circle,
            // angles run from 0 to 8*pi/3.5: seven chords go round and one more overlaps the
            // first.
            end_angle += (float)Math.PI / 3.5f;

	        for (float angle = begin_angle; angle <= end_angle; angle += (float)Math.PI/ 3.5f) {
                start.X = (float)Math.Cos(angle) * radius + center.X;
                start.Z = (float)Math.Sin(angle) * radius + center.Z;

                AddLine(start, end, color, lifetime);
                end = start;
            }
        }

        /// <summary>
        /// Draws three circles through center, in the XZ, XY and YZ planes, each built from chords
        /// of pi/10 (20 per turn). Each step adds three lines, so one sphere uses about 66 pool
        /// entries.
        /// </summary>
        public void AddSphere(Vector3 center, float radius, Color color, float lifetime = 0) 
        {
            float begin_angle = 0;
            float end_angle = (float)Math.PI * 2;
            Vector3 start = new Vector3((float)Math.Cos(begin_angle) * radius, 0, (float)Math.Sin(begin_angle) * radius);
            Vector3 end = start;


            if (end_angle < begin_angle) {
                float temp = end_angle;
                end_angle = begin_angle;
                begin_angle = temp;
            }

            end_angle += (float)Math.PI / 10;

	        for (float angle = begin_angle; angle <= end_angle; angle += (float)Math.PI/ 10) {
                start.X = (float)Math.Cos(angle) * radius;
                start.Z = (float)Math.Sin(angle) * radius;

                // Swapping Y and Z turns the XZ circle into an XY circle. start3 below moves X
                // into Y, which gives the YZ circle.
                Vector3 start2 = new Vector3(start.X, start.Z, start.Y);
                Vector3 end2 = new Vector3(end.X, end.Z, end.Y);

                Vector3 start3 = new Vector3(start.Y, start.X, start.Z);
                Vector3 end3 = new Vector3(end.Y, end.X, end.Z);


                // The points are computed around the origin and shifted by center only here, so
                // the axis swaps above rotate about the sphere's own center.
                AddLine(start + center, end + center, color, lifetime);
                AddLine(start2 + center, end2 + center, color, lifetime);
                AddLine(start3 + center, end3 + center, color, lifetime);

                end = start;
            }
        }

        /// <summary>
        /// Pool access here is exclusive with Prepare and Update, which also lock FreeLines.
        /// </summary>
        public void AddLine(Vector3 from, Vector3 to, Color color, float lifetime)
        {
            lock (FreeLines)
            {
                if (FreeLines.Count == 0)
                {
                    return;
                }

                Line l = FreeLines.Pop();
                l.start = from;
                l.end = to;
                l.color = color;
                l.lifetime_left = lifetime;

                UsedLines.Add(l);
            }
        }

        /// <summary>
        /// Draws a shaft plus a triangular head. For example, from (0,0) to (10,0) gives xv (1,0)
        /// and ort (0,1): the shaft ends at (9,0), and the head corners (9,1) and (9,-1) are joined
        /// to the tip and to each other.
        /// </summary>
        public void AddArrow(Vector2 from, Vector2 to, Color color, float lifetime)
        {
	        Vector2 xv = to - from;
            Vector2 ort = new Vector2(-xv.Y, xv.X);

            xv.Normalize();
            ort.Normalize();

            float spitz_len = 1;

            Vector2 left = to - (xv) + ort;
            Vector2 right = to - (xv) - ort;

            AddLine(from, from + xv*((from - to).Length() - spitz_len), color, lifetime);
            AddLine(to, left, color, lifetime);
            AddLine(to, right, color, lifetime);
            AddLine(right, left, color, lifetime);
        }

        /// <summary>
        /// The side vector is the cross product of the two endpoints, so it is perpendicular to the
        /// plane through the origin and both points. The head is one unit long and one unit wide on
        /// each side, while the shaft stops spitz_len (10) short of the tip.
        /// </summary>
        public void AddArrow(Vector3 from, Vector3 to, Color color, float lifetime)
        {
            Vector3 xv = to - from;
            Vector3 ort = Vector3.Cross(to, from);

            xv.Normalize();
            ort.Normalize();

            float spitz_len = 10;

            Vector3 left = to - (xv) + ort;
            Vector3 right = to - (xv) - ort;

            AddLine(from, from + xv * ((from - to).Length() - spitz_len), color, lifetime);
            AddLine(to, left, color, lifetime);
            AddLine(to, right, color, lifetime);
            AddLine(right, left, color, lifetime);
        }

        /// <summary>
        /// width is the half-length of each bar. The second bar runs along Y in 2D, which AddLine
        /// maps to Z.
        /// </summary>
        public void AddCross(Vector2 pos, Color color, float width, float lifetime)
        {
	        Vector2 left = new Vector2(pos.X - width, pos.Y);
	        Vector2 right = new Vector2(pos.X + width, pos.Y);
	        Vector2 up = new Vector2(pos.X, pos.Y - width);
            Vector2 down = new Vector2(pos.X, pos.Y + width);


	        AddLine(left, right, color, lifetime);
	        AddLine(up, down, color, lifetime);
        }

        public void AddCross(Vector2 pos, Color color, float width)
        {
            AddCross(pos, color, width, 0);
        }

        public void AddCross(Vector2 pos, Color color) 
        {
            AddCross(pos, color, 1, 0);
        }


        /// <summary>
        /// Both bars lie in the horizontal plane at pos.Y, one along X and one along Z.
        /// </summary>
        public void AddCross(Vector3 pos, Color color, float width, float lifetime = 0)
        {
	        Vector3 left = new Vector3(pos.X - width, pos.Y, pos.Z);
	        Vector3 right = new Vector3(pos.X + width, pos.Y, pos.Z);
	        Vector3 up = new Vector3(pos.X, pos.Y, pos.Z - width);
            Vector3 down = new Vector3(pos.X, pos.Y, pos.Z + width);


	        AddLine(left, right, color, lifetime);
	        AddLine(up, down, color, lifetime);
        }

        public void AddText(String text, Vector2 pos, Color color, float lifetime)
        {
            AddText(text, new Vector3(pos.X, 0, pos.Y), color, lifetime);
        }

        /// <summary>
        /// Screen texts are in pixels and are not projected. Y is stored in position.Z, and Draw
        /// reads it back from there.
        /// </summary>
        public void AddScreenText(String text, Vector2 pos, Color color, float lifetime)
        {
            Text t = screen_text.AllocText();

            if (t == null) {
                return;
            }

            t.text = text;
            t.position = new Vector3(pos.X,0, pos.Y);
	        t.color = color;
            t.lifetime_left = lifetime;            
        }


        /// <summary>
        /// World-space text; Draw projects its position to the screen every frame.
        /// </summary>
        public void AddText(String text, Vector3 pos, Color color, float lifetime)
        {
            Text t = world_text.AllocText();

            if (t == null) {
                return;
            }

            t.text = text;
            t.position = pos;
            t.color = color;
            t.lifetime_left = lifetime;
        }

        /// <summary>
        /// anzeige von primitiven
        /// debug nach draw()
        /// </summary>
        public void Prepare()
        {
            // Only fills the vertex array. Without a Finish between calls, a repeat call appends
            // the same lines again until LinesAllocated is reached.
            lock (FreeLines)
            {
                foreach (Line l in UsedLines)
                {
                    DrawLine(l.start, l.end, l.color); 
                }
            }
        }

        /// <summary>
        /// Writes one line into the next vertex pair. Beyond LinesAllocated, further lines are
        /// dropped until Finish resets the count.
        /// </summary>
        private void DrawLine(Vector3 from, Vector3 to, Color color)
        {
            if (LinesUsed >= LinesAllocated)
            {
                return;
            }

            my_line_buffer[LinesUsed * 2].Color = color;
            my_line_buffer[LinesUsed * 2].Position = from;
            my_line_buffer[LinesUsed * 2 + 1].Color = color;
            my_line_buffer[LinesUsed * 2 + 1].Position = to;

            LinesUsed++;
        }

        public void Draw(GraphicsDevice device)
        {
            // Skipped when nothing was prepared. LineList reads 2 * LinesUsed vertices from the
            // start of the array.
            if (LinesUsed > 0)
            {
                device.DrawUserPrimitives(PrimitiveType.LineList, my_line_buffer, 0, LinesUsed, vpc_declaration);
            }

            my_batch.Begin();

            foreach (Text t in world_text.UsedTexts) {
                // Projects with the shared projection and view matrices and an identity world
                // matrix. Only X and Y of the result are used as the pixel position.
                Vector3 p = device.Viewport.Project(t.position, globals.proj, globals.view, Matrix.Identity);

                float screenX = p.X;
                float screenY = p.Y;

                my_batch.DrawString(my_font, t.text, new Vector2(screenX, screenY), t.color);
            }

            foreach (Text t in screen_text.UsedTexts)
            {
                my_batch.DrawString(my_font, t.text, new Vector2(t.position.X, t.position.Z), t.color);
            }

            my_batch.End();
        }

        /// <summary>
        /// Each resource is created only when it is missing, so repeated calls keep the existing
        /// declaration, batch and font. This must run before Draw, which uses my_batch and my_font.
        /// </summary>
        public void LoadContent(Microsoft.Xna.Framework.Game g)
        {
            if (vpc_declaration == null) 
            {
                vpc_declaration = VertexPositionColor.VertexDeclaration;
            }

            if (my_batch == null)
            {
                my_batch = new SpriteBatch(g.GraphicsDevice);
            }

            if (my_font == null)
            {
                my_font = g.Content.Load<SpriteFont>("Content/Titillium22");
            }
        }

        /// <summary>
        /// Resets the vertex count after Draw, so the next Prepare starts writing at the front of
        /// the buffer.
        /// </summary>
        public void Finish() 
        {
            LinesUsed = 0;
        }

        /// <summary>
        /// Ages the lines and both text pools by the elapsed seconds and recycles every entry that
        /// reaches zero or less.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            int line_count = 0;
            float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            lock (FreeLines)
            {
                // Same in-place removal as TextRealm.Update: the index stays put when an item is
                // removed.
                while (line_count < UsedLines.Count)
                {
                    Line l = UsedLines[line_count];
                    l.lifetime_left -= delta_time;

                    if (l.lifetime_left <= 0)
                    {
                        UsedLines.RemoveAt(line_count);
                        FreeLines.Push(l);
                    }
                    else
                    {
                        line_count++;
                    }
                }
            }


            world_text.Update(delta_time);
            screen_text.Update(delta_time);
        }
    }
}
