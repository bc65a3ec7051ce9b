// Stand-in for the console SDK's 2D engine: nothing is drawn. The director, scenes and nodes
// (labels, sprite tiles) keep their children and fields.
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	/// <summary>Anything a scene holds as a child (labels, sprite tiles).</summary>
	public class Node
	{
	}
}

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	/// <summary>Scene.Camera.</summary>
	public class Camera
	{
		public void SetViewFromViewport()
		{
		}
	}

	public class Scene : Node
	{
		private readonly List<Node> children = new List<Node>();
		private readonly List<int> orders = new List<int>();

		public Scene()
		{
			Camera = new Camera();
		}

		public Camera Camera { get; private set; }
		internal int UpdatePriority { get; private set; }

		public void RegisterDisposeOnExitRecursive()
		{
		}

		public void ScheduleUpdate(int priority)
		{
			UpdatePriority = priority;
		}

		public void AddChild(Node child, int order)
		{
			children.Add(child);
			orders.Add(order);
		}

		public void RemoveChild(Node child, bool cleanup)
		{
			int at = children.IndexOf(child);
			if (at >= 0)
			{
				children.RemoveAt(at);
				orders.RemoveAt(at);
			}
		}

		public void RemoveAllChildren(bool cleanup)
		{
			children.Clear();
			orders.Clear();
		}
	}

	public class Director
	{
		private Director()
		{
		}

		public static Director Instance { get; private set; }
		internal Scene CurrentScene { get; private set; }

		public static void Initialize(uint spritesCapacity, uint drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director();
		}

		public void RunWithScene(Scene scene, bool manualLoop)
		{
			CurrentScene = scene;
		}

		public void ReplaceScene(Scene scene)
		{
			CurrentScene = scene;
		}

		/// <summary>
		/// Update and Render do nothing in this stub, unlike GameEngine2D's Director, which updates
		/// the current scene's scheduled nodes and draws them.
		/// </summary>
		public void Update()
		{
		}

		public void Render()
		{
		}

		public void PostSwap()
		{
		}
	}

	public class FontMap
	{
	}

	public class TextureInfo
	{
		public TextureInfo(Texture2D texture, Vector2i tiles)
		{
			Texture = texture;
			Tiles = tiles;
		}

		internal Texture2D Texture { get; private set; }
		internal Vector2i Tiles { get; private set; }
	}

	public class Label : Node
	{
		public string Text { get; set; } = "";
		public Vector2 Position { get; set; }
		public Vector4 Color { get; set; }
		public FontMap FontMap { internal get; set; }

		/// <summary>The height of a character in world units: the stand-in's fixed 24.</summary>
		public float CharWorldHeight => 24.0f;
	}

	public class SpriteTile : Node
	{
		public Vector2i TileIndex2D { internal get; set; }
	}
}
