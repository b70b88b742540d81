// Part of the plain stand-in for the Android host (Mono.Android): Android.Widget layouts (FrameLayout, LinearLayout, RelativeLayout) and their layout params.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	internal static class GravityParser
	{
		internal static GravityFlags Parse(string value)
		{
			if (value == null)
				return GravityFlags.NoGravity;
			var result = GravityFlags.NoGravity;
			foreach (var part in value.Split('|')) {
				// Unlisted names, including Android's clip_vertical and clip_horizontal, add no
				// flag here, while Android's resource compiler accepts those two and rejects
				// unknown names.
				switch (part.Trim()) {
				case "top": result |= GravityFlags.Top; break;
				case "bottom": result |= GravityFlags.Bottom; break;
				case "left": result |= GravityFlags.Left; break;
				case "right": result |= GravityFlags.Right; break;
				case "start": result |= GravityFlags.Start; break;
				case "end": result |= GravityFlags.End; break;
				case "center": result |= GravityFlags.Center; break;
				case "center_vertical": result |= GravityFlags.CenterVertical; break;
				case "center_horizontal": result |= GravityFlags.CenterHorizontal; break;
				case "fill": result |= GravityFlags.Fill; break;
				case "fill_vertical": result |= GravityFlags.FillVertical; break;
				case "fill_horizontal": result |= GravityFlags.FillHorizontal; break;
				}
			}
			return result;
		}
	}

	[Register("android/widget/FrameLayout")]
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			return new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				Gravity = GravityParser.Parse(attrs == null ? null : AndroidAttr(attrs, "layout_gravity"));
			}

			public GravityFlags Gravity { get; set; }
		}
	}

	[Register("android/widget/LinearLayout")]
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs != null && AndroidAttr(attrs, "orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		public Orientation Orientation { get; set; }

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return Orientation == Orientation.Horizontal
				? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				: new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			return new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var weight = attrs == null ? null : AndroidAttr(attrs, "layout_weight");
				if (weight != null)
					Weight = float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture);
				Gravity = GravityParser.Parse(attrs == null ? null : AndroidAttr(attrs, "layout_gravity"));
			}

			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; }
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignBaseline = 4,
		AlignLeft = 5,
		AlignTop = 6,
		AlignRight = 7,
		AlignBottom = 8,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
		StartOf = 16,
		EndOf = 17,
		AlignStart = 18,
		AlignEnd = 19,
		AlignParentStart = 20,
		AlignParentEnd = 21
	}

	[Register("android/widget/RelativeLayout")]
	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public const int True = -1;

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			return new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			static readonly string[] RuleNames = {
				"layout_toLeftOf", "layout_toRightOf", "layout_above", "layout_below", "layout_alignBaseline", "layout_alignLeft",
				"layout_alignTop", "layout_alignRight", "layout_alignBottom", "layout_alignParentLeft", "layout_alignParentTop",
				"layout_alignParentRight", "layout_alignParentBottom", "layout_centerInParent", "layout_centerHorizontal",
				"layout_centerVertical", "layout_toStartOf", "layout_toEndOf", "layout_alignStart", "layout_alignEnd",
				"layout_alignParentStart", "layout_alignParentEnd"
			};

			readonly int[] _rules = new int[RuleNames.Length];

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
				var other = source as LayoutParams;
				if (other != null)
					Array.Copy(other._rules, _rules, _rules.Length);
			}
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				if (attrs == null)
					return;
				for (var i = 0; i < RuleNames.Length; i++) {
					var value = AndroidAttr(attrs, RuleNames[i]);
					if (value == null)
						continue;
					if (value == "true")
						_rules[i] = True;
					else if (value != "false")
						_rules[i] = AppResources.ResolveResourceId(value);
				}
			}

			public void AddRule(LayoutRules verb)
			{
				_rules[(int)verb] = True;
			}

			public void AddRule(LayoutRules verb, int anchor)
			{
				_rules[(int)verb] = anchor;
			}
		}
	}

}
