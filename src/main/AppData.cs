/*
 * Declares one part of the partial AppData class: a long run of int constants that give names to
 * form, resource, sprite, sound, save-slot, event, chip and motion numbers and to bit flags,
 * followed by public instance and static fields for the forms, resource managers, world-map
 * tables, save properties, loaded game data and war state. No method is declared here, so every
 * field starts at its default value (null, 0 or false) until other code assigns it. Most constant
 * groups run from 0 without gaps and end with an _END entry equal to their count; others, such as
 * the CHIP_ and EVENT_ ids, are sparse. Being const, each value is compiled into every place that
 * uses it, so changing one means rebuilding that code.
 */
using System;
using kairo.unity.ui;
using kairo.unity.util;
using form;

using game;
using data;

namespace main
{
	public partial class AppData
	{
		// アプリケーションのバージョン
		public const int APPLI_VERSION = 201;
		
		// ユーザー登録する前にカウントされる時間
		public const int REGIST_WAIT = 30;
		
		// フォームID
		public const int FORMID_BOOT = 0;
		/// <summary>
		/// Form ids run from 0 (boot) to 7 with no gaps, and no count constant follows them, so a
		/// table indexed by form id needs the highest id plus one, 8 entries.
		/// </summary>
		public const int FORMID_TITLE = 1;
		public const int FORMID_GAME = 2;
		public const int FORMID_ACTION = 3;
		public const int FORMID_RANK = 4;
		public const int FORMID_SUB = 5;
		public const int FORMID_DEBUG = 6;
		public const int FORMID_PRINT = 7;
		
		// リソースID
		public const int RES_XLS = 0;
		/// <summary>
		/// Resource ids 0 to 18 have no gaps and RES_END (19) is their count, usable as an array
		/// length or exclusive loop bound; a new resource takes 19 and RES_END moves to 20.
		/// </summary>
		public const int RES_COM = 1;
		public const int RES_TITLE = 2;
		public const int RES_EVENT = 3;
		public const int RES_SOUND = 4;
		public const int RES_RESIDENT = 5;
		public const int RES_GAME = 6;
		public const int RES_SEASON_CHIP = 7;
		public const int RES_CHIP = 8;
		public const int RES_MAP = 9;
		public const int RES_HEAD = 10;
		public const int RES_BODY = 11;
		public const int RES_BATTLE = 12;
		public const int RES_GADGET = 13;
		public const int RES_EQUIP_ACTION = 14;
		public const int RES_EQUIP_NORMAL = 15;
		public const int RES_STGOBJ = 16;
		public const int RES_WORLD = 17;
		public const int RES_FLAG = 18;
		public const int RES_END = 19;
		
		// シーケンスID
		public const int RS_SYSTEM = 0;
		public const int RS_RESOURCE = 1;
		
		// RS_SYSTEMシーケンス
		public const int RSSYS_SYSSAVE = 0;
		/// <summary>
		/// Steps of the system sequence, 0 to 4: the system save, then two manual and two auto
		/// slots. The same slots appear again in the SYSSAVEI_ and SYSSAVES_ groups under other
		/// numbers, for example SAVE1 is 1 here but SYSSAVEI_SAVE1_DATE is 6, so one numbering
		/// cannot be used to index the other.
		/// </summary>
		public const int RSSYS_SAVE1 = 1;
		public const int RSSYS_SAVE2 = 2;
		public const int RSSYS_AUTO1 = 3;
		public const int RSSYS_AUTO2 = 4;
	
		// RS_RESOURCEシーケンス
		public const int RSRES_XLS = 0;
		/// <summary>
		/// Resource-sequence steps name the same resources as RES_, but in another order: RES_GAME
		/// is 6 and RES_SEASON_CHIP is 7, while here SEASON_CHIP is 6 and GAME is 10. The two
		/// numberings agree only for 0 to 5 and 11 to 18, so a value between 6 and 10 needs a
		/// lookup to convert. There is no RSRES_END; the last step is 18.
		/// </summary>
		public const int RSRES_COM = 1;
		public const int RSRES_TITLE = 2;
		public const int RSRES_EVENT = 3;
		public const int RSRES_SOUND = 4;
		public const int RSRES_RESIDENT = 5;
		public const int RSRES_SEASON_CHIP = 6;
		public const int RSRES_CHIP = 7;
		public const int RSRES_MAP = 8;
		public const int RSRES_HEAD = 9;
		public const int RSRES_GAME = 10;
		public const int RSRES_BODY = 11;
		public const int RSRES_BATTLE = 12;
		public const int RSRES_GADGET = 13;
		public const int RSRES_EQUIP_ACTION = 14;
		public const int RSRES_EQUIP_NORMAL = 15;
		public const int RSRES_STGOBJ = 16;
		public const int RSRES_WORLD = 17;
		public const int RSRES_FLAG = 18;
		
		// resCom
		// SEB
		public const int RESCOM_SEB_ABILITY_GUAGE = 0;
		/// <summary>
		/// Sprite indices in the common resource run from 0 to 78 with no gaps and no count
		/// constant. The digit in a NUM name does not follow the index: NUM9 is 40 and NUM11 is 41,
		/// while NUM14 is 62, NUM10 is 65 and NUM16 is 68, so an index cannot be worked out from
		/// the digit.
		/// </summary>
		public const int RESCOM_SEB_BARW = 1;
		public const int RESCOM_SEB_BEST = 2;
		public const int RESCOM_SEB_BUILD_UI = 3;
		public const int RESCOM_SEB_CURSOR = 4;
		public const int RESCOM_SEB_DORON = 5;
		public const int RESCOM_SEB_DORON2 = 6;
		public const int RESCOM_SEB_FIELD_BG = 7;
		public const int RESCOM_SEB_FIELD_ICON = 8;
		public const int RESCOM_SEB_FINGER_D = 9;
		public const int RESCOM_SEB_FINGER_L = 10;
		public const int RESCOM_SEB_FINGER_R = 11;
		public const int RESCOM_SEB_FOCUS = 12;
		public const int RESCOM_SEB_FUKIDASHI_BASE = 13;
		public const int RESCOM_SEB_FUKIDASHI = 14;
		public const int RESCOM_SEB_FUKITAIL = 15;
		public const int RESCOM_SEB_FULL = 16;
		public const int RESCOM_SEB_GET = 17;
		public const int RESCOM_SEB_GRADE = 18;
		public const int RESCOM_SEB_HP_MP = 19;
		public const int RESCOM_SEB_ICON = 20;
		public const int RESCOM_SEB_JOIN = 21;
		public const int RESCOM_SEB_KAMON = 22;
		public const int RESCOM_SEB_LEVEL = 23;
		public const int RESCOM_SEB_LEVELUP = 24;
		public const int RESCOM_SEB_MAX = 25;
		public const int RESCOM_SEB_MENU = 26;
		public const int RESCOM_SEB_MINI_ARW = 27;
		public const int RESCOM_SEB_NEW = 28;
		public const int RESCOM_SEB_NEWS = 29;
		public const int RESCOM_SEB_NOTICE = 30;
		public const int RESCOM_SEB_NUM1 = 31;
		public const int RESCOM_SEB_NUM2 = 32;
		public const int RESCOM_SEB_NUM3 = 33;
		public const int RESCOM_SEB_NUM4 = 34;
		public const int RESCOM_SEB_NUM5 = 35;
		public const int RESCOM_SEB_NUM5_OPT = 36;
		public const int RESCOM_SEB_NUM6 = 37;
		public const int RESCOM_SEB_NUM7 = 38;
		public const int RESCOM_SEB_NUM8 = 39;
		public const int RESCOM_SEB_NUM9 = 40;
		public const int RESCOM_SEB_NUM11 = 41;
		public const int RESCOM_SEB_NUM12 = 42;
		public const int RESCOM_SEB_NUM13 = 43;
		public const int RESCOM_SEB_NUM15 = 44;
		public const int RESCOM_SEB_NUM19 = 45;
		public const int RESCOM_SEB_NUM20 = 46;
		public const int RESCOM_SEB_NUM22 = 47;
		public const int RESCOM_SEB_PUSH = 48;
		public const int RESCOM_SEB_RANKING_GAUGE = 49;
		public const int RESCOM_SEB_RANK_ARW = 50;
		public const int RESCOM_SEB_SCROLL_ARROW = 51;
		public const int RESCOM_SEB_SCROLL_UI = 52;
		public const int RESCOM_SEB_SIDE_FUKIDASHI = 53;
		public const int RESCOM_SEB_SOLDIER_BAR = 54;
		public const int RESCOM_SEB_STAR = 55;
		public const int RESCOM_SEB_SURPRISE = 56;
		public const int RESCOM_SEB_TITLEBAR = 57;
		public const int RESCOM_SEB_UP_DOWN = 58;
		public const int RESCOM_SEB_WNDCORNER = 59;
		public const int RESCOM_SEB_SMOKE = 60;
		public const int RESCOM_SEB_LIFE_GAUGE = 61;
		public const int RESCOM_SEB_NUM14 = 62;
		public const int RESCOM_SEB_WATCH = 63;
		public const int RESCOM_SEB_WOODBAR = 64;
		public const int RESCOM_SEB_NUM10 = 65;
		public const int RESCOM_SEB_EXP_GAUGE = 66;
		public const int RESCOM_SEB_NEXT = 67;
		public const int RESCOM_SEB_NUM16 = 68;
		public const int RESCOM_SEB_FIREWORKS = 69;
		public const int RESCOM_SEB_POINT = 70;
		public const int RESCOM_SEB_ICON_EMPTY = 71;
		public const int RESCOM_SEB_NUM23 = 72;
		public const int RESCOM_SEB_NUM24 = 73;
		public const int RESCOM_SEB_NUM25 = 74;
		public const int RESCOM_SEB_NUM26 = 75;
		public const int RESCOM_SEB_TECHNOLOGY_EMPTY = 76;
		public const int RESCOM_SEB_NUM5_MONEY = 77;
		public const int RESCOM_SEB_SAVELOAD = 78;
		
		// カーソル
		public const int CURSOR_NORMAL = 0;
		/// <summary>
		/// CURSOR_NORMAL is 0, the default of an int, so an unset cursor field reads as the normal
		/// cursor.
		/// </summary>
		public const int CURSOR_NO = 1;
		
		// アイコン
		public const int ICON_BUILD = 0;
		/// <summary>
		/// Icon ids 0 to 6 have no gaps, but ICON_MONEY is 300, far outside that run, so a
		/// seven-entry table indexed by icon id cannot hold it.
		/// </summary>
		public const int ICON_INFO = 1;
		public const int ICON_STAFF = 2;
		public const int ICON_LAB = 3;
		public const int ICON_SHOP = 4;
		public const int ICON_SYSTEM = 5;
		public const int ICON_GENERAL = 6;
		public const int ICON_MONEY = 300;
		
		// resTitle
		// SEB
		public const int RESTITLE_SEB_MENU = 0;
		public const int RESTITLE_SEB_LOGO = 1;
		
		// resBody
		public const int RESBODY_HEAD = 0;
		/// <summary>
		/// Body sprite indices run from 0 to 51 with no gaps. RESBODY_HEAD is 0, the default of an
		/// int.
		/// </summary>
		public const int RESBODY_BUSTUP = 1;
		public const int RESBODY_BUSTUP2 = 2;
		/// <summary>
		/// The four-direction groups (walk 3 to 6, stand 7 to 10, carry 13 to 16, furoshiki walk 17
		/// to 20) each list up, right, down, left in that order, so direction d from 0 to 3 is the
		/// group's _U entry plus d; for example RESBODY_STAND_U + 2 = 9 = RESBODY_STAND_D.
		/// </summary>
		public const int RESBODY_WALK_U = 3;
		public const int RESBODY_WALK_R = 4;
		public const int RESBODY_WALK_D = 5;
		public const int RESBODY_WALK_L = 6;
		public const int RESBODY_STAND_U = 7;
		public const int RESBODY_STAND_R = 8;
		public const int RESBODY_STAND_D = 9;
		public const int RESBODY_STAND_L = 10;
		public const int RESBODY_FARM1 = 11;
		public const int RESBODY_FARM2 = 12;
		public const int RESBODY_CARRY_U = 13;
		public const int RESBODY_CARRY_R = 14;
		public const int RESBODY_CARRY_D = 15;
		public const int RESBODY_CARRY_L = 16;
		public const int RESBODY_FUROSHIKI_WALK_U = 17;
		public const int RESBODY_FUROSHIKI_WALK_R = 18;
		public const int RESBODY_FUROSHIKI_WALK_D = 19;
		public const int RESBODY_FUROSHIKI_WALK_L = 20;
		public const int RESBODY_LOGGING = 21;
		/// <summary>
		/// From here each battle sprite comes as a right/left pair with right first, so the left
		/// entry is the right one plus 1; for example B_SWORD_R is 26 and B_SWORD_L is 27. Hand,
		/// sword, spear, bow and gun each add a second EFF pair straight after; the animal, dog,
		/// frog, horse and bird sets have one pair each.
		/// </summary>
		public const int RESBODY_B_HAND_R = 22;
		public const int RESBODY_B_HAND_L = 23;
		public const int RESBODY_B_HAND_EFF_R = 24;
		public const int RESBODY_B_HAND_EFF_L = 25;
		public const int RESBODY_B_SWORD_R = 26;
		public const int RESBODY_B_SWORD_L = 27;
		public const int RESBODY_B_SWORD_EFF_R = 28;
		public const int RESBODY_B_SWORD_EFF_L = 29;
		public const int RESBODY_B_SPEAR_R = 30;
		public const int RESBODY_B_SPEAR_L = 31;
		public const int RESBODY_B_SPEAR_EFF_R = 32;
		public const int RESBODY_B_SPEAR_EFF_L = 33;
		public const int RESBODY_B_BOW_R = 34;
		public const int RESBODY_B_BOW_L = 35;
		public const int RESBODY_B_BOW_EFF_R = 36;
		public const int RESBODY_B_BOW_EFF_L = 37;
		public const int RESBODY_B_GUN_R = 38;
		public const int RESBODY_B_GUN_L = 39;
		public const int RESBODY_B_GUN_EFF_R = 40;
		public const int RESBODY_B_GUN_EFF_L = 41;
		public const int RESBODY_B_ANIMAL_R = 42;
		public const int RESBODY_B_ANIMAL_L = 43;
		public const int RESBODY_B_DOG_R = 44;
		public const int RESBODY_B_DOG_L = 45;
		public const int RESBODY_B_FROG_R = 46;
		public const int RESBODY_B_FROG_L = 47;
		public const int RESBODY_B_HORSE_R = 48;
		public const int RESBODY_B_HORSE_L = 49;
		public const int RESBODY_B_BIRD_R = 50;
		public const int RESBODY_B_BIRD_L = 51;
		
		/// <summary>
		/// Body sets 0 to 18, one per RESBODY group, in the same order as those groups; there is no
		/// count constant. No fixed offset maps a set to its first sprite: BODYSET_WALK 0 starts at
		/// RESBODY_WALK_U 3, and BODYSET_B_HAND 4 starts at RESBODY_B_HAND_R 22.
		/// </summary>
		public const int BODYSET_WALK = 0;
		public const int BODYSET_STAND = 1;
		public const int BODYSET_CARRY = 2;
		public const int BODYSET_FUROSHIKI_WALK = 3;
		public const int BODYSET_B_HAND = 4;
		public const int BODYSET_B_HAND_EFF = 5;
		public const int BODYSET_B_SWORD = 6;
		public const int BODYSET_B_SWORD_EFF = 7;
		public const int BODYSET_B_SPEAR = 8;
		public const int BODYSET_B_SPEAR_EFF = 9;
		public const int BODYSET_B_BOW = 10;
		public const int BODYSET_B_BOW_EFF = 11;
		public const int BODYSET_B_GUN = 12;
		public const int BODYSET_B_GUN_EFF = 13;
		public const int BODYSET_B_ANIMAL = 14;
		public const int BODYSET_B_DOG = 15;
		public const int BODYSET_B_FROG = 16;
		public const int BODYSET_B_HORSE = 17;
		public const int BODYSET_B_BIRD = 18;
	
		/// <summary>
		/// Six parameter indices from 0 to 5 with no count constant, so any row indexed by them
		/// must hold at least six entries.
		/// </summary>
		public const int BODYPARAM_FIX = 0;
		public const int BODYPARAM_SPEED = 1;
		public const int BODYPARAM_SET = 2;
		public const int BODYPARAM_HEIGHT = 3;
		public const int BODYPARAM_LOOP = 4;
		public const int BODYPARAM_ACTION = 5;
	
		// 表情
		public const int FACE_NORMAL = 0;
		/// <summary>
		/// FACE_NORMAL is 0, so an unset expression field reads as normal.
		/// </summary>
		public const int FACE_SURPRISE = 1;
		
		// resResident
		// SEB
		public const int RESRESIDENT_SEB_TALK = 0;
		/// <summary>
		/// Three sprite indices for the resident resource, 0 to 2.
		/// </summary>
		public const int RESRESIDENT_SEB_BUSTUP = 1;
		public const int RESRESIDENT_SEB_TALK_R = 2;
		
		// resGame
		// SEB
		public const int RESGAME_SEB_BTMBAR = 0;
		/// <summary>
		/// Game-resource sprite indices run from 0 to 55 with no gaps, 56 entries, and no count
		/// constant; a new sprite takes 56.
		/// </summary>
		public const int RESGAME_SEB_CALENDER = 1;
		public const int RESGAME_SEB_CHANGE = 2;
		public const int RESGAME_SEB_CLIFF = 3;
		public const int RESGAME_SEB_CLOUD = 4;
		public const int RESGAME_SEB_COLLECT_HATCHET = 5;
		public const int RESGAME_SEB_COLLECT_PICKAXE = 6;
		public const int RESGAME_SEB_DESTRUCT_RUN = 7;
		public const int RESGAME_SEB_EXP = 8;
		public const int RESGAME_SEB_FOREIGN = 9;
		public const int RESGAME_SEB_FRM_BUILD = 10;
		public const int RESGAME_SEB_FRM_DESTRUCT = 11;
		public const int RESGAME_SEB_FRM_RANGE = 12;
		public const int RESGAME_SEB_FRM_SELECT = 13;
		public const int RESGAME_SEB_GROUND = 14;
		public const int RESGAME_SEB_MATERIAL_FOOD = 15;
		public const int RESGAME_SEB_MATERIAL_GOLD = 16;
		public const int RESGAME_SEB_MATERIAL_LOG = 17;
		public const int RESGAME_SEB_MATERIAL_ORE = 18;
		public const int RESGAME_SEB_MENUPRGBAR = 19;
		public const int RESGAME_SEB_MINE_EFFECT = 20;
		public const int RESGAME_SEB_MINE_EFFECT_R = 21;
		public const int RESGAME_SEB_NULL_CHIP = 22;
		public const int RESGAME_SEB_RIVER_SURFACE = 23;
		public const int RESGAME_SEB_ROOM = 24;
		public const int RESGAME_SEB_SEASON = 25;
		public const int RESGAME_SEB_SEA_CHIP = 26;
		public const int RESGAME_SEB_SELECT = 27;
		public const int RESGAME_SEB_SHADOW = 28;
		public const int RESGAME_SEB_STEAM = 29;
		public const int RESGAME_SEB_TOP_BAR = 30;
		public const int RESGAME_SEB_WAVE = 31;
		public const int RESGAME_SEB_DEVELOP_GAUGE = 32;
		public const int RESGAME_SEB_WATERFALL = 33;
		public const int RESGAME_SEB_WARTIME_BAR = 34;
		public const int RESGAME_SEB_CAPTURE_FLAG = 35;
		public const int RESGAME_SEB_KIRAKIRA = 36;
		public const int RESGAME_SEB_DIVE = 37;
		public const int RESGAME_SEB_TAIKOMAN = 38;
		public const int RESGAME_SEB_QUESTION = 39;
		public const int RESGAME_SEB_FIREWORKS_SMOKE = 40;
		public const int RESGAME_SEB_FIREWORKS_BALL = 41;
		public const int RESGAME_SEB_FIREWOKS_MAN = 42;
		public const int RESGAME_SEB_FIREWORKS = 43;
		public const int RESGAME_SEB_FIREWORKS_RISING = 44;
		public const int RESGAME_SEB_FIELD_BLACK = 45;
		public const int RESGAME_SEB_FIELD_MESH = 46;
		public const int RESGAME_SEB_WATCH = 47;
		public const int RESGAME_SEB_RANGE = 48;
		public const int RESGAME_SEB_MOVERANGE = 49;
		public const int RESGAME_SEB_PRIEST = 50;
		public const int RESGAME_SEB_HOUSESMOKE = 51;
		public const int RESGAME_SEB_TOUCH_SCR_BAR = 52;
		public const int RESGAME_SEB_TOUCH_SCR_ARW = 53;
		public const int RESGAME_SEB_TOUCH_ARROW = 54;
		public const int RESGAME_SEB_BUILD_ROAD = 55;
		
		// resBattle
		// SEB
		public const int RESBATTLE_SEB_INFO = 0;
		/// <summary>
		/// Battle-resource sprite indices run from 0 to 34 with no gaps. TORCH and FIRE are
		/// right/left pairs with right first, 6/7 and 8/9, so left is right plus 1, as in the body
		/// sprites.
		/// </summary>
		public const int RESBATTLE_SEB_MARK = 1;
		public const int RESBATTLE_SEB_EFF_DAMAGE = 2;
		public const int RESBATTLE_SEB_MOON = 3;
		public const int RESBATTLE_SEB_EXPLOSION = 4;
		public const int RESBATTLE_SEB_DUST = 5;
		public const int RESBATTLE_SEB_TORCH_R = 6;
		public const int RESBATTLE_SEB_TORCH_L = 7;
		public const int RESBATTLE_SEB_FIRE_R = 8;
		public const int RESBATTLE_SEB_FIRE_L = 9;
		public const int RESBATTLE_SEB_WAR_RESULT = 10;
		public const int RESBATTLE_SEB_FORMATION = 11;
		public const int RESBATTLE_SEB_ICON = 12;
		public const int RESBATTLE_SEB_FORMATION_SELECT = 13;
		public const int RESBATTLE_SEB_WAR_CHARA_LOSE = 14;
		public const int RESBATTLE_SEB_WAR_CHARA = 15;
		public const int RESBATTLE_SEB_VS = 16;
		public const int RESBATTLE_SEB_WAR_WINDOW = 17;
		public const int RESBATTLE_SEB_VS_GAUGE = 18;
		public const int RESBATTLE_SEB_ROPE = 19;
		public const int RESBATTLE_SEB_BACK = 20;
		public const int RESBATTLE_SEB_BACK2 = 21;
		public const int RESBATTLE_SEB_CARGO = 22;
		public const int RESBATTLE_SEB_SWEAT = 23;
		public const int RESBATTLE_SEB_HEAL = 24;
		public const int RESBATTLE_SEB_TIME = 25;
		public const int RESBATTLE_SEB_AURA = 26;
		public const int RESBATTLE_SEB_BATSU = 27;
		public const int RESBATTLE_SEB_HONME = 28;
		public const int RESBATTLE_SEB_DAMAGEBALLOON = 29;
		public const int RESBATTLE_SEB_GUARD_EFFECT00 = 30;
		public const int RESBATTLE_SEB_SKILL_EFFECT00 = 31;
		public const int RESBATTLE_SEB_SKILL_NAME = 32;
		public const int RESBATTLE_SEB_SKILL_EFFECT01 = 33;
		public const int RESBATTLE_SEB_WAR_LIFEGAUGE = 34;
		
		// resStgObj
		// SEB
		public const int RESSTGOBJ_SEB_IMG = 0;
		
		// resGadget
		// SEB
		public const int RESGADGET_SEB_GADGET = 0;
		
		// resWorld
		// SEB
		public const int RESWORLD_SEB_BATTLE_ICON = 0;
		/// <summary>
		/// World-resource sprite indices 0 to 10 with no gaps.
		/// </summary>
		public const int RESWORLD_SEB_MINISOLDIER = 1;
		public const int RESWORLD_SEB_STR_KOUSENCHU = 2;
		public const int RESWORLD_SEB_WORLDMAP_CLOUD = 3;
		public const int RESWORLD_SEB_WORLDMAP_CURSOR = 4;
		public const int RESWORLD_SEB_WORLDMAP_ICON = 5;
		public const int RESWORLD_SEB_WORLDMAP_WINDOW = 6;
		public const int RESWORLD_SEB_WORLDMAP_CHIP = 7;
		public const int RESWORLD_SEB_CASKET = 8;
		public const int RESWORLD_SEB_MSGBOX = 9;
		public const int RESWORLD_SEB_MINIFIGHTER = 10;
		
		/// <summary>
		/// World-map chip kinds run from 0 to 29 with no gaps, 30 kinds. The sea and road variants
		/// are consecutive, so variant n is the first one plus n - 1; for example ROAD5 = ROAD1 + 4
		/// = 16 and SEA3 = SEA1 + 2 = 10.
		/// </summary>
		public const int WORLDCHIP_CASTLE = 0;
		public const int WORLDCHIP_TAMPLE = 1;
		public const int WORLDCHIP_KAIRO = 2;
		public const int WORLDCHIP_FRIEND = 3;
		public const int WORLDCHIP_ENEMY = 4;
		public const int WORLDCHIP_GRASS = 5;
		public const int WORLDCHIP_MOUNT = 6;
		public const int WORLDCHIP_FUJI = 7;
		public const int WORLDCHIP_SEA1 = 8;
		public const int WORLDCHIP_SEA2 = 9;
		public const int WORLDCHIP_SEA3 = 10;
		public const int WORLDCHIP_SEA4 = 11;
		public const int WORLDCHIP_ROAD1 = 12;
		public const int WORLDCHIP_ROAD2 = 13;
		public const int WORLDCHIP_ROAD3 = 14;
		public const int WORLDCHIP_ROAD4 = 15;
		public const int WORLDCHIP_ROAD5 = 16;
		public const int WORLDCHIP_ROAD6 = 17;
		public const int WORLDCHIP_ROAD7 = 18;
		public const int WORLDCHIP_ROAD8 = 19;
		public const int WORLDCHIP_ROAD9 = 20;
		public const int WORLDCHIP_ROAD10 = 21;
		public const int WORLDCHIP_ROAD11 = 22;
		public const int WORLDCHIP_BASE = 23;
		public const int WORLDCHIP_TOWN = 24;
		public const int WORLDCHIP_FOREST = 25;
		public const int WORLDCHIP_IMPERIAL1 = 26;
		public const int WORLDCHIP_IMPERIAL2 = 27;
		public const int WORLDCHIP_CASTLE2 = 28;
		public const int WORLDCHIP_AZITO = 29;
		
		/// <summary>
		/// Three distinct single bits that can be combined with | and tested with &amp;; for
		/// example BASE | ROAD is 0x05, and 0x05 &amp; WORLDCHIPFLAG_SEA is 0, so that combination
		/// has no sea bit.
		/// </summary>
		public const int WORLDCHIPFLAG_BASE = 0x01;
		public const int WORLDCHIPFLAG_SEA = 0x02;
		public const int WORLDCHIPFLAG_ROAD = 0x04;
		
		public const int WORLDMAP_STEP_X = 10;
		public const int WORLDMAP_STEP_Y = 5;
		
		public const int WORLDVIEW_INFO = 94;
		
		// resFlag
		// SEB
		public const int RESFLAG_SEB_FLAG = 0;
		public const int RESFLAG_SEB_FLAG2 = 1;
	
		// Equip
		public const int RESEQUIP_ARMS = 0;
		/// <summary>
		/// Four equipment slots from 0 to 3; RESEQUIP_END (4) is their count and the exclusive
		/// bound for a loop over them.
		/// </summary>
		public const int RESEQUIP_HELM = 1;
		public const int RESEQUIP_ARMOR = 2;
		public const int RESEQUIP_LEG = 3;
		public const int RESEQUIP_END = 4;
	
		// RESSOUND_xxx
		public const int RESSOUND_SND_TITLE = 0;
		/// <summary>
		/// Sound ids run from 0 to 18 with no gaps; RESSOUND_SND_END (19) is their count, so a new
		/// sound takes 19 and the end moves to 20.
		/// </summary>
		public const int RESSOUND_SND_MAIN1 = 1;
		public const int RESSOUND_SND_MAIN2 = 2;
		public const int RESSOUND_SND_HAPPY = 3;
		public const int RESSOUND_SND_SAD = 4;
		public const int RESSOUND_SND_SETUP = 5;
		public const int RESSOUND_SND_DESTRUCT = 6;
		public const int RESSOUND_SND_SE01 = 7;
		public const int RESSOUND_SND_BATTLE2 = 8;
		public const int RESSOUND_SND_BATTLE3 = 9;
		public const int RESSOUND_SND_DAMAGE = 10;
		public const int RESSOUND_SND_DEATH = 11;
		public const int RESSOUND_SND_HORAGAI = 12;
		public const int RESSOUND_SND_ARROW = 13;
		public const int RESSOUND_SND_HINAWA = 14;
		public const int RESSOUND_SND_WIN = 15;
		public const int RESSOUND_SND_LOSE = 16;
		public const int RESSOUND_SND_SMOKE = 17;
		public const int RESSOUND_SND_KIN = 18;
		public const int RESSOUND_SND_END = 19;
		
		// ソフトキー
		public const int SOFT_NONE = 0;
		/// <summary>
		/// Soft-key ids run from 0 to 18. SOFT_NONE is 0, the default of an int, so a key field
		/// that was never set reads as no key.
		/// </summary>
		public const int SOFT_SYURYOU = 1;
		public const int SOFT_MODORU = 2;
		public const int SOFT_SAVE = 3;
		public const int SOFT_MENU = 4;
		public const int SOFT_SITE = 5;
		public const int SOFT_HOSOKU = 6;
		public const int SOFT_SYOUSAI = 7;
		public const int SOFT_HAZUSU = 8;
		public const int SOFT_KAIMEI = 9;
		public const int SOFT_ROTATE = 10;
		public const int SOFT_KIRIKAE = 11;
		public const int SOFT_SKIP = 12;
		public const int SOFT_MAP = 13;
		public const int SOFT_STATUS = 14;
		public const int SOFT_HELP = 15;
		public const int SOFT_SORT = 16;
		public const int SOFT_FORCE = 17;
		public const int SOFT_CANCEL = 18;
		
		// データ保存・読み込み
		// sysSave_
		public const int SYSSAVEP_END = 0;
		
		public const int SYSSAVEI_VER = 0;
		public const int SYSSAVEI_FLAG = 1;
		public const int SYSSAVEI_DLCNT = 2;
		public const int SYSSAVEI_BGM_LEVEL = 3;
		public const int SYSSAVEI_SE_LEVEL = 4;
		public const int SYSSAVEI_REGIST_WAIT = 5;
		/// <summary>
		/// The four date slots follow the slot order SAVE1, SAVE2, AUTO1, AUTO2 at 6 to 9, so slot
		/// k from 0 to 3 is SYSSAVEI_SAVE1_DATE + k.
		/// </summary>
		public const int SYSSAVEI_SAVE1_DATE = 6;
		public const int SYSSAVEI_SAVE2_DATE = 7;
		public const int SYSSAVEI_AUTO1_DATE = 8;
		public const int SYSSAVEI_AUTO2_DATE = 9;
		public const int SYSSAVEI_CURRENT_SAVE = 10;
		public const int SYSSAVEI_OPEN_HIGHSPEED = 11;
		public const int SYSSAVEI_SCREEN_ORIENTATION = 12;
		public const int SYSSAVEI_CURRENCY = 13;
		public const int SYSSAVEI_PADMODE = 14;
		public const int SYSSAVEI_END = 15;
		
		/// <summary>
		/// Three pairs of score slots, 0 to 5 with SYSSAVEL_END (6) as the count; each pair puts
		/// the plain score at an even index and its NET counterpart at that index plus 1.
		/// </summary>
		public const int SYSSAVEL_HIGHSCORE = 0;
		public const int SYSSAVEL_NET_HIGHSCORE = 1;
		public const int SYSSAVEL_MONEY_HIGHSCORE = 2;
		public const int SYSSAVEL_MONEY_NET_HIGHSCORE = 3;
		public const int SYSSAVEL_IMPERIAL_HIGHSCORE = 4;
		public const int SYSSAVEL_IMPERIAL_NET_HIGHSCORE = 5;
		public const int SYSSAVEL_END = 6;
		
		/// <summary>
		/// A single bit, 0x1: set it with |=, test it with &amp;, and pick further bits as 0x2, 0x4
		/// and so on so they do not overlap it.
		/// </summary>
		public const int SYSSAVE_FLAG_RES_DOWNLOADED = 0x1;
	
		/// <summary>
		/// String slots 0 to 11 with SYSSAVES_END (12) as the count. Names and money values are not
		/// interleaved per slot: SAVE1_NAME is 3 and SAVE1_MONEY is 5, while the auto slots use 7
		/// to 10.
		/// </summary>
		public const int SYSSAVES_HIGHSCORE_NAME = 0;
		public const int SYSSAVES_MONEY_HIGHSCORE_NAME = 1;
		public const int SYSSAVES_IMPERIAL_HIGHSCORE_NAME = 2;
		public const int SYSSAVES_SAVE1_NAME = 3;
		public const int SYSSAVES_SAVE2_NAME = 4;
		public const int SYSSAVES_SAVE1_MONEY = 5;
		public const int SYSSAVES_SAVE2_MONEY = 6;
		public const int SYSSAVES_AUTO1_NAME = 7;
		public const int SYSSAVES_AUTO2_NAME = 8;
		public const int SYSSAVES_AUTO1_MONEY = 9;
		public const int SYSSAVES_AUTO2_MONEY = 10;
		public const int SYSSAVES_ERROR = 11;
		public const int SYSSAVES_END = 12;
		
		/// <summary>
		/// Two B-group slots, with SYSSAVEB_END (2) as the count.
		/// </summary>
		public const int SYSSAVEB_CHARAS = 0;
		public const int SYSSAVEB_TAKE = 1;
		public const int SYSSAVEB_END = 2;
	
		// save_
		public const int DATA_CHIP = 0;
		public const int DATA_EVENT = 1;
		public const int DATA_TERRITORY = 2;
		public const int DATA_MOTIONSET = 3;
		public const int DATA_STGOBJ = 4;
		
		/// <summary>
		/// One P-group slot; SAVEP_END (1) is the count.
		/// </summary>
		public const int SAVEP_EVENT_NUM = 0;
		public const int SAVEP_END = 1;
		
		/// <summary>
		/// Int slots of the game save run from 0 to 57 and SAVEI_END (58) is their count. To add a
		/// slot, give it 58 and raise SAVEI_END to 59; renumbering an existing slot changes which
		/// entry it reads and writes.
		/// </summary>
		public const int SAVEI_INIT = 0;
		public const int SAVEI_SAVEDATA_VERSION = 1;
		public const int SAVEI_QUALITY = 2;
		public const int SAVEI_GAME_SPEED = 3;
		public const int SAVEI_FRAME_SKIP = 4;
		public const int SAVEI_YEAR = 5;
		public const int SAVEI_MONTH = 6;
		public const int SAVEI_WEEK = 7;
		public const int SAVEI_TIME = 8;
		public const int SAVEI_CURSOR_X = 9;
		public const int SAVEI_CURSOR_Y = 10;
		public const int SAVEI_FLAG = 11;
		public const int SAVEI_UPDATEITEM_WAIT = 12;
		public const int SAVEI_TALK_CHARA = 13;
		public const int SAVEI_ENDING = 14;
		public const int SAVEI_HUMAN_COUNT = 15;
		public const int SAVEI_PROGRESS_MONTH = 16;
		public const int SAVEI_TIMEZONE_EFFECT = 17;
		public const int SAVEI_SCRIPT_DAY_WAIT = 18;
		public const int SAVEI_SCRIPT_WEEK_WAIT = 19;
		public const int SAVEI_SCRIPT_MONTH_WAIT = 20;
		public const int SAVEI_SCRIPT_3MONTH_WAIT = 21;
		public const int SAVEI_BUILD_HINT = 22;
		public const int SAVEI_WAVE = 23;
		public const int SAVEI_TORCH_FIRE_FRAME = 24;
		public const int SAVEI_RESEARCH_ITEM = 25;
		public const int SAVEI_RESEARCH_TIME = 26;
		public const int SAVEI_TIMECOUNT = 27;
		public const int SAVEI_CORPS_SWORD = 28;
		public const int SAVEI_CORPS_BOW = 29;
		public const int SAVEI_CORPS_GUN = 30;
		public const int SAVEI_CORPS_CAVALRY = 31;
		public const int SAVEI_LEAD_EMPLOY_COUNT = 32;
		public const int SAVEI_TERRITORY_TICKET = 33;
		public const int SAVEI_WARENTRANT_ADD = 34;
		public const int SAVEI_POLICY_FOODS = 35;
		public const int SAVEI_POLICY_WOODS = 36;
		public const int SAVEI_POLICY_ORE = 37;
		public const int SAVEI_POLICY_GOLD = 38;
		public const int SAVEI_EMPLOY_COUNT = 39;
		public const int SAVEI_IMPERIAL_LEVEL = 40;
		public const int SAVEI_TAKE_CHARA = 41;
		public const int SAVEI_CORPS_SWORD_NEW = 42;
		public const int SAVEI_CORPS_BOW_NEW = 43;
		public const int SAVEI_CORPS_GUN_NEW = 44;
		public const int SAVEI_CORPS_CAVALRY_NEW = 45;
		public const int SAVEI_SINAGIRE_COUNT = 46;
		public const int SAVEI_LAST_BATTLELOSE_DATE = 47;
		public const int SAVEI_BOW_TARGET = 48;
		public const int SAVEI_FINDED_CASKET_COUNT = 49;
		public const int SAVEI_FINDED_CASKET_FUKIDASHI = 50;
		public const int SAVEI_ALONE_IMPERIAL = 51;
		public const int SAVEI_ALONE_INDEPENDENT = 52;
		public const int SAVEI_IMPERIAL_CLOSE = 53;
		public const int SAVEI_SOLDIER_LOSE_UP = 54;
		public const int SAVEI_VISITOR = 55;
		public const int SAVEI_COUNTRY_UNION = 56;
		public const int SAVEI_QUALITY2 = 57;
		public const int SAVEI_END = 58;
		
		/// <summary>
		/// Twelve distinct single bits, 0x1 through 0x800 (bits 0 to 11), so any mix of them fits
		/// in an int; for example FLAG_SHOP | FLAG_MAP is 0x11, which is 17. The next free bit is
		/// 0x1000.
		/// </summary>
		public const int FLAG_SHOP = 0x1;
		public const int FLAG_NEWS = 0x2;
		public const int FLAG_GENERAL = 0x4;
		public const int FLAG_TRAVELLER = 0x8;
		public const int FLAG_MAP = 0x10;
		public const int FLAG_BANISH_GENERAL = 0x20;
		public const int FLAG_LAB = 0x40;
		public const int FLAG_TERRITORY_TICKET = 0x80;
		public const int FLAG_REPLACE = 0x100;
		public const int FLAG_EXPL_BUILD = 0x200;
		public const int FLAG_EXPL_BUILD_ROAD = 0x400;
		public const int FLAG_EXPL_CUSTOMER_FOLLOW = 0x800;
		
		/// <summary>
		/// Long slots 0 and 1, with SAVEL_END (2) as the count.
		/// </summary>
		public const int SAVEL_MONEY = 0;
		public const int SAVEL_SEED = 1;
		public const int SAVEL_END = 2;
		
		/// <summary>
		/// String slots 0 to 5, with SAVES_END (6) as the count.
		/// </summary>
		public const int SAVES_NAME = 0;
		public const int SAVES_FAMILY_NAME = 1;
		public const int SAVES_CHARA_NAME = 2;
		public const int SAVES_DISPATCH = 3;
		public const int SAVES_BATTLEFORCE = 4;
		public const int SAVES_SPECIALFORCE = 5;
		public const int SAVES_END = 6;
	
		/// <summary>
		/// B-group slots of the game save run from 0 to 18 with SAVEB_END (19) as the count; a new
		/// slot takes 19 and the end moves to 20.
		/// </summary>
		public const int SAVEB_DELAY_EVENTS = 0;
		public const int SAVEB_HUMANS = 1;
		public const int SAVEB_CHARAS = 2;
		public const int SAVEB_WAITING = 3;
		public const int SAVEB_CHIP_MODELS = 4;
		public const int SAVEB_POPUP_BUFFER = 5;
		public const int SAVEB_ITEMS = 6;
		public const int SAVEB_TERRITORIES = 7;
		public const int SAVEB_SKILLS = 8;
		public const int SAVEB_MAP = 9;
		public const int SAVEB_RECORD = 10;
		public const int SAVEB_LORD = 11;
		public const int SAVEB_WAR = 12;
		public const int SAVEB_WORLD = 13;
		public const int SAVEB_STRTBLE = 14;
		public const int SAVEB_CHECKSCRIPT = 15;
		public const int SAVEB_FIREWORKS = 16;
		public const int SAVEB_TECHNOLOGY = 17;
		public const int SAVEB_LORD_EVENTS = 18;
		public const int SAVEB_END = 19;
		
		public const int ONE_DAY_WEEK = 4;
		
		public const int DAY_SECOND = 72;
		
		public const int FRAME_TIME = 240; // 0.1[frame]
		
		/// <summary>
		/// Expressed in the TIME_ units below, fifteen years is 15 × 4,147,200 = 62,208,000, well
		/// within the int range.
		/// </summary>
		public const int ENDING_YEAR = 15;
		
		/// <summary>
		/// Each time unit is built from the one before it: minute 60, hour 60 × 60 = 3,600, week 24
		/// × 3,600 = 86,400, month 4 × 86,400 = 345,600, year 12 × 345,600 = 4,147,200.
		/// int.MaxValue (2,147,483,647) divided by 4,147,200 is about 517, so an int counter in
		/// these units can hold roughly 517 years before it overflows.
		/// </summary>
		public const int TIME_MINUTE = 60;
		public const int TIME_HOUR = 60 * TIME_MINUTE;
		public const int TIME_WEEK = 24 * TIME_HOUR;
		public const int TIME_MONTH = 4 * TIME_WEEK;
		public const int TIME_YEAR = 12 * TIME_MONTH;
		
		/// <summary>
		/// Three time-of-day zones, 0 to 2, with no count constant.
		/// </summary>
		public const int TIMEZONE_MORNING = 0;
		public const int TIMEZONE_EVENING = 1;
		public const int TIMEZONE_NIGHT = 2;
		
		/// <summary>
		/// The popup kinds are 0 and 2; no popup constant takes the value 1 here.
		/// </summary>
		public const int POPUP_ASSIST = 0;
		public const int POPUP_SHOP = 2;
		public const int POPSPEED = 8;
		public const int POPLENGTH = 44;
		/// <summary>
		/// Field indices of a popup message, 0 to 2; PMSG_END (3) is the number of fields.
		/// </summary>
		public const int PMSG_LAYOUT = 0;
		public const int PMSG_INTARY = 1;
		public const int PMSG_ARG = 2;
		public const int PMSG_END = 3;
		/// <summary>
		/// Int-field indices 0 to 6. PMSGINT_END (7) is their count, so a new field registered
		/// below takes 7 and the end moves to 8.
		/// </summary>
		public const int PMSGINT_START = 0;
		public const int PMSGINT_ID = 1;
		public const int PMSGINT_LENGTH = 2;
		public const int PMSGINT_KEY = 3;
		public const int PMSGINT_WAIT = 4;
		public const int PMSGINT_IS_ANIMATION = 5;
		public const int PMSGINT_CHARACTER = 6;
		// ここでオリジナルのものを登録
		public const int PMSGINT_END = 7;
		
		// 建築物
		public const int BUILDCHANGE_COST = 20;
		/// <summary>
		/// Chip ids are sparse and all distinct. Values between them, such as 3, 106, 107 and 114,
		/// are not taken, so chip ids cannot index a dense array without sizing it to the largest
		/// id, 150. CHIP_EMPTY is 0, the default of an int, so a newly allocated int[] chip grid
		/// reads as empty everywhere.
		/// </summary>
		public const int CHIP_EMPTY    = 0;
		public const int CHIP_KOUZI    = 1;
		public const int CHIP_GROUND   = 2;
		public const int CHIP_WOOD     = 4;
		public const int CHIP_MINE00    = 10;
		public const int CHIP_MINE01    = 11;
		public const int CHIP_FENCE    = 51;
		public const int CHIP_HOUSE1   = 100;
		public const int CHIP_HOUSE2   = 101;
		public const int CHIP_HOUSE3   = 102;
		public const int CHIP_FARM00   = 103;
		public const int CHIP_FARM01   = 104;
		public const int CHIP_FIRE     = 105;
		public const int CHIP_LOGGING  = 111;
		public const int CHIP_MINING   = 112;
		/// <summary>
		/// Declaration order does not follow value order: TEA_HOUSE 108 and BREWERY 109 come after
		/// MINING 112, ADORNMENT 120 after BLACKSMITH 121, and BRIDGE 31 after TRANSPORT 113, so
		/// find a free id by value, not by position in the list.
		/// </summary>
		public const int CHIP_TEA_HOUSE = 108;
		public const int CHIP_BREWERY = 109;
		public const int CHIP_CHOPHOUSE = 116;
		public const int CHIP_SOUVENIR = 117;
		public const int CHIP_ANTIQUITY = 118;
		public const int CHIP_DRAPER = 119;
		public const int CHIP_BLACKSMITH = 121;
		public const int CHIP_ADORNMENT = 120;
		public const int CHIP_BOOKS = 122;
		public const int CHIP_IN00 = 115;
		public const int CHIP_FACTORY = 110;
		public const int CHIP_TRANSPORT = 113;
		public const int CHIP_BRIDGE = 31;
		public const int CHIP_TAIKO = 127;
		public const int CHIP_FIREWORKS = 128;
		public const int CHIP_GATE = 150;
	
		// 建築物 Type
		public const int CHIPTYPE_CHIP = 0;
		/// <summary>
		/// CHIPTYPE_CHIP is 0, so an unset type field reads as a plain chip.
		/// </summary>
		public const int CHIPTYPE_SEASON = 1;
		
		// エフェクト
		public const int EFF_SURPLUS = 0;
		/// <summary>
		/// Parameter indices of a 2D effect entry, 0 to 6, with no count constant, so each entry
		/// needs at least seven slots.
		/// </summary>
		public const int EFFP_TYPE = 0;
		public const int EFFP_MC_X = 1;
		public const int EFFP_MC_Y = 2;
		public const int EFFP_X = 3;
		public const int EFFP_Y = 4;
		public const int EFFP_FRAME = 5;
		public const int EFFP_ARG = 6;
		/// <summary>
		/// 3D effect ids 0 to 7, with no count constant.
		/// </summary>
		public const int EFF3D_STEAM = 0;
		public const int EFF3D_DESTRUCT_RUN = 1;
		public const int EFF3D_GOODS = 2;
		public const int EFF3D_MINE = 3;
		public const int EFF3D_WORLD_SMOKE = 4;
		public const int EFF3D_WORLD_EXPLOSION = 5;
		public const int EFF3D_TERRITORY = 6;
		public const int EFF3D_CONSTRUCT_SMOKE = 7;
		/// <summary>
		/// Parameter indices of a 3D effect entry, 0 to 5: six slots, one fewer than the 2D layout
		/// above.
		/// </summary>
		public const int EFF3DP_ID = 0;
		public const int EFF3DP_X = 1;
		public const int EFF3DP_Y = 2;
		public const int EFF3DP_H = 3;
		public const int EFF3DP_FRAME = 4;
		public const int EFF3DP_ARG = 5;
		
		// イベント種類
		public const int EVENT_NEWGAME = 100;
		/// <summary>
		/// Event ids are sparse and all distinct, from 100 up to 193 and then 300 and 320; values
		/// such as 106 to 108 and 111 to 113 have no constant, so these ids cannot index a dense
		/// array that starts at 0 or 100 without gaps.
		/// </summary>
		public const int EVENT_ED_START = 101;
		public const int EVENT_ED_HIGHSCORE = 102;
		public const int EVENT_ED_LOWSCORE = 103;
		public const int EVENT_ED_FIN = 104;
		public const int EVENT_SECRET_MONEY1 = 105;
		public const int EVENT_EXPL_BUILD = 109;
		public const int EVENT_GET_TERRITORY = 110;
		public const int EVENT_SHOP_IN = 114;
		public const int EVENT_SHOP_OUT = 115;
		public const int EVENT_SHOP_BUY = 116;
		public const int EVENT_WAR_START = 119;
		public const int EVENT_BATTLEFORCE_DEPARTURE = 122;
		public const int EVENT_BATTLEFORCE_EMPTY = 123;
		public const int EVENT_WARRESULT_WIN = 126;
		public const int EVENT_WARRESULT_LOSE = 127;
		public const int EVENT_PURCHASE_HAWKER = 130;
		public const int EVENT_FIRST_HOUSE = 131;
		public const int EVENT_SPYING = 132;
		public const int EVENT_CAPTURE = 133;
		public const int EVENT_VILLAGE_BATTLE = 134;
		public const int EVENT_LEAD_TRAINING = 135;
		public const int EVENT_EXPL_TEAHOUSE = 136;
		public const int EVENT_EXPL_FACTORY = 137;
		public const int EVENT_COME_GENERAL = 139;
		public const int EVENT_EXPL_MAP = 140;
		public const int EVENT_EXPL_CORPS_SWORD = 141;
		public const int EVENT_EXPL_CORPS_BOW = 142;
		public const int EVENT_EXPL_CORPS_GUN = 143;
		public const int EVENT_EXPL_CORPS_CAVALRY = 144;
		public const int EVENT_LEAD_EMPLOY = 145;
		public const int EVENT_WARENTRANT_UP = 147;
		public const int EVENT_FIND_WOODS_PRODUCT = 148;
		public const int EVENT_FIND_ORE_PRODUCT = 149;
		public const int EVENT_SOLDOUT = 150;
		public const int EVENT_NEW_HOUSE = 151;
		public const int EVENT_LEAD_CASKET = 152;
		public const int EVENT_DAIMYO_BONUS = 153;
		public const int EVENT_RESEARCH_NOW = 154;
		public const int EVENT_EXTERMINATION_START = 155;
		public const int EVENT_SHAMBATTLE_START = 156;
		public const int EVENT_IMPERIAL_APPEAR = 157;
		public const int EVENT_IMPERIAL_WIN = 158;
		public const int EVENT_IMPERIAL_LOSE = 159;
		public const int EVENT_IMPERIAL_WIN_SPECIAL = 160;
		public const int EVENT_GET_SPECIAL_EQUIP = 161;
		public const int EVENT_EXPL_SOLDIERUP = 162;
		public const int EVENT_SINAGIRE = 163;
		public const int EVENT_NEWGOODS = 164;
		public const int EVENT_IMPERIAL_FIN = 165;
		public const int EVENT_SOLDIERUP = 166;
		public const int EVENT_FIRST_TERRTORY_TICKET1 = 167;
		public const int EVENT_FIRST_TERRTORY_TICKET2 = 168;
		public const int EVENT_ARRIVE_AND_GIFT = 169;
		public const int EVENT_FIRST_NEW_CORPS = 170;
		public const int EVENT_LOSE_SOLDIERUP = 171;
		public const int EVENT_LOSE_LEVELUP = 172;
		public const int EVENT_EXPLAIN_ATTACK_SKILL = 173;
		public const int EVENT_COUNTRY_UNION = 176;
		public const int EVENT_DEFEAT_TOKUGAWA = 177;
		public const int EVENT_DEFEAT_TOKUGAWA2 = 178;
		public const int EVENT_IMPERIAL_RE = 179;
		public const int EVENT_INDEPENDENT_RE = 180;
		public const int EVENT_FIRST_RESEARCH_FORCE = 182;
		public const int EVENT_FIRST_TECHNOLOGY = 183;
		public const int EVENT_EXPLAIN_DAMAGE = 184;
		public const int EVENT_READY_IMPERIAL = 185;
		public const int EVENT_FIRST_ANIMAL = 186;
		public const int EVENT_EXPLAIN_FORMATION = 187;
		public const int EVENT_GET_RIDE = 188;
		public const int EVENT_LONGER_EMPTY_GOODS = 189;
		public const int EVENT_SKILL_SELECT = 190;
		public const int EVENT_IMPERIAL_WIN_SPECIAL_MONEY = 191;
		public const int EVENT_DEPATURE_FINAL = 192;
		public const int EVENT_KAIRO_NINJA = 193;
		public const int EVENT_EMPLOY_TALK1 = 300;
		public const int EVENT_LAYOFF_TALK1 = 320;
		
		// キャラ
		public const int CHARA_MINAKO = 0;
		/// <summary>
		/// Character ids 0, 3, 4 and 5; no constant here takes 1 or 2.
		/// </summary>
		public const int CHARA_GENERAL = 3;
		public const int CHARA_SHOP = 4;
		public const int CHARA_TOKUGAWA = 5;
		
		/// <summary>
		/// Motion ids run from 0 to 37 with no gaps, 38 motions, and no count constant.
		/// </summary>
		public const int MOTION_IDLE = 0;
		public const int MOTION_WALK = 1;
		public const int MOTION_RUN = 2;
		public const int MOTION_READY = 3;
		public const int MOTION_PINCH = 4;
		public const int MOTION_JUMP_UP = 5;
		public const int MOTION_JUMP_DOWN = 6;
		public const int MOTION_DAMAGE = 7;
		public const int MOTION_DEATH = 8;
		public const int MOTION_PULL_SIDE = 9;
		public const int MOTION_PULL_BACK = 10;
		public const int MOTION_PUT_SIDE = 11;
		public const int MOTION_PUT_BACK = 12;
		public const int MOTION_THROW_SIDE = 13;
		public const int MOTION_THROW_OVER = 14;
		public const int MOTION_USE = 15;
		public const int MOTION_ORDER = 16;
		public const int MOTION_CHANT = 17;
		public const int MOTION_BUSTUP = 18;
		public const int MOTION_OFFENSE_READY = 19;
		public const int MOTION_DEFENSE_READY = 20;
		public const int MOTION_SLASH_HEAD = 21;
		public const int MOTION_SLASH_SIDE = 22;
		public const int MOTION_SLASH_STAB = 23;
		public const int MOTION_SHOT = 24;
		public const int MOTION_RELOAD = 25;
		public const int MOTION_SWORD_SKILL5 = 26;
		public const int MOTION_SPEAR_SKILL1 = 27;
		public const int MOTION_BOW_SKILL1 = 28;
		public const int MOTION_GUN_SKILL1 = 29;
		public const int MOTION_WAR_SHOT = 30;
		public const int MOTION_CHRGE = 31;
		public const int MOTION_TORCH_IDLE = 32;
		public const int MOTION_TORCH_WALK = 33;
		public const int MOTION_WAR_PLUNGING_SHOT = 34;
		public const int MOTION_SPEAR_SKILL2 = 35;
		public const int MOTION_SWORD_SKILL1 = 36;
		public const int MOTION_CHANT_EXEC = 37;
		
		// ウィンドウのサイズ
		public const int WINDOW1_WIDTH = 194;
		/// <summary>
		/// Each height is written as two addends whose sum is the height, so WINDOW1 is 194 by 164
		/// and WINDOW2 is 228 by 170. Different splits can reach the same size: WINDOW11 (149 +
		/// 37), WINDOW17 (142 + 44) and WINDOW24 (97 + 89) all come to 218 by 186, as do WINDOW10,
		/// 13, 18, 19, 20, 22, 30, 31 and 32.
		/// </summary>
		public const int WINDOW1_HEIGHT = (149 + 15);
		public const int WINDOW2_WIDTH = 228;
		public const int WINDOW2_HEIGHT = (157 + 13);
		public const int WINDOW3_WIDTH = 218;
		/// <summary>
		/// WINDOW3, WINDOW12 and WINDOW15 all come to 218 by 202.
		/// </summary>
		public const int WINDOW3_HEIGHT = (151 + 51);
		public const int WINDOW8_WIDTH = 222;
		public const int WINDOW8_HEIGHT = (149 + 37);
		public const int WINDOW9_WIDTH = 218;
		public const int WINDOW9_HEIGHT = (153 + 13);
		public const int WINDOW10_WIDTH = 218;
		public const int WINDOW10_HEIGHT = (156 + 30);
		public const int WINDOW11_WIDTH = 218;
		public const int WINDOW11_HEIGHT = (149 + 37);
		public const int WINDOW12_WIDTH = 218;
		public const int WINDOW12_HEIGHT = (151 + 51);
		public const int WINDOW13_WIDTH = 218;
		public const int WINDOW13_HEIGHT = (149 + 37);
		public const int WINDOW14_WIDTH = 218;
		public const int WINDOW14_HEIGHT = (153 + 3);
		public const int WINDOW15_WIDTH = 218;
		public const int WINDOW15_HEIGHT = (151 + 51);
		public const int WINDOW16_WIDTH = 222;
		public const int WINDOW16_HEIGHT = (149 + 37);
		public const int WINDOW17_WIDTH = 218;
		public const int WINDOW17_HEIGHT = (142 + 44);
		public const int WINDOW18_WIDTH = 218;
		public const int WINDOW18_HEIGHT = (142 + 44);
		public const int WINDOW19_WIDTH = 218;
		public const int WINDOW19_HEIGHT = (149 + 37);
		public const int WINDOW20_WIDTH = 218;
		public const int WINDOW20_HEIGHT = (142 + 44);
		public const int WINDOW21_WIDTH = 234;
		public const int WINDOW21_HEIGHT = (160 + 39);
		public const int WINDOW22_WIDTH = 218;
		public const int WINDOW22_HEIGHT = (149 + 37);
		public const int WINDOW23_WIDTH = 218;
		public const int WINDOW23_HEIGHT = (99 + 32);
		public const int WINDOW24_WIDTH = 218;
		public const int WINDOW24_HEIGHT = (97 + 89);
		public const int WINDOW25_WIDTH = 218;
		public const int WINDOW25_HEIGHT = (149 + 1);
		public const int WINDOW26_WIDTH = 198;
		public const int WINDOW26_HEIGHT = (97 + 19);
		public const int WINDOW27_WIDTH = 208;
		public const int WINDOW27_HEIGHT = (89 + 58);
		public const int WINDOW28_WIDTH = 218;
		public const int WINDOW28_HEIGHT = (149 + 61);
		public const int WINDOW29_WIDTH = 218;
		public const int WINDOW29_HEIGHT = (142 + 48);
		public const int WINDOW30_WIDTH = 218;
		public const int WINDOW30_HEIGHT = (149 + 37);
		public const int WINDOW31_WIDTH = 218;
		public const int WINDOW31_HEIGHT = (149 + 37);
		public const int WINDOW32_WIDTH = 218;
		public const int WINDOW32_HEIGHT = (149 + 37);
		public const int WINDOW33_WIDTH = 218;
		public const int WINDOW33_HEIGHT = (150 + 4);
		public const int WINDOW34_WIDTH = 208;
		/// <summary>
		/// WINDOW34 comes to 208 by 122, and WINDOW27 above to 208 by 147.
		/// </summary>
		public const int WINDOW34_HEIGHT = (89 + 33);
		
		public const int QUEUE_DISTANCE = 2;
		
		// 資産の下限
		public const int MONEY_MINIMUM_FIG = 1;
		
		// 新規の表示
		public const int ERASE_NEW_WAIT = 40;
		
		// レポート
		public const int REPORTTERM_MONTH = 0;
		/// <summary>
		/// Report dimensions: two terms (0 and 1, REPORTTERM_END 2), two directions (REPORTTYPE_END
		/// 2) and eight categories (0 to 7, REPORT_END 8).
		/// </summary>
		public const int REPORTTERM_YEAR = 1;
		public const int REPORTTERM_END = 2;
		public const int REPORTTYPE_IN = 0;
		public const int REPORTTYPE_OUT = 1;
		public const int REPORTTYPE_END = 2;
		public const int REPORT_GOODS = 0;
		public const int REPORT_BATTLE = 1;
		public const int REPORT_BUILD = 2;
		public const int REPORT_SHOP = 3;
		public const int REPORT_MAINTENANCE = 4;
		public const int REPORT_STAFF = 5;
		public const int REPORT_DEVELOP = 6;
		public const int REPORT_ETC = 7;
		public const int REPORT_END = 8;
		/// <summary>
		/// Each direction flag equals 1 shifted left by the matching REPORTTYPE value: 1 &lt;&lt;
		/// REPORTTYPE_IN = 0x1 and 1 &lt;&lt; REPORTTYPE_OUT = 0x2, so the two can be combined as
		/// 0x3.
		/// </summary>
		public const int REPORTFLAG_IN = 0x1;
		public const int REPORTFLAG_OUT = 0x2;
		
		// GObjType
		public const int GOBJTYPE_FUKIDASHI = 0;
		/// <summary>
		/// Object types run from 0 to 25 with no gaps. All are below 32, so each fits one bit of an
		/// int mask as 1 &lt;&lt; type; for example the HUMAN bit is 1 &lt;&lt; 1 = 2.
		/// </summary>
		public const int GOBJTYPE_HUMAN = 1;
		public const int GOBJTYPE_MAPCHIP = 2;
		public const int GOBJTYPE_GAME = 3;
		public const int GOBJTYPE_COM = 4;
		public const int GOBJTYPE_RESCHIP = 5;
		public const int GOBJTYPE_PRODUCT_BAR = 6;
		public const int GOBJTYPE_WAVE = 7;
		public const int GOBJTYPE_GADGET = 8;
		public const int GOBJTYPE_WIREFRAME = 9;
		public const int GOBJTYPE_WEAPON = 10;
		public const int GOBJTYPE_FIGHTER = 11;
		public const int GOBJTYPE_FIGHTER_EFF = 12;
		public const int GOBJTYPE_BATTLE = 13;
		public const int GOBJTYPE_DAMAGE = 14;
		public const int GOBJTYPE_FLIGHT = 15;
		public const int GOBJTYPE_SYMBOL = 16;
		public const int GOBJTYPE_STGOBJ = 17;
		public const int GOBJTYPE_SHAPE = 18;
		public const int GOBJTYPE_LIGHT = 19;
		public const int GOBJTYPE_WORLDMAP = 20;
		public const int GOBJTYPE_RESIDENT = 21;
		public const int GOBJTYPE_CHARACTER = 22;
		public const int GOBJTYPE_HEAL = 23;
		public const int GOBJTYPE_HOME_BAR = 24;
		public const int GOBJTYPE_WORDMARK = 25;
	
		/// <summary>
		/// GOBJTYPEBITS_ALL is -1, which sets all 32 bits, so it contains the bit of every type
		/// above. GOBJTYPEBITS_2D is 1 &lt;&lt; 0 = 1, the FUKIDASHI bit alone; adding HUMAN as
		/// well would give 1 | 2 = 3.
		/// </summary>
		public const int GOBJTYPEBITS_ALL = (-1);
		public const int GOBJTYPEBITS_2D = (1 << GOBJTYPE_FUKIDASHI);
		
		// GObj
		public const int GOBJP_TYPE = 0;
		/// <summary>
		/// Object parameter indices run from 0 to 9, and GOBJP_END (10) is the number of slots per
		/// object.
		/// </summary>
		public const int GOBJP_ID = 1;
		public const int GOBJP_DEPTH = 2;
		public const int GOBJP_SEB = 3;
		public const int GOBJP_FRAME = 4;
		public const int GOBJP_X = 5;
		public const int GOBJP_Y = 6;
		public const int GOBJP_FLAG = 7;
		public const int GOBJP_LAYER = 8;
		public const int GOBJP_ALPHA = 9;
		public const int GOBJP_END = 10;
		// z座標
		public const int ZSCALE = 100;
		/// <summary>
		/// Z-list indices 0 to 3, with ZLIST_END (4) as the count.
		/// </summary>
		public const int ZLIST_NORMAL = 0;
		public const int ZLIST_OFFSCREEN1 = 1;
		public const int ZLIST_OFFSCREEN2 = 2;
		public const int ZLIST_TMP = 3;
		public const int ZLIST_END = 4;
		// 矩形
		public const int RECT_LEFT = 0;
		/// <summary>
		/// Rectangle slots in the order left, top, right, bottom, 0 to 3, with RECT_END (4) as the
		/// array length.
		/// </summary>
		public const int RECT_TOP = 1;
		public const int RECT_RIGHT = 2;
		public const int RECT_BOTTOM = 3;
		public const int RECT_END = 4;
		
		// いろは日報
		public const string NEWS_NAME = "いろは日報";
		
		// 季節
		public const int SEASON_SPRING = 0;
		/// <summary>
		/// Four seasons, 0 to 3; SEASON_END (4) is the count, so season + 1 wraps to spring by
		/// taking it modulo 4.
		/// </summary>
		public const int SEASON_SUMMER = 1;
		public const int SEASON_AUTUMN = 2;
		public const int SEASON_WINTER = 3;
		public const int SEASON_END = 4;
		
		// スクリプトの実行タイミング
		public const int TIMING_NONE = 0;
		/// <summary>
		/// Script timings 0 to 5 with TIMING_END (6) as the count. TIMING_NONE is 0, the default of
		/// an int.
		/// </summary>
		public const int TIMING_FRAME = 1;
		public const int TIMING_DAY = 2;
		public const int TIMING_WEEK = 3;
		public const int TIMING_MONTH = 4;
		public const int TIMING_3MONTH = 5;
		public const int TIMING_END = 6;
		
		// 吹き出し
		public const int FUKIDASHI_KANRYOU = 0;
		/// <summary>
		/// Speech-bubble kinds run from 0 to 14 with FUKIDASHI_END (15) as the count.
		/// </summary>
		public const int FUKIDASHI_KANSEI = 1;
		public const int FUKIDASHI_FOO = 2;
		public const int FUKIDASHI_IEGANAI = 3;
		public const int FUKIDASHI_MICHIGANAI = 4;
		public const int FUKIDASHI_SINAGIRE = 5;
		public const int FUKIDASHI_YOROSIKU = 6;
		public const int FUKIDASHI_TOU = 7;
		public const int FUKIDASHI_HAKKEN = 8;
		/// <summary>
		/// The effect bubbles come in UP/DOWN pairs (9/10, 11/12, 13/14), so a DOWN kind is its UP
		/// kind plus 1.
		/// </summary>
		public const int FUKIDASHI_EFFHEAL_UP = 9;
		public const int FUKIDASHI_EFFHEAL_DOWN = 10;
		public const int FUKIDASHI_EFFMAKE_UP = 11;
		public const int FUKIDASHI_EFFMAKE_DOWN = 12;
		public const int FUKIDASHI_EFFSALE_UP = 13;
		public const int FUKIDASHI_EFFSALE_DOWN = 14;
		public const int FUKIDASHI_END = 15;
		/// <summary>
		/// Two parameter slots per bubble, with FUKIDASHIPARAM_END (2) as the count.
		/// </summary>
		public const int FUKIDASHIPARAM_TYPE = 0;
		public const int FUKIDASHIPARAM_WARN = 1;
		public const int FUKIDASHIPARAM_END = 2;
		
		// 資源
		public const int ITEM_FOOD = 0;
		public const int ITEM_WOOD = 1;
		public const int ITEM_IRON = 2;
		public const int ITEM_GOLD = 3;
		/// <summary>
		/// ITEM_MATERIAL_END is 3, the same value as ITEM_GOLD, so an exclusive bound at it covers
		/// food, wood and iron (0 to 2) but not gold.
		/// </summary>
		public const int ITEM_MATERIAL_END = 3;
		
		// 花火
		public const int FIREWORKS_TYPE = 0;
		/// <summary>
		/// Firework parameter slots run from 0 to 9, with FIREWORKS_END (10) as the slots per
		/// firework.
		/// </summary>
		public const int FIREWORKS_FRAME = 1;
		public const int FIREWORKS_LENGTH = 2;
		public const int FIREWORKS_TARGET = 3;
		public const int FIREWORKS_SX = 4;
		/// <summary>
		/// The start coordinates SX, SY, SH (4 to 6) and the goal coordinates GX, GY, GH (7 to 9)
		/// are laid out in the same order, so each goal index is its start index plus 3.
		/// </summary>
		public const int FIREWORKS_SY = 5;
		public const int FIREWORKS_SH = 6;
		public const int FIREWORKS_GX = 7;
		public const int FIREWORKS_GY = 8;
		public const int FIREWORKS_GH = 9;
		public const int FIREWORKS_END = 10;
		
		// 技術種類
		public const int TECK_SWORD = 0;
		/// <summary>
		/// Technology kinds 0 to 5, with TECK_END (6) as the count.
		/// </summary>
		public const int TECK_SPEAR = 1;
		public const int TECK_BOW = 2;
		public const int TECK_GUN = 3;
		public const int TECK_NINGU = 4;
		public const int TECK_ARMOR = 5;
		public const int TECK_END = 6;
		
		// 評価点業績
		public const int COUNTRY_UNION_BONUS = 50000;
		/// <summary>
		/// All three bonuses are ints; together they come to 50,000 + 50,000 + 100,000 = 200,000.
		/// </summary>
		public const int TOKUGAWA_BONUS = 50000;
		public const int IMPERIAL_BONUS = 100000;
		
		/// <summary>
		/// Width sums: 16 × 5 + 4 = 84 for the area and family names, and 14 × 5 + 2 = 72 for the
		/// character name.
		/// </summary>
		public const int AREA_NAME_WIDTH = (16 * 5) + 4;
		public const int FAMILY_NAME_WIDTH = (16 * 5) + 4;
		public const int CHARA_NAME_WIDTH = (14 * 5) + 2;
		
		// HumanFlag
		public const int HUMANFLAG_OUTLINE = 0x1;
		/// <summary>
		/// Three distinct human flag bits, 0x1, 0x2 and 0x4, which can be combined with |; 0x8 is
		/// the next free bit.
		/// </summary>
		public const int HUMANFLAG_LOGGING = 0x2;
		public const int HUMANFLAG_MINING = 0x4;
		
		/// <summary>
		/// QUALITY_LOW is 0, so an unset quality value reads as low.
		/// </summary>
		public const int QUALITY_LOW = 0;
		public const int QUALITY_HIGH = 1;
		
		// Fill
		public const int FILL_MARGIN_W = 4;
		/// <summary>
		/// Two fill margins, 4 wide and 1 high.
		/// </summary>
		public const int FILL_MARGIN_H = 1;
		
		// フォーム
		public form.BootForm frmBoot_;
		/// <summary>
		/// Form references default to null, so each one has to be assigned before anything uses it.
		/// </summary>
		public form.TitleForm frmTitle_;
		public form.GameForm frmGame_;
		public form.ActionForm frmAction_;
		
		/// <summary>
		/// Static, so every AppData instance shares this one array, and it stays null until it is
		/// set.
		/// </summary>
		public static string[] talks_;
		
		// リソース
		public kairo.unity.ui.ResourceManager resCom_;
		/// <summary>
		/// ResourceManager references, each null until loaded and assigned.
		/// </summary>
		public kairo.unity.ui.ResourceManager resTitle_;
		public kairo.unity.ui.ResourceManager resBody_;
		/// <summary>
		/// A plain int[]; it stays null until allocated, and then every entry starts at 0.
		/// </summary>
		public int[] bodyHeadHeight_;
		public kairo.unity.ui.ResourceManager resHead_;
		public kairo.unity.ui.ResourceManager resResident_;
		public kairo.unity.ui.ResourceManager resGame_;
		public kairo.unity.ui.ResourceManager resBattle_;
		public kairo.unity.ui.ResourceManager resStgObj_;
		public kairo.unity.ui.ResourceManager resGadget_;
		public kairo.unity.ui.ResourceManager resWorld_;
		// マップ
		public int[][] worldMapSource_;
		// マップ
		public int[][][] worldMap_;
		/// <summary>
		/// These map tables are jagged arrays: each row is allocated on its own, so rows may differ
		/// in length or stay null while the outer array exists.
		/// </summary>
		public int[][] worldMapLord_;
		// マップ
		public bool[][] worldMapMove_;
		// マップ
		public int[] worldMapView_;
		// マップ
		public int[][] worldMapRoad_;
		/// <summary>
		/// Private, so only AppData's own code in its partial parts can reach it, unlike the public
		/// map fields around it.
		/// </summary>
		private int[][] worldMapRoadUpdateBegin_tmp;
		// ワールドマップの経路
		public int[][][] worldMapMarchRoute_;
		/// <summary>
		/// Internal, so any code in the same assembly can read and write it, unlike the private
		/// field above.
		/// </summary>
		internal int[][] updateWorldMarchRoute_tmp;
		
		public kairo.unity.ui.ResourceManager resFlag_;
		/// <summary>
		/// Both are ResourceManager references and stay null until assigned.
		/// </summary>
		public kairo.unity.ui.ResourceManager resFlight_;
		
		public kairo.unity.ui.ResourceManager resSound_;
		/// <summary>
		/// Starts at 0 like every int field.
		/// </summary>
		public int playSeCount_;
		/// <summary>
		/// Private, so only AppData's own code in its partial parts can reach it.
		/// </summary>
		private int[] playSeFinal_table;
		
		/// <summary>
		/// Three separate arrays; nothing declared here ties their lengths together.
		/// </summary>
		public int[] newsTypes_;
		public string[] newsTitles_;
		public string[] newsTexts_;
		
		/// <summary>
		/// The SYSSAVE constants above are grouped under a sysSave_ heading, and the DATA_ and SAVE
		/// constants under a save_ heading, pairing each group of slot indices with one of these
		/// two Property fields.
		/// </summary>
		public kairo.unity.util.Property sysSave_;
		
		/// <summary>
		/// Like sysSave_, this Property stays null until it is created and assigned.
		/// </summary>
		public kairo.unity.util.Property save_;
		public kairo.unity.util.FastVector popupScriptBuffer_;
		
		/// <summary>
		/// Null until a map is assigned.
		/// </summary>
		public game.Map map_;
		/// <summary>
		/// An array of FastVector references: allocating the array does not create the vectors, so
		/// each element stays null until it is set.
		/// </summary>
		public kairo.unity.util.FastVector[] humans_;
		public int[] salableChipModels_;
		public int loadedChipResourceSeason_;
		public string[] manualTexts_;
		
		/// <summary>
		/// Offscreen targets stay null until created.
		/// </summary>
		public kairo.unity.graphics.Offscreen offGameScreen_;
		/// <summary>
		/// 下部のステータスバーのターゲット
		/// </summary>
		public kairo.unity.graphics.Offscreen offScreenBottomBar_;
		
		/// <summary>
		/// False by default.
		/// </summary>
		public bool resetOffscreen_;
		
		/// <summary>
		/// Private drawing images and graphics, null until created; only AppData's own code can
		/// reach them.
		/// </summary>
		private kairo.unity.ui.Image imgOutline1_;
		private kairo.unity.ui.Graphics graOutline1_;
		private kairo.unity.ui.Image imgOutline2_;
		private kairo.unity.ui.Graphics graOutline2_;
		private int[][] drawChipModelCharas_;
		
		/// <summary>
		/// Event data and counts are separate arrays; every entry of eventNum_ starts at 0 once the
		/// array is allocated.
		/// </summary>
		public data.EventData[] eventData_;
		public int[] eventNum_;
		public kairo.unity.util.FastVector delayEvents_;
		/// <summary>
		/// フレームはまだ待つけど次々更新するもの
		/// </summary>
		public data.EventData[] updateEventData_;
		public string[] eventMsgs_;
	
		/// <summary>
		/// Null until the character array is loaded.
		/// </summary>
		public data.Character[] characters_;
	
		// セーブデータ
		public static int currentSaveSlot_;
		
		/// <summary>
		/// Loaded data tables, each a separate array reference that stays null until assigned.
		/// </summary>
		public string[] characterSource_;
		public data.ItemData[] itemData_;
		public data.TerritoryData[] territoryData_;
		public data.SkillData[] skillData_;
		public data.EquipImageData[] equipImageData_;
		public data.FlightData[] flightData_;
		public data.StageObjectData[] stageObjectData_;
		public data.StageData[] stageData_;
		public data.LordData[] lordData_;
		/// <summary>
		/// Four separate LordData references kept alongside the lordData_ array.
		/// </summary>
		public data.LordData lordGeneral_;
		public data.LordData lordVillage_;
		public data.LordData lordImperial_;
		public data.LordData lordTokugawa_;
		/// <summary>
		/// lordEventWait_ starts at 0 like every int field.
		/// </summary>
		public kairo.unity.util.FastVector lordEvents_;
		public int lordEventWait_;
		public data.ImperialData[] imperialData_;
		public data.MotionSetData[] motionSetData_;
		
		// 状態
		public string platform_;
		
		// スクリプト実行用
		public game.MapChip scriptArgMapChip_;
		/// <summary>
		/// Script-argument fields, starting as null and 0.
		/// </summary>
		public int scriptArgEstimation_;
		
		/// <summary>
		/// Three levels of long arrays; each long cell holds values up to about 9.2 × 10^18, far
		/// past the int limit of 2,147,483,647.
		/// </summary>
		public long[][][] recordReports_;
		public kairo.unity.util.FastVector strTable_;
		/// <summary>
		/// checkScriptData_ is a jagged array of BaseData arrays, so each row is allocated on its
		/// own.
		/// </summary>
		public int checkScriptWait_;
		public int[] checkScriptIndex_;
		public data.BaseData[][] checkScriptData_;
		
		/// <summary>
		/// Three separate bool arrays; once allocated, every entry starts as false.
		/// </summary>
		public bool[] takeChips_;
		public bool[] takeItems_;
		public bool[] takeCharas_;
		
		/// <summary>
		/// Static, so one value is shared by every AppData instance; it is false until set.
		/// </summary>
		public static bool p904_;
		
		// 戦争用
		public int warLord_;
		/// <summary>
		/// War state ints all start at 0 until assigned.
		/// </summary>
		public int warMarchTimeMax_;
		public int warMarchTime_;
		public int[] warBattleForce_;
		public int warResultLord_;
		public int warResult_;
		
		/// <summary>
		/// Two separate FastVector references, each null until created.
		/// </summary>
		public kairo.unity.util.FastVector viewFighters_;
		public kairo.unity.util.FastVector viewFighters2_;
		
		/// <summary>
		/// Null until a FastVector is assigned.
		/// </summary>
		public kairo.unity.util.FastVector fireworks_;
		
		/// <summary>
		/// Starts at 0 like every int field.
		/// </summary>
		public int saveLine_;
		
		public string scriptArgStrings_;
		/// <summary>
		/// A string field and an int array for script arguments, both null until assigned.
		/// </summary>
		public int[] scriptArgInts_;
		
		/// <summary>
		/// Private bool array, so only AppData's own code can reach it; it is null until allocated,
		/// and then every entry starts as false.
		/// </summary>
		private bool[] getAnimalList_tmp;
	}
}
