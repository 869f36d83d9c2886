// Stand-in for UnityEngine.Resources: loads assets from <ProjectRoot>/Resources/<path>.<ext>, the extension giving the type
// (see AssetImport), after the assets the host added with EngineHost.AddAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> hostAssets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		// Loaded file assets by file path: the same object is returned while someone still holds it (as Unity does).
		static readonly Dictionary<string, WeakReference<Object>> loaded = new Dictionary<string, WeakReference<Object>>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = NormalizePath(path);
			Object asset;
			if (hostAssets.TryGetValue(key, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;

			string file = FindFile(key, systemTypeInstance);
			if (file == null) return null;
			WeakReference<Object> weak;
			if (loaded.TryGetValue(file, out weak) && weak.TryGetTarget(out asset) && asset != null) return asset;
			asset = AssetImport.FromFile(file);
			if ((object)asset != null) loaded[file] = new WeakReference<Object>(asset);
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			var keys = new List<string>();
			foreach (var pair in loaded)
			{
				Object asset;
				if (pair.Value.TryGetTarget(out asset) && ReferenceEquals(asset, assetToUnload)) keys.Add(pair.Key);
			}
			foreach (string k in keys) loaded.Remove(k);
		}

		// Assets nobody references any more are forgotten (the next Load reads the file again).
		public static void UnloadUnusedAssets()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			var dead = new List<string>();
			foreach (var pair in loaded)
			{
				Object asset;
				if (!pair.Value.TryGetTarget(out asset) || asset == null) dead.Add(pair.Key);
			}
			foreach (string k in dead) loaded.Remove(k);
		}

		internal static void AddHostAsset(string path, Object asset)
		{
			var go = asset as GameObject;
			if ((object)go != null) MarkAsset(go);
			hostAssets[NormalizePath(path)] = asset;
		}

		static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			foreach (Transform child in go.transform) MarkAsset(child.gameObject);
		}

		// The asset the host added under that path (also a bundle's, see WWW.assetBundle), or null.
		internal static Object HostAsset(string path)
		{
			Object asset;
			return hostAssets.TryGetValue(NormalizePath(path), out asset) ? asset : null;
		}

		internal static void ResetState()
		{
			hostAssets.Clear();
			loaded.Clear();
		}

		static string NormalizePath(string path)
		{
			return (path ?? string.Empty).Replace('\\', '/').Trim().Trim('/');
		}

		// <root>/Resources/<path>.<ext> of a known extension whose asset type fits; folder and file names matched ignoring case.
		static string FindFile(string path, Type type)
		{
			string dir = Path.Combine(EngineHost.ProjectRoot, "Resources");
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = AssetImport.FindEntry(dir, parts[i], true);
			if (dir == null || !Directory.Exists(dir)) return null;
			string baseName = parts[parts.Length - 1];
			string[] files = Directory.GetFiles(dir);
			foreach (string ext in AssetImport.Extensions)
			{
				Type assetType = AssetImport.TypeOf(ext);
				if (!type.IsAssignableFrom(assetType)) continue;
				foreach (string f in files)
				{
					if (string.Equals(Path.GetExtension(f), ext, StringComparison.OrdinalIgnoreCase) &&
						string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)) return f;
				}
			}
			return null;
		}
	}

	// The importer of placeholder files (by extension), shared by Resources and WWW.
	//  .prefab / asset bundle: a GameObject asset named after the file; each non-blank line names a component class of its root
	//     (a renderer gets a blank material, a mesh filter a blank mesh).
	//  .png .jpg .jpeg .tga: Texture2D, blank (opaque white); size from a PNG header, else 64x64.
	//  .mat: Material (shader "Diffuse", white).  .guiskin: GUISkin.  .ttf .fontsettings: Font.
	//  .ogg .wav: AudioClip; .ogv: MovieTexture (with its AudioClip). Length: the file's text if it is a number of seconds, else 1 s.
	internal static class AssetImport
	{
		internal static readonly string[] Extensions = { ".prefab", ".png", ".jpg", ".jpeg", ".tga", ".mat", ".ogg", ".wav", ".ogv", ".guiskin", ".ttf", ".fontsettings" };
		internal const int DefaultTextureSize = 64;
		internal const float DefaultLength = 1f;

		internal static Type TypeOf(string ext)
		{
			switch (ext.ToLowerInvariant())
			{
				case ".prefab": return typeof(GameObject);
				case ".png": case ".jpg": case ".jpeg": case ".tga": return typeof(Texture2D);
				case ".mat": return typeof(Material);
				case ".ogg": case ".wav": return typeof(AudioClip);
				case ".ogv": return typeof(MovieTexture);
				case ".guiskin": return typeof(GUISkin);
				case ".ttf": case ".fontsettings": return typeof(Font);
			}
			return null;
		}

		internal static Object FromFile(string file)
		{
			return FromBytes(File.ReadAllBytes(file), Path.GetExtension(file), Path.GetFileNameWithoutExtension(file));
		}

		internal static Object FromBytes(byte[] bytes, string ext, string name)
		{
			Object asset;
			switch (ext.ToLowerInvariant())
			{
				case ".prefab": return Prefab(bytes, name);
				case ".png": case ".jpg": case ".jpeg": case ".tga": asset = Texture(bytes); break;
				case ".mat": asset = new Material(Shader.Find("Diffuse")); break;
				case ".ogg": case ".wav": asset = new AudioClip(Seconds(bytes)); break;
				case ".ogv": asset = Movie(bytes); break;
				case ".guiskin": asset = new GUISkin(); break;
				case ".ttf": case ".fontsettings": asset = new Font(); break;
				default: return null;
			}
			asset.name = name;
			return asset;
		}

		internal static GameObject Prefab(byte[] bytes, string name)
		{
			GameObject go = GameObject.CreateAsset(name);
			foreach (string raw in Text(bytes).Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line == "Transform") continue;
				Component c = go.AddComponent(line);
				if ((object)c == null) Debug.LogWarning("Prefab " + name + ": no component class '" + line + "'");
				// a blank prefab's renderer has a blank material and its mesh filter a blank mesh (as the asset would have its own)
				var r = c as Renderer;
				if ((object)r != null && r.sharedMaterial == null) r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = name };
				var mf = c as MeshFilter;
				if ((object)mf != null && mf.sharedMesh == null) mf.sharedMesh = new Mesh { name = name };
			}
			return go;
		}

		internal static Texture2D Texture(byte[] bytes)
		{
			int w = DefaultTextureSize, h = DefaultTextureSize;
			ImageSize(bytes, ref w, ref h);
			return new Texture2D(w, h);
		}

		// Width and height from a PNG header (IHDR), if the bytes are a PNG.
		internal static bool ImageSize(byte[] bytes, ref int width, ref int height)
		{
			if (bytes == null || bytes.Length < 24 || bytes[0] != 0x89 || bytes[1] != (byte)'P' || bytes[2] != (byte)'N' || bytes[3] != (byte)'G') return false;
			width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
			height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
			return true;
		}

		internal static MovieTexture Movie(byte[] bytes)
		{
			float length = Seconds(bytes);
			var movie = new MovieTexture(length, new AudioClip(length));
			return movie;
		}

		// A placeholder media file may hold its length as text ("2.5"); else the default length.
		internal static float Seconds(byte[] bytes)
		{
			float seconds;
			if (bytes != null && bytes.Length > 0 && bytes.Length < 64 &&
				float.TryParse(Text(bytes).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) &&
				seconds > 0f) return seconds;
			return DefaultLength;
		}

		internal static string Text(byte[] bytes)
		{
			if (bytes == null) return string.Empty;
			using (var reader = new StreamReader(new MemoryStream(bytes), System.Text.Encoding.UTF8, true)) return reader.ReadToEnd();
		}

		// The entry (folder if folder, else file) of dir named name, matched exactly first, then ignoring case; null if none.
		internal static string FindEntry(string dir, string name, bool folder)
		{
			string exact = Path.Combine(dir, name);
			if (folder ? Directory.Exists(exact) : File.Exists(exact)) return exact;
			if (!Directory.Exists(dir)) return null;
			foreach (string e in folder ? Directory.GetDirectories(dir) : Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
			return null;
		}
	}
}
