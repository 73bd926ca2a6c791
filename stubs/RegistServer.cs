// Stand-in for the registration server: a small HTTP server on loopback that answers each request
// to the registration address with text lines: the result code 0, the newest version number 201
// and a registration number that counts up from 1.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace kairo.unity.io {
	public static class RegistServer {
		private static HttpListener listener_;
		private static string path_;
		private static int count_;

		public static void Start(string url) {
			if (listener_ != null) {
				return;
			}
			Uri uri = new Uri(url);
			path_ = uri.AbsolutePath.TrimEnd('/');
			listener_ = new HttpListener();
			listener_.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
			listener_.Start();
			HttpListener listener = listener_;
			new Thread(() => Serve(listener)) { IsBackground = true }.Start();
		}

		public static void Stop() {
			if (listener_ != null) {
				listener_.Close();
				listener_ = null;
			}
		}

		private static void Serve(HttpListener listener) {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = listener.GetContext();
				}
				catch (Exception) {
					return;
				}
				HttpListenerResponse res = ctx.Response;
				if (ctx.Request.Url.AbsolutePath.TrimEnd('/') == path_) {
					byte[] body = Encoding.UTF8.GetBytes("0\n201\n" + Interlocked.Increment(ref count_) + "\n");
					res.ContentType = "text/plain; charset=utf-8";
					res.OutputStream.Write(body, 0, body.Length);
				}
				else {
					res.StatusCode = 404;
				}
				res.Close();
			}
		}
	}
}
