using System;
using System.IO;
using reporterTORLETRA;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Files of the installed program (bin/) and scratch files for one test.</summary>
	static class Home
	{
		public static string Path(string relative)
		{
			return System.IO.Path.Combine(Config.HomeFolder, relative);
		}

		/// <summary>Writes text into a new scratch file and returns its path.</summary>
		public static string Temp(string name, string text)
		{
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "rctests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string file = System.IO.Path.Combine(dir, name);
			File.WriteAllText(file, text);
			return file;
		}

		/// <summary>Keeps a copy of an installed file and puts it back when disposed.</summary>
		public static IDisposable Keep(string file)
		{
			return new Restore(file, File.ReadAllBytes(file));
		}

		/// <summary>Replaces an installed file in one step, so the program's threads never read half of it.</summary>
		public static void Write(string file, byte[] bytes)
		{
			File.WriteAllBytes(file + ".new", bytes);
			File.Replace(file + ".new", file, null);
		}

		public static void Save(System.Xml.XmlDocument doc, string file)
		{
			doc.Save(file + ".new");
			File.Replace(file + ".new", file, null);
		}

		class Restore : IDisposable
		{
			string m_file; byte[] m_bytes;
			public Restore(string file, byte[] bytes) { m_file = file; m_bytes = bytes; }
			public void Dispose() { Write(m_file, m_bytes); }
		}
	}
}
