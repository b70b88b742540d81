// Part of the plain stand-in for the Android host (Mono.Android): Android.Text input types and text-change event arguments.
using System;
using System.Collections.Generic;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		TextVariationWebPassword = 224,
		NumberVariationPassword = 16,
		TextFlagNoSuggestions = 524288
	}

	/// <summary>
	/// Only Length is offered here; Android's IEditable is a full, changeable text buffer.
	/// </summary>
	public interface IEditable
	{
		int Length();
	}

	sealed class Editable : Java.Lang.Object, IEditable
	{
		readonly string _text;

		internal Editable(string text)
		{
			_text = text ?? "";
		}

		public int Length()
		{
			return _text.Length;
		}

		public override string ToString()
		{
			return _text;
		}
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; private set; }
	}
}
