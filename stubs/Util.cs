// Stand-in for the framework's utilities (kairo.unity.util): the language tables, the log, bit
// flags, the open vector, string helpers, Java DataStream-style stream helpers and the save record
// (Property), written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using java.io;
using kairo.unity.io;

namespace kairo.unity.util {
	public class Language {
		private const int JAPANESE = 0;
		private static int language_ = JAPANESE;
		private static string[][] softLabelTable_;
		private static string[][] textTable_;

		public static int Get() {
			return language_;
		}

		public static bool Japanese() {
			return language_ == JAPANESE;
		}

		public static void SetSoftLabelTable(string[][] table) {
			softLabelTable_ = table;
		}

		public static void SetTextTable(string[][] table) {
			textTable_ = table;
		}

		// The text in the current language (column 0 of a table row is the Japanese text), then
		// <0>, <1> ... filled from the tab-separated args.
		public static string LT(string text, string args = null) {
			string s = Find(textTable_, text) ?? Find(softLabelTable_, text) ?? text;
			return args == null ? s : StringUtil.Replace(s, args);
		}

		private static string Find(string[][] table, string text) {
			if (table == null) {
				return null;
			}
			foreach (string[] row in table) {
				if (row != null && row.Length > 0 && row[0] == text) {
					return language_ < row.Length && row[language_].Length > 0 ? row[language_] : text;
				}
			}
			return null;
		}
	}

	public class Log {
		public static void Info(object o) {
			Console.Error.WriteLine(o);
		}
	}

	public class BitUtil {
		public static bool Check(int bits, int flag) {
			return (bits & flag) != 0;
		}

		public static int On(int bits, int flag) {
			return bits | flag;
		}

		public static int Off(int bits, int flag) {
			return bits & ~flag;
		}

		// Unpacks hi << 16 | lo into {hi, lo}.
		public static short[] Split(int v) {
			return new short[] { (short)(v >> 16), (short)v };
		}
	}

	// A vector whose storage the callers read directly: elementData[0 .. elementCount-1].
	public class FastVector {
		public object[] elementData = new object[10];
		public int elementCount;

		public void AddElement(object o) {
			InsertElementAt(o, elementCount);
		}

		public int Size() {
			return elementCount;
		}

		public object ElementAt(int index) {
			if (index >= elementCount) {
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			return elementData[index];
		}

		public void InsertElementAt(object o, int index) {
			if (index < 0 || index > elementCount) {
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			if (elementCount == elementData.Length) {
				Array.Resize(ref elementData, elementData.Length * 2);
			}
			Array.Copy(elementData, index, elementData, index + 1, elementCount - index);
			elementData[index] = o;
			elementCount++;
		}

		public void RemoveElementAt(int index) {
			if (index < 0 || index >= elementCount) {
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			elementCount--;
			Array.Copy(elementData, index + 1, elementData, index, elementCount - index);
			elementData[elementCount] = null;
		}

		public int IndexOf(object o) {
			for (int i = 0; i < elementCount; i++) {
				if (Equals(o, elementData[i])) {
					return i;
				}
			}
			return -1;
		}

		// Removes the first occurrence of o; false when there is none.
		public bool RemoveElement(object o) {
			int i = IndexOf(o);
			if (i >= 0) {
				RemoveElementAt(i);
			}
			return i >= 0;
		}

		public object FirstElement() {
			return ElementAt(0);
		}

		public object LastElement() {
			return ElementAt(elementCount - 1);
		}

		public void RemoveAllElements() {
			Array.Clear(elementData, 0, elementCount);
			elementCount = 0;
		}
	}

	public class StringUtil {
		public static string[] Split(string s, string sep) {
			return Split(s, sep, false, false, false);
		}

		// Splits s at each sep; trim trims each piece, skipEmpty drops empty pieces, ignoreCase
		// matches sep without case.
		public static string[] Split(string s, string sep, bool trim, bool skipEmpty, bool ignoreCase) {
			// An empty text has no pieces (Character's empty talk columns become null through this).
			if (s.Length == 0) {
				return new string[0];
			}
			StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			List<string> list = new List<string>();
			int pos = 0;
			while (true) {
				int i = s.IndexOf(sep, pos, cmp);
				string piece = i < 0 ? s.Substring(pos) : s.Substring(pos, i - pos);
				if (trim) {
					piece = piece.Trim();
				}
				if (!skipEmpty || piece.Length > 0) {
					list.Add(piece);
				}
				if (i < 0) {
					return list.ToArray();
				}
				pos = i + sep.Length;
			}
		}

		public static string Replace(string text, string from, string to) {
			return text.Replace(from, to ?? "");
		}

		// Fills <0>, <1> ... with the tab-separated args.
		public static string Replace(string text, string args) {
			if (args == null) {
				return text;
			}
			string[] a = Split(args, "\t");
			for (int i = 0; i < a.Length; i++) {
				text = text.Replace("<" + i + ">", a[i]);
			}
			return text;
		}

		// Pads s with pad to len characters: on the left (right-aligned) unless left is false.
		public static string FormatString(string s, int len, char pad, bool left = true) {
			return left ? s.PadLeft(len, pad) : s.PadRight(len, pad);
		}

		// The lines of a UTF-8 text file in the archive, without the empty last line; null when
		// the file is missing.
		public static string[] LoadStringArray(JarInflater inf, string name) {
			byte[] data = inf.GetData(name);
			if (data == null) {
				return null;
			}
			string text = new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
			List<string> lines = new List<string>(text.Split('\n'));
			if (lines[lines.Count - 1].Length == 0) {
				lines.RemoveAt(lines.Count - 1);
			}
			for (int i = 0; i < lines.Count; i++) {
				lines[i] = lines[i].TrimEnd('\r');
			}
			return lines.ToArray();
		}
	}

	public class StringEx {
		public static char CharAt(string s, int index) {
			return s[index];
		}

		public static int Length(string s) {
			return s.Length;
		}

		// Java's substring(begin[, end]).
		public static string SubstringJ(string s, int begin, int end) {
			return s.Substring(begin, end - begin);
		}

		public static string SubstringJ(string s, int begin) {
			return s.Substring(begin);
		}
	}

	// Java DataInput/DataOutput-style big-endian reads and writes.
	public class StreamUtil {
		public static byte[] Read(InputStream input) {
			MemoryStream ms = new MemoryStream();
			int b;
			while ((b = input.Read()) != -1) {
				ms.WriteByte((byte)b);
			}
			return ms.ToArray();
		}

		private static int Next(InputStream input) {
			int b = input.Read();
			if (b < 0) {
				throw new EndOfStreamException();
			}
			return b;
		}

		public static sbyte ReadByte(InputStream input) {
			return (sbyte)Next(input);
		}

		public static bool ReadBoolean(InputStream input) {
			return Next(input) != 0;
		}

		public static short ReadShort(InputStream input) {
			return (short)(Next(input) << 8 | Next(input));
		}

		public static int ReadInt(InputStream input) {
			return Next(input) << 24 | Next(input) << 16 | Next(input) << 8 | Next(input);
		}

		public static void WriteByte(OutputStream os, sbyte v) {
			os.Write(v);
		}

		public static void WriteBoolean(OutputStream os, bool v) {
			os.Write(v ? 1 : 0);
		}

		public static void WriteShort(OutputStream os, short v) {
			os.Write(v >> 8);
			os.Write(v);
		}

		public static void WriteInt(OutputStream os, int v) {
			os.Write(v >> 24);
			os.Write(v >> 16);
			os.Write(v >> 8);
			os.Write(v);
		}
	}

	// A save record: entries of five kinds (int arrays, ints, longs, strings, byte arrays).
	// Each def array's length is the number of entries of its kind; its values are the defaults
	// (for int arrays and byte arrays the length of the entry, for ints and longs the value).
	// Byte layout, big-endian: for each kind in the order P, I, L, S, B an int count, then the
	// entries: P int length + ints, I int, L long, S int UTF-8 length (-1 = null) + bytes,
	// B int length (-1 = null) + bytes.
	public class Property {
		public int[][] prms;
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;

		public Property(int[] defP, int[] defI, int[] defL, int[] defS, int[] defB) {
			prms = new int[defP.Length][];
			for (int i = 0; i < prms.Length; i++) {
				prms[i] = new int[defP[i]];
			}
			ints = (int[])defI.Clone();
			lngs = new long[defL.Length];
			for (int i = 0; i < lngs.Length; i++) {
				lngs[i] = defL[i];
			}
			strs = new string[defS.Length];
			Array.Fill(strs, "");
			bins = new byte[defB.Length][];
			for (int i = 0; i < bins.Length; i++) {
				bins[i] = new byte[defB[i]];
			}
		}

		// Reads a record written by Save; entries beyond the defined counts are dropped, missing
		// ones keep their values. Throws when the data is short (an empty record included).
		public void Load(byte[] data) {
			ByteArrayInputStream r = new ByteArrayInputStream(data);
			int n = Count(r, data);
			for (int i = 0; i < n; i++) {
				int[] a = new int[Count(r, data)];
				for (int j = 0; j < a.Length; j++) {
					a[j] = StreamUtil.ReadInt(r);
				}
				if (i < prms.Length) {
					prms[i] = a;
				}
			}
			n = Count(r, data);
			for (int i = 0; i < n; i++) {
				int v = StreamUtil.ReadInt(r);
				if (i < ints.Length) {
					ints[i] = v;
				}
			}
			n = Count(r, data);
			for (int i = 0; i < n; i++) {
				long v = (long)StreamUtil.ReadInt(r) << 32 | (uint)StreamUtil.ReadInt(r);
				if (i < lngs.Length) {
					lngs[i] = v;
				}
			}
			n = Count(r, data);
			for (int i = 0; i < n; i++) {
				byte[] b = ReadBytes(r, data);
				if (i < strs.Length) {
					strs[i] = b == null ? null : Encoding.UTF8.GetString(b);
				}
			}
			n = Count(r, data);
			for (int i = 0; i < n; i++) {
				byte[] b = ReadBytes(r, data);
				if (i < bins.Length) {
					bins[i] = b;
				}
			}
		}

		public byte[] Save() {
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, prms.Length);
			foreach (int[] a in prms) {
				StreamUtil.WriteInt(os, a.Length);
				foreach (int v in a) {
					StreamUtil.WriteInt(os, v);
				}
			}
			StreamUtil.WriteInt(os, ints.Length);
			foreach (int v in ints) {
				StreamUtil.WriteInt(os, v);
			}
			StreamUtil.WriteInt(os, lngs.Length);
			foreach (long v in lngs) {
				StreamUtil.WriteInt(os, (int)(v >> 32));
				StreamUtil.WriteInt(os, (int)v);
			}
			StreamUtil.WriteInt(os, strs.Length);
			foreach (string s in strs) {
				WriteBytes(os, s == null ? null : Encoding.UTF8.GetBytes(s));
			}
			StreamUtil.WriteInt(os, bins.Length);
			foreach (byte[] b in bins) {
				WriteBytes(os, b);
			}
			return os.ToByteArray();
		}

		private static void WriteBytes(OutputStream os, byte[] b) {
			StreamUtil.WriteInt(os, b == null ? -1 : b.Length);
			if (b != null) {
				foreach (byte x in b) {
					os.Write(x);
				}
			}
		}

		private static int Count(InputStream r, byte[] data) {
			int n = StreamUtil.ReadInt(r);
			if (n < 0 || n > data.Length) {
				throw new InvalidDataException("bad count in the save record: " + n);
			}
			return n;
		}

		private static byte[] ReadBytes(InputStream r, byte[] data) {
			int n = StreamUtil.ReadInt(r);
			if (n < 0) {
				return null;
			}
			if (n > data.Length) {
				throw new InvalidDataException("bad length in the save record: " + n);
			}
			byte[] b = new byte[n];
			for (int i = 0; i < n; i++) {
				b[i] = (byte)StreamUtil.ReadByte(r);
			}
			return b;
		}
	}
}
