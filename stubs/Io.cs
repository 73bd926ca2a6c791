// Stand-in for the framework's storage and network (kairo.unity.io): record stores kept as files,
// the shipped data files, zip archives through System.IO.Compression and HTTP through HttpClient.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using java.io;

namespace kairo.unity.io {
	// Store 0 (saves) is <GAME_SAVE_DIR, default ./save>/store0/<n>.rec; store 1 (resources, read-only)
	// is <app folder>/records/1/<n>.rec. Records are numbered from 0 in the order they are added.
	public class RecordStore {
		private static readonly object lock_ = new object();
		private readonly int store_;

		private RecordStore(int store) {
			store_ = store;
		}

		private static string Folder(int store) {
			if (store == 0) {
				return Path.Combine(Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save"), "store0");
			}
			return Path.Combine(AppContext.BaseDirectory, "records", store.ToString());
		}

		private static string RecordPath(int store, int n) {
			return Path.Combine(Folder(store), n + ".rec");
		}

		private static void CheckWritable(int store) {
			if (store != 0) {
				throw new IOException("record store " + store + " is read-only");
			}
		}

		public static void CreateRecordStore() {
			Directory.CreateDirectory(Folder(0));
		}

		public static RecordStore OpenRecordStore(int store) {
			if (!Directory.Exists(Folder(store))) {
				throw new IOException("no record store " + store);
			}
			return new RecordStore(store);
		}

		// Adds an empty record (size is its capacity) and returns its number.
		public int AddRecord(int size) {
			CheckWritable(store_);
			lock (lock_) {
				int n = 0;
				while (File.Exists(RecordPath(store_, n))) {
					n++;
				}
				File.WriteAllBytes(RecordPath(store_, n), new byte[0]);
				return n;
			}
		}

		public void RemoveAllRecord() {
			CheckWritable(store_);
			lock (lock_) {
				foreach (string f in Directory.GetFiles(Folder(store_), "*.rec")) {
					File.Delete(f);
				}
			}
		}

		public void CloseRecordStore() {
		}

		public static byte[] ReadRecord(int store, int n) {
			lock (lock_) {
				return File.ReadAllBytes(RecordPath(store, n));
			}
		}

		public static void WriteRecord(int store, int n, byte[] data) {
			CheckWritable(store);
			lock (lock_) {
				string path = RecordPath(store, n);
				if (!File.Exists(path)) {
					throw new IOException("no record " + n + " in store " + store);
				}
				File.WriteAllBytes(path + ".tmp", data);
				File.Move(path + ".tmp", path, true);
			}
		}
	}

	public class Storage {
		private const int APP_DATA = 3;

		// Reads a data file shipped with the app (place 3: <app folder>/records/<name>).
		public static byte[] Read(int place, bool external, string name) {
			if (place != APP_DATA || external) {
				throw new IOException("no storage place " + place + (external ? " (external)" : ""));
			}
			return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "records", name));
		}
	}

	public class JarInflater {
		private ZipArchive zip_;

		public JarInflater(byte[] zip) {
			zip_ = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
		}

		// The entry's bytes, or null when the archive has no such entry.
		public byte[] GetData(string name) {
			ZipArchiveEntry e = zip_.GetEntry(name);
			if (e == null) {
				return null;
			}
			using (Stream s = e.Open()) {
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public InputStream GetInputStream(string name) {
			byte[] data = GetData(name);
			return data == null ? null : new ByteArrayInputStream(data);
		}

		public void Close() {
			if (zip_ != null) {
				zip_.Dispose();
				zip_ = null;
			}
		}
	}

	// HTTP GET through HttpClient. The last request's outcome: GetErrorCode() is 0 after a success,
	// the HTTP status after an error status, -1 when the server could not be reached;
	// GetErrorText() is null after a success or an unreachable server, else the status text.
	public class Http {
		private static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		private static int errorCode_;
		private static string errorText_;

		// The response body; throws (with the error kept for GetErrorCode/GetErrorText) on failure.
		public static byte[] Get(string url) {
			errorCode_ = -1;
			errorText_ = null;
			HttpResponseMessage res;
			try {
				res = client_.Send(new HttpRequestMessage(HttpMethod.Get, url));
			}
			catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException) {
				throw new IOException("could not reach " + url, e);
			}
			using (res) {
				if (!res.IsSuccessStatusCode) {
					errorCode_ = (int)res.StatusCode;
					errorText_ = "通信エラー (" + errorCode_ + " " + res.ReasonPhrase + ")";
					throw new IOException(errorText_);
				}
				MemoryStream ms = new MemoryStream();
				res.Content.ReadAsStream().CopyTo(ms);
				errorCode_ = 0;
				return ms.ToArray();
			}
		}

		public static int GetErrorCode() {
			return errorCode_;
		}

		public static string GetErrorText() {
			return errorText_;
		}
	}
}
