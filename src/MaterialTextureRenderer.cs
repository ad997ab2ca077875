/*
 * Renders a material into a new compressed Texture2D of a set size. Call SetMaterial and SetSize
 * before Render. Each instance registers with the holder on construction and keeps its last
 * result, which the next Render or Dispose destroys.
 */
using UnityEngine;
using System;

public class MaterialTextureRenderer : IDisposable
{
	protected Texture2D oldTexture;
	protected Material mat;

	protected int width, height;

	public MaterialTextureRenderer()
	{
		// This touches the holder singleton, so constructing one also creates the holder object if
		// it does not exist yet.
		MaterialTextureHolder.instance.Add (this);
		// -1 marks the size as unset, which Render rejects.
		width = height = -1;
		mat = null;
	}

	public void Dispose()
	{
		if (oldTexture != null) {
			UnityEngine.Object.Destroy (oldTexture);
			oldTexture = null;
		}

	}


	public void SetMaterial(Material material)
	{
		mat = material;
	}

	public void SetSize(int _width, int _height)
	{
		width = _width;
		height = _height;
	}

	public Texture2D Render()
	{
		if (oldTexture != null) {
			// destroys last rendered result
			Dispose ();
		}

		if (mat == null || width <= 0 || height <= 0 )
		{
			throw new Exception ("MaterialTextureRenderer wasn't initialized fully\nShould make SetMaterial and SetSize");
		}

		// A pooled render texture is made active so that the clear, the draw and ReadPixels all
		// target it.
		RenderTexture temporary = RenderTexture.GetTemporary(width, height);
		RenderTexture.active = temporary;


		GL.Clear(false, true, Color.black );

		renderStuff ();

		var texture2d = new Texture2D (width, height);
		texture2d.ReadPixels (new Rect (0f, 0f, width, height), 0, 0);
		// Builds mipmaps and keeps the texture readable, then compresses it in high-quality mode.
		texture2d.Apply (true, false);
		texture2d.Compress (true);
		RenderTexture.active = null;

		RenderTexture.ReleaseTemporary (temporary);


		// to dispose after some work
		oldTexture = texture2d;
		// The caller gets the same texture the renderer still owns, so it becomes invalid after
		// the next Render.
		return texture2d;
	}

	protected virtual void renderStuff()
	{
		GL.PushMatrix();
		mat.SetPass(0);
		// With bottom set to height and top to 0, pixel Y grows downward. The quad below covers
		// the whole target but samples UVs only from 0 to 0.5 on each axis.
		GL.LoadPixelMatrix(0f, width , height, 0);
		GL.Begin(7);
		GL.Color(Color.white);
		float uvEnd = 0.5f;
		GL.TexCoord3(0f, 0f, 0f);
		GL.Vertex3(0f, 0f, 0f);
		GL.TexCoord3(uvEnd, 0f, 0f);
		GL.Vertex3(width, 0f, 0f);
		GL.TexCoord3(uvEnd, uvEnd, 0f);
		GL.Vertex3(width, height, 0f);
		GL.TexCoord3(0f, uvEnd, 0f);
		GL.Vertex3(0f, height, 0f);
		GL.End();
		GL.PopMatrix();
	}

}
