/*
 * Wraps a file path so that disposing or finalizing the wrapper deletes the file, and converts
 * implicitly to a FileInfo or a full path string. One constructor fills a fresh temporary file
 * from a stream.
 */
using System;
using System.IO;

namespace Evberen.XO.Utility.Files
{
	public sealed class TemporaryFile : IDisposable
	{
		private volatile bool disposed;
		private readonly FileInfo file;

		public FileInfo FileInfo
		{
			get { return file; }
		}

		public bool IsDisposed
		{
			get { return disposed; }
		}

		public TemporaryFile()
			: this(Path.GetTempFileName())
		{
		}

		public TemporaryFile(string fileName)
			: this(new FileInfo(fileName))
		{
		}

		public TemporaryFile(FileInfo temporaryFile)
		{
			file = temporaryFile;
		}

		public TemporaryFile(Stream contents, bool disposeStream = true)
			: this()
		{
			// Path.GetTempFileName has already created the empty file, so OpenOrCreate opens it;
			// this converts to its full path.
			using (FileStream source = new FileStream(this, FileMode.OpenOrCreate))
			{
				contents.CopyTo(source);
			}

			if (disposeStream)
			{
				contents.Dispose();
			}
		}

		~TemporaryFile()
		{
			if (!disposed)
			{
				Dispose();
			}
		}

		public static implicit operator FileInfo(TemporaryFile temporaryFile) { return temporaryFile.file; }


		public static implicit operator string(TemporaryFile temporaryFile) { return temporaryFile.file.FullName; }

		public static explicit operator TemporaryFile(FileInfo temporaryFile) { return new TemporaryFile(temporaryFile); }

		/// <summary>
		/// If Delete throws, disposed stays false, so the finalizer calls Dispose again later.
		/// </summary>
		public void Dispose()
		{
			try
			{
				file.Delete();
				disposed = true;
			}
			catch (Exception)
			{
				//Not much we can do at this point
			}
		}
	}
}
