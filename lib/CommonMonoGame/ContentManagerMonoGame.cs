using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace CommonMonoGame
{
	/// <summary>
	/// Loads the game's assets from the content folder (MonoGame's RootDirectory, beside the
	/// program), each once: a later Load of the same name gives the same object.
	/// - Texture2D: name.png (Texture2D.FromStream), else name.xnb.
	/// - Effect: compiled bytecode name.mgfx, else name.xnb, else no shader: it then draws as
	///   MonoGame's SpriteEffect/BasicEffect (shaders cannot be compiled on every machine).
	/// - SoundEffect: name.wav (PCM, SoundEffect.FromStream), else name.xnb.
	/// - Song: name.ogg (Ogg Vorbis, Song.FromUri), else name.xnb.
	/// A name with none of its files throws ContentLoadException, as ContentManager does.
	/// Names may use '\' as the separator.
	/// </summary>
	public class ContentManagerMonoGame : Common.ContentManager
	{
		private GraphicsDevice device;
		private ContentManager content;
		private Dictionary<string, object> loaded = new Dictionary<string, object>();

		public ContentManagerMonoGame(GraphicsDevice device, ContentManager content)
		{
			this.device = device;
			this.content = content;
		}

		public override T Load<T>(string assetName)
		{
			string name = assetName.Replace('\\', '/');
			string key = typeof(T).Name + ":" + name;
			object asset;
			lock (loaded)
			{
				if (loaded.TryGetValue(key, out asset))
				{
					return (T)asset;
				}
			}
			if (typeof(T) == typeof(Common.Texture2D))
			{
				asset = LoadTexture(name);
			}
			else if (typeof(T) == typeof(Common.Effect))
			{
				asset = LoadEffect(name);
			}
			else if (typeof(T) == typeof(Common.SoundEffect))
			{
				asset = LoadSoundEffect(name);
			}
			else if (typeof(T) == typeof(Common.Song))
			{
				asset = LoadSong(name);
			}
			else
			{
				throw new ContentLoadException("No loader for " + typeof(T).Name + ": " + assetName);
			}
			lock (loaded)
			{
				loaded[key] = asset;
			}
			return (T)asset;
		}

		/// <summary>
		/// The file's full path, resolved as MonoGame resolves content (from the program's folder).
		/// </summary>
		private string GetPath(string name, string extension)
		{
			return Path.Combine(AppContext.BaseDirectory, content.RootDirectory, name + extension);
		}

		private Common.Texture2D LoadTexture(string name)
		{
			string path = GetPath(name, ".png");
			if (File.Exists(path))
			{
				using (Stream stream = File.OpenRead(path))
				{
					return new TextureMonoGame(Texture2D.FromStream(device, stream));
				}
			}
			return new TextureMonoGame(content.Load<Texture2D>(name));
		}

		private Common.Effect LoadEffect(string name)
		{
			string path = GetPath(name, ".mgfx");
			if (File.Exists(path))
			{
				return new EffectMonoGame(new Effect(device, File.ReadAllBytes(path)));
			}
			if (File.Exists(GetPath(name, ".xnb")))
			{
				return new EffectMonoGame(content.Load<Effect>(name));
			}
			return new EffectMonoGame(null);
		}

		private Common.SoundEffect LoadSoundEffect(string name)
		{
			string path = GetPath(name, ".wav");
			if (File.Exists(path))
			{
				using (Stream stream = File.OpenRead(path))
				{
					return new SoundEffectMonoGame(SoundEffect.FromStream(stream));
				}
			}
			return new SoundEffectMonoGame(content.Load<SoundEffect>(name));
		}

		private Common.Song LoadSong(string name)
		{
			string path = GetPath(name, ".ogg");
			if (File.Exists(path))
			{
				return new SongMonoGame(Song.FromUri(name, new Uri(path)));
			}
			return new SongMonoGame(content.Load<Song>(name));
		}
	}
}
