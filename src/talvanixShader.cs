/*
 * Loads the sprite shader and binds uniform index 0 to u_WorldMatrix; loaded becomes true only
 * after both steps finish.
 */
using Sce.PlayStation.Core.Graphics;

namespace MusicMatrix
{
	public static class talvanixShader
	{
		public static ShaderProgram shaderProgram;
		public static bool loaded = false;

		public static void load()
		{
			shaderProgram = new ShaderProgram("/Application/shaders/Sprite.cgx");
			shaderProgram.SetUniformBinding(0, "u_WorldMatrix");
			loaded = true;
		}
	}
}
