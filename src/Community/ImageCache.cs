/*
 * Keeps loaded portrait textures in memory, keyed by file path, through one lazily created shared
 * instance. Entries are never removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Community
{
	public class ImageCache
	{
		static ImageCache instance;

		Dictionary<string, Texture2D> textures;

		ImageCache()
		{
			textures = new Dictionary<string, Texture2D>();
		}

		public static ImageCache Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new ImageCache();
				}
				return instance;
			}
		}

		public void CacheImage(string path, Texture2D texture)
		{
			// Null or empty paths are never stored and never found, so lookups for them always
			// miss.
			if(string.IsNullOrEmpty(path))
			{
				return;
			}
			// Indexer assignment replaces any earlier texture for the same path instead of
			// throwing.
			textures[path] = texture;
		}

		public Texture2D GetCachedImage(string path)
		{
			if(string.IsNullOrEmpty(path))
			{
				return null;
			}
			if(textures.ContainsKey(path))
			{
				return textures[path];
			}
			return null;
		}
	}
}
