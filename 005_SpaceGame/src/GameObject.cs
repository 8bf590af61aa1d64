#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SolarStruggle.col;
using System.Diagnostics;
using System.Runtime.CompilerServices;
#endregion

namespace SpaceGame
{

	public class GameObject : IAudioEmitter
	{
		public bool isActive = true;				// siehe ObjectManager
		private string name = "";						// der Name des Objektes
		private string description = "";				// die Beschreibung des Objekts
		private Model model;							// das Modell
		protected Vector3 position = Vector3.Zero;		// Position (x,y,z)
		private Vector3 lastPosition = Vector3.Zero;	// Position im letzten Frame
		public Vector3 rotation = Vector3.Zero;			// Rotation um (x,y,z)
		protected Vector3 scale = new Vector3(1.0f);	// Scale (x,y,z)
		private Vector2 markerSize = Vector2.Zero;		// Größe auf dem Radar
		private float rotationSpeed;					// Rotationsgeschwindigkeit
		private bool defaultLighting = true;			// Default-Lighting ja/nein
		public BoundingSphere viewRange = new BoundingSphere();
		private float bs_Radius;						// Bounding-Sphere-Radius
		private GameObject owner;						// Der Besitzer
		/// <summary>
		/// Backing field of Velocity.
		/// </summary>
		protected Vector3 ac = Vector3.Zero;			// Velocity
		private float curVel;							// Aktuelle Geschwindigkeit
		private float maxVel;							// Maximale Geschwindigkeit
		private float acceleration;						// Beschleunigung
		private bool isAccelerating = false;			// fuer die Textursteuerung bei Player
		private bool isDeAccelerating = false;			// fuer die Texturtsteuerung bei Player

		public bool isAlive = true;						// Ist es am Leben?
		public bool isInteractive = true;				// Interagiert zB mit der Physik?
		public Vector3 color = Color.White.ToVector3(); // Eine Farbe die Globalen (Objekt)
		/// <summary>
		/// Set to false in NotifyRemovedFromObjectManager.
		/// </summary>
		private bool isAdded = true;					// Ist noch im ObjectManager?
		private Action<GameObject> ad = null;
		public bool showTargetRect = false;				// Rechteck rendern
		public bool showTargetArrow = false;			// Targeting-Arrow rendern
		public bool targetArrowBlinkWhenCritical = false;					// Targeting Arroe blinkt hektisch wenn ihr shield oder armor leer herum treiben
		public Color targetArrowColor = Color.Red;		// Farbe des Targeting Arrows
		/// <summary>
		/// Counts down at 3 per second and wraps back to 1.
		/// </summary>
		public float curTargetArrowBlinkTime = 0.0f;	// Wert zwischen 0 und 1 fuer das Blinken des Targeting Arrows

		public AudioEmitter audioEmitter = new AudioEmitter();			// Sound-Emitter

		public Matrix[] transforms;
		public Vector3 screenCoord;
		private Texture2D curMarkerTexture = null;
		public Color curMarkerColor;
		/// <summary>
		/// Kept in (0, 1]; used as the marker's alpha factor.
		/// </summary>
		public float curBlinkTime = 1.0f;
		public float shininess = 0.6f;
		public float specularPower = 30.0f;
		public double timeWithoutCollision;
		public GameObject lastDamageFrom;

		private Texture2D tex_CurTargetRect;
		private Texture2D tex_TargetMarker;
		private Texture2D tex_PureWhite;
		private Texture2D tex_CurTargetFriend;
		private Texture2D tex_CurTargetEnemy;
		private Texture2D tex_TargetMarkerFriend;
		private Texture2D tex_TargetMarkerEnemy;

		public GameObject() { init(); }

		public GameObject(Model pModel, Vector3 pPosition, Vector3 pRotation, Vector3 pVelocity, GameObject pOwner, float pBs_Radius)
		{
			Model = pModel;
			Position = pPosition;
			rotation = pRotation;
			ac = pVelocity;
			owner = pOwner;
			BS_Radius = pBs_Radius;
			init();
		}

		/// <summary>
		/// In the parameterized constructor this runs after Model is assigned, so an OnModelChanged
		/// override called from there still sees my_col_obj as null.
		/// </summary>
		private void init() { 
			my_col_obj = new CollisionObject(this); 
		}

		/// <summary>
		/// Yaw 0 faces (0,0,-1) and yaw pi/2 faces (-1,0,0); addVelocity uses the same direction.
		/// </summary>
		public Vector3 Forward
		{
			get
			{
				Vector3 result = new Vector3(
				-(float)Math.Sin(rotation.Y),
				0,
				-(float)Math.Cos(rotation.Y));
				return result;
			}
		}

		/// <summary>
		/// Gibt das Modell zurueck oder setzt es.
		/// </summary>
		public Model Model
		{
			get { return model; }
			set {
				// OnModelChanged fires only on a real change; assigning the same model again does
				// nothing.
				if (model != value) {
					model = value;
					OnModelChanged();
				}
		} }

		/// <summary>
		/// Sagt Subclasses dass das Model geaendert wurde damit sie z.B. Spheres neu setzen koennen
		/// </summary>
		protected virtual void OnModelChanged()
		{
		}

		/// <summary>
		/// Gibt den Namen des Objekts zurueck oder setzt ihn
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gibt die Beschreibung des Objekts zurueck oder setzt sie
		/// </summary>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		///<summary>
		///Gibt die Position des Objektes zurück, oder setzt sie
		///</summary>
		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}

		///<summary>
		///Gibt die letzte Position des Objektes zurueck, oder setzt sie. Letzte Position im Sinne von Position im vorigen Frame.
		///</summary>
		public Vector3 LastPosition
		{
			get { return lastPosition; }
			set { lastPosition = value; }
		}

		///<summary>
		///Gibt die Scale des Objektes zurück, oder setzt sie
		///</summary>
		public virtual Vector3 Scale
		{
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>
		/// Gibt die Rotationsgeschwindigkeit des Objekts zurück oder setzt sie
		/// </summary>
		public float RotationSpeed
		{
			get{ return rotationSpeed; }
			set{ rotationSpeed = value; }
		}

		/// <summary>
		/// Ist zum Link mit dem Bounding-Sphere-Radius
		/// </summary>
		public float BS_Radius
		{
			get { return bs_Radius; }
			set { bs_Radius = value; }
		}
		
		/// <summary>
		/// Skalierung für die Radar- und Suchanzeige rechts unten.
		/// </summary>
		public Vector2 MarkerSize
		{
			get { return markerSize; }
			set { markerSize = value; }
		}

		/// <summary>
		/// Setzt und gibt den Besitzer von diesem Objekt aus
		/// </summary>
		public GameObject Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// Gibt die Geschwindigkeit dieses Objekts an, oder setzt sie. Wird in der Klasse SpaceShip eingesetzt
		/// </summary>
		public float CurVel
		{
			get { return curVel; }
			set { curVel = value; }
		}

		/// <summary>
		/// Gibt die Maximalgeschwindigkeit dieses Objekts an, oder setzt sie. Wird in der Klasse SpaceSHip eingesetzt.
		/// </summary>
		public float MaxVel
		{
			get { return maxVel; }
			set { maxVel = value; }
		}

		/// <summary>
		/// Gibt die Beschleunigung dieses Objekts an, oder setzt sie. Wird in der Klasse SpaceSHip eingesetzt.
		/// </summary>
		public float Acceleration
		{
			get { return acceleration; }
			set { acceleration = value; }
		}

		/// <summary>
		/// Gibt an ob das Objekt beschleunigt oder nicht. Wird in der Klasse SpaceShip eingesetzt. 
		/// </summary>
		public bool IsAccelerating
		{
			get { return isAccelerating; }
			set { isAccelerating = value; }
		}

		/// <summary>
		/// Gibt an ob das Objekt bremst. wird in der Klasse SpaceShip eingesetzt.
		/// </summary>
		public bool IsDeAccelerating
		{
			get { return isDeAccelerating; }
			set { isDeAccelerating = value; }
		}

		/// <summary>
		/// Default-Lighting an aus
		/// </summary>
		public bool DefaultLighting
		{
			get { return defaultLighting; }
			set { defaultLighting = value; }
		}

		///<summary>
		///Gibt die Veloctiy des Objektes zurück, oder setzt sie
		///</summary>
		public Vector3 Velocity
		{
			get { return ac; }
			set { ac = value; }
		}

		protected CollisionObject my_col_obj;		

		public ICollidable Collidable
		{
			get 
			{
				return my_col_obj;
			}
		}

		public void AddCollisionSphere(Vector3 pos, float radius) 
		{
			my_col_obj.AddSphere(pos, radius);
		}

		public void AddCollisionConvex(Vector2[] points)
		{
			my_col_obj.AddCollisionConvex(points);
		}

		public void ClearCollisionPoints() 
		{
			my_col_obj.ClearSpheres();
		}

		public virtual void draw() { }

		/// <summary>
		/// Order matters: lastPosition is taken before update moves the object, and the world
		/// matrix is rebuilt after it, so post_world_matrix_update and getDisplacedPosition see
		/// this frame's transform.
		/// </summary>
		public void UpdateObject(GameTime gameTime)
		{
			lastPosition = Position;
			update(gameTime);
			CalculateWorldMatrix(out my_world_matrix);
			post_world_matrix_update(gameTime);
		}

		protected virtual void post_world_matrix_update(GameTime gameTime)
		{
		}

		private Matrix my_world_matrix = Matrix.Identity;

		public Microsoft.Xna.Framework.Matrix WorldMatrix
		{
			get { return my_world_matrix; }
		}

		/// <summary>
		/// Scale first, then rotation (yaw from rotation.Y, pitch from X, roll from Z), then
		/// translation; changing the order would scale or rotate the position offset.
		/// </summary>
		protected virtual void CalculateWorldMatrix(out Matrix world_matrix)
		{
			world_matrix = Matrix.CreateScale(Scale) *

					 Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z)) *
					 Matrix.CreateTranslation(Position);
		}
		/// <summary>
		/// Bewegt das Objekt und macht sonstige Berechnungen
		/// </summary>
		/// <param name="gameTime">XNA-Zeit-Verlauf.</param>
		protected virtual void update(GameTime gameTime) {
			
			viewRange.Center = Position;
			audioEmitter.Position = Position;

			timeWithoutCollision += gameTime.ElapsedGameTime.TotalSeconds;

			// The player's own ship never blinks. An aimed ship that is not the current target
			// loses 3 per second, so a full cycle from 1 to 0 takes about a third of a second.
			if (this != globals.players[0].ship) {
				if ((globals.players[0].aimedShip != null &&
					globals.players[0].aimedShip.Equals(this)) &&
					(globals.players[0].ship.curTarget == null ||
					!globals.players[0].ship.curTarget.Equals(this))) {
						// aimed ship blinkt auf
						this.curBlinkTime -= (float)gameTime.ElapsedGameTime.TotalSeconds * 3;
				} else {
					curBlinkTime = 1.0f;
				}
			}
			// Outside the if, so the wrap also applies to the player's ship.
			if (curBlinkTime <= 0)
				curBlinkTime = 1.0f;

			// blinken, wenn Shield und Armor leer sind
			if (showTargetArrow && targetArrowBlinkWhenCritical) {
				curTargetArrowBlinkTime -= (float)gameTime.ElapsedGameTime.TotalSeconds * 3;
				if (curTargetArrowBlinkTime <= 0)
					curTargetArrowBlinkTime = 1.0f;
			}

			if (GameLocic.EnableDebugRenderer) {
				for (int i = 0; i < my_col_obj.Geoms.Count; i++) {
					if (my_col_obj.Geoms[i] is CollisionSphere) {
						float dif = my_col_obj.Geoms[i].DisplacedPosition.Y;
						float r = (my_col_obj.Geoms[i] as CollisionSphere).Radius;

						Vector3 center = my_col_obj.Geoms[i].DisplacedPosition;
						center.Y = 0;

						// Radius of the circle where the sphere meets the plane Y=0, sqrt(r² -
						// dif²). Example: r 5 and dif 3 give 4. Meaningful only while |dif| <= r.
						float cut_radius = (float)Math.Sqrt(1 - (dif * dif) / (r * r)) * r;

						DebugRenderer.Instance.AddCircle(center, cut_radius, Color.White);
					} else if (my_col_obj.Geoms[i] is ConvexPolygon) {
						ConvexPolygon col = my_col_obj.Geoms[i] as ConvexPolygon;
						int len = col.WorldPoints.Length;

						for (int j = 0; j < len; j++) {							
							// The modulo closes the outline from the last point back to the first.
							DebugRenderer.Instance.AddLine(col.WorldPoints[j], col.WorldPoints[(j + 1) % len], Color.White);
						}
					}
				}

				Vector3 _center = Position;
				_center.Y = 0;
				DebugRenderer.Instance.AddCross(_center, Color.Red, 10);
			}
		}

		/// <summary>
		/// Fügt zu der Geschwindigkeit dieses Objektes einen Wert hinzu.
		/// </summary>
		/// <param name="pVelStrenght">Zu addierender Wert.</param>
		public virtual void addVelocity(float pVelStrenght)
		{
			Vector3 velocity = Vector3.Zero;
			velocity.X = -(float)Math.Sin(rotation.Y);
			velocity.Z = -(float)Math.Cos(rotation.Y);
			// Example: yaw 0 and strength 2 add (0,0,-2) to the velocity.
			velocity *= pVelStrenght;
			ac += velocity;
		}

		/// <summary>
		/// Beschleunigt dieses Objekt.
		/// </summary>
		public virtual void accelerate()
		{
			curVel += acceleration;
			if (curVel > maxVel)
				curVel = maxVel;
		}

		/// <summary>
		/// Bremst dieses Objekt.
		/// </summary>
		public virtual void deaccelerate()
		{
			// Brakes at a fifth of the acceleration and may go below zero down to -maxVel.
			// Example: acceleration 5 lowers curVel by 1 per call.
			curVel -= acceleration * 0.2f;
			if (curVel < -maxVel)
				curVel = -maxVel;
		}

		/// <summary>
		///	Rotiert dieses Objekt um einen bestimmten Grad (in Radianten)
		/// </summary>
		/// <param name="pRotation">Zu addierender Wihnkel in Radianten</param>
		public virtual void rotate(float pRotation)
		{
			rotation.Y += pRotation;
		}

		public virtual void CollidesWith(CollisionInformation ci) {}

		/// <summary>
		/// Rechnet eine Position um auf einen Punkt im Raum, an dem dieses Objekt gerade ist.
		/// Zum Beispiel für die Verschiebung vom Triebwerk eines SpaceShips aus
		/// </summary>
		/// <param name="pDisplacement">Negativer Abstand vom Referenz-Punkt</param>
		/// <returns></returns>
		public virtual Vector3 getDisplacedPosition(Vector3 pDisplacement)
		{
			// Uses the matrix from the last UpdateObject, not the current fields. With scale 1, no
			// rotation and position (10,0,0), a displacement (0,0,2) gives (10,0,2).
			return Vector3.Transform(pDisplacement, my_world_matrix);
		}

		/// <summary>
		/// Rechnet einen Winkel ausgehend von der eigenen Position und dem Zielpunkt, begrenzt durch den Turning speed.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="faceThis"></param>
		/// <param name="currentAngle"></param>
		/// <param name="turnSpeed"></param>
		/// <returns></returns>
		public static float TurnToFace(Vector3 position, Vector3 faceThis, float currentAngle, float turnSpeed)
		{
			// Atan2 works in x/z math convention; negating it and adding 270 degrees maps it onto
			// the rotation.Y convention of Forward. Example: a target straight at -Z gives
			// atan2(-1,0) = -pi/2, and -(-pi/2)+3pi/2 = 2pi, where Forward is (0,0,-1).
			float x = faceThis.X - position.X;
			float z = faceThis.Z - position.Z;
			float desiredAngle = (float)Math.Atan2(z, x);
			desiredAngle = -desiredAngle + MathHelper.ToRadians(270);

			return rotateToAngle(desiredAngle, currentAngle, turnSpeed);
		}

		public static float WrapAngle(float radians)
		{
			// Loops, so any multiple of full turns is removed. Example: 4 becomes 4 - 2pi, about
			// -2.283.
			while (radians < -MathHelper.Pi)
			{
				radians += MathHelper.TwoPi;
			}
			while (radians > MathHelper.Pi)
			{
				radians -= MathHelper.TwoPi;
			}
			return radians;
		}

		public static float getAngle(Vector3 position, Vector3 faceThis)
		{
			float x = faceThis.X - position.X;
			float z = faceThis.Z - position.Z;
			float desiredAngle = (float)Math.Atan2(z, x);
			// Not wrapped; the result lies in [pi/2, 5pi/2).
			desiredAngle = -desiredAngle + MathHelper.ToRadians(270);
			return desiredAngle;
		}


		public static float getTurningAngle(Vector3 position, Vector3 faceThis, float currentAngle)
		{
			float x = faceThis.X - position.X;
			float z = faceThis.Z - position.Z;

			float desiredAngle = (float)Math.Atan2(z, x);
			desiredAngle = -desiredAngle + MathHelper.ToRadians(270);

			// Signed shortest turn in [-pi, pi]; the sign gives the direction.
			return WrapAngle(desiredAngle - currentAngle);
		}

		public static float rotateToAngle(float pDesiredAngle, float currentAngle, float turnSpeed)
		{
			// Wrapping the difference makes the turn take the short way across pi. Example:
			// current 3, desired -3 gives -6, wrapped to about 0.283; with turnSpeed 0.1 the
			// result is 3.1.
			float difference = WrapAngle(pDesiredAngle - currentAngle);
			difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);

			return WrapAngle(currentAngle + difference);
		}

		/// <summary>
		/// Zum Löschen des Objekts (state = sleeping)
		/// </summary>
		public virtual void remove()
		{
			// Only flags the object and schedules it; NotifyRemovedFromObjectManager runs once the
			// manager actually drops it.
			isAlive = false;
			globals.objects.ScheduleObjectForDeletion(this);			
		}
		
		public virtual RenderPriority RenderPriority {
			get { return RenderPriority.GenericObject; }
		}

		/// <summary>
		/// Synchronized accessors lock on this instance while handlers are added or removed.
		/// </summary>
		public event Action<GameObject> Removed {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ad += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ad -= value; }
		}

		public virtual void NotifyRemovedFromObjectManager()
		{
			isAdded = false;
			if (ad != null)
				ad(this);
		}

		public void drawTargetRect()
		{
			// Textures are fetched from globals on the first call only, and only while every field
			// is still null. tex_TargetMarker and tex_CurTargetEnemy share one texture.
			if (tex_CurTargetRect == null 
				&& tex_TargetMarker == null 
				&& tex_PureWhite == null
				&& tex_CurTargetFriend == null
				&& tex_CurTargetEnemy == null
				&& tex_TargetMarkerFriend == null 
				&& tex_TargetMarkerEnemy == null)
			{
				tex_CurTargetRect = globals.textures["CurTargetRect"];
				tex_TargetMarker = globals.textures["CurTargetRect"];
				tex_PureWhite = globals.textures["PureWhite"];
				tex_CurTargetFriend = globals.textures["CurTargetRectFriend"];
				tex_CurTargetEnemy = globals.textures["CurTargetRect"];
				tex_TargetMarkerFriend = globals.textures["TargetRect"];
				tex_TargetMarkerEnemy = globals.textures["TargetMarker"];
			}

			if (isActive && isAlive) {
				screenCoord = globals.graphics.GraphicsDevice.Viewport.Project(
					Position, globals.proj, globals.view, Matrix.Identity);

				// if object is infront of the camera
				if (screenCoord.Z < 1) {
					// MarkerSize.X above 500 switches to the _Big marker textures.
					if (this.MarkerSize.X <= 500) {
						if (this is SpaceShip) {
							if (globals.players[0].ship.curTarget != null
								&& globals.players[0].ship.curTarget.Equals(this)
								&& globals.players[0].ship.faction != ((SpaceShip)this).faction) {
								curMarkerTexture = tex_CurTargetEnemy;
								curMarkerColor = Color.Red;
							} else if (globals.players[0].ship.curTarget != null
								&& globals.players[0].ship.curTarget.Equals(this)
								&& globals.players[0].ship.faction == ((SpaceShip)this).faction) {
								curMarkerTexture = tex_CurTargetFriend;
								curMarkerColor = new Color(0, 255, 0, 255);
							} else if (globals.players[0].ship.faction == ((SpaceShip)this).faction) {
								curMarkerTexture = tex_TargetMarkerFriend;
								curMarkerColor = new Color(0, 255, 0, 255);
							} else {
								curMarkerTexture = tex_TargetMarkerEnemy;
								curMarkerColor = Color.Red;
							}
						} else {
							curMarkerTexture = tex_TargetMarker;
							curMarkerColor = Color.Red;
						}
					} else {
						if (globals.players[0].ship.curTarget != null
							&& globals.players[0].ship.curTarget.Equals(this)) {
							curMarkerTexture = globals.textures["CurTargetRect_Big"];
							curMarkerColor = Color.Red;
						} else {
							curMarkerTexture = globals.textures["TargetRect_Big"];
							curMarkerColor = Color.Red;
						}
					}

					// The first unresolved primary objective targeting this object overrides the
					// colour to orange, whatever the faction.
					for (int i = 0; i < globals.scenario.objectives.Count; i++) {
						if (globals.scenario.objectives[i].state == Objective.ObjectiveState._UNRESOLVED &&
							globals.scenario.objectives[i].isPrimary == true && 
							globals.scenario.objectives[i].getTargetInfo() != null && 
							globals.scenario.objectives[i].getTargetInfo().Equals(this)) {
								if (this.MarkerSize.X <= 500) {
									if (globals.players[0].ship.curTarget != null
									&& globals.players[0].ship.curTarget.Equals(this)) {
										curMarkerTexture = tex_CurTargetEnemy;
										curMarkerColor = Color.Orange;
									} else {
										curMarkerTexture = tex_TargetMarkerEnemy;
										curMarkerColor = Color.Orange;
									}
								} else {
									if (globals.players[0].ship.curTarget != null
										&& globals.players[0].ship.curTarget.Equals(this)) {
										curMarkerTexture = globals.textures["CurTargetRect_Big"];
										curMarkerColor = Color.Orange;
									} else {
										curMarkerTexture = globals.textures["TargetRect_Big"];
										curMarkerColor = Color.Orange;
									}
								}
								break;
						}
					}

					// White flash in the top tenth of each blink cycle, about 1/30 of a second at
					// 3 per second.
					if (curBlinkTime >= 0.9f && globals.players[0].aimedShip != null && globals.players[0].aimedShip.Equals(this)) {
						if (globals.players[0].ship.curTarget == null ||
							!globals.players[0].ship.curTarget.Equals(this)) {
								curMarkerColor = Color.White;
						}
					}

					// draw Sprite
					globals.ForegroundBatch.Draw(curMarkerTexture, 
						new Rectangle((int)screenCoord.X, (int)screenCoord.Y, curMarkerTexture.Width, curMarkerTexture.Height), 
						null,
						new Color(curMarkerColor, (byte)(255.0f * curBlinkTime)), 
						0, 	new Vector2(curMarkerTexture.Width / 2, curMarkerTexture.Height / 2), SpriteEffects.None, 0f);
					// Only the untargeted marker textures get the extra TargetMarker2 overlay.
					if (curMarkerTexture == tex_TargetMarker || curMarkerTexture == tex_TargetMarkerEnemy)
						globals.ForegroundBatch.Draw(globals.textures["TargetMarker2"], 
							new Rectangle((int)screenCoord.X, (int)screenCoord.Y, globals.textures["TargetMarker2"].Width, globals.textures["TargetMarker2"].Height), 
							null,
							new Color(curMarkerColor, (byte)(255.0f * curBlinkTime)), 
							0, new Vector2(globals.textures["TargetMarker2"].Width / 2, globals.textures["TargetMarker2"].Height / 2), SpriteEffects.None, 0f);

					// wenn es sich um ein SpaceShip handelt, zeichne auch Shield- und Armor-Balken
					if (this is SpaceShip && globals.players[0].ship.curTarget != null 
						&& globals.players[0].ship.curTarget.Equals(this)) {

							// schwarze Hintergründe
							globals.ForegroundBatch.Draw(tex_PureWhite, new Rectangle((int)screenCoord.X - curMarkerTexture.Width / 2 + 18,
								(int)screenCoord.Y + curMarkerTexture.Height / 2 - 8,
								curMarkerTexture.Width - 36, 5), new Color(Color.LightGray, (byte)64));
							globals.ForegroundBatch.Draw(tex_PureWhite, new Rectangle((int)screenCoord.X - curMarkerTexture.Width / 2 + 18,
								(int)screenCoord.Y + curMarkerTexture.Height / 2,
								curMarkerTexture.Width - 36, 5), new Color(Color.LightGray, (byte)64));

							// eigentliche Shield- & Armor-Balken
							globals.ForegroundBatch.Draw(tex_PureWhite, new Rectangle((int)screenCoord.X - curMarkerTexture.Width / 2 + 18,
								(int)screenCoord.Y + curMarkerTexture.Height / 2 - 8,
								(int)((curMarkerTexture.Width - 36) * (((SpaceShip)this).curArmor.GetTotal() / (((SpaceShip)this).curArmor.MaxValue * 4))), 5), Color.Orange);
							// Bars are inset 18 pixels on each side and 5 high, armor 8 pixels
							// above shield. The full width stands for four times MaxValue.
							// Example: marker width 100 and a total of 2 * MaxValue give 64 * 0.5
							// = 32 pixels.
							globals.ForegroundBatch.Draw(tex_PureWhite, new Rectangle((int)screenCoord.X - curMarkerTexture.Width / 2+ 18,
								(int)screenCoord.Y + curMarkerTexture.Height / 2,
								(int)((curMarkerTexture.Width - 36) * (((SpaceShip)this).curShield.GetTotal() / (((SpaceShip)this).curShield.MaxValue * 4))), 5), Color.Blue);
					}
				}
			}
		}

		/// <summary>
		/// Geometry is stored in the parent's local space; PrepareCollisionObjects moves it into
		/// world space before checks.
		/// </summary>
		protected class CollisionObject : ICollidable
		{
			public List<CollisionGeomerty> Geoms {
				get { return my_geoms; }
			}

			public void ProjectHullOntoRay(ref Vector2 ray_origin, ref Vector2 ray_direction, out LineSegment2D projected_line) {
				// Works only with exactly one geometry; an empty or composite object throws.
				if (my_geoms.Count != 1) {
					throw new InvalidOperationException("Cannot project hull onto line of a composited collision object!");
				}
				LineSegment2D res;
				my_geoms[0].ProjectOntoRay(ref ray_origin, ref ray_direction, out res);
				projected_line = res;
			}

			private List<CollisionGeomerty> my_geoms = new List<CollisionGeomerty>();

			/// <summary>
			/// By default an object is in every category and collides with every category.
			/// </summary>
			eCollisionCategory my_category = eCollisionCategory.All;
			eCollisionCategory my_collides_with_categories = eCollisionCategory.All;

			private GameObject my_parent;

			public CollisionObject(GameObject parent)
			{
				my_parent = parent;
			}

			/// <summary>
			/// Adds a CollisionSphere to a given Vector3 position, 
			/// if an entity is sppawned at another position this sphere is transposed according to it. 
			/// For example after spawning this will result in a circle from any point at a distance of r
			///AddCollisionSphere(Vector3.Zero, r) to be a collision sphere.
			/// </summary>
			/// <param name="pos">Position to where the collision sphere results</param>
			/// <param name="r">Radius of the collision sphere.</param>
			public void AddSphere(Vector3 pos, float r)
			{
				my_geoms.Add(new CollisionSphere(pos, r));
			}

			public void AddCollisionConvex(Vector2[] points)
			{
				my_geoms.Add(new ConvexPolygon(points));
			}

			/// <summary>
			/// Removes all Collision spheres.
			/// </summary>
			public void ClearSpheres()
			{
				my_geoms.Clear();

			}

			/// <summary>
			/// dump the state of this collision object into the Visual Studio debug trace output.
			/// format: per line there is one geometry, 
			/// first the type as a letter, then the rest of the format depends
			/// CollisionSphere: pos.X pos.Y pos.Z radius
			/// ConvexPolygon: numPoints p1.X p1.Y p2.X p2.Y ...
			/// Global prefixes are S(hip), P(ro)J(ectile),A(steroid) and O(ther)
			/// </summary>
			public void DumpStateToTrace()
			{
				foreach (CollisionGeomerty g in my_geoms)
				{
					if (g is CollisionSphere)
					{
						CollisionSphere s = g as CollisionSphere;

						string sphere_dump = s.DisplacedPosition.X.ToString() + " " + s.DisplacedPosition.Y.ToString() +
							" " + s.DisplacedPosition.Z.ToString() + " " + s.Radius.ToString();

						if (my_parent is Asteroid)
						{
							sphere_dump = "A " + sphere_dump;
						}
						else if (my_parent is SpaceShip)
						{
							sphere_dump = "S " + sphere_dump;
						}
						else if (my_parent is Projectile)
						{
							sphere_dump = "P " + sphere_dump;
						}
						else
						{
							sphere_dump = "O " + sphere_dump;
						}

						Trace.WriteLine(sphere_dump);
					}
					else if (g is ConvexPolygon)
					{
						ConvexPolygon p = g as ConvexPolygon;

						// Polygons are transformed on demand so world points exist for the dump.
						if (!p.IsTransformed)
							p.TransformGeometry();

						string polygon_dump = "P " + p.WorldPoints.Length.ToString() + " ";

						foreach (Vector2 v in p.WorldPoints)
						{
							polygon_dump += v.X.ToString() + " " + v.Y.ToString() + " ";
						}

						if (my_parent is Asteroid)
						{
							polygon_dump = "A " + polygon_dump;
						}
						else if (my_parent is SpaceShip)
						{
							polygon_dump = "S " + polygon_dump;
						}
						else if (my_parent is Projectile)
						{
							polygon_dump = "P " + polygon_dump;
						}
						else
						{
							polygon_dump = "O " + polygon_dump;
						}

						Trace.WriteLine(polygon_dump);
					}
				}
			}

			/// <summary>
			/// checks if the geometries of this GameObject collide with those of another collidable.
			/// </summary>
			/// <param name="other">The other collidable</param>
			/// <param name="obj1_col">Collision information for this object</param>
			/// <param name="obj2_col">Collision information for the other object</param>
			/// <returns>Collision or not</returns>
			public bool CheckCollision(ICollidable other, ref CollisionInformation obj1_col, ref CollisionInformation obj2_col)
			{
				Vector3 penetration = Vector3.Zero;

				if (other is CollisionObject) 
				{
					CollisionObject col_other = other as CollisionObject;

					// Pairs are scanned over every geometry of both objects, and the pair with the
					// largest squared penetration wins. Zero-length penetration counts as no
					// collision. Note that i indexes col_other and j indexes this object, so
					// best_mine holds an index into col_other and best_other one into my_geoms;
					// the crosswise use below depends on that.
					int best_mine = 0;
					int best_other = 0;
					Vector3 best_displ = Vector3.Zero;
					float best_len = 0;

					for (int i = 0; i < col_other.my_geoms.Count; i++)
					{
						CollisionGeomerty col_geom_other = col_other.my_geoms[i];

						for (int j = 0; j < my_geoms.Count; j++)
						{
							if (col_geom_other.CheckCollision(my_geoms[j], ref penetration))
							{
								float pLength = penetration.LengthSquared();

								if (pLength > best_len)
								{
									best_len = pLength;
									best_displ = penetration;
									best_mine = i;
									best_other = j;
								}
							}
						}
					}

					// obj2 gets the displacement as the other geometry's check returned it, and
					// obj1 gets its negation, so the two push in opposite directions.
					if (best_len > 0)
					{
						obj1_col.Geometry = my_geoms[best_other];
						obj1_col.Penetration = -best_displ;
						obj1_col.OtherObject = other.GameObject;

						obj2_col.Geometry = col_other.my_geoms[best_mine];
						obj2_col.Penetration = best_displ;
						obj2_col.OtherObject = this.GameObject;
						return true;
					}
				}
				else
				{
					// Only CollisionObject partners are handled; any other ICollidable throws.
					throw new NotImplementedException();
				}

				return false;
			}

			/// <summary>
			/// True on the first geometry the segment hits; later ones are not checked.
			/// </summary>
			public bool CheckCollision(ref LineSegment line)
			{
				for (int i = 0; i < my_geoms.Count; i++)
				{
					CollisionGeomerty geom = my_geoms[i];

					if (geom.CheckCollision(ref line))
					{
						return true;
					}
				}

				return false;
			}

			public void PrepareCollisionObjects()
			{
				for (int i = 0; i < my_geoms.Count; i++)
				{
					// Uses the parent's world matrix, so this must run after the parent's
					// UpdateObject, or geometry lags one frame behind.
					my_geoms[i].DisplacedPosition = my_parent.getDisplacedPosition(my_geoms[i].Position);
					
					// NOTE: Orientierung vom Parent genutzt, nicht Rotation auf den Sphären
					my_geoms[i].DisplacedRotation = my_parent.rotation.Y;

					if (my_geoms[i] is ConvexPolygon)
						(my_geoms[i] as ConvexPolygon).TransformGeometry();
				}
			}

			public Microsoft.Xna.Framework.Vector3 Position
			{
				get {
					return my_parent.Position; 
				}
			}

			public GameObject GameObject
			{
				get { return my_parent; }
			}

			public eCollisionCategory CollisionCategory	
			{
				get
				{
					return my_category;
				}

				set
				{
					my_category = value;
				}
			}

			public eCollisionCategory CollidesCategory
			{
				get
				{
					return my_collides_with_categories;
				}
				set
				{
					my_collides_with_categories = value;
				}
			}
		}
	}
}
