/*
 * Every pushed dialog and menu runs through one class, with type_ choosing the screen. Init resets
 * result_ and the cursor, records a high score on the end screen, and then MakeContents fills
 * title_, lines_ and items_. Update moves the cursor or page and hands a select to Select. Select
 * either changes list1_, page_ or value1_ and rebuilds the contents, or ends the form through
 * Close, which stores result_ and pops. Draw wraps lines_, sizes the box around the title, lines
 * and rows, and registers one touch row per item, which GetTouchValue and SetTouchValue map onto
 * cursor_.
 */
using java.lang;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form {
	/// <summary>
	/// Dialogs and menus pushed over another form. The type number picks the screen:
	/// 0 a message (MakeDialog, MakeNoMymenu), 1 a message with choices, 2 the game's main menu (build with its list of models
	/// on page_ 1, road, destruct, move, save, hire with its list of found villagers on page_ 2, the world map), 4 a talk (MakeTalkForm),
	/// 13 the end of the game, 16 a save slot's menu, 18 a chip, 20 buying a territory,
	/// 21 a villager (the equipment slots and training; page_ 1 the items for slot value1_, page_ 2 the skill value1_ to learn), 24 a new villager,
	/// 27 the lord list, 35 the new game, 47 an animal joining, 48 a traveller.
	/// On closing it sets result_ (the chosen index, -1 when cancelled) and pops itself.
	/// </summary>
	public class SubForm : MyFormBase {
		/// <summary>
		/// These are the type numbers that MakeContents, Select and IsMenu switch on.
		/// </summary>
		const int TYPE_DIALOG = 0;
		const int TYPE_CHOICE = 1;
		const int TYPE_MENU = 2;
		const int TYPE_TALK = 4;
		const int TYPE_END = 13;
		const int TYPE_SAVESLOT = 16;
		const int TYPE_CHIP = 18;
		const int TYPE_TERRITORY = 20;
		const int TYPE_VILLAGER = 21;
		const int TYPE_NEW_VILLAGER = 24;
		const int TYPE_LORDS = 27;
		const int TYPE_NEWGAME = 35;
		const int TYPE_ANIMAL = 47;
		const int TYPE_TRAVELLER = 48;
		/// <summary>The touch value type of the cursor (low 16 bits the row).</summary>
		const int TOUCH_CURSOR = 65536;
		const int MENU_BUILD = 0;
		const int MENU_ROAD = 1;
		const int MENU_DESTRUCT = 2;
		const int MENU_REPLACE = 3;
		const int MENU_SAVE = 4;
		const int MENU_HIRE = 5;
		const int MENU_MAP = 6;
		/// <summary>The main menu's items; the last (the world map) only when AppData.FLAG_MAP is set.</summary>
		static readonly string[] MENU_ITEMS = { "建設", "道路", "撤去", "配置換え", "セーブ", "雇用", "全国地図" };
		static readonly string[] SAVESLOT_ITEMS = { "続きから", "始めから", "削除" };
		static readonly string[] NEWGAME_LABELS = { "里の名前", "一族の名前", "頭領", "はじめる" };
		static readonly int[] NEWGAME_LENGTHS = { 8, 6, 6 };
		/// <summary>What a person (21, 48) is doing, by Human.state_; &lt;0&gt; is the workplace or the shop.</summary>
		static readonly string[] DOINGS = { "出歩いている", "出かけている", "<0>で働いている", "家で休んでいる", "", "家で修行している", "<0>で買い物をしている", "<0>で木を切っている", "<0>で鉱石を掘っている" };

		public int type_;
		/// <summary>
		/// A value of -1 in x_ or y_ centres the box on that axis in Draw.
		/// </summary>
		public int x_ = -1;
		public int y_ = -1;
		public string[] textAry_;
		/// <summary>
		/// Holds the ids behind the current rows: models to build, villagers to hire, items for a
		/// slot, lords, new-game leader candidates, or the joining animal.
		/// </summary>
		public int[] list1_;
		/// <summary>
		/// Its meaning depends on the screen: the main menu's remembered row, the villager's
		/// equipment slot or offered skill, or the new game's chosen candidate index.
		/// </summary>
		public int value1_;
		public int arg1_;
		/// <summary>
		/// Init resets this to -1, and Close stores the outcome in it.
		/// </summary>
		public int result_ = -1;
		public int dialogId_;
		public game.Human human_;
		public game.MapChip mapchip_;
		public data.TerritoryData territoryData_;
		public data.Character chara_;
		public int page_;
		string message_;
		string[] choices_;
		int talker_ = -1;
		string title_;
		Vector lines_;
		string[] items_;
		int cursor_;
		/// <summary>
		/// Set in Init on the end screen, and used by Select to pick the ending event.
		/// </summary>
		bool highScore_;
		/// <summary>27: the villagers who can march (null on the lord's page) and which of them are chosen.</summary>
		int[] force_;
		bool[] chosen_;

		public SubForm() : this(TYPE_DIALOG) {
		}

		public SubForm(int type) : base(5) {
			type_ = type;
		}

		public SubForm(int type, int x, int y) : this(type) {
			x_ = x;
			y_ = y;
		}

		public override string ToString() {
			return "SubForm:" + type_;
		}

		/// <summary>A message closed by select.</summary>
		public static SubForm MakeDialog(string msg) {
			return MakeDialog(msg, null, TYPE_DIALOG);
		}

		/// <summary>A message with the tab-separated choices; result_ is the chosen index.</summary>
		public static SubForm MakeDialog(string msg, string choices, int type) {
			// Without choices the type falls back to 0 whatever was asked, so a plain message
			// never shows rows.
			SubForm form = new SubForm(choices == null ? TYPE_DIALOG : type);
			form.message_ = msg;
			form.choices_ = choices == null ? null : StringUtil.Split(choices, "\t");
			return form;
		}

		/// <summary>A message with no menu at all: select closes it.</summary>
		public static SubForm MakeNoMymenu(string msg) {
			return MakeDialog(msg);
		}

		/// <summary>Character talker says text; name is the speaker's name shown (null or empty: the character's).</summary>
		public static SubForm MakeTalkForm(int talker, string text, string name) {
			SubForm form = new SubForm(TYPE_TALK);
			form.talker_ = talker;
			form.message_ = text;
			form.title_ = name;
			return form;
		}

		/// <summary>True for the menus (closed together by AppData.RemoveAllMenuForms), false for dialogs.</summary>
		public bool IsMenu() {
			switch (type_) {
			case TYPE_MENU:
			case TYPE_SAVESLOT:
			case TYPE_CHIP:
			case TYPE_VILLAGER:
			case TYPE_LORDS:
			case TYPE_TRAVELLER:
				return true;
			}
			return false;
		}

		public override bool Init() {
			base.Init();
			result_ = -1;
			// The main menu reopens on the row that Close last saved in value1_, and every other
			// screen starts on row 0. Only the menu's page_ is reset here, so a factory-set page
			// such as MakeSkillForm's page 2 survives.
			cursor_ = type_ == TYPE_MENU ? value1_ : 0;
			if (type_ == TYPE_MENU) {
				page_ = 0;
			}
			// 終わりの資金がハイスコアを超えれば村の名前とともにシステムデータに残す
			if (type_ == TYPE_END && apdat_.save_.lngs[AppData.SAVEL_MONEY] > apdat_.sysSave_.lngs[AppData.SYSSAVEL_HIGHSCORE]) {
				apdat_.sysSave_.lngs[AppData.SYSSAVEL_HIGHSCORE] = apdat_.save_.lngs[AppData.SAVEL_MONEY];
				apdat_.sysSave_.strs[AppData.SYSSAVES_HIGHSCORE_NAME] = apdat_.save_.strs[AppData.SAVES_NAME];
				apdat_.SaveSystem();
				highScore_ = true;
			}
			MakeContents();
			// The back label is shown only when there are rows to pick or the type is a menu.
			bool back = items_ != null || IsMenu();
			SetSoftLabel(AppData.softLabels_[AppData.SOFT_NONE], AppData.softLabels_[back ? AppData.SOFT_MODORU : AppData.SOFT_NONE]);
			return true;
		}

		/// <summary>Fills title_, lines_ and items_ for the type.</summary>
		void MakeContents() {
			// The list is built fresh each call and stored in lines_ only at the end. items_ is
			// cleared first, so a type that sets no rows shows none.
			Vector lines = new Vector();
			items_ = null;
			switch (type_) {
			case TYPE_DIALOG:
			case TYPE_CHOICE:
				lines.AddElement(message_);
				items_ = choices_;
				break;
			case TYPE_TALK:
				if (title_ == null || StringEx.Length(title_) == 0) {
					title_ = apdat_.characters_[talker_].name_;
				}
				lines.AddElement(message_);
				break;
			case TYPE_MENU:
				title_ = null;
				items_ = MENU_ITEMS;
				// Without the map flag only the first six entries are copied, so the world map row
				// is absent and cursor_ never reaches MENU_MAP.
				if (!apdat_.Check(AppData.FLAG_MAP)) {
					items_ = new string[MENU_MAP];
					JSystem.Arraycopy(MENU_ITEMS, 0, items_, 0, MENU_MAP);
				}
				if (page_ == 1) {
					// 建設の一覧: 型の名前・値段と、個数制限のある型は残り、ほかは建てた数
					title_ = MENU_ITEMS[MENU_BUILD];
					items_ = new string[list1_.Length];
					for (int i = 0; i < items_.Length; i++) {
						data.ChipModel cm = apdat_.chipModels_[list1_[i]];
						// The three values are tab-separated for <0> <1> <2>. For a limited model
						// (0x80) the third is how many remain; otherwise it is how many were
						// built.
						string args = cm.name_ + "\t" + YEN(cm.price_) + "\t" + (cm.Check(0x80) ? cm.haveNum_ : cm.buildCount_);
						items_[i] = (cm.new_ ? "NEW " : "") + LT(cm.Check(0x80) ? "<0> <1> 残り<2>" : "<0> <1> 建設<2>", args);
					}
				}
				if (page_ == 2) {
					// 雇用の一覧: 見つかった村人と雇う値段
					title_ = MENU_ITEMS[MENU_HIRE];
					items_ = new string[list1_.Length];
					for (int i = 0; i < items_.Length; i++) {
						items_[i] = apdat_.characters_[list1_[i]].name_ + " " + YEN(apdat_.characters_[list1_[i]].GetCost());
					}
				}
				break;
			case TYPE_END:
				title_ = apdat_.save_.strs[AppData.SAVES_NAME];
				lines.AddElement(LT("資金 <0>", YEN(apdat_.save_.lngs[AppData.SAVEL_MONEY])));
				break;
			case TYPE_SAVESLOT:
				items_ = SAVESLOT_ITEMS;
				break;
			case TYPE_CHIP:
				// 施設の名前と、店なら売る品、ほかは作る品
				game.Building b = mapchip_.GetBuilding();
				title_ = b.name_;
				// Types 3 and 5 count as shops. Type 5 lists all its model's products, while
				// others list only the current product. Entries of -1 are skipped, so a building
				// with nothing adds no line.
				bool shop = b.model_.type_ == 3 || b.model_.type_ == 5;
				int[] made = b.model_.type_ == 5 ? b.model_.productItems_ : new int[] { b.GetProductItem() };
				string names = "";
				foreach (int item in made) {
					if (item != -1) {
						names += (StringEx.Length(names) > 0 ? "、" : "") + apdat_.itemData_[item].name_;
					}
				}
				if (StringEx.Length(names) > 0) {
					lines.AddElement(LT(shop ? "販売 <0>" : "生産 <0>", names));
				}
				break;
			case TYPE_TERRITORY:
				title_ = territoryData_.name_;
				lines.AddElement(LT("この土地を<0>で購入しますか？", YEN(territoryData_.price_)));
				// 攻め落とせる土地（フラグ8なし）は戦がなければ地主へ攻めることもできる
				items_ = territoryData_.Check(8) || apdat_.warLord_ != -1 ? new string[] { "購入する", "やめる" } : new string[] { "購入する", "攻め落とす", "やめる" };
				break;
			case TYPE_VILLAGER:
			case TYPE_TRAVELLER:
				data.Character c = human_.GetCharacter();
				title_ = c.name_;
				// Pages 1 and 2 are the item and skill lists. Page 0, below, shows the status
				// sheet.
				if (page_ > 0) {
					MakeVillagerPage(c, lines);
					break;
				}
				lines.AddElement(data.Character.JOBNAME[c.job_] + " " + LT("レベル <0>", "" + c.level_));
				string status = LT("体力 <0>/<1>", human_.power_ + "\t" + human_.GetPowerMax());
				// Index 0 of MAIN_STATUS is skipped; this line starts with the current and maximum
				// power instead.
				for (int i = 1; i < data.Character.MAIN_STATUS.Length; i++) {
					status += " " + data.Character.STATUSNAME[i] + " " + c.GetStatus(data.Character.MAIN_STATUS[i]);
				}
				lines.AddElement(status);
				lines.AddElement(data.Character.STATUSNAME[data.Character.STATUS_OFFENSE] + " " + c.GetStatus(data.Character.STATUS_OFFENSE) + " " + data.Character.STATUSNAME[data.Character.STATUS_DEFENSE] + " " + c.GetStatus(data.Character.STATUS_DEFENSE) + " " + LT("技 <0>", SkillText(c.skill_)));
				// 村人は装備の欄を選んで替えられ、最高レベルでなく修行中でなければ修行（値段）も選べる
				bool train = type_ == TYPE_VILLAGER && !c.CheckMaxLevel() && human_.state_ != 5;
				string[] equips = new string[data.Character.EQUIP_END + (train ? 1 : 0)];
				for (int i = 0; i < data.Character.EQUIP_END; i++) {
					data.ItemData item = c.GetEquip(i);
					equips[i] = data.Character.EQUIPNAME_LONG2[i] + " " + (item == null ? "なし" : item.name_);
				}
				if (train) {
					equips[data.Character.EQUIP_END] = LT("修行 <0>", YEN(c.GetLevelUpCost()));
				}
				// A traveller's equipment is shown as plain lines and cannot be picked; a
				// villager's equipment becomes the rows.
				if (type_ == TYPE_TRAVELLER) {
					for (int i = 0; i < equips.Length; i++) {
						lines.AddElement(equips[i]);
					}
				} else {
					items_ = equips;
				}
				if (type_ == TYPE_VILLAGER) {
					lines.AddElement(LT("住まい <0>", human_.house_ == null ? "なし" : human_.house_.name_));
				}
				game.Building at = type_ == TYPE_TRAVELLER ? human_.visit_ : human_.workshop_;
				// A traveller in state 0 with a building to visit is shown heading there. Every
				// other case reads DOINGS by state_, with <0> filled by the building's name, or
				// left empty when there is none.
				string doing = human_.state_ == 0 && at != null && type_ == TYPE_TRAVELLER ? "<0>へ向かっている" : DOINGS[human_.state_];
				lines.AddElement(LT(doing, at == null ? "" : at.name_));
				break;
			case TYPE_NEW_VILLAGER:
				title_ = chara_.name_;
				lines.AddElement(LT("<0>が村人になりました", chara_.name_));
				break;
			case TYPE_LORDS:
				// Each page shows one lord from list1_, and the title carries the position: page_
				// 1 of 3 lords shows 2/3.
				data.LordData lord = apdat_.lordData_[list1_[page_]];
				title_ = lord.name_ + " " + (page_ + 1) + "/" + list1_.Length;
				lines.AddElement(lord.fname_ + " " + (lord.id_ == 0 ? "協力" : lord.state_ == data.LordData.ST_ALIVE ? "攻略" : "敵対"));
				for (int i = 0; i < data.LordData.SOLDIERTYPENAMES.Length; i++) {
					lines.AddElement(data.LordData.SOLDIERTYPENAMES[i] + " " + lord.GetSoldierPowerMax(i));
				}
				// A non-null force_ means the marching list is open. It has one marked or unmarked
				// row per candidate followed by the depart row, and the summary counts the chosen
				// against the maximum and sums their march cost.
				if (force_ != null) {
					int cost = 0;
					int num = 0;
					items_ = new string[force_.Length + 1];
					for (int i = 0; i < force_.Length; i++) {
						data.Character fc = apdat_.characters_[force_[i]];
						items_[i] = (chosen_[i] ? "● " : "○ ") + fc.name_ + " " + LT("レベル <0>", "" + fc.level_);
						cost += chosen_[i] ? fc.GetMarchCost(lord) : 0;
						num += chosen_[i] ? 1 : 0;
					}
					items_[force_.Length] = "出陣する";
					lines.AddElement(LT("出陣 <0>/<1>人 行軍費 <2>", num + "\t" + apdat_.GetBattleForceMax(lord) + "\t" + YEN(cost)));
				} else if ((lord.state_ == data.LordData.ST_HIDDEN_CONNECT || territoryData_ != null) && lord != apdat_.lordGeneral_ && apdat_.warLord_ == -1) {
					// Integer division truncates, so a march time of 200000 shows 2.
					lines.AddElement(LT("行軍 <0>日", "" + lord.GetMarchTime() / 86400));
					items_ = new string[] { "出陣" };
				}
				break;
			case TYPE_ANIMAL:
				title_ = apdat_.characters_[list1_[0]].name_;
				lines.AddElement(LT("<0>が仲間になりました", title_));
				break;
			case TYPE_NEWGAME:
				title_ = "新しいゲーム";
				items_ = new string[NEWGAME_LABELS.Length];
				for (int i = 0; i < items_.Length; i++) {
					// Rows 0 to 2 show their text with the proposal mark removed; row 3 is the
					// start row.
					items_[i] = i < 3 ? NEWGAME_LABELS[i] + " " + Plain(textAry_[i]) : NEWGAME_LABELS[i];
				}
				break;
			}
			lines_ = lines;
		}

		public override bool Update() {
			base.Update();
			// The cursor wraps both ways: with 4 rows, moving back from 0 gives (0 - 1 + 4) % 4 =
			// 3. With no rows the cursor is left alone.
			int n = items_ == null ? 0 : items_.Length;
			if (n > 0) {
				if (canvas_.CheckKeyRepeat(131072)) {
					cursor_ = (cursor_ - 1 + n) % n;
				}
				if (canvas_.CheckKeyRepeat(524288)) {
					cursor_ = (cursor_ + 1) % n;
				}
			}
			// lr is -1 or +1 from two more keys, with the first key winning if both repeat, and 0
			// otherwise.
			int lr = canvas_.CheckKeyRepeat(65536) ? -1 : canvas_.CheckKeyRepeat(262144) ? 1 : 0;
			// Lord pages turn only before a force list is opened, and they wrap: going back from
			// page 0 of 3 gives page 2.
			if (lr != 0 && type_ == TYPE_LORDS && force_ == null) {
				page_ = (page_ + lr + list1_.Length) % list1_.Length;
				MakeContents();
			} else if (lr != 0 && type_ == TYPE_NEWGAME && list1_.Length > 0) {
				value1_ = (value1_ + lr + list1_.Length) % list1_.Length;
				textAry_[2] = apdat_.characters_[list1_[value1_]].name_;
				MakeContents();
			}
			// Select is checked before the back label, so when both happen in one frame it counts
			// as a select.
			if (canvas_.CheckKeyPulse(1048576)) {
				return Select();
			}
			if (apdat_.IsPushSoftLabel(AppData.SOFT_MODORU)) {
				// Going back closes with -1, except on the new game, which reports 0.
				return Close(type_ == TYPE_NEWGAME ? 0 : -1);
			}
			return true;
		}

		bool Select() {
			switch (type_) {
			case TYPE_NEWGAME:
				// Rows 0 to 2 open a text panel limited by NEWGAME_LENGTHS, starting from the
				// unmarked text. A null or empty answer keeps the old text, and the form stays
				// open.
				if (cursor_ < 3) {
					string label = NEWGAME_LABELS[cursor_];
					string text = new panel.MainPanel(label, Plain(textAry_[cursor_]), NEWGAME_LENGTHS[cursor_]).Show(canvas_);
					if (text != null && StringEx.Length(text) > 0) {
						textAry_[cursor_] = text;
					}
					MakeContents();
					return true;
				}
				// The start row strips the marks from all three texts before closing with 1, so
				// textAry_ is left holding plain names.
				for (int i = 0; i < textAry_.Length; i++) {
					textAry_[i] = Plain(textAry_[i]);
				}
				return Close(1);
			case TYPE_MENU:
				GameForm game = apdat_.frmGame_;
				if (page_ == 1) {
					// The form is popped before build mode starts. Because page_ is 1 here, Close
					// leaves value1_ at MENU_BUILD, which was set when the list opened, so the
					// menu reopens on build.
					Close(cursor_);
					game.BuildMode(list1_[cursor_], true, null, 0);
					return true;
				}
				if (page_ == 2) {
					return Hire(apdat_.characters_[list1_[cursor_]]);
				}
				// && binds tighter than ||, so build always opens its list while hire does so only
				// when someone is hireable. Hire with nobody available falls through to the
				// message below.
				if (cursor_ == MENU_BUILD || cursor_ == MENU_HIRE && HireList().Length > 0) {
					value1_ = cursor_;
					list1_ = cursor_ == MENU_BUILD ? BuildList(false) : HireList();
					page_ = cursor_ == MENU_BUILD ? 1 : 2;
					cursor_ = 0;
					MakeContents();
					return true;
				}
				// With page_ 0, Close saves cursor_ in value1_ before the chosen action runs on
				// the game form.
				Close(cursor_);
				if (cursor_ == MENU_ROAD) {
					// Roads are the line-laid models (0x200), and the first one found starts build
					// mode.
					game.BuildMode(BuildList(true)[0], true, null, 0);
				} else if (cursor_ == MENU_DESTRUCT) {
					game.DestructMode();
				} else if (cursor_ == MENU_REPLACE) {
					game.ReplaceMode(null);
				} else if (cursor_ == MENU_SAVE) {
					apdat_.SaveGame(AppData.currentSaveSlot_, false);
					return Push(MakeDialog("セーブしました"));
				} else if (cursor_ == MENU_HIRE) {
					return Push(MakeDialog("雇える人がいません"));
				} else if (cursor_ == MENU_MAP) {
					game.ChangeState(GameForm.STATE_WORLD);
				}
				return true;
			case TYPE_TERRITORY:
				// Three rows means index 1 is the attack row. This form closes, and a lord form
				// for the territory's lord is pushed with territoryData_, so its depart row
				// appears and capture follows departure.
				if (cursor_ == 1 && items_.Length == 3) {
					// 攻め落とす: 土地の地主（lord_）の頁から出陣を選ぶ
					Close(1);
					SubForm form = new SubForm(TYPE_LORDS);
					form.list1_ = new int[] { territoryData_.lord_ };
					form.territoryData_ = territoryData_;
					return Push(form);
				}
				// Any other non-zero row is the cancel row, whatever the row count.
				if (cursor_ != 0) {
					return Close(1);
				}
				// When money is short, the form still closes with 0 and a message is pushed
				// instead of buying.
				if (!apdat_.CheckMoney(territoryData_.price_)) {
					Close(0);
					return Push(MakeDialog("資金が足りません"));
				}
				Close(0);
				apdat_.SubMoney(territoryData_.price_);
				apdat_.frmGame_.OpenTerritory(territoryData_.id_);
				return true;
			case TYPE_END:
				Close(0);
				// Two events run in order: the ending chosen by highScore_, then the final event.
				apdat_.ExecEvent(highScore_ ? AppData.EVENT_ED_HIGHSCORE : AppData.EVENT_ED_LOWSCORE);
				apdat_.ExecEvent(AppData.EVENT_ED_FIN);
				return true;
			case TYPE_LORDS:
				// No rows means the lord cannot be marched on from here, so select does nothing.
				return items_ == null || SelectForce(apdat_.lordData_[list1_[page_]]);
			case TYPE_VILLAGER:
				return SelectVillager(human_.GetCharacter());
			}
			// The remaining types close with the row index, or with 0 when there were no rows.
			return Close(items_ == null ? 0 : cursor_);
		}

		/// <summary>2 page_ 2: pays the villager's price (short of money: a message), counts the hire and lets them come in.</summary>
		bool Hire(data.Character c) {
			// The menu is closed before the money check, so the message or the joining state
			// appears without it. The cost is booked to the staff report, and the hire count grows
			// by one.
			Close(cursor_);
			if (!apdat_.CheckMoney(c.GetCost())) {
				return Push(MakeDialog("資金が足りません"));
			}
			apdat_.SubMoney(c.GetCost(), AppData.REPORT_STAFF);
			apdat_.save_.ints[AppData.SAVEI_EMPLOY_COUNT]++;
			apdat_.frmGame_.AppearNewVillager(c);
			apdat_.frmGame_.ChangeState(GameForm.STATE_JOIN);
			return true;
		}

		/// <summary>The ids of the found villagers (type 0 in state 1) who can be hired.</summary>
		int[] HireList() {
			Vector ids = new Vector();
			foreach (data.Character c in apdat_.characters_) {
				// Only villager-type characters in the found state are included, in characters_
				// order.
				if (c.type_ == data.Character.TYPE_VILLAGER && c.state_ == data.Character.STATE_FINDED) {
					ids.AddElement(new JInteger(c.id_));
				}
			}
			return apdat_.IntegerVectorToIntAry(ids);
		}

		/// <summary>
		/// 21: page_ 0 a slot opens its items (-1 = none, then the owned items of the slot), the last item pays the training;
		/// page_ 1 puts the item on (one the character can't wear: a message); page_ 2 learns the skill or keeps the old one.
		/// </summary>
		bool SelectVillager(data.Character c) {
			// A slot row builds the choice list: -1 (none) first, then every stocked item that can
			// be equipped in that slot. value1_ keeps the slot for page 1.
			if (page_ == 0 && cursor_ < data.Character.EQUIP_END) {
				Vector ids = new Vector();
				ids.AddElement(new JInteger(-1));
				foreach (data.ItemData item in apdat_.itemData_) {
					if (item.stock_ > 0 && item.CheckEquip() && item.GetEquipPosition() == cursor_) {
						ids.AddElement(new JInteger(item.id_));
					}
				}
				list1_ = apdat_.IntegerVectorToIntAry(ids);
				value1_ = cursor_;
				page_ = 1;
				cursor_ = 0;
			} else if (page_ == 0) {
				if (!apdat_.CheckMoney(c.GetLevelUpCost())) {
					return Push(MakeDialog("資金が足りません"));
				}
				apdat_.SubMoney(c.GetLevelUpCost(), AppData.REPORT_DEVELOP);
				apdat_.frmGame_.StartTraining(human_);
				return Close(cursor_);
			} else if (page_ == 1) {
				// Row -1 always fits. Any other item the character cannot equip pushes a message
				// and leaves the list open.
				if (list1_[cursor_] != -1 && !c.CheckEquip(apdat_.itemData_[list1_[cursor_]])) {
					return Push(MakeDialog(LT("<0>は<1>を装備できません", c.name_ + "\t" + apdat_.itemData_[list1_[cursor_]].name_)));
				}
				// After equipping, page 0 returns with the cursor on the slot that was just
				// changed.
				c.SetEquip(value1_, list1_[cursor_]);
				page_ = 0;
				cursor_ = value1_;
			} else {
				// Row 0 takes the offered skill in value1_; either row then closes the form.
				if (cursor_ == 0) {
					c.skill_ = value1_;
				}
				return Close(cursor_);
			}
			MakeContents();
			return true;
		}

		/// <summary>21 page_ 1: the items for slot value1_ with the status change each makes; page_ 2: the skill to learn.</summary>
		void MakeVillagerPage(data.Character c, Vector lines) {
			if (page_ == 2) {
				lines.AddElement(LT("今の技 <0>", SkillText(c.skill_)));
				items_ = new string[] { LT("<0>を覚える", SkillText(value1_)), "今の技のまま" };
				return;
			}
			data.ItemData now = c.GetEquip(value1_);
			lines.AddElement(data.Character.EQUIPNAME_LONG2[value1_] + " " + (now == null ? "なし" : now.name_));
			items_ = new string[list1_.Length];
			for (int i = 0; i < items_.Length; i++) {
				// GetEquipTest gives the statuses with that item in the slot, and only differing
				// ones are appended: a status going from 5 to 8 adds its name and 5→8.
				int[] test = c.GetEquipTest(value1_, list1_[i]);
				items_[i] = list1_[i] == -1 ? "なし" : apdat_.itemData_[list1_[i]].name_;
				for (int s = 0; s < test.Length; s++) {
					if (test[s] != c.GetStatus(s)) {
						items_[i] += " " + data.Character.STATUSNAME[s] + " " + c.GetStatus(s) + "→" + test[s];
					}
				}
			}
		}

		/// <summary>A skill as text: the status it raises and by how much (an offence skill in percent), or なし.</summary>
		string SkillText(int skill) {
			if (skill == -1) {
				return "なし";
			}
			data.SkillData sd = apdat_.skillData_[skill];
			// The status name sits at STATUS_OFFENSE plus the skill type, and type 0 adds a
			// percent sign: type 0 with data_[0] of 10 reads as the offence name and +10%.
			return data.Character.STATUSNAME[data.Character.STATUS_OFFENSE + sd.type_] + " +" + sd.data_[0] + (sd.type_ == 0 ? "%" : "");
		}

		/// <summary>21 page_ 2 over the villager: the skill that the level just reached offers (GameForm's training).</summary>
		public static SubForm MakeSkillForm(game.Human human, int skill) {
			// Init keeps this page 2, because it resets page_ only for the main menu.
			SubForm form = new SubForm(TYPE_VILLAGER);
			form.human_ = human;
			form.page_ = 2;
			form.value1_ = skill;
			return form;
		}

		/// <summary>
		/// 27: 出陣 lists the villagers at home, the last force chosen first (at most GetBattleForceMax); select marks them,
		/// 出陣する pays the march and sends them (GameForm.Departure).
		/// </summary>
		bool SelectForce(data.LordData lord) {
			// max is the largest force for this lord, and every marking below is bounded by it.
			int max = apdat_.GetBattleForceMax(lord);
			if (force_ == null) {
				Vector list = new Vector();
				foreach (data.Character c in apdat_.characters_) {
					// The first select gathers villagers and animals at home in the village. With
					// none, the form closes with -1 and the empty-force event runs.
					if (c.state_ == data.Character.STATE_VILLAGE && (c.type_ == data.Character.TYPE_VILLAGER || c.type_ == data.Character.TYPE_ANIMAL)) {
						list.AddElement(new JInteger(c.id_));
					}
				}
				if (list.Size() == 0) {
					Close(-1);
					apdat_.ExecEvent(AppData.EVENT_BATTLEFORCE_EMPTY);
					return true;
				}
				force_ = apdat_.IntegerVectorToIntAry(list);
				chosen_ = new bool[force_.Length];
				int[] last = AppData.GetIntArray(apdat_.save_.strs[AppData.SAVES_BATTLEFORCE]);
				for (int i = 0; i < force_.Length; i++) {
					// Chosen() sees only earlier marks, since later entries are still false, so
					// the saved force is taken in order up to max. With max 2 and a saved force of
					// {5, 7, 9} all present, 5 and 7 are marked and 9 is not.
					chosen_[i] = System.Array.IndexOf(last, force_[i]) >= 0 && Chosen().Length < max;
				}
				// When none of the saved force is available, the first max candidates are marked
				// instead.
				if (Chosen().Length == 0) {
					for (int i = 0; i < force_.Length; i++) {
						chosen_[i] = i < max;
					}
				}
				// The cursor starts on the depart row, whose index is force_.Length.
				cursor_ = force_.Length;
			} else if (cursor_ < force_.Length) {
				// A marked row is unmarked. An unmarked row is marked only while fewer than max
				// are chosen, so at the limit it stays empty.
				chosen_[cursor_] = !chosen_[cursor_] && Chosen().Length < max;
			} else if (Chosen().Length > 0) {
				// Depart needs at least one chosen. If the summed cost cannot be paid, a message
				// is pushed and the list is kept.
				int cost = 0;
				foreach (int id in Chosen()) {
					cost += apdat_.characters_[id].GetMarchCost(lord);
				}
				if (!apdat_.CheckMoney(cost)) {
					return Push(MakeDialog("資金が足りません"));
				}
				// The chosen ids are read before Close pops the form. Departure then starts, and a
				// force raised from a territory also begins its capture.
				int[] force = Chosen();
				Close(cursor_);
				apdat_.frmGame_.Departure(lord, force);
				if (territoryData_ != null) {
					apdat_.frmGame_.StartCapture(territoryData_);
				}
				return true;
			}
			MakeContents();
			return true;
		}

		int[] Chosen() {
			Vector list = new Vector();
			for (int i = 0; i < force_.Length; i++) {
				if (chosen_[i]) {
					list.AddElement(new JInteger(force_[i]));
				}
			}
			return apdat_.IntegerVectorToIntAry(list);
		}

		bool Close(int result) {
			result_ = result;
			// Only the main menu's top page remembers a non-negative result, which Init uses as
			// the next starting row; sub-list picks and cancels leave it unchanged.
			if (type_ == TYPE_MENU && result >= 0 && page_ == 0) {
				value1_ = result;
			}
			return formMan_.Pop();
		}

		/// <summary>The ids of the models the player may build: found, in stock when limited (0x80), laid in lines (0x200) or not.</summary>
		int[] BuildList(bool line) {
			Vector ids = new Vector();
			foreach (data.ChipModel cm in apdat_.chipModels_) {
				// line chooses between the line-laid models and all others. Limited models (0x80)
				// need at least one held, and null or unfound models are skipped.
				if (cm != null && !cm.CheckNotFind() && cm.Check(0x200) == line && (!cm.Check(0x80) || cm.haveNum_ > 0)) {
					ids.AddElement(new JInteger(cm.id_));
				}
			}
			return apdat_.IntegerVectorToIntAry(ids);
		}

		/// <summary>A name without the "\b" that marks a proposed name.</summary>
		static string Plain(string s) {
			return s == null ? "" : s.Replace("\b", "");
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			Font font = g.GetFont(null);
			int lh = font.GetHeight() + 4;
			// A box placed at x_ runs to 4 pixels short of the right edge; otherwise it is 20
			// narrower than the screen.
			int width = x_ >= 0 && type_ != TYPE_MENU ? view_.GetGameWidth() - x_ - 4 : view_.GetGameWidth() - 20;
			Vector lines = new Vector();
			for (int i = 0; i < lines_.Size(); i++) {
				// Each entry is wrapped to the inner width, so one entry can take several rows.
				foreach (string line in TextLayout.Wrap(font, (string)lines_.ElementAt(i), width - 12)) {
					lines.AddElement(line);
				}
			}
			int n = items_ == null ? 0 : items_.Length;
			if (type_ == TYPE_MENU) {
				width = 0;
				foreach (string s in items_) {
					// The main menu ignores that width and is only as wide as its widest row plus
					// 24.
					width = System.Math.Max(width, font.StringWidth(s) + 24);
				}
			}
			// With a 12-pixel font, a title, 2 lines and 3 rows, lh is 16 and the height is 16 + 5
			// × 16 + 8 = 104.
			int height = (title_ != null ? lh : 0) + (lines.Size() + n) * lh + 8;
			int x = x_ >= 0 ? x_ : (view_.GetGameWidth() - width) / 2;
			int y = y_ >= 0 ? y_ : (view_.GetGameHeight() - height) / 2;
			g.SetColor(60, 40, 20);
			g.FillRect(x - 2, y - 2, width + 4, height + 4);
			g.SetColor(250, 245, 230);
			g.FillRect(x, y, width, height);
			int ty = y + 4;
			if (title_ != null) {
				if (type_ == TYPE_TALK) {
					// A talk draws the speaker's talk image at the right of the title row.
					apdat_.DrawResident(g, x + width - 16, ty + lh, 0, 0, apdat_.characters_[talker_].talk_);
				}
				g.SetColor(125, 158, 116);
				g.DrawString(title_, x + 6, ty);
				ty += lh;
			}
			g.SetColor(30, 30, 30);
			for (int i = 0; i < lines.Size(); i++) {
				g.DrawString((string)lines.ElementAt(i), x + 6, ty);
				ty += lh;
			}
			for (int i = 0; i < n; i++) {
				// The cursor bar and the touch rows appear only while this form is active.
				if (i == cursor_ && Active()) {
					g.SetColor(200, 200, 255);
					g.FillRect(x + 2, ty - 1, width - 4, lh - 2);
				}
				g.SetColor(30, 30, 30);
				g.DrawString(items_[i], x + 12, ty);
				if (Active()) {
					// Each row's touch value carries TOUCH_CURSOR in the high bits and the row in
					// the low 16.
					GameView.AddTouch(g, 3, x, ty - 2, width, lh, TOUCH_CURSOR | i);
				}
				ty += lh;
			}
			if (Active()) {
				if (type_ == TYPE_NEWGAME && list1_.Length > 0) {
					// Places the candidate figure midway down the third item row, the 頭領 row, with
					// a touch area on either side of it.
					int ly = y + 4 + lh * 3 + lh / 2 - 2;
					apdat_.DrawHuman(g, x + width - 30, ly + 8, AppData.RESBODY_STAND_D, 0, list1_[value1_]);
					GameView.AddTouch(g, 1, x + width - 48, ly, apdat_.resCom_.seb[1], 3, 16);
					GameView.AddTouch(g, 1, x + width - 12, ly, apdat_.resCom_.seb[1], 1, 18);
				} else if (type_ == TYPE_LORDS) {
					GameView.AddTouch(g, 1, x + 8, y - 8, apdat_.resCom_.seb[1], 3, 16);
					GameView.AddTouch(g, 1, x + width - 8, y - 8, apdat_.resCom_.seb[1], 1, 18);
				}
				if (n == 0) {
					GameView.AddTouch(2);
				}
			}
		}

		public override int GetTouchValue(int type, int index) {
			// Only the high 16 bits are compared, so every row's touch maps to cursor_; other
			// touch types go to the base form.
			if ((type & 0xffff0000) == TOUCH_CURSOR) {
				return cursor_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value) {
			if ((type & 0xffff0000) == TOUCH_CURSOR) {
				cursor_ = value;
			} else {
				base.SetTouchValue(type, value);
			}
		}
	}
}
