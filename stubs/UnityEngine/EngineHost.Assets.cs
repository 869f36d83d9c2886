// Stand-in for the Unity editor/player host, assets part: project folder, host-added assets, headless GUI input, quit flag.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static string _projectRoot;

		// The folder holding Resources/ and Load/: by default the first folder, walking up from the program's folder, that has both.
		public static string ProjectRoot
		{
			get
			{
				if (_projectRoot == null)
				{
					for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\')))
					{
						if (Directory.Exists(Path.Combine(dir, "Resources")) && Directory.Exists(Path.Combine(dir, "Load")))
						{
							_projectRoot = dir.TrimEnd('/', '\\');
							break;
						}
					}
					if (_projectRoot == null) _projectRoot = Directory.GetCurrentDirectory();
				}
				return _projectRoot;
			}
			set { _projectRoot = value; }
		}

		// An asset that Resources.Load returns for that path (before any file); under a bundle file's path relative to the
		// project ("Load/Bundles/Loc_057.assetbundle"), that bundle's main asset (WWW.assetBundle). A GameObject given here
		// becomes a prefab (it and its children are marked as assets: out of the scene).
		public static void AddAsset(string resourcesPath, Object asset)
		{
			Resources.AddHostAsset(resourcesPath, asset);
		}

		// Clicks the button (or flips the toggle) with that label in the next OnGUI pass.
		public static void ClickGUI(string label)
		{
			GUI.QueueClick(label);
		}

		// Types text into the text field whose current text is label, or which comes right after a label control with that text,
		// in the next OnGUI pass: the field then returns text.
		public static void TypeGUI(string label, string text)
		{
			GUI.QueueType(label, text);
		}

		// The controls drawn by the last OnGUI pass ("Button: Label", "Label: text", "TextField: text", "Toggle: label", "Window: title"...).
		public static IList<string> GUIControls
		{
			get { return GUI.lastControls.AsReadOnly(); }
		}

		// Set by Application.Quit().
		public static bool QuitRequested { get; internal set; }

		static partial void OnGUIBegin()
		{
			GUI.BeginPass();
		}

		static partial void OnGUIEnd()
		{
			GUI.EndPass();
		}

		static partial void OnReset()
		{
			QuitRequested = false;
			GUI.ResetState();
			Resources.ResetState();
		}
	}
}
