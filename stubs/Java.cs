// Stand-in for the framework's Java-style helpers (java.lang, java.util, java.io): strings, boxed
// ints, threads, array copy and the Java collection and stream classes, written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace java.lang {
	public class JString {
		public static string New(byte[] data) {
			return Encoding.UTF8.GetString(data);
		}

		public static string ValueOf(long v) {
			return v.ToString();
		}

		public static string ValueOf(char c) {
			return c.ToString();
		}
	}

	public class JInteger {
		private readonly int value_;

		public JInteger(int value) {
			value_ = value;
		}

		public int IntValue() {
			return value_;
		}

		/// <summary>
		/// Whitespace around the number is trimmed here, unlike Java's Integer.parseInt, which
		/// throws NumberFormatException on " 12".
		/// </summary>
		public static int ParseInt(string s) {
			return int.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class JLong {
		public static long ParseLong(string s) {
			return long.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public interface JRunnable {
		void Run();
	}

	public class JThread {
		private readonly Thread thread_;

		public JThread(JRunnable r) {
			thread_ = new Thread(r.Run);
			// A background thread here does not keep the process running, unlike a Java thread,
			// which by default is not a daemon and keeps the JVM alive.
			thread_.IsBackground = true;
		}

		public void Start() {
			thread_.Start();
		}

		public static void Sleep(long ms) {
			Thread.Sleep((int)ms);
		}
	}

	public class JSystem {
		public static void Arraycopy(object src, int srcPos, object dest, int destPos, int length) {
			Array.Copy((Array)src, srcPos, (Array)dest, destPos, length);
		}

		public static long CurrentTimeMillis() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}

	public class JMath {
		public static int Abs(int v) {
			return v < 0 ? -v : v;
		}
	}
}

namespace java.util {
	public class JTool {
		// Java's new T[d0][d1]...: a jagged array of type T with the given leading dimensions.
		public static T MakeArray<T>(params int[] dims) {
			return (T)(object)Make(typeof(T), dims, 0);
		}

		private static Array Make(Type type, int[] dims, int d) {
			Type elem = type.GetElementType();
			Array a = Array.CreateInstance(elem, dims[d]);
			if (d + 1 < dims.Length) {
				for (int i = 0; i < dims[d]; i++) {
					a.SetValue(Make(elem, dims, d + 1), i);
				}
			}
			return a;
		}
	}

	public class Vector {
		/// <summary>
		/// These list operations are not synchronized, unlike java.util.Vector, whose methods are.
		/// </summary>
		private readonly List<object> list_ = new List<object>();

		public void AddElement(object o) {
			list_.Add(o);
		}

		public int Size() {
			return list_.Count;
		}

		public object ElementAt(int index) {
			return list_[index];
		}

		public void SetElementAt(object o, int index) {
			list_[index] = o;
		}

		public void InsertElementAt(object o, int index) {
			list_.Insert(index, o);
		}

		public void RemoveElementAt(int index) {
			list_.RemoveAt(index);
		}

		public object FirstElement() {
			return list_[0];
		}

		public void RemoveAllElements() {
			list_.Clear();
		}
	}
}

namespace java.io {
	public abstract class InputStream {
		// The next byte (0-255), or -1 at the end.
		public abstract int Read();

		public virtual void Close() {
		}
	}

	public abstract class OutputStream {
		public abstract void Write(int b);

		public virtual void Close() {
		}
	}

	public class ByteArrayInputStream : InputStream {
		private readonly byte[] buf_;
		private int pos_;

		public ByteArrayInputStream(byte[] buf) {
			buf_ = buf;
		}

		public override int Read() {
			return pos_ < buf_.Length ? buf_[pos_++] : -1;
		}
	}

	public class ByteArrayOutputStream : OutputStream {
		private readonly MemoryStream buf_ = new MemoryStream();

		public override void Write(int b) {
			buf_.WriteByte((byte)b);
		}

		public byte[] ToByteArray() {
			return buf_.ToArray();
		}
	}
}
