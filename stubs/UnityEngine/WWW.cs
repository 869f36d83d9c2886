// Stand-in for UnityEngine.WWW: reads file:// URLs synchronously (done at once); other URLs fail (no network, headless).
// A bundle's main asset is the one the host added (EngineHost.AddAsset) under the bundle file's path relative to the project
// ("Load/Bundles/Loc_057.assetbundle"), as Unity builds bundles from the project's prefabs; else the file read as a placeholder prefab.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class WWW
	{
		readonly string _url;
		readonly byte[] _bytes;
		readonly string _error;

		public WWW(string url)
		{
			_url = url;
			string path = FilePath(url);
			if (path == null) _error = "Unsupported URL (only file:// is served): " + url;
			else if (!File.Exists(path)) _error = "Couldn't open file " + path;
			else
			{
				try { _bytes = File.ReadAllBytes(path); }
				catch (Exception e) { _error = "Couldn't read file " + path + ": " + e.Message; }
			}
		}

		// "file:///abs/path", "file:////abs/path", "file://C:/path" → a local path (percent escapes decoded).
		static string FilePath(string url)
		{
			if (url == null || !url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return null;
			string path = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
			if (path.Length >= 2 && path[1] == ':') return path;
			return "/" + path;
		}

		public bool isDone { get { return true; } }
		public string error { get { return _error; } }
		public int size { get { return _bytes == null ? 0 : _bytes.Length; } }

		string Name { get { return Path.GetFileNameWithoutExtension(FilePath(_url) ?? string.Empty); } }

		// A new blank texture each time, sized from the image header if any (64x64 otherwise).
		public Texture2D texture
		{
			get
			{
				Texture2D tex = AssetImport.Texture(_bytes);
				tex.name = Name;
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			int w = tex.width, h = tex.height;
			AssetImport.ImageSize(_bytes, ref w, ref h);
			tex.Reset(w, h);
		}

		public AudioClip audioClip
		{
			get
			{
				if (_bytes == null) return null;
				var clip = new AudioClip(AssetImport.Seconds(_bytes));
				clip.name = Name;
				return clip;
			}
		}

		public AudioClip oggVorbis { get { return audioClip; } }

		public MovieTexture movie
		{
			get
			{
				if (_bytes == null) return null;
				MovieTexture m = AssetImport.Movie(_bytes);
				m.name = Name;
				return m;
			}
		}

		// The host's asset for this bundle file if it added one, else the file read like a placeholder prefab.
		AssetBundle _bundle;
		public AssetBundle assetBundle
		{
			get
			{
				if (_bytes == null) return null;
				if (_bundle == null)
				{
					Object added = Resources.HostAsset(Path.GetRelativePath(EngineHost.ProjectRoot, FilePath(_url)));
					_bundle = (object)added != null ? new AssetBundle(added, true) : new AssetBundle(AssetImport.Prefab(_bytes, Name), false);
				}
				return _bundle;
			}
		}
	}

	public sealed class AssetBundle : Object
	{
		Object _mainAsset;
		readonly bool _hostAsset;

		internal AssetBundle(Object mainAsset, bool hostAsset)
		{
			_mainAsset = mainAsset;
			_hostAsset = hostAsset;
			name = mainAsset.name;
		}

		public Object mainAsset { get { return _mainAsset; } }

		// Objects loaded from the bundle are released too when unloadAllLoadedObjects (scene copies stay); the host's asset
		// stays, as the project's prefab the next load of the bundle gives again.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && !_hostAsset && (object)_mainAsset != null) Object.Destroy(_mainAsset);
			_mainAsset = null;
		}
	}
}
