/*
 * Keeps loaded textures by name, so each name maps to at most one texture.
 */
using System;
using System.Collections;

using Microsoft.Xna.Framework.Graphics;

namespace GameCommonXna.Entity.Controller
{
	// 読み込んだ画像を名前で保持するキャッシュ
	public class ImageControl
	{
		Hashtable images;

		public ImageControl()
		{
			images = new Hashtable();
		}

		public bool IsExist(String name)
		{
			return images.ContainsKey(name);
		}

		public void AddImage(String name, Texture2D image)
		{
			// Assigning through the indexer replaces any texture already stored under this name,
			// where Add would throw.
			images[name] = image;
		}

		public Texture2D GetImage(String name)
		{
			// For an unknown name the Hashtable returns null, so the result is null.
			return (Texture2D)images[name];
		}
	}
}
