/*
 * A borderless popup form that hosts one control and closes itself when the user works elsewhere.
 * It closes on a mouse press outside its own controls, which a thread-level mouse hook detects;
 * HookMouse installs that hook and UnhookMouse removes it. It also closes when activation passes
 * to a window outside the parent control's top-level form, and on F4 and two Alt key combinations.
 * The hook and the GC handle that keeps its delegate alive are created and released together, so
 * each HookMouse needs a matching UnhookMouse. NativeMethods wraps the Win32 calls and message
 * constants that the hook and activation logic use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Interop = solroVo.WebDevHelper.Interop;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	internal class FlyoutDialog : System.Windows.Forms.Form {
		private Control _hostedControl;
		private IntPtr _mouseHookHandle;
		private GCHandle _mouseHookRoot;
		private Control _parentControl;

		/// <summary>
		/// The form takes the hosted control's size, raised to the system minimum window size. A
		/// non-empty border color becomes the form background and shows through a 1-pixel dock
		/// padding, so a 200x100 control yields a 202x102 form when the minimum is smaller.
		/// </summary>
		public FlyoutDialog(Control hostedControl, Control parentControl, Color borderColor, Font font) {
			_hostedControl = hostedControl;
			_parentControl = parentControl;
			   
			this.BackColor = SystemColors.Window;
			this.ControlBox = false;
			this.Font = font;
			this.FormBorderStyle = FormBorderStyle.None;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = string.Empty;

			// Layout is suspended while the control is added and sized, and resumed in finally
			// even if sizing throws.
			this.SuspendLayout();

			try {
				this.Controls.Add(hostedControl);

				int width = Math.Max(_hostedControl.Width, SystemInformation.MinimumWindowSize.Width);
				int height = Math.Max(_hostedControl.Height, SystemInformation.MinimumWindowSize.Height);

				if (!borderColor.IsEmpty) {
					this.DockPadding.All = 1;
					this.BackColor = borderColor;
					width += 2;
					height += 2;
				}

				_hostedControl.Dock = DockStyle.Fill;
				this.Width = width;
				this.Height = height;
			}
			finally {
				this.ResumeLayout();
			}
		}

		public void HookMouse() {
			// Calling this again while a hook is installed does nothing, and lock(this) serializes
			// installation and removal.
			lock (this) {
				if (_mouseHookHandle != IntPtr.Zero) {
					return;
				}

				NativeMethods.HookProc hookProc = new NativeMethods.HookProc(this.MouseHookProc);
				// The GCHandle roots the delegate, because native code holds only a function
				// pointer and a collected delegate would fail on the next hook call.
				_mouseHookRoot = GCHandle.Alloc(hookProc);
				// The WH_MOUSE hook is scoped to the current thread, so it only sees mouse
				// messages for this UI thread.
				_mouseHookHandle = NativeMethods.SetWindowsHookEx(NativeMethods.WH_MOUSE, hookProc, NativeMethods.NullHandleRef, NativeMethods.GetCurrentThreadId());
			}
		}

		/// <summary>
		/// Runs for every mouse message on this thread. Returning 1 swallows a press that closed
		/// the popup; every other message goes on to the next hook.
		/// </summary>
		private IntPtr MouseHookProc(int nCode, IntPtr wparam, IntPtr lparam) {
			NativeMethods.MOUSEHOOKSTRUCT clientHook = (NativeMethods.MOUSEHOOKSTRUCT)NativeMethods.PtrToStructure(lparam, typeof(NativeMethods.MOUSEHOOKSTRUCT));

			// Only continue processing if the structure is valid.

			if (clientHook != null) {
				switch ((int)wparam) {
					case NativeMethods.WM_MOUSEACTIVATE:
					case NativeMethods.WM_NCLBUTTONDOWN:
					case NativeMethods.WM_NCRBUTTONDOWN:
					case NativeMethods.WM_NCMBUTTONDOWN:
					case NativeMethods.WM_LBUTTONDOWN:
					case NativeMethods.WM_RBUTTONDOWN:
					case NativeMethods.WM_MBUTTONDOWN:
						if (this.ProcessMouseDown(clientHook.hWnd, clientHook.pt_x, clientHook.pt_y)) {
							return new IntPtr(1);
						}
						break;
				}
			}

			return NativeMethods.CallNextHookEx(new HandleRef(this, _mouseHookHandle), nCode, wparam, lparam);
		}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
		}

		protected override bool ProcessDialogKey(Keys keyData) {
			switch (keyData) {
				// These combinations, together with F4, close the popup instead of reaching the
				// default dialog key handling.
				case Keys.Back | Keys.Space | Keys.Alt:
				case Keys.RButton | Keys.MButton | Keys.Space | Keys.Alt:
				case Keys.F4:
					this.Close();
					return true;
				default:
					return base.ProcessDialogKey(keyData);
			}
		}

		/// <summary>
		/// A press on a window that is not a managed control, or not inside this form, closes the
		/// popup and reports the press as handled; presses inside pass through.
		/// </summary>
		private bool ProcessMouseDown(IntPtr hWnd, int x, int y) {
			Control targetControl = Control.FromHandle(hWnd);

			if (targetControl == null || !this.Contains(targetControl)) {
				this.Close();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Once the handle is cleared, repeated calls do nothing. Freeing the GCHandle after
		/// unhooking lets the delegate be collected.
		/// </summary>
		public void UnhookMouse() {
			lock (this) {
				if (_mouseHookHandle != IntPtr.Zero) {
					NativeMethods.UnhookWindowsHookEx(new HandleRef(this, _mouseHookHandle));
					_mouseHookRoot.Free();
					_mouseHookHandle = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// On WA_INACTIVE, lParam is the window gaining activation. The popup stays open when that
		/// window is the parent's top-level form or lies inside it, and closes otherwise. If the
		/// parent has no top-level control, nothing happens.
		/// </summary>
		protected override void WndProc(ref Message m) {
			switch (m.Msg) {
				case NativeMethods.WM_ACTIVATE:
					int wParam = NativeMethods.SignedLOWORD((int)m.WParam);
					if (wParam == 0 /* WA_INACTIVE */) {
						Control otherControl = Control.FromHandle(m.LParam);
						if (_parentControl.TopLevelControl != null && !_parentControl.TopLevelControl.Contains(otherControl) && otherControl != _parentControl.TopLevelControl) {
							this.Close();
							return;
						}
					}
					break;
			}
			base.WndProc(ref m);
		}



		private class NativeMethods {
			public const int WM_ACTIVATE = 0x6;
			public const int WH_MOUSE = 7;
			public const int WM_MOUSEACTIVATE = 0x21;
			public const int WM_NCLBUTTONDOWN = 0xA1;
			public const int WM_NCRBUTTONDOWN = 0xA4;
			public const int WM_NCMBUTTONDOWN = 0xA7;
			public const int WM_LBUTTONDOWN = 0x201;
			public const int WM_RBUTTONDOWN = 0x204;
			public const int WM_MBUTTONDOWN = 0x207;

			public static HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

			[DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
			public static extern IntPtr CallNextHookEx(HandleRef hhook, int code, IntPtr wparam, IntPtr lparam);
			[DllImport("Kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
			public static extern int GetCurrentThreadId();
			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern IntPtr SetWindowsHookEx(int hookid, HookProc pfnhook, HandleRef hinst, int threadid);
			[DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
			public static extern bool UnhookWindowsHookEx(HandleRef hhook);

			public static object PtrToStructure(IntPtr lparam, Type cls) {
				return Marshal.PtrToStructure(lparam, cls);
			}

			/// <summary>
			/// Sign-extends the low 16 bits; for example, 0x00020001 gives 1 and 0x0000FFFF gives
			/// -1.
			/// </summary>
			public static int SignedLOWORD(int n) {
				int i = unchecked((short)(n & 0xFFFF));
				i <<= 16;
				i >>= 16;
				return i;
			}

			public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

			/// <summary>
			/// Field order follows the native structure: point, window handle, hit-test code, then
			/// extra info.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public class MOUSEHOOKSTRUCT {
				public int pt_x;
				public int pt_y;
				public IntPtr hWnd;
				public int wHitTestCode;
				public int dwExtraInfo;
			}
		}
	}
}
