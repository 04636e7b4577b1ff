/*
 * Polls keyboard, mouse and gamepad state on demand, reading a fresh snapshot on each call, so a
 * held key or button reports true on every call. Keyboard checks come in a plain form and a
 * WithWait form. The WithWait form and both mouse click checks also call the owning GameBase's
 * UpdateStartWaitTime on a press, which restarts its wait timer. Gamepad methods take a player
 * index and only report state, without touching the timer.
 */
using GameCommonXna.Base;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace GameCommonXna.Utils
{
	//This program is input control class
	public class InputUtil
	{
		/// <summary>
		/// Game whose wait timer is reset by presses.
		/// </summary>
		private GameBase gb;

		public InputUtil(GameBase gb)
		{
			this.gb = gb;
		}

		public bool IsPushKey(Keys key)
		{
			return IsPushKey(key, false);
		}

		public bool IsPushKeyWithWait(Keys key)
		{
			return IsPushKey(key, true);
		}

		/// <summary>
		/// Only a key found down resets the timer; a key that is up leaves it alone whatever isWait
		/// is.
		/// </summary>
		private bool IsPushKey(Keys key, bool isWait)
		{
			KeyboardState state = Keyboard.GetState();
			var ret = state.IsKeyDown(key);
			if (ret)
			{
				if (isWait)
				{
					gb.UpdateStartWaitTime();
				}
			}
			return ret;
		}

		public bool IsClickLB()
		{
			MouseState state = Mouse.GetState();
			// Reports the button as held rather than as a fresh click, so every call while it is
			// held returns true and resets the timer again.
			var ret = (state.LeftButton == ButtonState.Pressed);
			if (ret)
			{
				gb.UpdateStartWaitTime();
			}
			return ret;
		}

		public bool IsClickRB()
		{
			MouseState state = Mouse.GetState();
			var ret = (state.RightButton == ButtonState.Pressed);
			if (ret)
			{
				gb.UpdateStartWaitTime();
			}
			return ret;
		}

		public int GetMouseX() {
			// Each call reads a new mouse snapshot, so X and Y taken in separate calls may come
			// from different moments.
			return Mouse.GetState().X;
		}

		public int GetMouseY() {
			return Mouse.GetState().Y;
		}

		private bool IsPressPad(ButtonState b)
		{
			// Shared test for every pad button and d-pad direction below.
			return (b==ButtonState.Pressed);
		}

		public bool IsPressButtonA(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.A);
		}
		public bool IsPressButtonB(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.B);
		}
		public bool IsPressButtonBack(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.Back);
		}
		public bool IsPressButtonLeftShoulder(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.LeftShoulder);
		}
		public bool IsPressButtonLeftStick(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.LeftStick);
		}
		public bool IsPressButtonRightShoulder(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.RightShoulder);
		}
		public bool IsPressButtonRightStick(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.RightStick);
		}
		public bool IsPressButtonStart(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.Start);
		}
		public bool IsPressButtonX(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.X);
		}
		public bool IsPressButtonY(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).Buttons.Y);
		}

		public bool IsPressPadDown(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).DPad.Down);
		}
		public bool IsPressPadRight(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).DPad.Right);
		}
		public bool IsPressPadUp(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).DPad.Up);
		}
		public bool IsPressPadLeft(PlayerIndex i)
		{
			return IsPressPad(GamePad.GetState(i).DPad.Left);
		}

		/// <summary>
		/// Trigger values are analog, from 0 when released to 1 when fully pulled.
		/// </summary>
		public float GetTriggerRight(PlayerIndex i)
		{
			return GamePad.GetState(i).Triggers.Right;
		}
		public float GetTriggerLeft(PlayerIndex i)
		{
			return GamePad.GetState(i).Triggers.Left;
		}

		/// <summary>
		/// Stick axes range from -1 to 1, and Y is positive upward.
		/// </summary>
		public float GetStickLeftX(PlayerIndex i)
		{
			return GamePad.GetState(i).ThumbSticks.Left.X;
		}
		public float GetStickLeftY(PlayerIndex i)
		{
			return GamePad.GetState(i).ThumbSticks.Left.Y;
		}
		public float GetStickRightX(PlayerIndex i)
		{
			return GamePad.GetState(i).ThumbSticks.Right.X;
		}
		public float GetStickRightY(PlayerIndex i)
		{
			return GamePad.GetState(i).ThumbSticks.Right.Y;
		}
	}
}
