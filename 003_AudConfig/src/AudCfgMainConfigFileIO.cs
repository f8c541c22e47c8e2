/*
 * Reads and writes the main configuration file as a list of lines held in memory. OpenRead loads
 * the whole file, splits it into decoded lines and checks that the first line equals flagLine;
 * ReadLine then hands out the remaining lines in order. OpenWrite starts an empty list that
 * WriteLine fills. Only Close writes to disk: a plain flag line, then each encoded line ended by
 * 0x7F.
 */
using System;
using System.IO;
using System.Collections;

namespace AudConfig {
	internal class AudCfgMainConfigFileIO {
		#region Constants
		public enum OpenMode { Read, Write };
		private string flagLine = "IntelliCADD configuration file.";
		#endregion

		#region Variables
		string filename;
		OpenMode	curOpenMode;
		ArrayList	lines;
		int			curPosition;
		#endregion

		public AudCfgMainConfigFileIO(string filename) {
			this.filename = filename;
		}

		#region File I/O Methods
		public bool OpenRead() {
			FileInfo fileInfo = new FileInfo(filename);
			checkExist(fileInfo);
			FileStream readStream = fileInfo.OpenRead();
			int fileLength = (int)fileInfo.Length;
			byte[] buffer = new byte[fileLength];
			readStream.Read(buffer, 0, fileLength);
			readStream.Close();
			lines = convertToStrings(buffer);
			
			if (lines.Count > 0) {
				string flag = (string)lines[0];
				checkFlag(flag);
				// The flag line is removed, so the first ReadLine returns the line after it.
				lines.RemoveAt(0);
			} else {
				string msg = string.Format("The file: {0} is not a valid AUD .cfg file.", filename);
				throw new AudCfgException(msg, null);
			}
			
			curPosition = 0;
			curOpenMode = OpenMode.Read;
			return true;
		}

		public bool OpenWrite() {
			lines = new ArrayList();
			curOpenMode = OpenMode.Write;
			curPosition = 0;
			return true;
		}

		/// <summary>
		/// Nothing is written in Read mode. In Write mode the file is either created, or made
		/// writable and overwritten from its start.
		/// </summary>
		public void Close() {
			if (curOpenMode == OpenMode.Write) {
				// Check whether the old file exist
				FileInfo fileInfo = new FileInfo(filename);
				FileStream writeStream = null;
				if (!fileInfo.Exists) {
					writeStream = fileInfo.Open(FileMode.CreateNew);
				} else {
					checkWritable(fileInfo);
					writeStream = fileInfo.OpenWrite();
				}
				writeFlagLine(writeStream);
				// Write to file
				byte[] buffer = convertToByteArray(lines);
				writeStream.Write(buffer, 0, buffer.Length);
				// If the new file is shorter than the old one, truncate it.
				writeStream.SetLength(writeStream.Position);
				writeStream.Close();
			}
		}
		
		public string ReadLine() {
			if (curPosition < lines.Count) {
				string line = (string)lines[curPosition];
				curPosition++;
				return line;
			} else {
				// Null marks the end of the lines and is returned again on every later call.
				return null;
			}
		}

		public void WriteLine(string line) {
			lines.Add(line);
		}
		#endregion

		#region private Methods
		void checkExist(FileInfo fileInfo) {
			if (!fileInfo.Exists) {
				string msg = string.Format("The cfg file: [{0}] doesnot exist!", fileInfo.FullName);
				throw new AudCfgException(msg, null);
			}
		}

		void checkWritable(FileInfo fileInfo) {
			checkExist(fileInfo);
			// Clear the ReadOnly bit of the file attributes.
			fileInfo.Attributes &= ~FileAttributes.ReadOnly;
			// An exception is thrown if the ReadOnly bit is still set after clearing it.
			if ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0) {
				string msg = string.Format("The cfg file: [{0}] cannot make writable!", fileInfo.FullName);
				throw new AudCfgException(msg, null);
			}
		}

		void checkFileLength(int fileLength) {
			int minLength = flagLine.Length + 2;
			if (fileLength < minLength) {
				string msg = string.Format("The file: {0} is not a valid AUD .cfg file.", filename);
				throw new AudCfgException(msg, null);
			}
		}

		void checkFlag(string strFlag) {
			if (!flagLine.Equals(strFlag)) {
				string msg = string.Format("The file: {0} is not a valid AUD .cfg file.", filename);
				throw new AudCfgException(msg, null);
			}
		}

		void writeFlagLine(FileStream writeStream) {
			byte[] flagBytes = new byte[flagLine.Length];
			for (int i=0; i<flagLine.Length; i++) {
				// Each character is cast to one byte, so the flag line is written uncoded, one
				// byte per character.
				flagBytes[i] = (byte)flagLine[i];
			}
			writeStream.Write(flagBytes, 0, flagBytes.Length);
			writeStream.WriteByte(13);	// <CR> == '\r' == 0x0D
			writeStream.WriteByte(10);	// <LF> == '\n' == 0x0A
		}
		#endregion

		#region Convert ASCII char array to string array
		/// <summary>
		/// Convert the read buffer to string lines with the encrypted data converted to decrypted strings.
		/// </summary>
		/// <param name="text">The original text buffer.</param>
		/// <returns></returns>
		ArrayList convertToStrings(byte[] text) {
			// Bytes 0x7F and CR both end a line, and after a CR the following byte (the LF from
			// writeFlagLine) is skipped too. For the bytes "ab", 0x7F, "c", 0x7F this gives the
			// decoded forms of "ab" and "c"; the final terminator adds no empty line.
			byte lineFlag = 0x7F;
			byte lineFlag2 = 0x0D;
			ArrayList strLines = new ArrayList();
			int pos = 0;
			// The loop body runs at least once, so an empty buffer still yields one line, decoded
			// from no bytes.
			do {
				// Process as text
				ArrayList oneLine = new ArrayList();
				int i = pos;
				while (i<text.Length) {
					byte lastChar = text[i];
					i++;
					if (lastChar == lineFlag) {
						break;
					}
					if (lastChar == lineFlag2) {
						i++;
						break;
					}
					oneLine.Add(lastChar);
				}
				byte[] row = (byte[])oneLine.ToArray(typeof(byte));
				string text1 = AudCfgMainConfigFileEncoder.Encoder.Decrypt(row);
				strLines.Add(text1);
				pos = i;
			}	while (pos < text.Length);
			return strLines;
		}
		#endregion
		#region Convert string array to ASCII char array
		byte[] convertToByteArray(ArrayList lines) {
			ArrayList byteList = new ArrayList();
			for (int i=0; i<lines.Count; i++) {
				string line = (string)lines[i];
				byte[] lineArray = AudCfgMainConfigFileEncoder.Encoder.Encrypt(line);
				// An encoded byte equal to a line end (0x7F or CR) would split the line on reading;
				// each Encrypt starts at another offset, and a line that never encodes cleanly is
				// written plain, which the reader takes as it is.
				for (int tries = 0; hasLineEnd(lineArray) && tries < 100; tries++) {
					lineArray = AudCfgMainConfigFileEncoder.Encoder.Encrypt(line);
				}
				if (hasLineEnd(lineArray)) {
					lineArray = AudCfgMainConfigFileEncoder.Encoder.stringToByteArray(line);
				}
				byteList.AddRange(lineArray);
				// 0x7F ends every line, including the last one.
				byteList.Add((byte)0x7F);
			}
			return (byte[])byteList.ToArray(typeof(byte));
		}

		/// <summary>
		/// Tells whether an encoded line contains either byte that convertToStrings treats as a
		/// line end.
		/// </summary>
		static bool hasLineEnd(byte[] line) {
			return Array.IndexOf(line, (byte)0x7F) >= 0 || Array.IndexOf(line, (byte)0x0D) >= 0;
		}
		#endregion
		private void deleteBakFile() {
			// copy if exist, and delete
			string bakFile = filename + ".bak";
			FileInfo bakFileInfo = new FileInfo(bakFile);
			bakFileInfo.CopyTo(filename, true);
			bakFileInfo.Delete();
		}
	}
}
