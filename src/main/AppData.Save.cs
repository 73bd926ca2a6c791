/*
 * Holds the game's shared state and static tables, and turns it into saved records and back.
 * NewGame and LoadGame both start with InitGameData, which resets every list and data table to the
 * new-game state. NewGame then seeds the new world. LoadGame reads one record into a Property,
 * then ReadGameBins restores each subsystem from its own byte block. SaveGame runs the same path
 * in reverse: WriteGameBins fills save_.bins, the record is written, and a summary goes into the
 * system record. ExecuteScript runs event scripts against this state, and a delay command can park
 * a script in delayEvents_ so it resumes later.
 */
using java.io;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using battle;
using data;
using form;
using game;

namespace main
{
	public partial class AppData
	{
		/// <summary>
		/// The single instance. The constructor assigns it, so it is set before any of the
		/// constructor's own field setup runs.
		/// </summary>
		public static AppData apdat_;
		/// <summary>
		/// One generator shared by every caller. It is seeded from the clock when the class loads.
		/// </summary>
		public static Rand random = new Rand();
		public static bool versionVisible_ = true;

		// ソフトキーの表示（SOFT_xxx の順）
		public static string[] softLabels_ = { "", "終了", "戻る", "セーブ", "メニュー", "サイト", "補足", "詳細", "外す", "改名", "回転", "切替", "スキップ", "マップ", "ステータス", "ヘルプ", "並替", "部隊", "取消" };

		// レコード名 [RS_xxx][RSSYS_xxx / RSRES_xxx]
		public static string[][] RSFILENAMESS = {
			new string[] { "system.dat", "save1.dat", "save2.dat", "auto1.dat", "auto2.dat" },
			new string[] { "xls.dat", "com.dat", "title.dat", "event.dat", "sound.dat", "resident.dat", "seasonchip.dat", "chip.dat", "map.dat", "head.dat",
				"game.dat", "body.dat", "battle.dat", "gadget.dat", "equipaction.dat", "equipnormal.dat", "stgobj.dat", "world.dat", "flag.dat" },
		};

		// ループ再生する曲（RESSOUND_xxx）
		public static int[] BGM = { RESSOUND_SND_TITLE, RESSOUND_SND_MAIN1, RESSOUND_SND_MAIN2, RESSOUND_SND_HAPPY, RESSOUND_SND_SAD, RESSOUND_SND_BATTLE2, RESSOUND_SND_BATTLE3 };

		// ゲームデータ（save_）の Property 定義
		public static int[] defSaveP_ = new int[SAVEP_END];
		/// <summary>
		/// Like defSaveP_, each of these is sized by its END constant and is handed directly to the
		/// Property constructor by NewGame and LoadGame.
		/// </summary>
		public static int[] defSaveI_ = new int[SAVEI_END];
		public static int[] defSaveL_ = new int[SAVEL_END];
		public static int[] defSaveS_ = new int[SAVES_END];
		public static int[] defSaveB_ = new int[SAVEB_END];

		// 全国地図の表示矩形
		public static int WORLDVIEW_X = 0;
		public static int WORLDVIEW_Y = 24;
		public static int WORLDVIEW_W = 240;
		/// <summary>
		/// The height is what remains of 280 after the top offset of 24 and WORLDVIEW_INFO rows
		/// kept for the info area.
		/// </summary>
		public static int WORLDVIEW_H = 280 - 24 - WORLDVIEW_INFO;

		// 全国地図チップ {高さ, WORLDCHIPFLAG_xxx}
		public static int[][] WORLDCHIPINFO = {
			new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0},
			new int[] {4, 1}, new int[] {4, 1}, new int[] {4, 1},
			new int[] {0, 2}, new int[] {0, 2}, new int[] {0, 2}, new int[] {0, 2},
			new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4},
			new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4}, new int[] {0, 4},
			new int[] {0, 0}, new int[] {0, 0}, new int[] {4, 1}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0},
		};

		// 街道チップ 12+i になる隣接ビット（方向 i のビットは (3-i)*4）
		public static int[][] WORLDROAD_TABLE = {
			new int[] {0x1010, 0x1000, 0x0010}, new int[] {0x0101, 0x0100, 0x0001},
			new int[] {0x1100}, new int[] {0x0110}, new int[] {0x0011}, new int[] {0x1001},
			new int[] {0x1110}, new int[] {0x0111}, new int[] {0x1011}, new int[] {0x1101}, new int[] {0x1111},
		};

		// マスの方向（上・右・下・左、(i+2)%4 が逆向き）と画面上の向き
		public static int[][] DIRECT1 = { new int[] {0, -1}, new int[] {1, 0}, new int[] {0, 1}, new int[] {-1, 0} };
		/// <summary>
		/// These are four diagonal unit steps that turn clockwise in screen coordinates (y down),
		/// so (i+2)%4 is again the opposite step. For example, entry 0 is (1,-1) and entry 2 is
		/// (-1,1).
		/// </summary>
		public static int[][] DIRECT4 = { new int[] {1, -1}, new int[] {1, 1}, new int[] {-1, 1}, new int[] {-1, -1} };

		// 行列の位置 [種類][順番]{前後, 左右}
		public static int[][][] QUEUE_OFFSET = {
			new int[][] { new int[] {0, 0}, new int[] {0, -3}, new int[] {0, -6}, new int[] {0, -9}, new int[] {0, -12}, new int[] {0, -15} },
		};

		// RESBODY_xxx ごとの {FIX, SPEED, SET, HEIGHT, LOOP, ACTION}
		public static int[][] BODY_PARAMS = {
			new int[] {1, 1, -1, 0, 0, 0}, new int[] {1, 1, -1, 0, 0, 0}, new int[] {1, 1, -1, 0, 0, 0},
			new int[] {0, 2, 0, 0, 1, 0}, new int[] {0, 2, 0, 0, 1, 0}, new int[] {0, 2, 0, 0, 1, 0}, new int[] {0, 2, 0, 0, 1, 0},
			new int[] {0, 4, 1, 0, 1, 0}, new int[] {0, 4, 1, 0, 1, 0}, new int[] {0, 4, 1, 0, 1, 0}, new int[] {0, 4, 1, 0, 1, 0},
			new int[] {0, 3, -1, 0, 1, 1}, new int[] {0, 3, -1, 0, 1, 1},
			new int[] {0, 2, 2, 0, 1, 0}, new int[] {0, 2, 2, 0, 1, 0}, new int[] {0, 2, 2, 0, 1, 0}, new int[] {0, 2, 2, 0, 1, 0},
			new int[] {0, 2, 3, 0, 1, 0}, new int[] {0, 2, 3, 0, 1, 0}, new int[] {0, 2, 3, 0, 1, 0}, new int[] {0, 2, 3, 0, 1, 0},
			new int[] {0, 3, -1, 0, 1, 1},
			new int[] {0, 2, 4, 0, 0, 1}, new int[] {0, 2, 4, 0, 0, 1}, new int[] {0, 2, 5, 0, 0, 1}, new int[] {0, 2, 5, 0, 0, 1},
			new int[] {0, 2, 6, 0, 0, 1}, new int[] {0, 2, 6, 0, 0, 1}, new int[] {0, 2, 7, 0, 0, 1}, new int[] {0, 2, 7, 0, 0, 1},
			new int[] {0, 2, 8, 0, 0, 1}, new int[] {0, 2, 8, 0, 0, 1}, new int[] {0, 2, 9, 0, 0, 1}, new int[] {0, 2, 9, 0, 0, 1},
			new int[] {0, 2, 10, 0, 0, 1}, new int[] {0, 2, 10, 0, 0, 1}, new int[] {0, 2, 11, 0, 0, 1}, new int[] {0, 2, 11, 0, 0, 1},
			new int[] {0, 2, 12, 0, 0, 1}, new int[] {0, 2, 12, 0, 0, 1}, new int[] {0, 2, 13, 0, 0, 1}, new int[] {0, 2, 13, 0, 0, 1},
			new int[] {0, 2, 14, 0, 1, 1}, new int[] {0, 2, 14, 0, 1, 1}, new int[] {0, 2, 15, 0, 1, 1}, new int[] {0, 2, 15, 0, 1, 1},
			new int[] {0, 2, 16, 0, 1, 1}, new int[] {0, 2, 16, 0, 1, 1}, new int[] {0, 2, 17, 10, 1, 1}, new int[] {0, 2, 17, 10, 1, 1},
			new int[] {0, 2, 18, 10, 1, 1}, new int[] {0, 2, 18, 10, 1, 1},
		};

		// 吹き出し（null はアイコン）と {FUKIDASHIPARAM_TYPE, FUKIDASHIPARAM_WARN}
		public static string[] FUKIDASHITEXT = { "完了", "完成!", null, "家がない", "道がない", "品切れ", "よろしく", null, "発見!", "回復", "回復", "生産", "生産", "販売", "販売" };
		/// <summary>
		/// This array runs parallel to FUKIDASHITEXT. Both have 15 entries, and the same index
		/// picks a text and its {type, warn} pair.
		/// </summary>
		public static int[][] FUKIDASHIPARAM = {
			new int[] {2, 0}, new int[] {2, 0}, new int[] {4, 0}, new int[] {4, 1}, new int[] {4, 1}, new int[] {4, 1}, new int[] {1, 0}, new int[] {1, 0},
			new int[] {5, 0}, new int[] {2, 0}, new int[] {2, 1}, new int[] {2, 0}, new int[] {2, 1}, new int[] {2, 0}, new int[] {2, 1},
		};

		/// <summary>
		/// These colors are instance fields, computed once through Graphics.GetColorOfRGB when
		/// AppData is constructed.
		/// </summary>
		public int COLOR_COMMAND_BG = Graphics.GetColorOfRGB(255, 216, 0);
		public int COLOR_COMMAND_TEXT = Graphics.GetColorOfRGB(0, 0, 0);
		public int COLOR_SELECT_BG = Graphics.GetColorOfRGB(60, 100, 200);
		public int COLOR_SELECT_TEXT = Graphics.GetColorOfRGB(255, 255, 255);

		/// <summary>
		/// These are static result buffers allocated once, each holding three floats.
		/// </summary>
		static float[] getInscribedCircle_result = new float[3];
		static float[] getCircumscribedCircle_result = new float[3];
		static float[] getEscribedCircle_result = new float[3];
		static int[] getImageRect_tmp;

		/// <summary>
		/// These are per-instance scratch arrays allocated once here rather than on each call.
		/// Their sizes are fixed: for example 4 for rectangles and 2 for points.
		/// </summary>
		int[] drawSelect_tmp = new int[4];
		int[] drawCommand_tmp = new int[4];
		int[] rotatePoint_tmp = new int[2];
		float[] rotatePointF_tmp = new float[2];
		int[] rotateCellPoint_tmp = new int[2];
		int[] getIsometricView_tmp = new int[2];
		int[] getEvenlyDivisionArea_tmp_ = new int[2];
		int[] getOrderPosition_tmp = new int[3];
		int[] getContainRect_tmp = new int[4];
		int[] getBRectSeb_tmp = new int[4];
		int[] crossPointTmp_ = new int[2];
		int[][] crossPoint2Tmp_ = { new int[2], new int[2] };
		int[] compositeRect_ = new int[4];
		short[] compositeRectShort_ = new short[4];
		int[] getDrawChipModelPosition_tmp = new int[2];
		int[] transformTopView_tmp = new int[2];
		int[] transformIsometricView_tmp = new int[2];
		int[] getWorldMapLocation_tmp = new int[2];
		int[] getCellCenter_tmp = new int[2];
		/// <summary>
		/// The two money buffers hold 16 ints each.
		/// </summary>
		int[] drawMoney_tmp1 = new int[16];
		int[] drawMoney_tmp2 = new int[16];

		public Canvas canvas_;
		/// <summary>
		/// allHumans_ holds every Human. ReadGameBins also sorts each one into humans_[type_].
		/// </summary>
		public FastVector allHumans_ = new FastVector();
		public FastVector effect_ = new FastVector();
		public FastVector objects_ = new FastVector();
		public FastVector popupMessages_ = new FastVector();
		public ChipModel[] chipModels_;
		public ResourceManager[] resChip_ = new ResourceManager[2];
		public ResourceManager[] resEquipAction_ = new ResourceManager[RESEQUIP_END];
		public ResourceManager[] resEquipNormal_ = new ResourceManager[RESEQUIP_END];
		/// <summary>
		/// This starts as four empty row arrays, one per slot.
		/// </summary>
		public int[][][] gameObjects_ = { new int[0][], new int[0][], new int[0][], new int[0][] };
		public int[] gameObjectSize_ = new int[ZLIST_END];
		/// <summary>
		/// Both arrays are indexed by sound id, RESSOUND_SND_xxx.
		/// </summary>
		public int[] playSeTable_ = new int[RESSOUND_SND_END];
		public long[] playSeTime_ = new long[RESSOUND_SND_END];
		/// <summary>
		/// The script arguments start at -1, which reads as "not set".
		/// </summary>
		public int scriptArgCharacter_ = -1;
		public int scriptArgVisitMoney_ = -1;
		public int scriptArgVisitSatisfaction_ = -1;

		/// <summary>
		/// The constructor is private, so instances come only through GetInstance. It registers
		/// itself in apdat_ first, then creates the forms and the event and script lists that
		/// InitGameData later recreates.
		/// </summary>
		AppData()
		{
			apdat_ = this;
			canvas_ = Canvas.GetInstance();
			frmBoot_ = new BootForm();
			frmTitle_ = new TitleForm();
			humans_ = new FastVector[] { new FastVector(), new FastVector(), new FastVector(), new FastVector() };
			popupScriptBuffer_ = new FastVector();
			delayEvents_ = new FastVector();
			lordEvents_ = new FastVector();
			fireworks_ = new FastVector();
			strTable_ = new FastVector();
		}

		/// <summary>
		/// Creates the instance lazily. The constructor stores itself in apdat_, so the result of
		/// new is not needed here.
		/// </summary>
		public static AppData GetInstance()
		{
			if (apdat_ == null)
			{
				new AppData();
			}
			return apdat_;
		}

		/// <summary>Java 互換の線形合同法の乱数（同じ種なら同じ列）.</summary>
		public class Rand
		{
			/// <summary>
			/// The 48-bit state starts from the clock XOR the multiplier and is masked to 48 bits,
			/// the same way SetSeed scrambles a given seed.
			/// </summary>
			long seed_ = (JSystem.CurrentTimeMillis() ^ 0x5DEECE66DL) & ((1L << 48) - 1);

			public void SetSeed(long seed)
			{
				seed_ = (seed ^ 0x5DEECE66DL) & ((1L << 48) - 1);
			}

			public int NextInt()
			{
				// Each step computes state = state × 0x5DEECE66D + 11, keeping only the low 48
				// bits. The result is bits 16–47 of the new state, read as a signed 32-bit int, so
				// the same seed always yields the same sequence.
				seed_ = (seed_ * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1);
				return (int)(seed_ >> 16);
			}
		}

		/// <summary>"1,2,3" → {1,2,3}（空文字は空配列）.</summary>
		public static int[] GetIntArray(string src)
		{
			// Only the ends are trimmed. An empty or blank string returns an empty array instead
			// of parsing an empty field.
			src = src.Trim();
			if (src.Length == 0)
			{
				return new int[0];
			}
			// Each comma-separated piece must parse as an integer, or JInteger.ParseInt fails for
			// the whole call. For example, "4,-2,7" gives {4,-2,7}.
			string[] s = StringUtil.Split(src, ",");
			int[] res = new int[s.Length];
			for (int i = 0; i < s.Length; i++)
			{
				res[i] = JInteger.ParseInt(s[i]);
			}
			return res;
		}

		/// <summary>行を「/」か改行で区切った "1,2/3,4" → {{1,2},{3,4}}（各行は GetIntArray）.</summary>
		public static int[][] GetInt2Array(string src)
		{
			// Carriage returns are dropped first, so Windows line ends behave like "\n". Newlines
			// are then turned into "/", so "1,2\n3" and "1,2/3" both give {{1,2},{3}}.
			src = src.Replace("\r", "").Trim();
			if (src.Length == 0)
			{
				return new int[0][];
			}
			string[] rows = StringUtil.Split(StringUtil.Replace(src, "\n", "/"), "/");
			int[][] res = new int[rows.Length][];
			for (int i = 0; i < rows.Length; i++)
			{
				res[i] = GetIntArray(rows[i]);
			}
			return res;
		}

		public int[] IntegerVectorToIntAry(Vector vec)
		{
			int[] res = new int[vec.Size()];
			for (int i = 0; i < res.Length; i++)
			{
				// Every element must be a JInteger, or the cast fails.
				res[i] = ((JInteger)vec.ElementAt(i)).IntValue();
			}
			return res;
		}

		public bool IsTopForm(FormBase form)
		{
			return FormManager.GetInstance().GetTopForm() == form;
		}

		public bool Push(SubForm form)
		{
			return FormManager.GetInstance().Push(form);
		}

		public bool CheckMoney(long money)
		{
			// This is true when the money is at least the amount, so a price equal to the current
			// money passes. For example, 5000 against 5000 gives true.
			return save_.lngs[SAVEL_MONEY] >= money;
		}

		//====================
		// システムデータ（ストア0のレコード0）
		//====================
		public bool LoadSystem()
		{
			try
			{
				// The record is loaded into a local Property, so sysSave_ is replaced only after
				// the read and parse both succeed.
				Property sys = new Property(new int[SYSSAVEP_END], new int[SYSSAVEI_END], new int[SYSSAVEL_END], new int[SYSSAVES_END], new int[SYSSAVEB_END]);
				sys.Load(RecordStore.ReadRecord(RS_SYSTEM, RSSYS_SYSSAVE));
				sysSave_ = sys;
				return true;
			}
			catch (System.Exception)
			{
				// Any failure, such as a missing record or bad data, reports false and leaves the
				// previous sysSave_ in place.
				return false;
			}
		}

		public void SaveSystem()
		{
			// Overwrites the system record with sysSave_ as it stands now. SaveGame calls this
			// after updating the slot summaries.
			RecordStore.WriteRecord(RS_SYSTEM, RSSYS_SYSSAVE, sysSave_.Save());
		}

		public void InitSystemSaveData()
		{
			// Builds fresh system data: the current version, both volume levels at 3, and the
			// REGIST_WAIT default.
			sysSave_ = new Property(new int[SYSSAVEP_END], new int[SYSSAVEI_END], new int[SYSSAVEL_END], new int[SYSSAVES_END], new int[SYSSAVEB_END]);
			sysSave_.ints[SYSSAVEI_VER] = APPLI_VERSION;
			sysSave_.ints[SYSSAVEI_BGM_LEVEL] = 3;
			sysSave_.ints[SYSSAVEI_SE_LEVEL] = 3;
			sysSave_.ints[SYSSAVEI_REGIST_WAIT] = REGIST_WAIT;
			// Every date field from SAVE1 through AUTO2 inclusive is set to -1. That marks the
			// slot empty, as opposed to the date values SaveGame writes.
			for (int i = SYSSAVEI_SAVE1_DATE; i <= SYSSAVEI_AUTO2_DATE; i++)
			{
				sysSave_.ints[i] = -1;
			}
		}

		/// <summary>登録サーバーに GET で問い合わせ、返答（1行目 結果、2行目 最新バージョン）を返す。失敗は例外.</summary>
		public byte[] CgiRegist(string id, string data)
		{
			// The id, data and version are appended as query parameters to Config.REGIST_URL. The
			// raw response bytes from Http.Get are returned.
			return Http.Get(Config.REGIST_URL + "?id=" + id + "&data=" + data + "&ver=" + APPLI_VERSION);
		}

		//====================
		// ゲームデータ
		//====================
		public void NewGame(int slot, string village, string family, int charaId, string charaName)
		{
			// Everything is reset first, and then save_ is rebuilt around the default Property
			// arrays. The fields below overwrite only what a new game needs.
			InitGameData();
			save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			int[] ints = save_.ints;
			ints[SAVEI_INIT] = 1;
			ints[SAVEI_SAVEDATA_VERSION] = APPLI_VERSION;
			ints[SAVEI_QUALITY] = QUALITY_HIGH;
			ints[SAVEI_MONTH] = 3;
			save_.lngs[SAVEL_MONEY] = 5000;
			// The clock time becomes the stored seed. LoadGame passes this same stored value to
			// Randomize, so a loaded game restarts the sequence from the seed saved with it.
			save_.lngs[SAVEL_SEED] = JSystem.CurrentTimeMillis();
			Randomize(save_.lngs[SAVEL_SEED]);
			// Any "\b" characters are removed from the three names before they are stored and
			// shown.
			save_.strs[SAVES_NAME] = village.Replace("\b", "");
			save_.strs[SAVES_FAMILY_NAME] = family.Replace("\b", "");
			save_.strs[SAVES_CHARA_NAME] = charaName.Replace("\b", "");
			lordGeneral_.name_ = save_.strs[SAVES_NAME];
			lordGeneral_.fname_ = save_.strs[SAVES_FAMILY_NAME];
			InitWorldMap();
			map_.NewGame();

			// The cursor defaults to the cell center in the middle of the map. The first territory
			// with state_ 2 replaces that default, and the loop stops at it.
			int[] center = GetCellCenter(map_.GetWidthNum() / 2, map_.GetHeightNum() / 2);
			for (int i = 0; i < territoryData_.Length; i++)
			{
				if (territoryData_[i] != null && territoryData_[i].state_ == 2)
				{
					center = GetCellCenter(territoryData_[i].center_[0], territoryData_[i].center_[1]);
					break;
				}
			}
			ints[SAVEI_CURSOR_X] = center[0];
			ints[SAVEI_CURSOR_Y] = center[1];

			ints[SAVEI_TAKE_CHARA] = charaId;
			// SAVEI_TAKE_CHARA must be stored before SetupLeader, which reads it to pick the
			// leader's look.
			Character leader = SetupLeader();
			leader.ChangeState(Character.STATE_VILLAGE);
			// Creates a type-0 Human for the leader, placed at the same center as the cursor.
			Human human = CreateHuman(0, leader.id_);
			human.SetPosition(center[0], center[1], 2);
			human.ChangeState(0);
			// The slot is recorded both here and in sysSave_. It is not written to storage until
			// the next SaveSystem.
			currentSaveSlot_ = slot;
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = slot;
		}

		/// <summary>ストア0のレコード (auto ? 3 : 1) + slot を読む.</summary>
		public void LoadGame(int slot, bool auto)
		{
			// The record is read and parsed before InitGameData runs. If the read throws, the
			// running game state is still untouched.
			Property sav = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			sav.Load(RecordStore.ReadRecord(RS_SYSTEM, (auto ? RSSYS_AUTO1 : RSSYS_SAVE1) + slot));
			InitGameData();
			save_ = sav;
			// The seed is restored, and then the event counters are copied up to the shorter of
			// the two lengths. For example, with 40 saved counters and 45 events, counters 0–39
			// are copied and 40–44 stay 0.
			Randomize(save_.lngs[SAVEL_SEED]);
			JSystem.Arraycopy(save_.prms[SAVEP_EVENT_NUM], 0, eventNum_, 0, Min(eventNum_.Length, save_.prms[SAVEP_EVENT_NUM].Length));
			lordGeneral_.name_ = save_.strs[SAVES_NAME];
			lordGeneral_.fname_ = save_.strs[SAVES_FAMILY_NAME];
			// SetupLeader runs before ReadGameBins, so the character data deserialized there is
			// applied after the leader setup.
			SetupLeader();
			ReadGameBins();
			currentSaveSlot_ = slot;
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = slot;
		}

		/// <summary>ストア0のレコード (auto ? 3 : 1) + slot に書き、村名・所持金・日付をシステムデータに残す.</summary>
		public void SaveGame(int slot, bool auto)
		{
			// The event counters are stored by reference, and the subsystem bins are rebuilt,
			// before save_.Save() serializes them. Doing it in the other order would write stale
			// bins.
			save_.prms[SAVEP_EVENT_NUM] = eventNum_;
			WriteGameBins();
			RecordStore.WriteRecord(RS_SYSTEM, (auto ? RSSYS_AUTO1 : RSSYS_SAVE1) + slot, save_.Save());
			// The date is packed as year × 1,000,000 + month × 10,000 + week. For example, year 2,
			// month 3, week 1 gives 2,030,001. The slot offset picks the matching auto or manual
			// field.
			sysSave_.ints[(auto ? SYSSAVEI_AUTO1_DATE : SYSSAVEI_SAVE1_DATE) + slot] = save_.ints[SAVEI_YEAR] * 100 * 10000 + save_.ints[SAVEI_MONTH] * 10000 + save_.ints[SAVEI_WEEK];
			sysSave_.strs[(auto ? SYSSAVES_AUTO1_NAME : SYSSAVES_SAVE1_NAME) + slot] = save_.strs[SAVES_NAME];
			// The money is stored as its decimal string in the summary.
			sysSave_.strs[(auto ? SYSSAVES_AUTO1_MONEY : SYSSAVES_SAVE1_MONEY) + slot] = JString.ValueOf(save_.lngs[SAVEL_MONEY]);
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = slot;
			currentSaveSlot_ = slot;
			// Writes the system record last, so the slot summaries match the game record just
			// written.
			SaveSystem();
		}

		// 頭領（TitleForm が既定の名前にした最初の生産キャラ）に選んだ見た目（save_.ints[41]）と名前を付ける
		Character SetupLeader()
		{
			// Only the first character flagged FLAG_MAKE is used; the method returns on it. The
			// result is null if no character has the flag.
			foreach (Character leader in characters_)
			{
				if (!leader.Check(Character.FLAG_MAKE))
				{
					continue;
				}
				// A TAKE_CHARA of -1 means no look was chosen. In that case only the name and
				// omit_ are set to the chosen name.
				if (save_.ints[SAVEI_TAKE_CHARA] != -1)
				{
					leader.TakeCopy(characters_[save_.ints[SAVEI_TAKE_CHARA]], save_.strs[SAVES_CHARA_NAME]);
				}
				else
				{
					leader.name_ = leader.omit_ = save_.strs[SAVES_CHARA_NAME];
				}
				leader.NewGame();
				return leader;
			}
			return null;
		}

		// NewGame と LoadGame に共通の初期化（データ表は新規ゲームの状態に戻す）
		void InitGameData()
		{
			// The human lists, script buffers and event lists are replaced with new objects.
			// effect_, objects_ and popupMessages_ are instead emptied in place, so those three
			// instances stay the same.
			allHumans_ = new FastVector();
			humans_ = new FastVector[] { new FastVector(), new FastVector(), new FastVector(), new FastVector() };
			effect_.RemoveAllElements();
			objects_.RemoveAllElements();
			popupMessages_.RemoveAllElements();
			popupScriptBuffer_ = new FastVector();
			delayEvents_ = new FastVector();
			lordEvents_ = new FastVector();
			lordEventWait_ = 0;
			fireworks_ = new FastVector();
			strTable_ = new FastVector();
			// This is a fresh report table of size [term][type][report], all zero. eventNum_ is
			// sized to the current event count.
			recordReports_ = JTool.MakeArray<long[][][]>(REPORTTERM_END, REPORTTYPE_END, REPORT_END);
			eventNum_ = new int[eventData_.Length];
			checkScriptIndex_ = new int[TIMING_END];
			checkScriptWait_ = 0;
			warLord_ = -1;
			warResultLord_ = -1;
			warResult_ = -99;
			warMarchTimeMax_ = -1;
			warMarchTime_ = 0;
			warBattleForce_ = new int[0];
			viewFighters_ = null;
			foreach (Character c in characters_)
			{
				c.NewGame();
			}
			foreach (ChipModel c in chipModels_)
			{
				if (c != null)
				{
					c.NewGame();
				}
			}
			foreach (ItemData c in itemData_)
			{
				c.NewGame();
			}
			foreach (TerritoryData c in territoryData_)
			{
				if (c != null)
				{
					c.NewGame();
				}
			}
			foreach (LordData c in lordData_)
			{
				c.NewGame();
				// lordVillage_ is only filled while it is null, so it keeps the first type-0 lord
				// it finds. lordImperial_ and lordTokugawa_ take the last lord of their type in
				// lordData_.
				if (c.type_ == 0 && lordVillage_ == null)
				{
					lordVillage_ = c;
				}
				if (c.type_ == 3)
				{
					lordImperial_ = c;
				}
				if (c.type_ == 5)
				{
					lordTokugawa_ = c;
				}
			}
			// The general lord is always entry 0 of lordData_.
			lordGeneral_ = lordData_[0];
			Character.MakeNPCSeriesTable();

			// 発見条件の検査表（タイミングごと）
			checkScriptData_ = new BaseData[TIMING_END][];
			// For each timing t, the five data lists are scanned in this order, and entries whose
			// GetTiming() equals t are collected. Null entries and non-BaseData objects fail the
			// "as" cast and are skipped.
			object[][] lists = { characters_, itemData_, chipModels_, territoryData_, updateEventData_ };
			for (int t = 0; t < TIMING_END; t++)
			{
				Vector vec = new Vector();
				foreach (object[] list in lists)
				{
					foreach (object o in list)
					{
						BaseData bd = o as BaseData;
						// An entry is listed under exactly one timing, the value GetTiming
						// returns, and keeps its position from the list order.
						if (bd != null && bd.GetTiming() == t)
						{
							vec.AddElement(bd);
						}
					}
				}
				checkScriptData_[t] = new BaseData[vec.Size()];
				for (int i = 0; i < vec.Size(); i++)
				{
					checkScriptData_[t][i] = (BaseData)vec.ElementAt(i);
				}
			}
			// The map is created last, as a blank Map. NewGame then calls map_.NewGame, and
			// LoadGame fills it in the SAVEB_MAP step.
			map_ = new Map();
		}

		// 全国地図を world.txt と大名の状態から作る（大名の位置は NewGame 後の値から広げ直す）
		void InitWorldMap()
		{
			// The size comes from the source grid: h rows, with the width taken from row 0.
			int h = worldMapSource_.Length;
			int w = worldMapSource_[0].Length;
			worldMap_ = new int[h][][];
			worldMapLord_ = JTool.MakeArray<int[][]>(h, w);
			worldMapMove_ = JTool.MakeArray<bool[][]>(h, w);
			worldMapRoad_ = JTool.MakeArray<int[][]>(h, w);
			worldMapView_ = new int[4];
			worldMapRoadUpdateBegin_tmp = null;
			updateWorldMarchRoute_tmp = null;
			// -1 in worldMapLord_ marks a cell with no lord.
			ArrayInit(worldMapLord_, -1);
			for (int y = 0; y < h; y++)
			{
				worldMap_[y] = new int[w][];
				for (int x = 0; x < w; x++)
				{
					int chip = worldMapSource_[y][x];
					// Each cell holds {base chip, overlay chip}. The overlay starts at -1 and is
					// set below for cells that show a lord.
					worldMap_[y][x] = new int[] { chip, -1 };
					// A cell is passable only if it has a chip and that chip's WORLDCHIPINFO flags
					// include WORLDCHIPFLAG_BASE. The -1 test comes first so that a missing chip
					// is never used as an index.
					worldMapMove_[y][x] = chip != -1 && BitUtil.Check(WORLDCHIPINFO[chip][1], WORLDCHIPFLAG_BASE);
				}
			}
			foreach (LordData lord in lordData_)
			{
				// 出現する敵（種類4・5）は現れている間だけ地図に載る
				if (lord.position_.Length == 0 || ((lord.type_ == 4 || lord.type_ == 5) && lord.state_ != LordData.ST_HIDDEN_CONNECT))
				{
					continue;
				}
				// 倒した豪族（種類2）は勝ったとき（GameForm.State.cs の状態10）と同じく、絵だけ残して地主の升から外す
				if (lord.type_ != 2 || lord.state_ != LordData.ST_ALIVE)
				{
					// position_ is {x, y}, so the grids are indexed [y][x]. Here a type-2 lord in
					// state ST_ALIVE is kept out of worldMapLord_, and every other lord that
					// reaches this point claims the cell.
					worldMapLord_[lord.position_[1]][lord.position_[0]] = lord.id_;
				}
				// Every lord that passed the first test gets its picture on the overlay, whether
				// or not it claimed the cell.
				worldMap_[lord.position_[1]][lord.position_[0]][1] = lord.GetWorldChip();
			}
			// These four updates run after the lord cells are set, in this order.
			WorldMapViewUpdate();
			WorldMapExpand();
			WorldMapSeaUpdate();
			WorldMapRoadUpdate();
		}

		void WriteGameBins()
		{
			// Each bin index gets its own fresh stream. An index with no case below ends up as an
			// empty byte array.
			for (int b = 0; b < SAVEB_END; b++)
			{
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				switch (b)
				{
				case SAVEB_DELAY_EVENTS:
					StreamUtil.WriteInt(os, delayEvents_.elementCount);
					for (int i = 0; i < delayEvents_.elementCount; i++)
					{
						DelayEvent q = (DelayEvent)delayEvents_.elementData[i];
						// Per delayed event, the layout is: a length-prefixed array of the five
						// ints, then the args string, then argi. ReadGameBins reads it back in
						// exactly this order.
						WriteInts(os, new int[] { q.delayId_, q.line_, q.rideChara_, q.hour_, q.wait_ });
						WriteStr(os, q.args_);
						WriteInts(os, q.argi_);
					}
					break;
				case SAVEB_HUMANS:
					SerializeHumans(os, allHumans_);
					break;
				case SAVEB_CHARAS:
					foreach (Character c in characters_)
					{
						c.Serialize(os);
					}
					break;
				case SAVEB_CHIP_MODELS:
					foreach (ChipModel c in chipModels_)
					{
						if (c != null)
						{
							c.Serialize(os);
						}
					}
					break;
				case SAVEB_POPUP_BUFFER:
					StreamUtil.WriteInt(os, popupScriptBuffer_.elementCount);
					for (int i = 0; i < popupScriptBuffer_.elementCount; i++)
					{
						// A buffered popup is {int[] script, JInteger, string}. It is written as
						// an int array, a bare int, then a string.
						object[] q = (object[])popupScriptBuffer_.elementData[i];
						WriteInts(os, (int[])q[0]);
						StreamUtil.WriteInt(os, ((JInteger)q[1]).IntValue());
						WriteStr(os, (string)q[2]);
					}
					break;
				case SAVEB_ITEMS:
					foreach (ItemData c in itemData_)
					{
						c.Serialize(os);
					}
					break;
				case SAVEB_TERRITORIES:
					foreach (TerritoryData c in territoryData_)
					{
						if (c != null)
						{
							c.Serialize(os);
						}
					}
					break;
				case SAVEB_MAP:
					map_.Serialize(os);
					break;
				case SAVEB_RECORD:
					// The report table is walked in array order. Each long is split into its high
					// and low 32-bit halves.
					foreach (long[][] a in recordReports_)
					{
						foreach (long[] r in a)
						{
							foreach (long v in r)
							{
								// For example, -1L is written as {-1, -1}.
								WriteInts(os, new int[] { (int)(v >> 32), (int)v });
							}
						}
					}
					break;
				case SAVEB_LORD:
					foreach (LordData c in lordData_)
					{
						c.Serialize(os);
					}
					break;
				case SAVEB_WAR:
					// The five war values go in a fixed order. ReadGameBins unpacks war[0..4] in
					// the same order.
					WriteInts(os, new int[] { warLord_, warMarchTimeMax_, warMarchTime_, warResultLord_, warResult_ });
					WriteInts(os, warBattleForce_);
					break;
				case SAVEB_CHECKSCRIPT:
					StreamUtil.WriteInt(os, checkScriptWait_);
					WriteInts(os, checkScriptIndex_);
					break;
				case SAVEB_FIREWORKS:
					SerializeScripts(os, fireworks_);
					break;
				case SAVEB_LORD_EVENTS:
					StreamUtil.WriteInt(os, lordEventWait_);
					// The wait is written first, then the lord event ids in script form.
					SerializeScripts(os, LordEventsToScripts());
					break;
				}
				save_.bins[b] = os.ToByteArray();
			}
		}

		/// <summary>
		/// Each queued lord event id is wrapped as a one-element int[]. This lets SerializeScripts
		/// store it, and ReadGameBins unwraps element [0].
		/// </summary>
		FastVector LordEventsToScripts()
		{
			FastVector v = new FastVector();
			for (int i = 0; i < lordEvents_.elementCount; i++)
			{
				v.AddElement(new int[] { ((JInteger)lordEvents_.elementData[i]).IntValue() });
			}
			return v;
		}

		void ReadGameBins()
		{
			// This order differs from the write order. Each bin is a separate stream, so only
			// dependencies matter: lords must be read before InitWorldMap rebuilds the world map
			// from their state.
			int[] order = { SAVEB_CHIP_MODELS, SAVEB_ITEMS, SAVEB_TERRITORIES, SAVEB_LORD, SAVEB_CHARAS, SAVEB_MAP, SAVEB_HUMANS,
				SAVEB_DELAY_EVENTS, SAVEB_POPUP_BUFFER, SAVEB_RECORD, SAVEB_WAR, SAVEB_CHECKSCRIPT, SAVEB_FIREWORKS, SAVEB_LORD_EVENTS };
			foreach (int b in order)
			{
				// Each bin is read from its own stream. The count of objects read must match what
				// WriteGameBins wrote for the same tables.
				ByteArrayInputStream input = new ByteArrayInputStream(save_.bins[b]);
				switch (b)
				{
				case SAVEB_CHIP_MODELS:
					foreach (ChipModel c in chipModels_)
					{
						if (c != null)
						{
							c.Deserialize(input);
						}
					}
					break;
				case SAVEB_ITEMS:
					foreach (ItemData c in itemData_)
					{
						c.Deserialize(input);
					}
					break;
				case SAVEB_TERRITORIES:
					foreach (TerritoryData c in territoryData_)
					{
						if (c != null)
						{
							c.Deserialize(input);
						}
					}
					break;
				case SAVEB_LORD:
					foreach (LordData c in lordData_)
					{
						c.Deserialize(input);
					}
					// The world map is rebuilt from the loaded lord states. This replaces the map
					// built during NewGame-style setup.
					InitWorldMap();
					break;
				case SAVEB_CHARAS:
					foreach (Character c in characters_)
					{
						c.Deserialize(input);
					}
					break;
				case SAVEB_MAP:
					map_.Deserialize(input);
					break;
				case SAVEB_HUMANS:
					allHumans_ = DeserializeHumans(input);
					for (int i = 0; i < allHumans_.elementCount; i++)
					{
						Human hum = (Human)allHumans_.elementData[i];
						// Each human is also sorted into humans_ by type_, so type_ must be 0–3
						// because humans_ has four lists.
						humans_[hum.type_].AddElement(hum);
					}
					break;
				case SAVEB_DELAY_EVENTS:
					// The loop reads the stored count and then that many events, and appends them
					// to the list InitGameData just emptied.
					for (int i = StreamUtil.ReadInt(input); i > 0; i--)
					{
						int[] v = ReadInts(input);
						DelayEvent q = new DelayEvent();
						q.delayId_ = v[0];
						q.line_ = v[1];
						q.rideChara_ = v[2];
						q.hour_ = v[3];
						q.wait_ = v[4];
						q.args_ = ReadStr(input);
						q.argi_ = ReadInts(input);
						delayEvents_.AddElement(q);
					}
					break;
				case SAVEB_POPUP_BUFFER:
					for (int i = StreamUtil.ReadInt(input); i > 0; i--)
					{
						int[] script = ReadInts(input);
						// The arguments are evaluated left to right, so the int and the string are
						// read after the script, matching the write order.
						AddPopupScriptBuffer(script, StreamUtil.ReadInt(input), ReadStr(input));
					}
					break;
				case SAVEB_RECORD:
					foreach (long[][] a in recordReports_)
					{
						foreach (long[] r in a)
						{
							for (int i = 0; i < r.Length; i++)
							{
								int[] v = ReadInts(input);
								// Casting the low half through uint stops sign extension. For
								// example, {-1, -1} gives (-1L << 32) | 0xFFFFFFFF = -1L, not a
								// corrupted value.
								r[i] = ((long)v[0] << 32) | (uint)v[1];
							}
						}
					}
					break;
				case SAVEB_WAR:
					int[] war = ReadInts(input);
					warLord_ = war[0];
					warMarchTimeMax_ = war[1];
					warMarchTime_ = war[2];
					warResultLord_ = war[3];
					warResult_ = war[4];
					warBattleForce_ = ReadInts(input);
					break;
				case SAVEB_CHECKSCRIPT:
					checkScriptWait_ = StreamUtil.ReadInt(input);
					checkScriptIndex_ = ReadInts(input);
					break;
				case SAVEB_FIREWORKS:
					fireworks_ = DeserializeScripts(input);
					break;
				case SAVEB_LORD_EVENTS:
					lordEventWait_ = StreamUtil.ReadInt(input);
					FastVector ev = DeserializeScripts(input);
					for (int i = 0; i < ev.elementCount; i++)
					{
						// Each one-element script is turned back into a JInteger id in
						// lordEvents_.
						lordEvents_.AddElement(new JInteger(((int[])ev.elementData[i])[0]));
					}
					break;
				}
			}
		}

		// 長さ（null は -1）と値
		static void WriteInts(OutputStream os, int[] v)
		{
			// A length of -1 marks null, so ReadInts can return null rather than an empty array.
			StreamUtil.WriteInt(os, v == null ? -1 : v.Length);
			for (int i = 0; v != null && i < v.Length; i++)
			{
				StreamUtil.WriteInt(os, v[i]);
			}
		}

		/// <summary>
		/// This is the inverse of WriteInts. A negative length gives null, and 0 gives an empty
		/// array.
		/// </summary>
		static int[] ReadInts(InputStream input)
		{
			int n = StreamUtil.ReadInt(input);
			if (n < 0)
			{
				return null;
			}
			int[] v = new int[n];
			for (int i = 0; i < n; i++)
			{
				v[i] = StreamUtil.ReadInt(input);
			}
			return v;
		}

		// 文字数（null は -1）と各文字
		static void WriteStr(OutputStream os, string s)
		{
			// The string is written as a char count and then one 16-bit value per UTF-16 unit. A
			// null string is written as count -1.
			StreamUtil.WriteInt(os, s == null ? -1 : s.Length);
			for (int i = 0; s != null && i < s.Length; i++)
			{
				// Each 16-bit value is cast back to char on read, so characters outside 16 bits
				// travel as their two surrogate units.
				StreamUtil.WriteShort(os, (short)s[i]);
			}
		}

		static string ReadStr(InputStream input)
		{
			int n = StreamUtil.ReadInt(input);
			if (n < 0)
			{
				return null;
			}
			char[] c = new char[n];
			for (int i = 0; i < n; i++)
			{
				c[i] = (char)StreamUtil.ReadShort(input);
			}
			return new string(c);
		}

		//====================
		// イベントと台本
		//====================
		public void ExecEvent(int id)
		{
			ExecEvent(id, null, null);
		}

		public void ExecEvent(int id, string args)
		{
			ExecEvent(id, args, null);
		}

		public void ExecEvent(int id, string args, int[] argi)
		{
			// The counter is raised before the script runs, so CheckAlreadyEvent already reports
			// the event as done while its own script is running.
			eventNum_[id]++;
			ExecuteScript(eventData_[id].execsScript_, true, args, argi, 0);
		}

		public bool CheckAlreadyEvent(int id)
		{
			return eventNum_[id] != 0;
		}

		public void ExecuteScript(int[] command, bool popup, string args, int[] argi)
		{
			// A single command is wrapped in a new one-line script. It therefore matches no
			// event's execsScript_, which matters for the delay command.
			ExecuteScript(new int[][] { command }, popup, args, argi, 0);
		}

		/// <summary>
		/// 台本を line 行目から実行する。命令 {0} 何もしない、{1, 番号} 数値引数 argi[番号] のお金を入手、
		/// {2, 時(-1 はいつでも), フレーム} 残りを遅らせる（イベントの台本のみ）、{3, 状態[, 対象]} 村の画面をその状態の場面にする（11 攻め落とす領地、9 現れる勢力）、
		/// {4, 旗} 旗（FLAG_xxx）を立てる、{5, イベント…} 勢力の出現イベントを順番待ち（lordEvents_）に入れる、{9, 品物} 品物を入手（popup なら知らせる）、{10, キャラ} キャラを発見、
		/// {15, キャラ} キャラが村に加わる、{25[, 文字列表番号]} 会話（番号なしはキャラの特別会話、話し手は save_.ints[13]）.
		/// </summary>
		public void ExecuteScript(int[][] script, bool popup, string args, int[] argi, int line)
		{
			// Commands run in order from the given line. A code with no case is skipped without
			// effect.
			for (int i = line; i < script.Length; i++)
			{
				int[] cmd = script[i];
				switch (cmd[0])
				{
				case 0:
					break;
				case 1:
					AddMoney(argi[cmd[1]]);
					break;
				case 2:
					DelayEvent q = new DelayEvent();
					// The owning event is found by comparing array identity with execsScript_. If
					// several events share the array, the last match wins.
					for (int e = 0; e < eventData_.Length; e++)
					{
						if (eventData_[e] != null && eventData_[e].execsScript_ == script)
						{
							q.delayId_ = e;
						}
					}
					// The delay resumes at the next line, so the delay command itself is not run
					// again. The speaker, args and argi are saved with it.
					q.line_ = i + 1;
					q.args_ = args;
					q.argi_ = argi;
					q.rideChara_ = save_.ints[SAVEI_TALK_CHARA];
					q.hour_ = cmd[1];
					q.wait_ = cmd[2];
					delayEvents_.AddElement(q);
					// Returning here stops the rest of the script. The rest runs only when the
					// delayed event resumes from line_.
					return;
				case 3:
					// A capture state starts the capture for territory cmd[2] instead of changing
					// state directly.
					if (cmd[1] == GameForm.STATE_CAPTURE)
					{
						frmGame_.StartCapture(territoryData_[cmd[2]]);
						break;
					}
					// openLord_ must be set before ChangeState, so the appear state can read the
					// lord it is meant to show.
					if (cmd[1] == GameForm.STATE_WORLD_APPEAR)
					{
						frmGame_.openLord_ = lordData_[cmd[2]];
					}
					frmGame_.ChangeState(cmd[1]);
					break;
				case 4:
					On(cmd[1]);
					break;
				case 5:
					for (int e = 1; e < cmd.Length; e++)
					{
						lordEvents_.AddElement(new JInteger(cmd[e]));
					}
					break;
				case 9:
					ItemData item = itemData_[cmd[1]];
					item.Find(true);
					// Finding an item with state_ 3 also adds one to its stock.
					if (item.state_ == 3)
					{
						item.stock_++;
					}
					if (popup)
					{
						// An equippable item's name gets its slot label in front. The two parts
						// are joined with a tab into the text argument passed to LT.
						AddPopupMessage(POPUP_ASSIST, MyFormBase.LT("<0>『<co=0,0,200><1></co>』を入手", (item.CheckEquip() ? Character.EQUIPNAME_LONG[item.GetEquipPosition()] : "") + "\t" + item.name_));
					}
					break;
				case 10:
					characters_[cmd[1]].Find();
					break;
				case 15:
					frmGame_.AppearNewVillager(characters_[cmd[1]], true, false);
					break;
				case 25:
					int talker = save_.ints[SAVEI_TALK_CHARA];
					Character chara = characters_[talker];
					// With an argument, the single string-table entry is used. Otherwise the
					// script's array identity decides: come script, employ script, or else the
					// exec talk texts.
					string[] texts = cmd.Length > 1 ? new string[] { EventData.GetString(cmd[1]) }
						: script == chara.comeScript_ ? chara.specialComeTalkText_
						: script == chara.employScript_ ? chara.specialEmployTalkText_ : chara.specialExecTalkText_;
					// One talk form is pushed per text, in order, with args substituted.
					foreach (string text in texts)
					{
						Push(SubForm.MakeTalkForm(talker, Replace(text, args), null));
					}
					break;
				}
			}
		}

		/// <summary>
		/// A delayed event is resumed through this: it returns the event's script, to be run again
		/// from the stored line_.
		/// </summary>
		public int[][] GetDelayScript(int delayId)
		{
			return eventData_[delayId].execsScript_;
		}

		/// <summary>条件をすべて満たせば true（条件なしも true）。条件 {0} は自動では満たさない印、{1, 月数} 始めてから月数が経った.</summary>
		public bool CheckTermScript(int[][] terms)
		{
			// The terms are all joined with AND. An empty list gives true, and code 0 or any
			// unknown code gives false. For example, {{1,6}} with 5 months of progress is false.
			foreach (int[] cmd in terms)
			{
				switch (cmd[0])
				{
				case 1:
					if (save_.ints[SAVEI_PROGRESS_MONTH] < cmd[1])
					{
						return false;
					}
					break;
				default:
					return false;
				}
			}
			return true;
		}

		//====================
		// ポップアップ {文字列, int[PMSGINT_END], 引数}
		//====================
		public void AddPopupMessage(int category, string text)
		{
			// The start counter is left at 0 by new int[]. The category, the display length and
			// "no character" (-1) are set.
			int[] ints = new int[PMSGINT_END];
			ints[PMSGINT_ID] = category;
			ints[PMSGINT_LENGTH] = POPLENGTH;
			ints[PMSGINT_CHARACTER] = -1;
			popupMessages_.AddElement(new object[] { text, ints, null });
		}

		public void RemovePopupMessages(int category)
		{
			// The list is walked backwards so that removing an element does not shift an unvisited
			// one into the index just checked.
			for (int i = popupMessages_.elementCount - 1; i >= 0; i--)
			{
				if (((int[])((object[])popupMessages_.elementData[i])[PMSG_INTARY])[PMSGINT_ID] == category)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public void ClearPopupMessages()
		{
			popupMessages_.RemoveAllElements();
		}

		// 先頭のメッセージを1つずつ表示し、POPLENGTH フレームで消す
		public void UpdatePopupMessage()
		{
			if (popupMessages_.elementCount == 0)
			{
				return;
			}
			int[] ints = (int[])((object[])popupMessages_.elementData[0])[PMSG_INTARY];
			// Only the first message in the whole list advances, whatever its category. It is
			// removed once its counter reaches its length, for example after POPLENGTH frames.
			if (++ints[PMSGINT_START] >= ints[PMSGINT_LENGTH])
			{
				popupMessages_.RemoveElementAt(0);
			}
		}

		public void DrawPopupMessage(Graphics g, int bottom, int category)
		{
			DrawPopupMessage(g, bottom, false, category);
		}

		/// <summary>category（-1 はすべて）の先頭のメッセージを bottom の上に出す。text が false なら下地、true なら文字.</summary>
		public void DrawPopupMessage(Graphics g, int bottom, bool text, int category)
		{
			// The method is called once with text false for the background and once with text true
			// for the text. Both calls pick the same first message of the category.
			for (int i = 0; i < popupMessages_.elementCount; i++)
			{
				object[] msg = (object[])popupMessages_.elementData[i];
				int[] ints = (int[])msg[PMSG_INTARY];
				if (category != -1 && ints[PMSGINT_ID] != category)
				{
					continue;
				}
				int width = surface.GameView.GetInstance().GetGameWidth();
				// The bar slides up by (start+1) × POPSPEED. ClampMax with 22 limits the slide,
				// and 22 is also the bar height filled below.
				int y = bottom - ClampMax((ints[PMSGINT_START] + 1) * POPSPEED, 22);
				if (text)
				{
					// The text sits 3 pixels below the bar top, with a 4-pixel margin on each
					// side.
					TextLayout.Draw(g, (string)msg[PMSG_LAYOUT], 4, y + 3, width - 8, 16, Graphics.GetColorOfRGB(255, 255, 255), 0, 17);
				}
				else
				{
					// The bar is drawn in a translucent render mode, and SetRenderMode() resets it
					// afterward so later drawing is not affected.
					g.SetRenderMode(1, 176, 79);
					g.SetColor(0, 0, 0);
					g.FillRect(0, y, width, 22);
					g.SetRenderMode();
				}
				// Only one message is drawn per call.
				return;
			}
		}

		//====================
		// 描画
		//====================
		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, int charaIndex)
		{
			DrawBody(g, x, y, seb, frame, characters_[charaIndex]);
		}

		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, Human human)
		{
			DrawBody(g, x, y, seb, frame, human.GetCharacter());
		}

		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, Fighter fighter)
		{
			DrawBody(g, x, y, seb, frame, fighter == null ? null : fighter.GetCharacter());
		}

		// 体の SEB を描き、画像0の部品の位置に顔（resHead_ の head_ 番）を描く
		void DrawBody(Graphics g, int x, int y, int seb, int frame, Character chara)
		{
			// A sprite with image index 0 is the face slot. sp[6] and sp[7] give its offset, and a
			// null character or head_ -1 leaves it empty.
			foreach (int[] sp in resBody_.seb[seb].GetSprites(frame))
			{
				if (sp[1] != 0)
				{
					DrawSebImage(g, x, y, sp, resBody_.img[sp[1]]);
				}
				else if (chara != null && chara.head_ != -1)
				{
					resHead_.DrawSeb(g, x + sp[6], y + sp[7], chara.head_, 0);
				}
			}
		}

		/// <summary>住人の絵（seb のレイアウトを talk 番の画像で）.</summary>
		public void DrawResident(Graphics g, int x, int y, int seb, int frame, int talk)
		{
			// resResident_.seb[seb] gives the layout, and resResident_.img[talk] gives the image
			// set it draws with.
			DrawSeb(g, x, y, resResident_.seb[seb], resResident_.img[talk], frame);
		}

		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool translucent, int frame, bool outline, int[] clip, Building building, int loopCounter)
		{
			Seb seb = model.GetSeb();
			// The translucent mode is set only around this one frame and is reset afterward.
			if (translucent)
			{
				g.SetRenderMode(1, 160, 95);
			}
			seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
			if (translucent)
			{
				g.SetRenderMode();
			}
		}

		/// <summary>x を中心に幅 width のタイトルバーと題名.</summary>
		public void DrawWindow(Graphics g, int width, int x, int y, string title)
		{
			// Subtracting width/2 centers the title bar on x. The title is drawn at that same x.
			DrawSebScale(g, x - width / 2, y, resCom_.seb[RESCOM_SEB_TITLEBAR], 0, width, -1);
			g.SetColor(255, 255, 255);
			g.DrawString(title, x, y + 4, 2);
		}

		public void DrawBox(Graphics g, int x1, int y1, int x2, int y2)
		{
			g.SetColor(120, 100, 80);
			// The lighter fill is inset by 1 pixel on each side, which leaves a 1-pixel dark
			// border. For example, x1 = 0 and x2 = 10 give an inner fill from 1 with width 8.
			g.FillRect(x1, y1, x2 - x1, y2 - y1);
			g.SetColor(255, 250, 235);
			g.FillRect(x1 + 1, y1 + 1, x2 - x1 - 2, y2 - y1 - 2);
		}
	}
}
