// Stand-in for the console SDK's UI toolkit: nothing is drawn. Widgets keep position (relative to
// their parent), size, visibility and children; UISystem.Update hands each touch to the topmost
// visible widget (buttons, list scrolling, message dialogs, an EditableText's system keyboard).
// Dialogs and keyboards print a line on standard output; the "show" input line prints the tree.
using System;
using System.Collections.Generic;
using System.Text;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum ScrollBarVisibility { ScrollingVisible }
	public enum ButtonStyle { Default }
	public enum HorizontalAlignment { Left, Center, Right }
	public enum VerticalAlignment { Top, Middle }
	public enum SliderOrientation { Vertical }
	public enum FadeInEffectInterpolator { Linear }
	public enum MessageDialogStyle { Ok, OkCancel }
	public enum DialogResult { Ok, Cancel }

	public struct UIColor
	{
		public float R;
		public float G;
		public float B;
		public float A;

		public UIColor(float r, float g, float b, float a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}

	public class TouchEventArgs : EventArgs
	{
	}

	public class MotionEventArgs : EventArgs
	{
	}

	public class SliderValueChangeEventArgs : EventArgs
	{
	}

	public class TextChangedEventArgs : EventArgs
	{
		internal TextChangedEventArgs(string oldText, string newText)
		{
			OldText = oldText;
			NewText = newText;
		}

		public string OldText { get; private set; }
		public string NewText { get; private set; }
	}

	public class MessageDialogButtonEventArgs : EventArgs
	{
		internal MessageDialogButtonEventArgs(DialogResult result)
		{
			Result = result;
		}

		public DialogResult Result { get; private set; }
	}

	public delegate ListPanelItem ListItemCreator();

	public delegate void ListItemUpdater(ListPanelItem item);

	public static class AnimationUtility
	{
		/// <summary>Eases from "from" at ratio 0 to "to" at ratio 1, passing "to" on the way.</summary>
		public static float OvershootInterpolator(float from, float to, float ratio)
		{
			const float s = 1.70158f;
			float t = ratio - 1.0f;
			return from + (to - from) * (t * t * ((s + 1.0f) * t + s) + 1.0f);
		}
	}

	/// <summary>Every widget: a rectangle relative to its parent, and children (later ones on top).</summary>
	public class Widget
	{
		public float X { get; set; }
		public float Y { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public bool Visible { get; set; } = true;
		public string Name { get; set; } = "";
		public Widget Parent { get; private set; }
		public event EventHandler<TouchEventArgs> TouchEventReceived;
		internal List<Widget> Children { get; } = new List<Widget>();

		/// <summary>The text "show" prints (Button, Label and EditableText have one).</summary>
		internal virtual string ShownText => "";

		public void SetPosition(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void SetSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>Adds child on top of the others (a widget already somewhere moves here).</summary>
		public void AddChildLast(Widget child)
		{
			if (child.Parent != null)
			{
				child.Parent.RemoveChild(child);
			}
			Children.Add(child);
			child.Parent = this;
		}

		public void RemoveChild(Widget child)
		{
			if (Children.Remove(child))
			{
				child.Parent = null;
			}
		}

		public void Dispose()
		{
			if (Parent != null)
			{
				Parent.RemoveChild(this);
			}
		}

		/// <summary>A tap: the same finger went down and up on this widget without dragging.</summary>
		internal virtual void Tap()
		{
		}

		internal void RaiseTouchEventReceived()
		{
			EventHandler<TouchEventArgs> handler = TouchEventReceived;
			if (handler != null)
			{
				handler(this, new TouchEventArgs());
			}
		}

		/// <summary>
		/// The topmost visible widget at screen point (px, py) in this subtree, whose parent's
		/// top left corner is at (ox, oy); a ListPanel's items count only inside the panel.
		/// </summary>
		internal Widget HitTest(float px, float py, float ox, float oy)
		{
			if (!Visible)
			{
				return null;
			}
			float x = ox + X;
			float y = oy + Y;
			bool inside = px >= x && px < x + Width && py >= y && py < y + Height;
			if (inside || !(this is ListPanel))
			{
				for (int i = Children.Count - 1; i >= 0; i--)
				{
					Widget hit = Children[i].HitTest(px, py, x, y);
					if (hit != null)
					{
						return hit;
					}
				}
			}
			return inside ? this : null;
		}

		/// <summary>One line per visible widget: kind "Name" "Text" (x,y,w,h) on the screen.</summary>
		internal void Print(StringBuilder text, int depth, float ox, float oy)
		{
			if (!Visible)
			{
				return;
			}
			float x = ox + X;
			float y = oy + Y;
			text.Append('\n').Append(' ', depth * 2).Append(GetType().Name)
				.Append(' ').Append(Clock.Quote(Name)).Append(' ').Append(Clock.Quote(ShownText))
				.Append(" (").Append(Clock.Num(x)).Append(',').Append(Clock.Num(y)).Append(',')
				.Append(Clock.Num(Width)).Append(',').Append(Clock.Num(Height)).Append(')');
			foreach (Widget child in Children)
			{
				child.Print(text, depth + 1, x, y);
			}
		}
	}

	public class Scene
	{
		public Scene()
		{
			RootWidget = new Widget();
			RootWidget.SetSize(960, 544);
		}

		public Widget RootWidget { get; private set; }
	}

	public static class UISystem
	{
		/// <summary>A finger on the panel, from its Down to its Up.</summary>
		private class Press
		{
			public Widget Down;
			public ListPanel List;
			public float X;
			public float Y;
			public float ScrolledY;
			public bool Dragged;
		}

		/// <summary>A finger that moves further than this from where it went down is dragging.</summary>
		private const float DragDistance = 12.0f;
		private static Scene scene;
		private static readonly Dictionary<int, Press> presses = new Dictionary<int, Press>();

		/// <summary>Open message dialogs, the last on top of everything.</summary>
		internal static readonly List<MessageDialog> Dialogs = new List<MessageDialog>();

		public static void Initialize(GraphicsContext graphics)
		{
		}

		public static void SetScene(Scene newScene, object transition)
		{
			scene = newScene;
		}

		public static void Render()
		{
		}

		/// <summary>
		/// For each touch: the topmost visible widget under it (an open dialog takes every touch)
		/// gets TouchEventReceived, then each of its ancestors; a tap (down and up on the same
		/// widget without dragging) presses a button or opens an EditableText's keyboard; a drag
		/// that went down on a list scrolls it. The list itself is left as it is.
		/// </summary>
		public static void Update(List<TouchData> touches)
		{
			foreach (TouchData touch in touches.ToArray())
			{
				float x = (touch.X + 0.5f) * 960.0f;
				float y = (touch.Y + 0.5f) * 544.0f;
				Widget hit = Dialogs.Count > 0
					? Dialogs[Dialogs.Count - 1].HitTest(x, y, 0, 0) ?? Dialogs[Dialogs.Count - 1]
					: scene != null ? scene.RootWidget.HitTest(x, y, 0, 0) : null;
				Press press;
				if (touch.Status == TouchStatus.Down || !presses.TryGetValue(touch.ID, out press))
				{
					press = new Press { X = x, Y = y, ScrolledY = y };
					if (touch.Status == TouchStatus.Down)
					{
						press.Down = hit;
						for (Widget w = hit; w != null && press.List == null; w = w.Parent)
						{
							press.List = w as ListPanel;
						}
					}
					presses[touch.ID] = press;
				}
				if ((x - press.X) * (x - press.X) + (y - press.Y) * (y - press.Y) > DragDistance * DragDistance)
				{
					press.Dragged = true;
				}
				if (press.Dragged && press.List != null)
				{
					press.List.Move(y - press.ScrolledY);
					press.ScrolledY = y;
				}
				for (Widget w = hit; w != null; w = w.Parent)
				{
					w.RaiseTouchEventReceived();
				}
				if (touch.Status == TouchStatus.Up)
				{
					presses.Remove(touch.ID);
					if (hit != null && hit == press.Down && !press.Dragged)
					{
						hit.Tap();
					}
				}
			}
		}

		/// <summary>The "show" input line: the current scene's widgets, then any open dialogs.</summary>
		internal static void PrintWidgets()
		{
			StringBuilder text = new StringBuilder("show");
			if (scene != null)
			{
				scene.RootWidget.Print(text, 0, 0, 0);
			}
			foreach (MessageDialog dialog in Dialogs)
			{
				dialog.Print(text, 0, 0, 0);
			}
			Clock.Print(text.ToString());
		}
	}

	public class Panel : Widget
	{
		public UIColor BackgroundColor { get; set; }
	}

	public class ImageAsset
	{
		private readonly Texture2D texture;

		public ImageAsset(Texture2D texture)
		{
			this.texture = texture;
		}
	}

	public class ImageBox : Widget
	{
		public ImageAsset Image { get; set; }
	}

	public class Label : Widget
	{
		public string Text { get; set; } = "";
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public UIColor TextColor { get; set; }
		public Font Font { get; set; } = new Font(24);
		internal override string ShownText => Text;
	}

	public class Button : Widget
	{
		public string Text { get; set; } = "";
		public ButtonStyle Style { get; set; }
		public UIColor BackgroundFilterColor { get; set; }
		public Font TextFont { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public float Alpha { get; set; }
		public event EventHandler<TouchEventArgs> ButtonAction;
		internal override string ShownText => Text;

		internal override void Tap()
		{
			EventHandler<TouchEventArgs> handler = ButtonAction;
			if (handler != null)
			{
				handler(this, new TouchEventArgs());
			}
		}
	}

	/// <summary>
	/// A tap opens the system keyboard (printed as a line); the next "type" input line answers it:
	/// its text becomes Text. Setting Text to another text, from code too, fires TextChanged (the
	/// program detaches its handler around a restore for that reason).
	/// </summary>
	public class EditableText : Widget
	{
		private static EditableText keyboardFor;
		private string text = "";

		public string Text
		{
			get { return text; }
			set
			{
				string old = text;
				text = value;
				EventHandler<TextChangedEventArgs> handler = TextChanged;
				if (handler != null && old != value)
				{
					handler(this, new TextChangedEventArgs(old, value));
				}
			}
		}
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public event EventHandler<TextChangedEventArgs> TextChanged;
		internal override string ShownText => Text;

		internal override void Tap()
		{
			keyboardFor = this;
			Clock.Print("keyboard " + Clock.Quote(Text));
		}

		/// <summary>The "type" input line; with no keyboard open it is ignored.</summary>
		internal static void AnswerKeyboard(string typed)
		{
			EditableText target = keyboardFor;
			keyboardFor = null;
			if (target == null)
			{
				Console.Error.WriteLine("touch input: type without an open keyboard is ignored");
				return;
			}
			target.Text = typed;
		}
	}

	/// <summary>Kept for its two users, which are never built: it takes no touches.</summary>
	public class Slider : Widget
	{
		public SliderOrientation Orientation { get; set; }
		public bool FillValue { get; set; }
		public float MinValue { get; set; }
		public float MaxValue { get; set; }
		public float Value { get; set; }

		public event EventHandler<SliderValueChangeEventArgs> ValueChanging
		{
			add { }
			remove { }
		}
	}

	public class FadeInEffect
	{
		private readonly Widget widget;

		public FadeInEffect(Widget widget, float time)
			: this(widget, time, FadeInEffectInterpolator.Linear)
		{
		}

		public FadeInEffect(Widget widget, float time, FadeInEffectInterpolator interpolator)
		{
			this.widget = widget;
		}

		/// <summary>Nothing fades here: the widget is simply visible.</summary>
		public void Start()
		{
			widget.Visible = true;
		}
	}

	public class ListSection
	{
		public ListSection(string title, int itemCount)
		{
			Title = title;
			ItemCount = itemCount;
		}

		internal string Title { get; private set; }
		public int ItemCount { get; set; }
	}

	public class ListSectionCollection
	{
		private readonly List<ListSection> sections = new List<ListSection>();

		public void Add(ListSection section)
		{
			sections.Add(section);
		}

		public ListSection this[int index] => sections[index];
		internal List<ListSection> All => sections;
	}

	public class ListPanelItem : Widget
	{
		/// <summary>The item's row, counted across all sections.</summary>
		public int Index { get; internal set; }
		public UIColor BackgroundColor { get; set; }
	}

	/// <summary>
	/// One item per row of all sections, stacked top to bottom by their heights and shifted by
	/// the scroll offset, which stays between the top and the bottom of the items.
	/// </summary>
	public class ListPanel : Widget
	{
		private ListItemCreator creator;
		private ListItemUpdater updater;
		private float scroll;
		public ScrollBarVisibility ScrollBarVisibility { get; set; }
		public UIColor BackgroundColor { get; set; }
		public ListSectionCollection Sections { get; set; }
		public bool ShowSection { get; set; }
		public bool ShowItemBorder { get; set; }

		public void SetListItemCreator(ListItemCreator creator)
		{
			this.creator = creator;
		}

		public void SetListItemUpdater(ListItemUpdater updater)
		{
			this.updater = updater;
		}

		/// <summary>Drops the old items and makes one per row: creator, then updater.</summary>
		public void UpdateItems()
		{
			foreach (Widget old in Children.ToArray())
			{
				RemoveChild(old);
			}
			int rows = 0;
			if (Sections != null)
			{
				foreach (ListSection section in Sections.All)
				{
					rows += section.ItemCount;
				}
			}
			for (int index = 0; index < rows && creator != null; index++)
			{
				ListPanelItem item = creator();
				item.Index = index;
				if (updater != null)
				{
					updater(item);
				}
				AddChildLast(item);
			}
			Move(0);
		}

		/// <summary>Scrolls the items by distance (positive moves them down).</summary>
		public void Move(float distance)
		{
			float content = 0;
			foreach (Widget item in Children)
			{
				content += item.Height;
			}
			scroll = Math.Max(Math.Min(0, Height - content), Math.Min(0, scroll + distance));
			float y = scroll;
			foreach (Widget item in Children)
			{
				item.X = 0;
				item.Y = y;
				y += item.Height;
			}
		}
	}

	/// <summary>
	/// Show() opens it above everything, with an Ok button (and Cancel for OkCancel) at fixed
	/// places on the screen, and prints them; while open it takes every touch. A tap on a button
	/// closes it and raises ButtonPressed with that button's result.
	/// </summary>
	public class MessageDialog : Widget
	{
		public MessageDialog()
		{
			SetPosition(180, 100);
			SetSize(600, 360);
			Title = "";
			Message = "";
		}

		public UIColor CustomBackgroundColor { get; set; }
		public UIColor BackgroundFilterColor { get; set; }
		public string Title { get; set; }
		public string Message { get; set; }
		public MessageDialogStyle Style { get; set; }
		public event EventHandler<MessageDialogButtonEventArgs> ButtonPressed;

		public void Show()
		{
			if (UISystem.Dialogs.Contains(this))
			{
				return;
			}
			foreach (Widget old in Children.ToArray())
			{
				RemoveChild(old);
			}
			string line = "dialog " + Clock.Quote(Title) + " " + Clock.Quote(Message);
			line += AddButton("Ok", 120, DialogResult.Ok);
			if (Style == MessageDialogStyle.OkCancel)
			{
				line += AddButton("Cancel", 320, DialogResult.Cancel);
			}
			UISystem.Dialogs.Add(this);
			Clock.Print(line);
		}

		private string AddButton(string text, float x, DialogResult result)
		{
			Button button = new Button();
			button.Name = text;
			button.Text = text;
			button.SetPosition(x, 280);
			button.SetSize(160, 60);
			button.ButtonAction += (sender, e) => Close(result);
			AddChildLast(button);
			return " " + text + "=(" + Clock.Num(X + button.X) + "," + Clock.Num(Y + button.Y) + ","
				+ Clock.Num(button.Width) + "," + Clock.Num(button.Height) + ")";
		}

		private void Close(DialogResult result)
		{
			UISystem.Dialogs.Remove(this);
			EventHandler<MessageDialogButtonEventArgs> handler = ButtonPressed;
			if (handler != null)
			{
				handler(this, new MessageDialogButtonEventArgs(result));
			}
		}
	}

	public class PopupList : Widget
	{
	}

	public class PopupListItemCollection
	{
	}
}
