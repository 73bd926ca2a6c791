// Stand-in for the framework's form layer (kairo.unity.form): the screens (forms) and the stack that
// updates the top one and draws them all, bottom to top.
using System;
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.form {
	public class FormBase {
		private readonly int id_;

		public FormBase(int id) {
			id_ = id;
		}

		public virtual bool Init() {
			return true;
		}

		public virtual bool Update() {
			return true;
		}

		public virtual bool Resume() {
			return true;
		}

		public virtual bool Finish() {
			return true;
		}

		public virtual void Draw(Graphics g) {
		}

		public virtual int GetTouchValue(int type, int index) {
			return 0;
		}

		public virtual void SetTouchValue(int type, int value) {
		}

		// True lets the touch go on to its region's own action.
		public virtual bool OnTouchEvent(TouchEvent e) {
			return true;
		}

		public int GetId() {
			return id_;
		}
	}

	public abstract class FormManagerBase {
		public abstract void Execute();
		public abstract void OnDraw();
	}

	// A stack of forms, index 0 at the bottom.
	public class FormManager : FormManagerBase {
		private static FormManager instance_;
		private readonly List<FormBase> forms_ = new List<FormBase>();
		private int targetFps_ = 20;
		private readonly List<FormBase> pushed_ = new List<FormBase>();
		private bool executing_;

		public static FormManager GetInstance() {
			if (instance_ == null) {
				instance_ = new FormManager();
			}
			return instance_;
		}

		public bool ChangeCurrentForm(FormBase form) {
			if (forms_.Count > 0) {
				FormBase top = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				top.Finish();
			}
			forms_.Add(form);
			form.Init();
			return true;
		}

		// Forms pushed while the top form updates land after that update, so that a RemoveAllForms
		// in the same update leaves them standing; several stand in the order they were pushed, the
		// first on top, so that talks pushed one after another show in that order.
		public bool Push(FormBase form) {
			if (executing_) {
				pushed_.Add(form);
				return true;
			}
			forms_.Add(form);
			form.Init();
			return true;
		}

		public bool Pop() {
			if (forms_.Count == 0) {
				return false;
			}
			FormBase top = forms_[forms_.Count - 1];
			forms_.RemoveAt(forms_.Count - 1);
			top.Finish();
			if (forms_.Count > 0) {
				forms_[forms_.Count - 1].Resume();
			}
			return true;
		}

		// Removes the form wherever it is in the stack; the new top resumes when it was the top.
		public bool Pop(FormBase form) {
			int i = forms_.IndexOf(form);
			if (i == -1) {
				return false;
			}
			if (i == forms_.Count - 1) {
				return Pop();
			}
			forms_.RemoveAt(i);
			form.Finish();
			return true;
		}

		public bool RemoveAllForms() {
			List<FormBase> forms = new List<FormBase>(forms_);
			forms_.Clear();
			for (int i = forms.Count - 1; i >= 0; i--) {
				forms[i].Finish();
			}
			return true;
		}

		public FormBase GetTopForm() {
			return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
		}

		public FormBase GetForm(int index) {
			return forms_[index];
		}

		public int GetFormsNum() {
			return forms_.Count;
		}

		public int GetFormIndex(FormBase form) {
			return forms_.IndexOf(form);
		}

		public bool IsCapturing() {
			return false;
		}

		public bool IsPause() {
			return false;
		}

		public void SetTargetFps(int fps) {
			targetFps_ = fps;
		}

		public int GetTargetFps() {
			return targetFps_;
		}

		// Hands the queued touches to the top form, then updates it.
		public override void Execute() {
			foreach (TouchEvent e in Canvas.GetInstance().TakeTouches()) {
				FormBase top = GetTopForm();
				if (top == null) {
					break;
				}
				if (e.component != null && top.OnTouchEvent(e) && e.component.handler != null) {
					e.component.handler(e);
				}
			}
			FormBase form = GetTopForm();
			if (form != null) {
				executing_ = true;
				try {
					form.Update();
				} finally {
					executing_ = false;
					List<FormBase> pushed = new List<FormBase>(pushed_);
					pushed_.Clear();
					for (int i = pushed.Count - 1; i >= 0; i--) {
						Push(pushed[i]);
					}
				}
			}
		}

		// Draws every form with the screen's Graphics.
		public override void OnDraw() {
			DrawAllForms(Canvas.GetInstance().GetGraphics());
		}

		// A repaint of the whole screen at once.
		public void DrawAllForms() {
			Canvas canvas = Canvas.GetInstance();
			canvas.BeginFrame();
			OnDraw();
			canvas.EndFrame();
		}

		public void DrawAllForms(Graphics g) {
			foreach (FormBase f in new List<FormBase>(forms_)) {
				f.Draw(g);
			}
		}
	}

	public class NotPermitException : Exception {
		public string DisplayMessage {
			get { return Message; }
		}
	}
}
