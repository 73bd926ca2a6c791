// Stand-in for the build configuration (kairo.common.cfg.Config): the Lite build's switches, with
// the web site and the registration address taken from settings (GAME_SITE_URL, GAME_REGIST_URL).
using System;

namespace kairo.common.cfg {
	public static class Config {
		public const bool TRIAL_VERSION = true;
		public const bool REGIST_ENABLE = true;
		public const string BASE64_PUBLIC_KEY = "";
		public const bool PRINT = true;
		public const bool DEBUG = false;
		public const bool DEBUG_CMD_DEV = false;
		public const bool DEBUG_FAST = false;
		public const bool DEBUG_SLOW = false;
		public const bool DEBUG_MONEYUP = false;
		public static bool SHOW_DEBUG = false;
		public const bool PTW = false;
		public const bool FPS_UNLIMITED = false;
		public const bool ADMOB_ENABLE = false;
		public static readonly string URL_SITE = Environment.GetEnvironmentVariable("GAME_SITE_URL") ?? "https://example.com/";
		public static readonly string REGIST_URL = Environment.GetEnvironmentVariable("GAME_REGIST_URL") ?? "http://127.0.0.1:18080/regist";
	}
}
