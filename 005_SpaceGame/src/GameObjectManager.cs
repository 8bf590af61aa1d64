/*
 * Keeps the set of live game objects and drives their per-frame update and drawing. Objects enter
 * through InsertObject or SpawnObject, which adds them to the alive list and to the render queue
 * chosen by their RenderPriority. Deletion is two-step: ScheduleObjectForDeletion only records the
 * object, and RemoveScheduledObjectsFromAliveList later takes it out of the alive list, raises
 * GameObjectDestroyed and drops it from its render queue. Draw walks the nine render queues in
 * ascending index order. The derived manager also sorts objects into typed category lists and
 * replaces the drawing of some queues with custom drawing, each queue having a static debug
 * toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
  internal class GameObjectManager
  {
    public event Action<GameObject> GameObjectSpawned;
    public event Action<GameObject> GameObjectDestroyed;
    /*
     * List containing all alive gameobjects
     * */
    List<GameObject> my_alive_game_objects = new List<GameObject>(250);
    /*
     * Array of lists of all alive GameObjects sorted by render priority
     * */
    List<GameObject>[] my_render_priority_sorted_objects = new List<GameObject>[9];
    /*
     * List containing all gameobjects scheduled for deletion
     */
    List<GameObject> my_sheduled_for_removal_objects = new List<GameObject>(50);

    /// <summary>
    /// Each RenderPriority value, cast to int, is used as an index into this nine-element array, so
    /// every priority must fall in 0 to 8.
    /// </summary>
    public GameObjectManager()
    {
      for (int i = 0; i < my_render_priority_sorted_objects.Length; ++i)
        my_render_priority_sorted_objects[i] = new List<GameObject>(1000);
    }

    protected virtual void OnGameObjectSpawned(GameObject game_object)
    {
      if (this.GameObjectSpawned != null)
        GameObjectSpawned(game_object);

      // Event handlers run before the object is placed in its render queue.
      this.AddObjectToRenderQueues(game_object);
    }

    protected virtual void OnGameObjectDestroyed(GameObject game_object)
    {
      if (this.GameObjectDestroyed != null)
        GameObjectDestroyed(game_object);

      // Handlers run first, so during the event the object is still in its render queue.
      game_object.NotifyRemovedFromObjectManager();
      // The queue is picked by reading RenderPriority again, so it must hold the same value as at
      // spawn; otherwise the object is not found and stays in its old queue.
      this.RemoveObjectFromRenderQueue(game_object);
    }

    /*
     * Spawn an GameObject and inserting it into the world
     */
    public GameObject InsertObject(GameObject game_object)
    {
      // Duplicates are rejected by a linear search, so each insert costs time proportional to the
      // alive count.
      if (my_alive_game_objects.Contains(game_object))
        throw new InvalidOperationException("Tried to add object twice, dont use AddObject for Spaceships anymore.");

      my_alive_game_objects.Add(game_object);
      this.OnGameObjectSpawned(game_object);

      return game_object;
    }

    /*
     * Spawn an GameObject and inserting it into the world
     */
    public T SpawnObject<T>() where T : GameObject, new()
    {
      return InsertObject(new T()) as T;
    }

    public void ScheduleObjectForDeletion(GameObject game_object)
    {
      // Only objects that are currently alive can be scheduled; anything else throws.
      int n = my_alive_game_objects.IndexOf(game_object);

      if (n == -1)
        throw new InvalidOperationException("Cannot schedule object " + game_object + " for deletion because it does not exist in the manager!");
      // Scheduling the same object again is ignored, so it is destroyed only once per flush.
      if (my_sheduled_for_removal_objects.Contains(game_object))
        return;

      my_sheduled_for_removal_objects.Add(game_object);
    }

    public void ScheduleObjectsForDeletion(List<GameObject> objects)
    {
      for (int i = 0; i < objects.Count; ++i)
        this.ScheduleObjectForDeletion(objects[i]);
    }

    /*
     * Remove all alive objects from the world.
     */
    public virtual void PurgeWorld()
    {
      // Loops over a copy, so changes made to the alive list while objects are being removed do
      // not alter which objects are visited.
      var l = new List<GameObject>(my_alive_game_objects);

      for (int i = 0; i < l.Count; ++i)
        l[i].remove();

      // Flushes the scheduled list; if any object is still alive afterwards, the check below
      // throws.
      this.RemoveScheduledObjectsFromAliveList();

      if (this.AliveObjectCount != 0)
        throw new InvalidOperationException("PurgeWorld tried to remove all objects, but AliveObjectCount is still greater than 0 after all alive objects were removed!");
    }

    /*
     * Update all objects in game
     */
    public virtual void Update(GameTime time)
    {
      // The count is read once before the loop. Objects inserted during an update are appended
      // past that bound and first update next frame, and removals only take effect at the flush,
      // so indices stay valid.
      for (int i = AliveObjectCount, n = 0; n < i; ++n)
        this.my_alive_game_objects[n].UpdateObject(time);
    }

    private void AddObjectToRenderQueues(GameObject game_object)
    {
      RenderPriority n = game_object.RenderPriority;
      my_render_priority_sorted_objects[(int)n].Add(game_object);
    }

    private void RemoveObjectFromRenderQueue(GameObject game_object)
    {
      my_render_priority_sorted_objects[(int)game_object.RenderPriority].Remove(game_object);
    }

    public virtual void Draw()
    {
      // Process all queues
      for (int i = 0; i < 9; ++i)
        this.OnProcessRenderQueue((RenderPriority)i);
    }

    /// <summary>
    /// Called once per render queue in accending order.
    /// </summary>
    /// <param name="queue_id">In which priority queue are we?</param>
    protected virtual void OnProcessRenderQueue(RenderPriority queue_id)
    {
      List<GameObject> rq = my_render_priority_sorted_objects[(int)queue_id];
      // The count is fixed before drawing, so objects added to this queue during the pass are not
      // drawn until the next frame.
      for (int i = rq.Count, n = 0; n < i; ++n)
        rq[n].draw();
    }

    /*
     * Removes all items that are in the
     * sheduled_for_deletion list from the alive list
     * and notifies about their removal.
     */
    public void RemoveScheduledObjectsFromAliveList()
    {
      for (int i = 0; i < this.my_sheduled_for_removal_objects.Count; ++i)
      {
        // The object leaves the alive list before its destroyed notification fires, so handlers no
        // longer find it there.
        my_alive_game_objects.Remove(my_sheduled_for_removal_objects[i]);
        this.OnGameObjectDestroyed(this.my_sheduled_for_removal_objects[i]);
      }

      // Clearing only after the loop keeps the indices stable while destroyed handlers run.
      this.my_sheduled_for_removal_objects.Clear();
    }

    public int AliveObjectCount
    {
      get { return my_alive_game_objects.Count; }
    }

    public GameObject this[int n]
    {
      get { return my_alive_game_objects[n]; }
    }
  }


  /// <summary>
  /// Extends the manager with per-type lists kept in step with spawn and destroy, and with custom
  /// drawing for some render queues.
  /// </summary>
  internal class CategorizedGameObjectManager : GameObjectManager
  {
    List<Asteroid> my_asteroids = new List<Asteroid>(2000);
    List<Planet> my_planets = new List<Planet>(25);
    List<Nebular> my_nebulars = new List<Nebular>(25);
    List<ShockWave> my_shockwaves = new List<ShockWave>(25);
    List<SpaceShip> my_spaceships = new List<SpaceShip>(25);

    /*
     * Returns all alive objects in one category.
     */
    public List<Asteroid> Asteroids
    {
      get { return my_asteroids; }
    }
    /*
     * Returns all alive objects in one category.
     */
    public List<Planet> Planets
    {
      get { return my_planets; }
    }
    /*
     * Returns all alive objects in one category.
     */
    public List<Nebular> Nebulars
    {
      get { return my_nebulars; }
    }
    /*
     * Returns all alive objects in one category.
     */
    public List<ShockWave> Shockwaves
    {
      get { return my_shockwaves; }
    }
    /*
     * Returns all alive objects in one category.
     */
    public List<SpaceShip> Spaceships
    {
      get { return my_spaceships; }
    }

    protected override void OnGameObjectSpawned(GameObject game_object)
    {
      // The object is added to its category before base raises the spawned event, so handlers
      // already see it in the typed lists.
      AddGameObjectToCategoriesIfApplicable(game_object);
      base.OnGameObjectSpawned(game_object);
    }

    protected override void OnGameObjectDestroyed(GameObject game_object)
    {
      // The object is removed from its category before base raises the destroyed event.
      RemoveGameObjectFromCategoriesIfApplicable(game_object);
      base.OnGameObjectDestroyed(game_object);
    }

    private void AddGameObjectToCategoriesIfApplicable(GameObject game_object)
    {
      // Projectiles go into no category list.
      if (game_object is Projectile)
        return;
      // Only the first matching type in this order receives the object. The removal chain below
      // uses the same order, so an object is removed from the same list it was added to.
      if (game_object is Asteroid)
        my_asteroids.Add(game_object as Asteroid);
      else if (game_object is Nebular)
        my_nebulars.Add(game_object as Nebular);
      else if (game_object is Planet)
        my_planets.Add(game_object as Planet);
      else if (game_object is ShockWave)
        my_shockwaves.Add(game_object as ShockWave);
      else if (game_object is SpaceShip)
        my_spaceships.Add(game_object as SpaceShip);
    }

    private void RemoveGameObjectFromCategoriesIfApplicable(GameObject game_object)
    {
      if (game_object is Projectile)
        return;
      if (game_object is Asteroid)
        my_asteroids.Remove(game_object as Asteroid);
      else if (game_object is Nebular)
        my_nebulars.Remove(game_object as Nebular);
      else if (game_object is Planet)
        my_planets.Remove(game_object as Planet);
      else if (game_object is ShockWave)
        my_shockwaves.Remove(game_object as ShockWave);
      else if (game_object is SpaceShip)
        my_spaceships.Remove(game_object as SpaceShip);
    }

    #region --- Debug toggles ---

    /// <summary>
    /// Every queue starts enabled.
    /// </summary>
    static bool[] GenRenderQueueEnabledArray()
    {
      bool[] arr = new bool[9];

      for (int i = 0; i < arr.Length; ++i)
        arr[i] = true;

      return arr;
    }

    /// <summary>
    /// Static, so a toggle affects every manager instance. Only six queues have a toggle; the rest
    /// stay true.
    /// </summary>
    static bool[] RenderQueueEnabled = GenRenderQueueEnabledArray();

    [Velronor.GUI.DebugMenu.DebugMenuItemBoolean("Rendering.Queues.Skybox", Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
    static public bool RenderQueueEnabled_Skybox
    {
      get { return RenderQueueEnabled[(int)RenderPriority.Skybox]; }
      set { RenderQueueEnabled[(int)RenderPriority.Skybox] = value; }
    }

    [Velronor.GUI.DebugMenu.DebugMenuItemBoolean("Rendering.Queues.Nebular", Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
    static public bool RenderQueueEnabled_Nebular
    {
      get { return RenderQueueEnabled[(int)RenderPriority.Nebular]; }
      set { RenderQueueEnabled[(int)RenderPriority.Nebular] = value; }
    }

    [Velronor.GUI.DebugMenu.DebugMenuItemBoolean("Rendering.Queues.Projectile", Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
    static public bool RenderQueueEnabled_Projectile
    {
      get { return RenderQueueEnabled[(int)RenderPriority.Projectile]; }
      set { RenderQueueEnabled[(int)RenderPriority.Projectile] = value; }
    }

    [Velronor.GUI.DebugMenu.DebugMenuItemBoolean("Rendering.Queues.Shockwave", Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
    static public bool RenderQueueEnabled_Shockwave
    {
      get { return RenderQueueEnabled[(int)RenderPriority.Shockwave]; }
      set { RenderQueueEnabled[(int)RenderPriority.Shockwave] = value; }
    }

    [Velronor.GUI.DebugMenu.DebugMenuItemBoolean("Rendering.Queues.Planet", Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
    static public bool RenderQueueEnabled_Planet
    {
      get { return RenderQueueEnabled[(int)RenderPriority.Planet]; }
      set { RenderQueueEnabled[(int)RenderPriority.Planet] = value; }
    }

    [Velronor.GUI.DebugMenu.DebugMenuItemBoolean("Rendering.Queues.Generic", Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
    static public bool RenderQueueEnabled_GenericObject
    {
      get { return RenderQueueEnabled[(int)RenderPriority.GenericObject]; }
      set { RenderQueueEnabled[(int)RenderPriority.GenericObject] = value; }
    }

    #endregion

    protected override void OnProcessRenderQueue(RenderPriority queue_id)
    {
      // A disabled queue skips everything below, including the extra batch draw after the
      // projectile queue.
      if (RenderQueueEnabled[(int)queue_id])
      {
        switch (queue_id)
        {
          // Asteroid queue objects are never drawn here.
          case RenderPriority.Asteroid: break;
          case RenderPriority.Skybox:
            // The skybox queue draws the global sky box instead of the objects held in that queue.
            globals.skyBox.draw();
            break;
          case RenderPriority.PlanetaryRings:
            // This queue draws planet rings and then spaceship shields from the category lists
            // instead of the objects in the queue.
            foreach (var a in my_planets)
              a.drawRings();
            foreach (var a in my_spaceships)
              a.draw_shield();
            break;
          default:
            base.OnProcessRenderQueue(queue_id);
            break;
        }
        // After the projectile queue's own objects are drawn, ManualDraw is called on the global
        // quad batches.
        if (queue_id == RenderPriority.Projectile)
          globals.quadBatches.ManualDraw();
      }
    }
  }
}
