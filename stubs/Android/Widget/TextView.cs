// Part of the plain stand-in for the Android host (Mono.Android): Android.Widget text views (TextView, EditText, Button, CompoundButton, Switch).
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register("android/widget/TextView")]
	public class TextView : View
	{
		string _text = "";

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs == null)
				return;
			try {
				var text = AndroidAttr(attrs, "text");
				if (text != null)
					_text = AppResources.ResolveString(text);
				var hint = AndroidAttr(attrs, "hint");
				if (hint != null)
					Hint = AppResources.ResolveString(hint);
				var color = AndroidAttr(attrs, "textColor");
				if (color != null && !color.StartsWith("@drawable", StringComparison.Ordinal) && !color.StartsWith("?", StringComparison.Ordinal))
					TextColor = AppResources.ResolveColor(color);
				var size = AndroidAttr(attrs, "textSize");
				if (size != null)
					TextSize = AppResources.ResolveDimension(size);
				var inputType = AndroidAttr(attrs, "inputType");
				if (inputType != null)
					InputType = ParseInputType(inputType);
				if (AndroidAttr(attrs, "password") == "true")
					InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			} catch (Android.Content.Res.Resources.NotFoundException ex) {
				throw AttributeError(attrs, ex.Message);
			}
		}

		static InputTypes ParseInputType(string value)
		{
			var result = InputTypes.Null;
			foreach (var part in value.Split('|')) {
				switch (part.Trim()) {
				case "text": result |= InputTypes.ClassText; break;
				case "textPassword": result |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
				case "textVisiblePassword": result |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
				case "textWebPassword": result |= InputTypes.ClassText | InputTypes.TextVariationWebPassword; break;
				case "textEmailAddress": result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
				case "textUri": result |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
				case "textNoSuggestions": result |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
				case "number": result |= InputTypes.ClassNumber; break;
				case "numberPassword": result |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
				case "phone": result |= InputTypes.ClassPhone; break;
				}
			}
			return result;
		}

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public string Text
		{
			get { return _text; }
			set
			{
				var newText = value ?? "";
				// Setting text equal to the current text returns here with no events and no layout
				// request, unlike Android, whose setText notifies its text watchers on every call.
				if (newText == _text)
					return;
				var old = _text;
				var before = BeforeTextChanged;
				if (before != null)
					before(this, new TextChangedEventArgs(old, 0, old.Length, newText.Length));
				_text = newText;
				var changed = TextChanged;
				if (changed != null)
					changed(this, new TextChangedEventArgs(newText, 0, old.Length, newText.Length));
				var after = AfterTextChanged;
				if (after != null)
					after(this, new AfterTextChangedEventArgs(new Editable(newText)));
				RequestLayout();
			}
		}

		public void SetText(int resid)
		{
			Text = Resources.GetString(resid);
		}

		public string Hint { get; set; }

		public Color TextColor { get; private set; } = Color.Black;

		public float TextSize { get; set; } = 14;

		public GravityFlags Gravity { get; set; }

		public virtual InputTypes InputType { get; set; }

		// True for a password field (the host prints it masked).
		public bool IsPassword
		{
			get
			{
				var variation = (int)InputType & 0xff0;
				return variation == (int)InputTypes.TextVariationPassword || variation == (int)InputTypes.TextVariationWebPassword
					|| ((InputType & InputTypes.ClassNumber) == InputTypes.ClassNumber && variation == (int)InputTypes.NumberVariationPassword);
			}
		}
	}

	[Register("android/widget/EditText")]
	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (InputType == InputTypes.Null)
				InputType = InputTypes.ClassText;
		}
	}

	[Register("android/widget/Button")]
	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			Clickable = true;
		}

		public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs == null || AndroidAttr(attrs, "clickable") == null)
				Clickable = true;
		}
	}

	public abstract class CompoundButton : Button
	{
		bool _checked;

		protected CompoundButton(Context context) : base(context)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			var value = attrs == null ? null : AndroidAttr(attrs, "checked");
			if (value != null)
				_checked = AppResources.ResolveBoolean(value);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked
		{
			get { return _checked; }
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				var handler = CheckedChange;
				if (handler != null)
					handler(this, new CheckedChangeEventArgs(value));
			}
		}

		public virtual void Toggle()
		{
			Checked = !Checked;
		}

		public override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			// This stub always returns true, unlike Android's CompoundButton, which returns what
			// View.performClick gave (true only when a click listener ran).
			return true;
		}
	}

	[Register("android/widget/Switch")]
	public class Switch : CompoundButton
	{
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string TextOn { get; set; } = "ON";
		public string TextOff { get; set; } = "OFF";
	}

}
