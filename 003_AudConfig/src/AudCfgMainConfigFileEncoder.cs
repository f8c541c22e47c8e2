/*
 * Encodes a string into bytes by adding each character to a repeating template character, starting
 * at a random template offset, and appends a marker byte holding that offset plus 128; Decrypt
 * reverses this. One shared instance is exposed as Encoder. A byte array whose last byte is 127 or
 * less is read back as plain text, one byte per character.
 */
using System;
using System.Collections;
using System.Text;

namespace AudConfig
{
	/// <summary>
	/// Summary description for AudCfgMainConfigFileEncoder.
	///   file encoder and decoder
	/// </summary>
	class AudCfgMainConfigFileEncoder
	{
		public AudCfgMainConfigFileEncoder()
		{
		}

		public byte[] Encrypt(string line)
		{
			int delta = this.getNextDelta();
			int start = delta % _cryptTemplate.Length;

			ArrayList newBytes = new ArrayList(line.Length + 1);
			int cryptIndex = start;
			for(int i = 0; i < line.Length; i++)
			{
				// The sum is truncated to a byte, so only its low 8 bits are kept.
				byte newByte = (byte)(line[i] + _cryptTemplate[cryptIndex]);
				newBytes.Add(newByte);
				cryptIndex++;
				if(cryptIndex >= _cryptTemplate.Length)
					cryptIndex = 0;
			}
			//Add an end mark byte
			newBytes.Add((byte)(start + 128));
			return (byte[])newBytes.ToArray(typeof(byte));
		}

		public string Decrypt(byte[] line)
		{
			// An empty array, or one with no marker above 127, is treated as unencoded text.
			if(line.Length == 0 || line[line.Length - 1] <= 127)
			{	return this.byteArrayToString(line);}
			// For example, a start offset of 5 gives a marker of 133, which yields delta 5, so
			// decoding begins at the same template position that encoding used.
			int delta = (line[line.Length - 1] - 128) % _cryptTemplate.Length;
			StringBuilder sb = new StringBuilder(line.Length - 1);
			int cryptIndex = delta;
			for(int i = 0; i < line.Length - 1; i++)
			{
				char newChar = (char)(line[i] - _cryptTemplate[cryptIndex]);
				sb.Append(newChar);
				cryptIndex++;
				if(cryptIndex >= _cryptTemplate.Length)
					cryptIndex = 0;
			}
			return sb.ToString();
		}

		public string byteArrayToString(byte[] array)
		{
			StringBuilder sb = new StringBuilder(array.Length);
			for(int i = 0 ; i < array.Length; i++)
				sb.Append((char)array[i]);
			return sb.ToString();
		}

		public byte[] stringToByteArray(string text)
		{
			byte [] result = new byte[text.Length];
			for(int i = 0; i < text.Length; i++)
			{
				// Each character is truncated to its low byte, so characters above 255 lose their
				// high bits.
				result[i] = (byte)text[i];
			}
			return result;
		}

		#region private
		/// <summary>
		/// Static, so all instances draw offsets from one generator.
		/// </summary>
		private static Random rand = new Random();
		private string _cryptTemplate = "CRYPT_TEMPLATE_PLACEHOLDER";

		private int getNextDelta()
		{
			return rand.Next();
		}

		#endregion

		public static AudCfgMainConfigFileEncoder Encoder = new AudCfgMainConfigFileEncoder();
	}
}
