// Part of the plain stand-in for the Android host (Mono.Android): Android.App.Dialog/AlertDialog; a shown dialog is listed by ActivityThread.Dialogs and its buttons can be pressed by the host.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		readonly Context _context;
		Window _window;

		public Dialog(Context context)
		{
			_context = context;
			OwnerActivity = context as Activity;
			Cancelable = true;
		}

		/// <summary>
		/// The theme id is ignored here, so the dialog looks the same as one made with the context
		/// alone; Android applies the theme to the dialog's window.
		/// </summary>
		public Dialog(Context context, int theme) : this(context)
		{
		}

		public Context Context
		{
			get { return _context; }
		}

		public Activity OwnerActivity { get; set; }

		public Window Window
		{
			get
			{
				if (_window == null)
					_window = new Window(_context, true);
				return _window;
			}
		}

		public bool IsShowing { get; private set; }

		// Host: the title and whether back cancels it.
		public string Title { get; private set; }

		public bool Cancelable { get; private set; }

		public event EventHandler ShowEvent;
		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		public void SetTitle(string title)
		{
			Title = title;
		}

		public void SetCancelable(bool flag)
		{
			Cancelable = flag;
		}

		public void SetContentView(View view)
		{
			Window.SetContentView(view, null);
		}

		public View FindViewById(int id)
		{
			return Window.FindViewById(id);
		}

		public virtual void Show()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Window.IsAttached = true;
			ActivityThread.AddDialog(this);
			var handler = ShowEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Android's Hide only makes the window invisible, leaving IsShowing true; this stub clears
		/// IsShowing and takes the dialog off ActivityThread's list, so a later Show adds it again
		/// and raises ShowEvent.
		/// </summary>
		public virtual void Hide()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			ActivityThread.RemoveDialog(this);
		}

		public virtual void Dismiss()
		{
			var wasShowing = IsShowing;
			Hide();
			Window.IsAttached = false;
			if (!wasShowing)
				return;
			var handler = DismissEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public virtual void Cancel()
		{
			var handler = CancelEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		readonly List<DialogButton> _buttons = new List<DialogButton>();

		protected internal AlertDialog(Context context) : base(context)
		{
		}

		public sealed class DialogButton
		{
			internal DialogButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				Which = which;
				Text = text;
				Handler = handler;
			}

			public DialogButtonType Which { get; private set; }
			public string Text { get; private set; }
			internal EventHandler<DialogClickEventArgs> Handler { get; private set; }
		}

		public string Message { get; private set; }

		// In screen order: neutral, negative, positive.
		public IReadOnlyList<DialogButton> Buttons
		{
			get
			{
				var ordered = new List<DialogButton>();
				foreach (var which in new[] { DialogButtonType.Neutral, DialogButtonType.Negative, DialogButtonType.Positive })
					ordered.AddRange(_buttons.FindAll(b => b.Which == which));
				return ordered;
			}
		}

		public void SetMessage(string message)
		{
			Message = message;
		}

		// Runs the button's handler, then dismisses (as a click on the button does).
		internal void PressButton(DialogButton button)
		{
			if (button.Handler != null)
				button.Handler(this, new DialogClickEventArgs((int)button.Which));
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			string _title;
			string _message;
			bool _cancelable = true;
			readonly List<DialogButton> _buttons = new List<DialogButton>();

			public Builder(Context context)
			{
				_context = context;
			}

			public Context Context
			{
				get { return _context; }
			}

			public Builder SetTitle(string title) { _title = title; return this; }
			public Builder SetMessage(string message) { _message = message; return this; }
			public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
			/// <summary>
			/// The icon id is dropped in this stub, unlike Android's builder, which sets it as the
			/// dialog's icon.
			/// </summary>
			public Builder SetIcon(int iconId) { return this; }

			Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_buttons.RemoveAll(b => b.Which == which);
				_buttons.Add(new DialogButton(which, text, handler));
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Positive, text, handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Negative, text, handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Neutral, text, handler); }
			public AlertDialog Create()
			{
				var dialog = new AlertDialog(_context);
				dialog.SetTitle(_title);
				dialog.SetMessage(_message);
				dialog.SetCancelable(_cancelable);
				dialog._buttons.AddRange(_buttons);
				return dialog;
			}

			public AlertDialog Show()
			{
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}
}
