using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Evberen.XO.Utility.Files.Ini {

	#region "Ini File Base Classes"

	//*******************************************************
	// IniHash
	//*******************************************************
	public class IniHash {
		
		// Instance Variables
		protected string iniFilename;
		/// <summary>
		/// Closing the reader in Refresh also closes a supplied stream, so a stream can be parsed
		/// only once.
		/// </summary>
		protected Stream stream;
		/// <summary>
		/// Maps each upper-cased header, brackets included, to itself, so GetSectionNames returns
		/// names like "[GENERAL]".
		/// </summary>
		protected Hashtable sections = new Hashtable(10);
		/// <summary>
		/// Keyed by the upper-cased header followed directly by the upper-cased key, e.g.
		/// "[GENERAL]" + "PORT" gives "[GENERAL]PORT"; pairs before any header get an empty prefix.
		/// </summary>
		protected Hashtable keys = new Hashtable(100);
		
		// Constructor Method
		
		public IniHash(string iniFilename) {
			this.iniFilename = iniFilename;
			Refresh();
		}
		
		public IniHash(Stream stream) {
			this.stream = stream;
			Refresh();
		}
		
		// PUBLIC CLASS METHODS
		
		//* REFRESH *-------------------------------------------------------------
		public virtual void Refresh() {
			sections.Clear();
			keys.Clear();

			// Read the ini file into memory (from a file name or a stream)
			StreamReader rdr = null;

			try {

				if (iniFilename != null) {
					rdr = new StreamReader(iniFilename, Encoding.Default);
				} else if (stream != null) {
					rdr = new StreamReader(stream, Encoding.Default);
				} else {
					// Neither a file name nor a stream was given.
					throw new Exception();
				}
			
				string textLine;
				string currentSectionName = "";
				int equalSignPos = -1;
			
				// Only lines starting in column one with '[' and containing ']' open a section;
				// lines starting with ';' are comments; lines without '=' are ignored.
				while ((textLine = rdr.ReadLine()) != null) {
					
					// look for a section identifier
					if (textLine.StartsWith("[") && textLine.IndexOf("]") != -1) {
						
						// create a new section
						currentSectionName = textLine.Trim().ToUpper();
						
						// The whole trimmed line is the name, so text after ']' becomes part of
						// it; repeated headers merge into one section.
						if (!sections.ContainsKey(currentSectionName)) {
							sections.Add(currentSectionName, currentSectionName);
						}

					} else if (!textLine.StartsWith(";")) {
						
						// look for a key/value pair
						if ((equalSignPos = textLine.IndexOf("=")) != -1) {
							// Split at the first '=', so "A=b=c" gives key "A" and value "b=c".
							string keyStr = textLine.Substring(0, equalSignPos).ToUpper().Trim();
							string valueStr = textLine.Substring(equalSignPos + 1).Trim();
							
							// For a repeated key in one section the first occurrence wins.
							if (!keys.ContainsKey(currentSectionName + keyStr)) {
								keys.Add(currentSectionName + keyStr, valueStr);
							} 

						}
						
					}
					
				}


			} finally {
				
				if (rdr != null) {
					rdr.Close();
				}
				
			}

		}
      //-----------------------------------------------------------------------*/

		//* FILENAME *----------------------------------------------------------
		public string Filename {
			get { return iniFilename; }
		}

		//* READ VALUE *----------------------------------------------------------
		public string ReadValue(string section, string key) {
			// Null when the key is missing; section and key must not be null.
			return (string) keys["[" + section.ToUpper() + "]" + key.ToUpper()];
		}
		//-----------------------------------------------------------------------*/

		//* WRITE VALUE *----------------------------------------------------------
		public virtual void WriteValue(string section, string key, string newValue) {
			
			// update in memory
			string keyPath = "[" + section.ToUpper() + "]" + key.ToUpper();
			
			// Memory is updated before disk; an instance built from a stream has no file, so it
			// keeps the value in memory only.
			if (keys.ContainsKey(keyPath)) {
				keys[keyPath] = newValue;
			} else {
				keys.Add(keyPath, newValue);
			}

			// update disk
			if (iniFilename != null) {
				IniFile f = new IniFile(iniFilename);
				f.WriteValue(section, key, newValue);
			}
		}
		//-----------------------------------------------------------------------*/

		//* GET SECTION NAMES *----------------------------------------------------------
		public string[] GetSectionNames() {
		
			string[] returnSections = new string[sections.Count];
			int i = 0;
			// Sorted with the default comparer over the bracketed upper-case names.
			ArrayList sectionNames = new ArrayList(sections.Values);
			sectionNames.Sort();

			foreach (string s in sectionNames) {
				returnSections[i] = s;
				i++;
			}

			return returnSections;

		}
		//-----------------------------------------------------------------------*/

		//* SECTION EXISTS *----------------------------------------------------------
		public bool SectionExists(string name) {
			// The name is passed without brackets and wrapped here to match the stored form.
			return sections.ContainsKey("[" + name.ToUpper() + "]");
		}
      //-----------------------------------------------------------------------*/

		//* READ VALUE TO INT *----------------------------------------------------------
		public int ReadValue2Int(string section, string key, int defaultValue) {
			
			try {
				// A missing key (null) and non-numeric text both end in the default.
				return int.Parse(ReadValue(section, key));
			}
			catch (Exception) { }

			return defaultValue;
		}
      //-----------------------------------------------------------------------*/

		//* READ VALUE TO BOOL *----------------------------------------------------------
		public bool ReadValue2Bool(string section, string key, bool defaultValue) {
			
			try {
            // A missing key throws on ToUpper and falls back to the default; any present value
            // other than YES or TRUE, e.g. "1", gives false.
            string s = this.ReadValue(section, key).ToUpper();
            return (s == "YES" || s == "TRUE");
			}
			catch (Exception) { }

			return defaultValue;
		}
      //-----------------------------------------------------------------------*/

	}


	//*******************************************************
	// AvIni
	//*******************************************************
	public class AvIni : IniHash {

		// Instance Variables
		protected string language = "English";

		// Constructors
		
		public AvIni(string filename) : base(filename) {
			// The base constructor has already parsed the file; language only affects GetEnum.
			language = "English";
			Init();
		}
		
		public AvIni(Stream stream) : base(stream) {
			language = "English";
			Init();
		}
		
		public AvIni(string filename, string language) : base(filename) {
			this.language = language;
			Init();
		}		
		
		public AvIni(Stream stream, string language) : base(stream) {
			this.language = language;
			Init();
		}		

		// Methods
		
		// set up initial values - none at the moment
		public void Init() {
		}

		// find an enumerated text value
		public string GetEnum(string name, int index) {
			// Name "Mode", index 2, language "English" looks up "Text2.English" in section [MODE];
			// null if missing.
			return ReadValue(name, "Text" + index + "." + language);
		}
		
	}

	//*******************************************************
	// GSD HASH
	//*******************************************************

	public class GsdHash : IniHash {
		
		public GsdHash(string filename) : base(filename) {
			Refresh();
		}
		
		//* REFRESH *-------------------------------------------------------------
		public override void Refresh() {
			
			sections.Clear();
			keys.Clear();
			StreamReader rdr = null;

			try {
				
				// GsdHash reads only from a file name.
				rdr = new StreamReader(iniFilename, Encoding.Default);
				string textLine;
				string currentSectionName = "";
				int equalSignPos = -1;
			
				while ((textLine = rdr.ReadLine()) != null) {
					
					// look for a section identifier
					if (textLine.StartsWith("#")) {
						
						// create a new section
						currentSectionName = "[" + textLine.Trim().ToUpper().Substring(1) + "]";
						
						// A '#' line opens a section; the '#' is dropped and brackets added so
						// keys match ReadValue's "[SECTION]KEY" form, e.g. "#Device" gives
						// "[DEVICE]".
						if (!sections.ContainsKey(currentSectionName)) {
							sections.Add(currentSectionName, currentSectionName);
						}

					} else if (textLine.Trim().Length > 0 && !textLine.StartsWith(";")) {
						
						// look for a key/value pair
						if ((equalSignPos = textLine.IndexOf("=")) != -1) {
							string keyStr = textLine.Substring(0, equalSignPos).ToUpper().Trim();
							string valueStr = textLine.Substring(equalSignPos + 1).Trim();

							// One pair of enclosing double quotes is removed; inner quotes stay.
							if (valueStr.Length >= 2 && valueStr.StartsWith("\"") && valueStr.EndsWith("\"")) {

								valueStr = valueStr.Substring(1, valueStr.Length - 2);
							}
							
							if (!keys.ContainsKey(currentSectionName + keyStr)) {
								keys.Add(currentSectionName + keyStr, valueStr);
							} 

						}
						
					}
					
				}


			} finally {
				
				if (rdr != null) {
					rdr.Close();
				}
				
			}

		}
		//-----------------------------------------------------------------------*/
		
		//* WRITE VALUE *----------------------------------------------------------
		public override void WriteValue(string section, string key, string newValue) {
		
			throw new Exception("Not Implemented");
			
		}
		//-----------------------------------------------------------------------*/

	}
	#endregion "Ini File Base Classes"
	
	#region "Old Ini File Implementation"

	//*******************************************************
	// OLD STYLE INI FILE IMPLEMENTATION
	//*******************************************************

	public class IniFile {

		private const int INITIAL_BUFFER_SIZE = 1024;
		
		private string filename;
		
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
		private static extern long WritePrivateProfileString(string section,	//section name
															string key,			// key name
															string val,			// value
															string filePath);	// ini file name

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(	string section, 	//section name
															string key, 		// key name
															string def, 		//default value if key is blank
															[MarshalAs(UnmanagedType.LPArray)]byte[] lpReturnedString, 
																				//string that receives key value
															int size, 			//size of retrieval buffer
															string filePath); 	// ini file name

		/// <summary>
		/// ANSI entry points, decoded below as ASCII, so characters outside 7-bit ASCII come back
		/// as '?'.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionNamesA")]
		private static extern int GetPrivateProfileSectionNames([MarshalAs(UnmanagedType.LPArray)]byte[] lpReturnedString, 
                                                                int nSize, 
                                                                string lpFileName);

      [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionA")]
      public static extern int GetPrivateProfileSection(string lpAppName, 
                                                        [MarshalAs(UnmanagedType.LPArray)]byte[] lpReturnedString, 
                                                        int nSize, 
                                                        string lpFileName);
		// Constructor Method
		public IniFile(string filename) {
			this.filename = filename;
		}

		// PUBLIC CLASS METHODS
		//* GetSectionNames *------------------------------------------------------
		public string[] GetSectionNames() {

            int size;
            int totalSize;
            int bufferSize = INITIAL_BUFFER_SIZE;
            byte[] buffer = null;
            totalSize = bufferSize;
            // Starting size at bufferSize + 2 makes the loop condition true for the first call.
            // The function reports nSize - 2 when the list was cut off, so 1024 returning 1022
            // retries with 2048; zero stops the loop.
            size = bufferSize + 2;
            // grow the buffer while the returned list fills it completely
            while ((totalSize != 0) && (totalSize == size - 2))
            {

                buffer = new byte[bufferSize];
                size = bufferSize;
                totalSize = GetPrivateProfileSectionNames(buffer,
                                                                bufferSize,
                                                                this.filename);
                bufferSize = bufferSize * 2;
            }
            
			String sectionNamesBuffer =System.Text.Encoding.ASCII.GetString(buffer);
            // The names are NUL-separated and end with a double NUL; an empty result gives an
            // array holding one empty string.
            int i = sectionNamesBuffer.IndexOf("\0\0");
            string sectionNames = sectionNamesBuffer.Substring(0, i);
            char[] splitter = { '\0' };
            return sectionNames.Split(splitter);
		}
      //  *---------------------------------------------------------------------*/

		//* WriteValue *-----------------------------------------------------------
		public void WriteValue(string Section, string Key, string Value) {

			// A null Value deletes the key and a null Key deletes the whole section.
			WritePrivateProfileString(Section, Key, Value, this.filename);
			
		}
      //  *---------------------------------------------------------------------*/

		//* ReadValue *------------------------------------------------------------
		public string ReadValue(string Section, string Key) {

			int size;
			int totalSize;
			int bufferSize = 256;
			byte[] buffer = null;
			totalSize = bufferSize;
			// Grows like GetSectionNames, starting at 256, but a cut value is reported as nSize - 1;
			// a missing key returns the empty default, so totalSize is 0 and the result is "".
			size = bufferSize + 1;
			// grow the buffer while the returned value fills it completely
			while ((totalSize != 0) && (totalSize == size - 1))
			{

				buffer = new byte[bufferSize];
				size = bufferSize;
				totalSize = GetPrivateProfileString(Section, Key, "",
					buffer, bufferSize, this.filename);
				bufferSize = bufferSize * 2;
			}
			// Cut to the reported length, dropping the terminator and unused zero bytes.
			return System.Text.Encoding.ASCII.GetString(buffer).Substring(0, totalSize);
         //  *---------------------------------------------------------------------*/
		}

		//* ReadSection *-----------------------------------------------------------
		public string ReadSection(string section) {
			
			if (section == null) {
				throw new ArgumentNullException("section");
			}
			
			// Compared with the raw line ignoring case, so surrounding spaces or trailing text on
			// the header line prevent a match.
			string sectionHeader = "[" + section + "]";
			
			bool sectionFound = false;
			bool endOfSection = false;
			
			List<string> sectionLines = new List<string>();
			using (StreamReader reader = new StreamReader(this.filename)) {
				// Only the first matching section is read, ending at the next line that starts
				// with '['.
				while (reader.Peek() >= 0 && !endOfSection) {
					string line = reader.ReadLine();

					if (!sectionFound && String.Compare(sectionHeader, line, true) == 0) {  // see if the we can match the section
						sectionFound = true;
					} else if (sectionFound && !line.StartsWith("[")) {		// line with contents of section
						sectionLines.Add(line);
					} else if (sectionFound && line.StartsWith("[")) {		// start of next section, done!
						endOfSection = true;
					}
					
				}
				reader.Close();
			}
			
			// assemble the section back into a string after removing blank lines
			if (sectionFound) {
				// Null means not found; a found but empty section gives "".
				return BuildSectionString(sectionLines);
			} else {
				return null;
			}

	      // *---------------------------------------------------------------------*/
		}

		//* WriteSection *-----------------------------------------------------------
		public void WriteSection(string section, string content) {
			
			if (section == null) {
				throw new ArgumentNullException("section");
			}
			
			// first write a new ini file to a temp file
			string tempFilename = System.IO.Path.GetTempFileName();
			
			// The new file is built in a temp file first, so the ini file is overwritten only
			// after the full copy has been written.
			using (StreamWriter writer = new StreamWriter(tempFilename)) {

				// copy the file with the new section contents into the temp file
				WriteSectionToOutput(content, section, writer);
				writer.Close();

			}
			
			// copy the new contents back to the ini file
			File.Copy(tempFilename, this.filename, true);

			// delete the temp file if possible
			FileHelper.TryToDeleteFile(tempFilename);

		}
		//  *---------------------------------------------------------------------*/
		
		//* WriteSection *-----------------------------------------------------------
		private void WriteSectionToOutput(string content, string section, StreamWriter output) {

			if (section == null) {
				throw new ArgumentNullException("section");
			}
			
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			
			// Null content removes the header and body; otherwise the body is replaced, and a
			// missing section is appended at the end.
			bool sectionExists = false;
			string line = null;
			string sectionHeader = "[" + section + "]";
			
			using (StreamReader reader = new StreamReader(this.filename)) {
				// Stops right after the first matching header, so later headers with the same name
				// are copied unchanged.
				while (reader.Peek() >= 0 && !sectionExists) {
					line = reader.ReadLine();
					CopyLine(content, output, ref sectionExists, line, sectionHeader);
				}
				
				// the section exists and content is not empty
				if (sectionExists && content != null) {
					
					// write the new contents
					output.WriteLine(content);
				}

				// skip the old contents of the section
				while (reader.Peek() >= 0) {
					// Old body lines, comments included, are dropped up to the next header, and a
					// blank line is written before that header.
					line = reader.ReadLine();
					
					// put a blank line before new section markers
					if (line.StartsWith("[")) {
						output.WriteLine();
						output.WriteLine(line);
						break;
					}
				}
				
				// now read the remainder and copy to the target
				while (reader.Peek() >= 0) {
					line = reader.ReadLine();
					output.WriteLine(line);
				}
				
				reader.Close();
				
				// When the header was not found, the first loop consumed the whole file and the
				// later loops copy nothing; with null content the file is copied unchanged.
				if (!sectionExists && content != null) {
					output.WriteLine();
					output.WriteLine(sectionHeader);
					output.WriteLine(content);
				}
			}
		}

		private static void CopyLine(string content, StreamWriter output, ref bool sectionExists, string line, string sectionHeader) {
			// Case-insensitive match against the whole untrimmed line.
			if (String.Compare(sectionHeader, line, true) == 0) {
				if (content != null) {
					output.WriteLine(line);
				}
				sectionExists = true;
			} else {
				output.WriteLine(line);
			}
		}
		
		//* Assemble Section *-----------------------------------------------------------
		private string BuildSectionString(List<string> lines) {
			
			if (lines == null) {
				throw new ArgumentNullException("lines");
			}
			
			bool blankLinesIgnored = true;
			StringBuilder sb = new StringBuilder();
			
			foreach (string line in lines) {
				// Blank and whitespace-only lines are dropped, the rest joined by CRLF with none
				// at the end: "a", "", "b" gives "a\r\nb".
				if (blankLinesIgnored && line.Trim().Length > 0) {
					sb.Append(line);
					blankLinesIgnored = false;
				} else if (!blankLinesIgnored && line.Trim().Length > 0) {
					sb.Append("\r\n");	// need to have windows line endings so the file can be saved in notepad without issue
					sb.Append(line);
				}
			}
			return sb.ToString();
			
		}
		//  *---------------------------------------------------------------------*/

	}
	
	#endregion
	
}		//namespace
