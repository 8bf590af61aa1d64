/*
 * Runs collision detection each frame for registered collidables, using a 4 by 4 spatial grid laid
 * over a square centred on CenterPoint, and spreads the work over a graph of jobs.
 * StartCalculation queues CollisionJob. In that graph, preparation jobs call
 * PrepareCollisionObjects on slices of the registered list and the projectile list is gathered,
 * then UpdateGrid bins objects by X/Z. After that, three grid jobs claim cells through a shared
 * interlocked counter, and projectile jobs run SpecialCollisionTest on their slices. Hits go into
 * a shared pair buffer under a lock. After WaitForCollision, SendCollectedEvents delivers them to
 * both game objects, or DiscardCollectedEvents drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SpaceGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolarStruggle.col
{
    public class CollisionManager
    {
        /// <summary>
        /// Keeps this frame's projectiles in my_projectiles so their special collision tests can be
        /// split into index ranges across several jobs.
        /// </summary>
        private class ProjectileCollisionManager
		{
			private CollisionManager my_manager;
			List<CollisionPair> my_pairs = new List<CollisionPair>(100);
			List<Projectile> my_projectiles = new List<Projectile>(2500);

			public ProjectileCollisionManager()
			{
				for(int i = 0; i < 100; i++)
				{
					my_pairs.Add(new CollisionPair(null,null));
				}
			}

			/// <summary>
			/// Rebuilds the list from the first AliveObjectCount entries of globals.objects and
			/// prepares each projectile's collidable on the way. AllocateSlotsToJobs reads the
			/// count this leaves, so this has to run first.
			/// </summary>
			public void UpdateProjectiles()
			{
				my_projectiles.Clear();
				for(int i=0;i<SpaceGame.globals.objects.AliveObjectCount;i++)
				{
					if(SpaceGame.globals.objects[i] is Projectile)
					{
						Projectile p = SpaceGame.globals.objects[i] as Projectile;
                        p.Collidable.PrepareCollisionObjects();
						my_projectiles.Add(p);
					}
				}
			}

			/// <summary>
			/// The range is half-open: first_projectile_index is tested and last_projectile_index
			/// is not.
			/// </summary>
			public void TestProjectileCollisions(int first_projectile_index, int last_projectile_index)
			{
				for(int i=first_projectile_index;i<last_projectile_index;i++)
				{
					my_projectiles[i].SpecialCollisionTest();
				}
			}

			/// <summary>
			/// Splits the projectiles into consecutive half-open ranges, and the last job takes the
			/// remainder. For 10 projectiles and 3 jobs, delta is 3, giving [0,3), [3,6), and then
			/// [6,10) because count has dropped to 4. With fewer projectiles than jobs, delta is 0,
			/// so every job but the last gets an empty range. An empty jobs array throws
			/// DivideByZeroException.
			/// </summary>
			public void AllocateSlotsToJobs(ProjectileCollisionJob[] jobs)
			{
				int count = my_projectiles.Count;
				int delta = count / jobs.Length;
				int load = 0;
				for(int i=0;i<jobs.Length;i++)
				{
					if(i == jobs.Length - 1)
					{
						jobs[i].SetTestRange(load,load + count);
					}
					else
					{
						jobs[i].SetTestRange(load,load + delta);
					}
					
					count-=delta;
					load+=delta;
				}
			}
		}

		/// <summary>
		/// A reusable slot for one detected hit, holding both collidables and the collision
		/// information for each side. SaveCollisionPair overwrites existing slots instead of
		/// allocating new ones.
		/// </summary>
		private class CollisionPair
		{
			public CollisionInformation FirstCI;
			public CollisionInformation SecondCI;
			public ICollidable First;
			public ICollidable Second;

			public CollisionPair(ICollidable first, ICollidable second) :
				this(first,second,ref CollisionInformation.Empty,ref CollisionInformation.Empty) {}

			public CollisionPair(ICollidable first, ICollidable second, ref CollisionInformation ci1, ref CollisionInformation ci2)
			{
				First = first;
				Second = second;
				FirstCI = ci1;
				SecondCI = ci2;
			}
		}

        /// <summary>
        /// The grid is ColumnCount by RowCount cells over an EntireGridSize square, so each cell is
        /// 12500 / 4 = 3125 units wide and high.
        /// </summary>
        private const int ColumnCount = 4;
        private const int RowCount = 4;
        private const float EntireGridSize = 12500;
        /// <summary>
        /// Lets UpdateGrid drop far objects by comparing squared distance from the centre, with no
        /// square root.
        /// </summary>
        private const float EntireGridSizeSquared = EntireGridSize * EntireGridSize;
		/// <summary>
		/// Added to coordinates relative to the centre so that the grid's left/top edge maps to 0.
		/// </summary>
		private const float EntireGridSizeOverTwo = EntireGridSize / 2.0f;

        /// <summary>
        /// Indexed [column, row]. UpdateGrid clears and refills it from the registered collidables.
        /// </summary>
        private List<ICollidable>[,] my_grid;

        /// <summary>
        /// Ticks spent on each cell in the last grid pass, shown by DrawCellProcessingTime.
        /// </summary>
        private long[,] my_grid_cell_processing_time;
        /// <summary>
        /// The next cell index to hand out. Grid jobs advance it atomically, and PrepareCollision
        /// resets it to 0.
        /// </summary>
        private int my_grid_next_undone_cell;
        private ProjectileCollisionManager my_projectile_manager = new ProjectileCollisionManager();
        private Vector3 my_center_point = Vector3.Zero;
        private List<ICollidable> my_registered_collidables = new List<ICollidable>(1000);
        /// <summary>
        /// Only the first my_pair_count slots hold this frame's hits. The list grows when more hits
        /// arrive, but slots are never removed.
        /// </summary>
        private List<CollisionPair> my_pairs = new List<CollisionPair>(100);
		private int my_pair_count = 0;

		private CollisionJob my_collision_job;

        private float my_grid_width;
        private float my_grid_height;


        /// <summary>
        /// Assumes a flat 2D play field.
        /// </summary>
        public Vector3 CenterPoint
        {
            get { return my_center_point; }
            set { my_center_point = value; }
        }

		

		

		/// <summary>
		/// Pre-creates 300 pair slots so ordinary frames reuse them. my_projectile_manager is set
		/// by its field initializer before this body runs, so CollisionJob can bind
		/// UpdateProjectiles.
		/// </summary>
		public CollisionManager()
		{
			for(int i=0;i<300;i++)
			{
				my_pairs.Add(new CollisionPair(null,null));
			}
			CreateGrid(EntireGridSize);
			my_collision_job = new CollisionJob(this);
		}

		/// <summary>
		/// After each collidable dumps its own state, writes one line per pair with geometry on
		/// both sides: "! " followed by the sum of the two displaced positions.
		/// </summary>
		public void DumpStateToTrace()
		{
			foreach(ICollidable c in my_registered_collidables)
			{
				c.DumpStateToTrace();
			}
			for(int i=0;i<my_pair_count;i++)
			{
				CollisionPair p = my_pairs[i];
				if(p.FirstCI.Geometry != null && p.SecondCI.Geometry != null)
				{
				Vector3 ttp = p.FirstCI.Geometry.DisplacedPosition + p.SecondCI.Geometry.DisplacedPosition;
				string s = ("! " + ttp.X + " " + ttp.Y + " " + ttp.Z);

				System.Diagnostics.Trace.WriteLine(s);
				}
			}
			
		}

        /// <summary>
        /// Reads the pair buffer without taking its lock, so it belongs after WaitForCollision.
        /// Resetting the count afterwards empties the buffer for the next frame.
        /// </summary>
        public void SendCollectedEvents()
        {
            this.SendCollisionEvents();
			my_pair_count = 0;
        }

		public void DiscardCollectedEvents()
		{
			my_pair_count = 0;
		}

		public void StartCalculation()
		{
			// Queues the whole job graph built in CollisionJob.
			SpaceGame.globals.jobSystem.AddJob(my_collision_job);
		}

		public void WaitForCollision()
		{
			my_collision_job.Join();
		}

		/// <summary>
		/// Divides the registered collidables into ranges for the preparation jobs, using the same
		/// split as AllocateSlotsToJobs: the last job takes whatever remains after the others each
		/// get count / jobs.Length.
		/// </summary>
		public void AllocatePreparationObjectsToJobs(CollisionObjectPreparationJob[] jobs)
		{
			int count = my_registered_collidables.Count;
			int delta = count / jobs.Length;
			int load = 0;

			for(int i=0;i<jobs.Length;i++)
			{
				if(i == jobs.Length - 1)
				{
					jobs[i].SetTestRange(load,load + count);
				}
				else
				{
					jobs[i].SetTestRange(load,load + delta);
				}
            	

				count-=delta;
				load+=delta;
			}
		}

		/// <summary>
		/// Tests every unordered pair once, since j starts at i + 1. Unlike the grid path, it
		/// applies no category or active filter.
		/// </summary>
		private void CheckCollisionUseBruteForce()
		{
			CollisionInformation ci1 = new CollisionInformation();
			CollisionInformation ci2 = new CollisionInformation();

			for (int i = 0; i < my_registered_collidables.Count; i++)
			{
				for (int j = i + 1; j < my_registered_collidables.Count; j++)
				{
					if (my_registered_collidables[i].CheckCollision(my_registered_collidables[j], ref ci1,ref ci2))
					{
						ICollidable first = my_registered_collidables[i];
						ICollidable second = my_registered_collidables[j];
                        this.SaveCollisionPair(first, second, ref ci1, ref ci2);
					}
				}
			}
		}

		/// <summary>
		/// Tests the segment against everything currently binned in the grid, so objects UpdateGrid
		/// left out are never found. Matches are appended and the list is not cleared first.
		/// </summary>
		public void FindPotentialCollidingObjects(ref LineSegment line, ref List<ICollidable> fill_into_list)
		{
			for(int i = 0; i < ColumnCount; i++)
			{
				for(int j = 0; j < RowCount; j++)
				{
                    List<ICollidable> partial_list = my_grid[i, j];//Get the parial grid
					for(int k = 0; k < partial_list.Count; k++)
					{
						if(partial_list[k].CheckCollision(ref line))
						{
							fill_into_list.Add(partial_list[k]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gives each side its own collision information, so First gets FirstCI and Second gets
		/// SecondCI. The debug arrows draw each penetration vector from the object's position.
		/// </summary>
		private void SendCollisionEvents()
		{
            for (int i = 0; i < my_pair_count; i++)
            {
                my_pairs[i].First.GameObject.CollidesWith(my_pairs[i].FirstCI);
                my_pairs[i].Second.GameObject.CollidesWith(my_pairs[i].SecondCI);

                if (SpaceGame.GameLocic.EnableDebugRenderer)
                {
                    SpaceGame.DebugRenderer.Instance.AddArrow(my_pairs[i].Second.GameObject.Position, my_pairs[i].Second.GameObject.Position + my_pairs[i].SecondCI.Penetration,
                        Color.Red, 0.25f);
                    SpaceGame.DebugRenderer.Instance.AddArrow(my_pairs[i].First.GameObject.Position, my_pairs[i].First.GameObject.Position + my_pairs[i].FirstCI.Penetration,
                        Color.Red, 0.25f);
                }
            }
		}

		/// <summary>
		/// Each job keeps claiming cells until none are left, so cells are spread dynamically over
		/// however many jobs run. Within a cell, only pairs with l &gt; k are tested, so each pair
		/// is tested once.
		/// </summary>
		private void CheckCollisionUseGrid(int instance_id)
		{
			int i=0, j=0;
			
			CollisionInformation ci1 = new CollisionInformation();
			CollisionInformation ci2 = new CollisionInformation();
			
			while(AllocateGridCellForWork(ref i, ref j))
			{
				long before = SpaceGame.JobProfiler.TicksNow;

				for (int k = 0; k < my_grid[i, j].Count; k++)
				{
					ICollidable col1 = my_grid[i,j][k];
					//Check within a grid cell
					for (int l = k + 1; l < my_grid[i, j].Count; l++ )
					{
						ICollidable col2 = my_grid[i,j][l];
						
                        if (!IsNoTestNeeded(col2, col1))
						{
							if (col1.CheckCollision(my_grid[i, j][l],ref ci1, ref ci2))
							{
                                this.SaveCollisionPair(col1,my_grid[i,j][l], ref ci1, ref ci2);
							}
						}
					}
					
					// Neighbours are right, down, down-right and up-right only. The opposite four
					// are covered when those cells run, so each pair of adjacent cells is compared
					// from one side.
					if (i + 1 < ColumnCount)
					{
						this.CheckCollisionList(col1, my_grid[i + 1, j]);
					}
					if (j + 1 < RowCount)
					{
						this.CheckCollisionList(col1, my_grid[i, j + 1]);
					}
					if (i + 1 < ColumnCount && j + 1 < RowCount)
					{
						this.CheckCollisionList(col1, my_grid[i + 1, j + 1]);
					}
					if (i + 1 < ColumnCount && j - 1 >= 0)
					{
						this.CheckCollisionList(col1, my_grid[i + 1, j - 1]);
					}
				}

				long after = SpaceGame.JobProfiler.TicksNow;

				long needed = after - before;

				// Records the time for this cell only, after its neighbour tests are included.
				my_grid_cell_processing_time[i, j] = needed;

			}
		}

		/// <summary>
		/// Colours each cell from green to red by its time relative to the slowest cell. For
		/// example, 50 ticks against a maximum of 200 gives 0.25. Cells are 3 pixel squares at a 4
		/// pixel pitch, starting 16 pixels left of resX.
		/// </summary>
		public void DrawCellProcessingTime(SpriteBatch into, Texture2D plain_white)
		{
			long max_load = 0;
            
			for(int i = 0; i < ColumnCount; i++)
			{
				for(int j = 0; j < RowCount; j++)
				{
					max_load = Math.Max(my_grid_cell_processing_time[i,j],max_load);
				}
			}

			float max_load_f = max_load; //so we can work with it

			int space = 16;
            
            for(int i = 0; i < ColumnCount; i++)
			{
				for(int j = 0; j < RowCount; j++)
				{
					float load = my_grid_cell_processing_time[i, j] / max_load_f;
					//A little hack, this depends on the current resolution
					into.Draw(plain_white, new Rectangle(i * 4 - space + SpaceGame.globals.resX, j * 4, 3, 3),
						Color.Lerp(Color.Green, Color.Red, load));
				}
			}

		}

        /// <summary>
        /// Same layout as DrawCellProcessingTime, but coloured by how many objects each cell holds.
        /// </summary>
        public void DrawCellLoad(SpriteBatch into, Texture2D plain_white)
        {
            long max_load = 0;

            for (int i = 0; i < ColumnCount; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    max_load = Math.Max(my_grid[i, j].Count, max_load);
                }
            }

            float max_load_f = max_load; //so we can work with it

            int space = 16;

            for (int i = 0; i < ColumnCount; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    float load = my_grid[i, j].Count / max_load_f;
                    //A little hack, this depends on the current resolution
                    into.Draw(plain_white, new Rectangle(i * 4 - space + SpaceGame.globals.resX, j * 4, 3, 3),
                        Color.Lerp(Color.Green, Color.Red, load));
                }
            }

        }

		/// <summary>
		/// Returns true when the pair can be skipped. A null side is still tested, and an inactive
		/// side is skipped. Two All categories are always tested. Otherwise each side's
		/// CollidesCategory must share a bit with the other's CollisionCategory, in both
		/// directions.
		/// </summary>
		private bool IsNoTestNeeded(ICollidable to_test, ICollidable act)
		{
			if (act == null || to_test == null)
				return false;
			// Check if test is needed
			if(!act.GameObject.isActive || !to_test.GameObject.isActive) //don't test inactive obj's
			{
				return true;
			}
			if (to_test.CollisionCategory == eCollisionCategory.All && act.CollisionCategory == eCollisionCategory.All)
			{
				return false;
			}
			if(((act.CollidesCategory & to_test.CollisionCategory)== 0) ||
				((to_test.CollidesCategory & act.CollisionCategory) == 0))
			{
				return true;					
			}
		
			return false;
		}

        /// <summary>
        /// Grid jobs call this from several threads at once, so the lock guards both the slot
        /// writes and my_pair_count. Once the preallocated slots run out, new pairs are appended.
        /// </summary>
        public void SaveCollisionPair(ICollidable first, ICollidable second, ref CollisionInformation first_ci, ref CollisionInformation second_ci)
		{
			lock(my_pairs)
			{
				if(my_pair_count < my_pairs.Count)
				{
					my_pairs[my_pair_count].First = first;
					my_pairs[my_pair_count].Second = second;
					
					my_pairs[my_pair_count].FirstCI = first_ci;
					my_pairs[my_pair_count].SecondCI = second_ci;

					my_pair_count++;
				}
				else
				{
					my_pairs.Add(new CollisionPair(first,second,ref first_ci,ref second_ci));
					my_pair_count++;
				}
			}
		}

		/// <summary>
		/// Collects everything in a square of (2 * grid_range + 1) cells per side around pos,
		/// clamped to the grid. For example, pos in cell (0,2) with range 1 covers columns 0 to 1
		/// and rows 1 to 3. If pos maps outside the grid, nothing is added. Results are appended to
		/// list.
		/// </summary>
		public void GetObjectsInRange(Vector3 pos, int grid_range, ref List<ICollidable> list)
		{
			Point in_grid = new Point();

			if(this.GetGridIndexOfPosition(pos - my_center_point, ref in_grid))
			{
				//si,sj = w, h des kleinsten quadrats (aufgespannt um position)
				int si = in_grid.X, sj = in_grid.Y;
				//ei,ej = w, h des großten quadrats (aufgespannt um position)
				int ei = si + grid_range, ej = sj + grid_range;
				si -= grid_range;
				sj -= grid_range;

				if(si < 0) { si = 0;}
				if(sj < 0) { sj = 0;}
				if(ei >= my_grid.GetLength(0)) { ei = my_grid.GetLength(0) - 1;}
				if(ej >= my_grid.GetLength(1)) { ej = my_grid.GetLength(1) - 1;}
				

				//Wenn grid_range == 0 ist, kommt rechteck aus si,sj und ei,ej nicht >= und <= heraus
				for(int i=si;i<=ei;i++)
				{
					for(int j=sj;j<=ej;j++)
					{
                        List<ICollidable> local_list = my_grid[i, j];
                        int count = local_list.Count;
						for(int k=0;k<count;k++)
						{
                            if (local_list[k] == null)
							{
								throw new InvalidOperationException("irgendwas ging falsch da null in Liste ist");
							}
							list.Add(local_list[k]);
						}
					}
				}
				if(list.Contains(null))
				{
					throw new InvalidOperationException("irgendwas ging falsch da null in Liste ist");
				}
			}
		}

		/// <summary>
		/// With save set, a hit is stored for later delivery. Without it, CollidesWith runs at once
		/// on the calling thread.
		/// </summary>
		private void CheckCollisionList(ICollidable collidable, List<ICollidable> collision_list, bool save)
		{
            CollisionInformation ci = CollisionInformation.Empty;
            CollisionInformation ci2 = CollisionInformation.Empty;

			for (int i = 0; i < collision_list.Count; i++)
			{
                if (!IsNoTestNeeded(collidable, collision_list[i]))
				{
                    var result = collidable.CheckCollision(collision_list[i], ref ci, ref ci2);
                    if (result)
                    {
                        if (save)
                        {
                            this.SaveCollisionPair(collidable, collision_list[i], ref ci, ref ci2);
                        }
                        else //Pseudo-Save
                        {
                            collidable.GameObject.CollidesWith(ci);
                            collision_list[i].GameObject.CollidesWith(ci2);
                        }
                    }
				}
			}
		}

		public void CheckCollisionList(ICollidable collidable, List<ICollidable> collision_list)
		{
			this.CheckCollisionList(collidable,collision_list,true);
		}

		//Dirty
		private void PrepareCollision(int start_index, int end_index)
		{
			for (int i=start_index;i<end_index;i++)
			{
				my_registered_collidables[i].PrepareCollisionObjects();
			}

			ResetGridStatus();
		}

		private void PrepareCollision()
		{
			this.PrepareCollision(0, my_registered_collidables.Count);
		}

        /// <summary>
        /// Null throws ArgumentException, and a duplicate returns false. The duplicate check scans
        /// the whole list.
        /// </summary>
        public bool RegisterCollidable(ICollidable collidable)
        {
			if(collidable == null)
			{
				throw new ArgumentException("Darf nicht null reggen");
			}

			if(my_registered_collidables.Contains(collidable))
			{
				return false;
			}
			else
			{
				my_registered_collidables.Add(collidable);
				return true;
			}
			
        }

		public bool UnregisterCollidable(ICollidable collidable)
		{
			// Returns false when the collidable was not registered.
			return my_registered_collidables.Remove(collidable);			
		}

		public void ClearCollidables()
		{
			my_registered_collidables.Clear();
		}

		/// <summary>
		/// Cell size comes from EntireGridSize whatever size is passed, and the timing array is
		/// recreated along with the lists.
		/// </summary>
		public void CreateGrid(float size)
        {
			size = EntireGridSize;
			my_grid = new List<ICollidable>[ColumnCount, RowCount];

			my_grid_cell_processing_time = new long[ColumnCount, RowCount];

			my_grid_width = size / ColumnCount;
			my_grid_height = size / RowCount;
				
			for (int i = 0; i < ColumnCount; i++)
			{
				for (int j = 0; j < RowCount; j++)
				{
					my_grid[i, j] = new List<ICollidable>(20);
				}
			}
        }

		private void ResetGridStatus()
		{
			my_grid_next_undone_cell = 0;
		}

		private bool AllocateGridCellForWork(ref int column, ref int row)
		{
			// Increment returns the new value, so subtracting 1 gives an index claimed by exactly
			// one caller across threads.
			int index = System.Threading.Interlocked.Increment(ref my_grid_next_undone_cell) - 1;

			if(index < ColumnCount * RowCount)
			{
				// For example, index 6 gives column 6 % 4 = 2 and row 6 / 4 = 1. This relies on
				// ColumnCount and RowCount being equal.
				column = index % ColumnCount;
				row = index / RowCount;

				if(row >= RowCount || column >= ColumnCount)
				{
					throw new InvalidOperationException();
				}
				return true;
			}
			else
				return false;
		}

        /// <summary>
        /// Updates the collision manager.
        /// </summary>
        public void UpdateGrid()
        {
			// Objects farther than 12500 from the centre are skipped early. Those nearer, but
			// outside the grid square, are rejected by GetGridIndexOfPosition.
			ClearGrid();
            Point temp = new Point();
			for(int i=0;i<my_registered_collidables.Count;i++)
			{
                if ((my_registered_collidables[i].Position - my_center_point).LengthSquared() > EntireGridSizeSquared)
                {
                    continue; //Object is out of bound. no test for collision needed. for optimisation not in this loop
                }
                if (my_registered_collidables[i] == null)
				{
					throw new InvalidOperationException("irgendwas ging falsch da null in Liste ist");
				}
                else if(GetGridIndexOfPosition(my_registered_collidables[i].Position - my_center_point, ref temp))
                {
                    my_grid[temp.X, temp.Y].Add(my_registered_collidables[i]);
                }
			}

        }

		/// <summary>
		/// Uses X and Z as the plane and ignores Y. For example, (-6000, y, 4000) shifts to (250,
		/// 10250) and maps to cell (0, 3). Returns false when the index falls outside the grid.
		/// </summary>
		private bool GetGridIndexOfPosition(Vector3 v, ref Point xy_index)
		{
			Vector2 v2d = new Vector2(v.X, v.Z);
			v2d.X += EntireGridSizeOverTwo;
			v2d.Y += EntireGridSizeOverTwo;
			
			xy_index.X = (int)(v2d.X / my_grid_width);
			xy_index.Y = (int)(v2d.Y / my_grid_height);

			if (xy_index.X >= 0 && xy_index.X < ColumnCount &&
				xy_index.Y >= 0 && xy_index.Y < RowCount)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void ClearGrid()
		{
			for (int i = 0; i < ColumnCount; i++)
			{
				for (int j = 0; j < RowCount; j++)
				{
					my_grid[i,j].Clear();
				}
			}
		}

		/// <summary>
		/// Builds the fixed job graph once, and StartCalculation reuses it every frame.
		/// </summary>
		private class CollisionJob : Job
		{
			CollisionObjectPreparationAllocationJob my_allocate_prepare_job;
			CollisionObjectPreparationJob[] my_preparation_jobs;
			DelegateJob my_update_grid_job;
			DelegateJob my_update_projectiles_job;

			Job my_preperation;

			ProjectileCollisionAllocationJob my_projectile_preparation;
			ProjectileCollisionJob[] my_projectiles_collision;

			Job my_object_collision;

			public CollisionJob(CollisionManager cm) : base("Collision")
			{
				// Gathers projectiles as part of the preparation stage, alongside the preparation
				// allocation.
				my_update_projectiles_job = new DelegateJob("PU", cm.my_projectile_manager.UpdateProjectiles);
				//prepare
				my_allocate_prepare_job = new CollisionObjectPreparationAllocationJob(null,cm);
				// Only one preparation job, so it receives the whole registered list.
				my_preparation_jobs = new CollisionObjectPreparationJob[1];

				for(int i=0;i<my_preparation_jobs.Length;i++)
				{
					CollisionObjectPreparationJob job =
						new CollisionObjectPreparationJob(i, my_allocate_prepare_job,cm);
					my_preparation_jobs[i] = job;
				}

				my_allocate_prepare_job.SetJobs(my_preparation_jobs);

				for(int i=0;i<my_preparation_jobs.Length;i++)
				{
					this.AddSubTask(my_preparation_jobs[i]);
				}

				my_preperation = new Job("Preparation");
				my_preperation.AddSubTask(my_allocate_prepare_job);
				my_preperation.AddSubTask(my_update_projectiles_job);

				// The grid update is created depending on the preparation job, which holds both
				// the preparation allocation and the projectile gathering.
				my_update_grid_job = new DelegateJob("UG",cm.UpdateGrid, my_preperation);

				//object
				my_object_collision = new Job("GC",my_update_grid_job);
				for(int i=0;i<3;i++)
				{
					my_object_collision.AddSubTask(new GridCollisionJob(i, null, cm));
				}
				
				//bullets
				my_projectile_preparation = new ProjectileCollisionAllocationJob(my_update_grid_job,cm.my_projectile_manager);
				my_projectiles_collision = new ProjectileCollisionJob[3];

				for(int i=0;i<3;i++)
				{
					ProjectileCollisionJob job =
						new ProjectileCollisionJob(i,my_projectile_preparation,cm.my_projectile_manager);
					my_projectiles_collision[i] = job;
				}

				my_projectile_preparation.SetJobs(my_projectiles_collision);
				
				for(int i=0;i<3;i++)
				{
					this.AddSubTask(my_projectiles_collision[i]);
				}

				//main job
				
				this.AddSubTask(my_preperation);
				// With the preparation job added above, these are the top-level stages. Order
				// between them comes from the dependencies passed to each job.
				this.AddSubTask(my_update_grid_job);
				this.AddSubTask(my_object_collision);
				this.AddSubTask(my_projectile_preparation);
			}
			

		}


		/// <summary>
		/// Assigns projectile index ranges to the three projectile collision jobs, which are
		/// created depending on it.
		/// </summary>
		private class ProjectileCollisionAllocationJob : Job
		{
			CollisionManager.ProjectileCollisionManager my_projectile_collision_manager;
			ProjectileCollisionJob[] my_collision_jobs;

			public ProjectileCollisionAllocationJob(Job depends_on, ProjectileCollisionManager p_col_mgr)
				: base("PCA")
			{
				this.my_depends_on = depends_on;
				my_projectile_collision_manager = p_col_mgr;
			}

			protected override void DoStuff()
			{
				my_projectile_collision_manager.AllocateSlotsToJobs(my_collision_jobs);
			}

			public void SetJobs(ProjectileCollisionJob[] collision_jobs)
			{
				my_collision_jobs = collision_jobs;
			}
		}

		/// <summary>
		/// Prepares the collision objects in its range [my_start_index, my_end_index), which its
		/// allocation job sets before it runs.
		/// </summary>
		public class CollisionObjectPreparationJob : Job
		{
			private int my_job_id;
			private int my_start_index, my_end_index;

			private CollisionManager my_collision_manager;

			public CollisionObjectPreparationJob(int partial_index, Job depends_on, CollisionManager col_mgr) : base("CP("+partial_index+")")
			{
				this.my_job_id = partial_index;
				this.my_depends_on = depends_on;
				this.my_collision_manager = col_mgr;
			}

			protected override void DoStuff()
			{
				this.my_collision_manager.PrepareCollision(my_start_index, my_end_index);
			}

			public void SetTestRange(int first, int first_not_to_test)
			{
				my_start_index = first;
				my_end_index = first_not_to_test;
			}
		}

		/// <summary>
		/// Sets the preparation jobs' ranges from the current registered count.
		/// </summary>
		private class CollisionObjectPreparationAllocationJob : Job
		{
			CollisionManager my_collision_manager;
			CollisionObjectPreparationJob[] my_preparation_jobs;

			public CollisionObjectPreparationAllocationJob(Job depends_on, CollisionManager col_mgr)
				: base("CollisionObjectPreparationAllocation")
			{
				this.my_depends_on = depends_on;
				my_collision_manager = col_mgr;
			}

			protected override void DoStuff()
			{
                my_collision_manager.AllocatePreparationObjectsToJobs(my_preparation_jobs);
			}

			public void SetJobs(CollisionObjectPreparationJob[] preparation_jobs)
			{
				my_preparation_jobs = preparation_jobs;
			}
		}

		/// <summary>
		/// Runs SpecialCollisionTest on its projectile slice, which
		/// ProjectileCollisionAllocationJob sets.
		/// </summary>
		private class ProjectileCollisionJob : Job
		{
			private int my_job_id;
			private int my_start_index, my_end_index;

			private CollisionManager.ProjectileCollisionManager my_projectile_collision_manager;

			public ProjectileCollisionJob(int partial_index, Job depends_on, ProjectileCollisionManager p_col_mgr) : base("PC("+partial_index+")")
			{
				this.my_job_id = partial_index;
				this.my_depends_on = depends_on;
				my_projectile_collision_manager = p_col_mgr;
			}

			protected override void DoStuff()
			{
				my_projectile_collision_manager.TestProjectileCollisions(my_start_index, my_end_index);
			}

			public void SetTestRange(int first, int first_not_to_test)
			{
				my_start_index = first;
				my_end_index = first_not_to_test;
			}
		}

        #region Private ThreadPoolsupport

		/// <summary>
		/// Each instance pulls cells from the shared counter until all ColumnCount * RowCount cells
		/// are taken.
		/// </summary>
		private class GridCollisionJob : Job
		{
			private int my_job_id;
			private CollisionManager my_collision_manager;
			public GridCollisionJob(int job_index, Job depends_on, CollisionManager col_mgr) : base("GC("+job_index+")")
			{
				my_job_id = job_index;
				this.my_depends_on = depends_on;
				this.my_collision_manager = col_mgr;
			}

			protected override void DoStuff()
			{
				my_collision_manager.CheckCollisionUseGrid(my_job_id);
			}
		}



		

        #endregion
    }
}
