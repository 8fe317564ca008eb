using System;
using System.Xml;
using System.IO;

namespace Evberen.XO.Utility.Files
{
	/// <summary>
	/// Helper classes for file manipulation.
	/// </summary>
	public static class FileHelper
	{
		/// <summary>
		/// Copy a complete directory including subdirectories.
        /// Overwrites all files. Removes the read-only file attribute, if nessecary.
		/// </summary>
		/// <param name="Src">Source directory.</param>
		/// <param name="Dst">Destination directory.</param>
		public static void CopyDirectory(String Src, String Dst)
		{
			// Dst must not be empty; the separator is appended so that file names can be joined by
			// plain concatenation.
			if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
			{
				Dst += Path.DirectorySeparatorChar;
			}

			if (!Directory.Exists(Dst))
			{
				Directory.CreateDirectory(Dst);
			}

			String[] entries = Directory.GetFileSystemEntries(Src);

			foreach (String element in entries)
			{
				if (Directory.Exists(element))
				{
                    // Recursive scan of all subdirectories
					CopyDirectory(element, Dst + Path.GetFileName(element));
				}
				else
				{
					String file = Dst + Path.GetFileName(element);
                    if (File.Exists(file))
                    {
                        // Remove a read-only file before overriding
                        File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
                    }

					// Existing destination files are overwritten; source attributes, including
					// read-only, are copied with them.
					File.Copy(element, file, true);
				}
			}
        }

        public static void Save(string path, string content)
        {
            // Encoding.Default is the system ANSI code page, so Load must use the same encoding to
            // read the text back unchanged.
            using (StreamWriter sw = new StreamWriter(path, false, System.Text.Encoding.Default))
            {
                sw.Write(content);
            }
        }

        public static string Load(string path)
        {
            using (StreamReader sr = new StreamReader(path, System.Text.Encoding.Default))
            {
                return sr.ReadToEnd();
            }
        }

        public static XmlDocument LoadXml(string filename)
        {
            XmlDocument xml = new XmlDocument();

            xml.Load(filename);

            return xml;
        }

		/// <summary>
		/// Tries to delete a file.
		/// </summary>
		/// <param name="path">File to delete.</param>
		public static void TryToDeleteFile(string path)
		{
			if ( string.IsNullOrEmpty(path) == true )
			{
				return;
			}

			try
			{
				if ( File.Exists(path) == true )
				{
					// Resetting the attributes first lets read-only files be deleted; any failure
					// is swallowed, so the caller cannot tell whether the file is gone.
					File.SetAttributes(path, FileAttributes.Normal);
					File.Delete(path);
				}
			}
			catch
			{
				// ignore
			}
		}

		/// <summary>
		/// Tries to remove a directory including its content.
		/// </summary>
		/// <param name="path"></param>
		public static void TryToDeleteDirectory(string path)
		{
			if ( string.IsNullOrEmpty(path) == true )
			{
				return;
			}

			try
			{
				if ( Directory.Exists(path) == true )
				{
					// Failures are swallowed, so the directory may still exist afterwards, for
					// example if a file in it is read-only or locked.
					Directory.Delete(path, true);
				}
			}
			catch
			{
				// ignore
			}
		}

		/// <summary>
		/// Returns the next available filename with a given filename. 
		/// If the filename is available, return the original filename.
		/// </summary>
		/// <param name="defaultPath"></param>
		/// <returns></returns>
		public static string GetNextFilename(string defaultPath)
		{
			if ( File.Exists(defaultPath) == false )
			{
				return defaultPath;
			}

			string filename		= Path.GetFileNameWithoutExtension(defaultPath);
			string path			= Path.GetDirectoryName(defaultPath);
			string extension	= Path.GetExtension(defaultPath);

			// For "C:\\a\\log.txt" the candidates are "C:\\a\\log_0.txt", "log_1.txt" and so on,
			// taking the first one that does not exist.
			string newPath = Path.Combine(
				path,
				filename + "_");

			for ( int i = 0; i < int.MaxValue; i++ )
			{
				// The check and the later creation are separate steps, so a name can be taken in
				// between.
				string filenameTest = newPath + i.ToString() + extension;

				if ( File.Exists(filenameTest) == false )
				{
					return filenameTest;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the next available directoryname with a given directoryname. 
		/// If the directoryname is available, return the original directoryname.
		/// </summary>
		/// <param name="defaultPath"></param>
		/// <returns></returns>
		public static string GetNextDirectoryname(string defaultPath)
		{
			if ( Directory.Exists(defaultPath) == false )
			{
				return defaultPath;
			}

			// A trailing separator would leave no name part, so it is dropped first.
			defaultPath = defaultPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

			// GetFileNameWithoutExtension drops any text after the last dot, so "data.v2" yields
			// candidates "data_0", "data_1" and so on.
			string filename		= Path.GetFileNameWithoutExtension(defaultPath);

			string path			= Path.GetDirectoryName(defaultPath);

			string newPath = Path.Combine(
				path,
				filename + "_");

			for ( int i = 0; i < int.MaxValue; i++ )
			{
				string filenameTest = newPath + i.ToString();

				if ( Directory.Exists(filenameTest) == false )
				{
					return filenameTest;
				}
			}

			return null;
		}

		/// <summary>
		/// Delete a directory with files and subdirectories.
		/// </summary>
		/// <param name="path"></param>
		public static void DeleteDirectory(string path)
		{
			if ( path == null )
			{
				throw new ArgumentNullException("path");
			}

			DeleteDirectoryRecursive(path, true);
		}

		/// <summary>
		/// Clear a directory of all files and subdirectories.
		/// </summary>
		/// <param name="path"></param>
		public static void ClearDirectory(string path)
		{
			if ( path == null )
			{
				throw new ArgumentNullException("path");
			}

			DeleteDirectoryRecursive(path, false);
		}

		/// <summary>
		/// Returns the name of a newly created, empty temp directory.
		/// </summary>
		/// <returns></returns>
		public static string GetTempDirectory()
		{
			// GetTempFileName creates an empty file with a unique name; that file is replaced by a
			// directory of the same name.
			string tempDirectory = Path.GetTempFileName();

			// Don't know, why we have to call GetTempFileName before.
			File.Delete(tempDirectory);

			Directory.CreateDirectory(tempDirectory);

			return tempDirectory;
		}

		/// <summary>
		/// Intern worker method to delete a directory.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="deleteItself"></param>
		private static void DeleteDirectoryRecursive(string path, bool deleteItself)
		{
			if ( path == null )
			{
				throw new ArgumentNullException("path");
			}

			if ( Directory.Exists(path) == false )
			{
				return;
			}

			// Loop through the directory
			DirectoryInfo directory = new DirectoryInfo(path);

			// Delete all directories
			DirectoryInfo[] subDirectories	= directory.GetDirectories();
			// Both lists are read before anything is deleted, so deletion does not change what is
			// iterated.
			FileInfo[] files				= directory.GetFiles();

			foreach ( DirectoryInfo subDirectory in subDirectories )
			{
				DeleteDirectoryRecursive(subDirectory.FullName, true);
			}

			// Delete all files
			foreach ( FileInfo file in files )
			{
				// Read-only files cannot be deleted directly, so their attributes are reset first;
				// any failure throws and leaves the rest partly deleted.
				File.SetAttributes(file.FullName, FileAttributes.Normal);
				File.Delete(file.FullName);
			}

			// Finally delete myself
			if ( deleteItself )
			{
				// The directory's own read-only flag is cleared for the same reason; after its
				// contents are gone, Delete without recursion succeeds.
				directory.Attributes = FileAttributes.Normal;
				directory.Delete();
			}
		}
	}
}
