// Part of the plain stand-in for the Android host (Mono.Android): Android.Views.ViewGroup with its children and layout params; a plain measure pass, no drawing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Register("android/view/ViewGroup")]
	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> _children = new List<View>();

		protected ViewGroup(Context context) : base(context)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		#region Children

		public int ChildCount
		{
			get { return _children.Count; }
		}

		public View GetChildAt(int index)
		{
			return index >= 0 && index < _children.Count ? _children[index] : null;
		}

		public int IndexOfChild(View child)
		{
			return _children.IndexOf(child);
		}

		public void AddView(View child)
		{
			AddView(child, -1);
		}

		public void AddView(View child, int index)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
			AddView(child, index, lp);
		}

		public void AddView(View child, LayoutParams @params)
		{
			AddView(child, -1, @params);
		}

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			AddViewInner(child, index, @params);
			RequestLayout();
		}

		internal void AddViewInner(View child, int index, LayoutParams @params)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (@params == null)
				@params = GenerateDefaultLayoutParams();
			if (!CheckLayoutParams(@params))
				@params = GenerateLayoutParams(@params);
			child.LayoutParametersInner = @params;
			if (index < 0 || index > _children.Count)
				_children.Add(child);
			else
				_children.Insert(index, child);
			child.Parent = this;
			if (IsAttachedToWindow)
				child.DispatchAttachedToWindow();
		}

		public virtual void RemoveView(View view)
		{
			var index = _children.IndexOf(view);
			if (index >= 0)
				RemoveViewAt(index);
		}

		public virtual void RemoveViewAt(int index)
		{
			RemoveViewInner(index);
			RequestLayout();
		}

		internal void RemoveViewInner(int index)
		{
			var child = _children[index];
			var attached = IsAttachedToWindow;
			_children.RemoveAt(index);
			child.Parent = null;
			if (attached)
				child.DispatchDetachedFromWindow();
		}

		public virtual void RemoveAllViews()
		{
			while (_children.Count > 0)
				RemoveViewInner(_children.Count - 1);
			RequestLayout();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in _children.ToArray()) {
				var found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void DispatchAttachedToWindow()
		{
			base.DispatchAttachedToWindow();
			foreach (var child in _children.ToArray())
				child.DispatchAttachedToWindow();
		}

		internal override void DispatchDetachedFromWindow()
		{
			foreach (var child in _children.ToArray())
				child.DispatchDetachedFromWindow();
			base.DispatchDetachedFromWindow();
		}

		public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
		{
			DisallowInterceptTouchEvent = disallowIntercept;
			if (Parent != null)
				Parent.RequestDisallowInterceptTouchEvent(disallowIntercept);
		}

		// Whether a child asked its parents not to steal its touches (host's view of RequestDisallowInterceptTouchEvent).
		public bool DisallowInterceptTouchEvent { get; private set; }

		#endregion

		#region Layout params

		public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		protected virtual LayoutParams GenerateLayoutParams(LayoutParams p)
		{
			return p;
		}

		protected virtual bool CheckLayoutParams(LayoutParams p)
		{
			return p != null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source)
			{
				Width = source.Width;
				Height = source.Height;
			}

			public LayoutParams(Context c, IAttributeSet attrs)
			{
				Width = ReadSize(attrs, "layout_width");
				Height = ReadSize(attrs, "layout_height");
			}

			public int Width { get; set; }

			public int Height { get; set; }

			internal static int ReadSize(IAttributeSet attrs, string name)
			{
				var value = attrs == null ? null : AndroidAttr(attrs, name);
				// A missing layout_width or layout_height gives WrapContent here, while Android
				// throws a RuntimeException asking for the attribute.
				if (value == null)
					return WrapContent;
				switch (value) {
				case "match_parent":
				case "fill_parent":
					return MatchParent;
				case "wrap_content":
					return WrapContent;
				default:
					try {
						return (int)(AppResources.ResolveDimension(value) + 0.5f);
					} catch (Android.Content.Res.Resources.NotFoundException ex) {
						throw AttributeError(attrs, "android:" + name + "=\"" + value + "\": " + ex.Message);
					}
				}
			}

			internal static int ReadPixels(IAttributeSet attrs, string name, int defValue)
			{
				var value = attrs == null ? null : AndroidAttr(attrs, name);
				return value == null ? defValue : (int)(AppResources.ResolveDimension(value) + 0.5f);
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				var margins = source as MarginLayoutParams;
				if (margins != null)
					SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
			}

			public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var all = ReadPixels(attrs, "layout_margin", 0);
				// Start and end stand in for left and right only when left or right is absent,
				// with none of Android's resolution by layout direction.
				LeftMargin = ReadPixels(attrs, "layout_marginLeft", ReadPixels(attrs, "layout_marginStart", all));
				TopMargin = ReadPixels(attrs, "layout_marginTop", all);
				RightMargin = ReadPixels(attrs, "layout_marginRight", ReadPixels(attrs, "layout_marginEnd", all));
				BottomMargin = ReadPixels(attrs, "layout_marginBottom", all);
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}

		#endregion

		#region Measure

		public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
		{
			var specMode = MeasureSpec.GetMode(spec);
			var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
			if (specMode == MeasureSpecMode.Unspecified)
				return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
			if (childDimension == LayoutParams.MatchParent)
				return MeasureSpec.MakeMeasureSpec(size, specMode);
			return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
		}

		protected void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
			child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
				GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
		}

		/// <summary>
		/// Android's ViewGroup keeps View's default measure. This stub instead sizes itself to its
		/// largest non-gone child plus padding, like a simple frame, clamped by the spec.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int maxWidth = 0, maxHeight = 0;
			foreach (var child in _children.ToArray()) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChild(child, widthMeasureSpec, heightMeasureSpec);
				maxWidth = Math.Max(maxWidth, child.MeasuredWidth);
				maxHeight = Math.Max(maxHeight, child.MeasuredHeight);
			}
			SetMeasuredDimension(Resolve(maxWidth + PaddingLeft + PaddingRight, widthMeasureSpec), Resolve(maxHeight + PaddingTop + PaddingBottom, heightMeasureSpec));
		}

		static int Resolve(int size, int spec)
		{
			switch (MeasureSpec.GetMode(spec)) {
			case MeasureSpecMode.Exactly: return MeasureSpec.GetSize(spec);
			case MeasureSpecMode.AtMost: return Math.Min(size, MeasureSpec.GetSize(spec));
			default: return size;
			}
		}

		/// <summary>
		/// Android leaves OnLayout abstract. Here each non-gone child is placed at the top-left
		/// padding corner at its measured size.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			foreach (var child in _children.ToArray())
				if (child.Visibility != ViewStates.Gone)
					child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
		}

		#endregion
	}
}
