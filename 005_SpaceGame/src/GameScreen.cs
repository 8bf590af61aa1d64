/*
 * Base for game screens that fade in and out over a shared transition timer. Update raises
 * curTransitionTime while showing and lowers it while hiding, and derives alpha from it. It
 * switches to running once the timer is full, and when a hiding screen reaches zero it hands
 * control to targetScreen. Derived screens set state and targetScreen and implement Show, Draw and
 * UpdateInput.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
   public abstract class GameScreen
   {
      public const int _isShowing = 0;
      public const int _isRunning = 1;
      public const int _isHiding = 2;
      public const int _Hidden = 3;
      // the names the derived screens give these states
      public static class State { public const int TRANSITIN = _isShowing, RUNNING = _isRunning, TRANSITOUT = _isHiding; }
      public static class States { public const int Opening = _isShowing, TransitionIn = _isShowing, Normal = _isRunning, Closing = _isHiding, TransitionOut = _isHiding, Ended = _Hidden; }
      public static class Status { public const int Init = _isShowing, Active = _isRunning, Uninit = _Hidden; }

      public int state;
      public byte alpha;
      
      public Vector3 newCameraPosition;
      public Vector3 oldCameraPosition;
      public float curTransitionTime;
      /// <summary>
      /// Transition length in milliseconds; Update adds whole milliseconds of frame time to
      /// curTransitionTime until it reaches this value.
      /// </summary>
      public float maxTransitionTime = 400;

      public GameStates targetScreen;

      public abstract void Show(GameStates pGameState);
      public abstract void Draw();
      public abstract int UpdateInput();

      public virtual void Hide()
      {
         state = _Hidden;
      }

      public virtual void Update()
      {
         if (state == _isShowing && curTransitionTime < maxTransitionTime)
         {
            curTransitionTime += globals.gameTime.ElapsedGameTime.Milliseconds;
            if (curTransitionTime > maxTransitionTime) curTransitionTime = maxTransitionTime;
         }
         else if (state == _isHiding && curTransitionTime > 0)
         {
            curTransitionTime -= globals.gameTime.ElapsedGameTime.Milliseconds;
            if (curTransitionTime < 0) curTransitionTime = 0;
         }

         // Alpha follows the timer linearly: 100 ms into a 400 ms transition gives round(255 *
         // 0.25) = 64.
         alpha = (byte)Math.Round(255 * (curTransitionTime / maxTransitionTime));

         if (curTransitionTime >= maxTransitionTime) state = _isRunning;

         if (state == GameScreen._isHiding && curTransitionTime <= 0)
         {
            // The main screen is entered in its Menu state through its own static helper rather
            // than through ChangeGameState.
            if (targetScreen == GameStates._MainScreen_PC) MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.Menu);
            else globals.game.ChangeGameState(targetScreen);
         }
      }

      /// <summary>
      /// Clears the shared temporary texture and model collections; overrides that do not call base
      /// leave them untouched.
      /// </summary>
      public virtual void loadData()
      {
         globals.temp_textures.Clear();
         globals.temp_models.Clear();
      }
   }
}
