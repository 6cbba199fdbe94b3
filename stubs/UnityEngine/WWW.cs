// Stand-in for Unity's WWW: never touches the network. A URL whose host has a folder under the
// www root (GAME_WWW_ROOT, else stubs/www beside Game.sln) is read from <root>/<host>/<path>;
// any other fails as an unreachable server does.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IEnumerator
	{
		readonly byte[] data;
		readonly string failure;

		public WWW(string url)
		{
			Fetch(url, out data, out failure);
		}

		public bool isDone
		{
			// Always true because Fetch reads the whole file inside the constructor. Unity's WWW
			// downloads in the background and is done only later.
			get { return true; }
		}

		public string error
		{
			get { return failure; }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		}

		public Texture2D texture
		{
			get
			{
				if (failure != null)
				{
					return null;
				}
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(data);
				return tex;
			}
		}

		public void Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return !isDone;
		}

		void IEnumerator.Reset()
		{
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		static void Fetch(string url, out byte[] data, out string failure)
		{
			data = new byte[0];
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				failure = "Couldn't resolve host name";
				return;
			}
			string root = Root();
			string hostFolder = root != null ? Path.Combine(root, uri.Host) : null;
			if (hostFolder == null || !Directory.Exists(hostFolder))
			{
				failure = "Couldn't resolve host '" + uri.Host + "'";
				return;
			}
			string path = Path.GetFullPath(Path.Combine(hostFolder, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
			if (!path.StartsWith(Path.GetFullPath(hostFolder)) || !File.Exists(path))
			{
				failure = "404 Not Found";
				return;
			}
			data = File.ReadAllBytes(path);
			failure = null;
		}

		static string Root()
		{
			string root = Environment.GetEnvironmentVariable("GAME_WWW_ROOT");
			if (!string.IsNullOrEmpty(root))
			{
				return root;
			}
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
				{
					return Path.Combine(dir.FullName, "stubs", "www");
				}
			}
			return null;
		}
	}
}
