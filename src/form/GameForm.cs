/*
 * Holds the state of the village screen and the world map: the current state number, camera and
 * cursor positions, build and drag tracking, fade values and script bookkeeping. Init prepares the
 * form each time it is entered. Only on the first call does it upgrade save data, reload the
 * seasonal chip resource, create the menu and reset counters and zoom. On every call it rebuilds
 * the game offscreen, clears the cached camera values, picks the starting state, settles any
 * pending war result and sends returning soldiers back onto the map. The offscreen gets its size
 * and format from GameScreenLayout and its static layer from StaticRender, which lowers the
 * resetOffscreen_ flag that ResetOffscreen raises.
 */
using System;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.util;
using kairo.unity.m3d4.util3d;
using java.util;
using game;
using form;
using data;
using main;

namespace form {
	public partial class GameForm : MyFormBase  {

        // constructor
        public GameForm() : base(2)
        {
        }

        // state
        public int state_;
        
        /// <summary>
        /// The values run from 0 to 14 and go into state_. softLabels_ has one row per value, in
        /// the same order.
        /// </summary>
        public const int STATE_MAIN = 0;
        public const int STATE_BUILD = 1;
        public const int STATE_BUILD_ROAD = 2;
        public const int STATE_DESTRUCT = 3;
        public const int STATE_REPLACE = 4;
        public const int STATE_CATCH = 5;
        public const int STATE_TERRITORY = 6;
        public const int STATE_WORLD = 7;
        public const int STATE_WORLD_OPEN = 8;
        public const int STATE_WORLD_APPEAR = 9;
        public const int STATE_WORLD_ANIMAL = 10;
        public const int STATE_CAPTURE = 11;
        public const int STATE_JOIN = 12;
        public const int STATE_CASKET = 13;
        public const int STATE_TERRITORY_ENABLE = 14;
        
        // 主画布的ZSortZero
        public const int BOTTOM_INFO_BAR = 0;
        private const int CURSOR_HIDE_WAIT = 40;

        // 随时都可能调用的特殊脚本
        public const int SCR_EVENT = 0;
        // 暂停脚本
        public const int SCR_WAIT = 1;
        // 场景转换脚本(画面转换效果正在执行期间)
        public const int SCR_SCENE = 2;
        // 渐变脚本(画面转换效果执行完后执行)
        public const int SCR_FADE = 3;
        // 暂停脚本(状态改变，等待fade完成)
        public const int SCR_CHANGE_FORM = 4;
        // 执行固定次数后停止脚本
        public const int SCR_SPECIAL = 5;

        /// <summary>
        /// In the shown code this is the 100 percent base. scale_ and worldScale_ start at it, and
        /// GameScreenLayout multiplies and divides by it.
        /// </summary>
        private const int DLGID_TESTLIMIT = 100;

        // view port
        public static int VIEW_X = 0;
        /// <summary>
        /// VIEW_H reads VIEW_Y during static initialization, which runs in declaration order, so it
        /// gets 240 - 24 = 216.
        /// </summary>
        public static int VIEW_Y = 24;
        public static int VIEW_W = 240;
        public static int VIEW_H = 240 - VIEW_Y;

        public float cursorAccel_ = 1f;
        public int[] i4_ = new int[4];

        // script
        public int offSeason_;     // 変化前の季節
        public int offYear_;       // 変化前の年
        public int offMonth_;      // 変化前の月
        public int offWeek_;       // 変化前の週
        public long offMoney_;        // 変化前の所持金
        public FastVector script_; // 実行中のスクリプト
        public bool sceneMode_;    // シーン遷移中かどうか

        // 実行エラー内容
        private int errFunc_;
        private int errLine_;

        // menu
        public SubForm menu_;       // メニュー
        public int frame_;          // フレーム数
        public int loopCounter_;    // ループ実行回数
        public int seasonFrame_;    // 季節変化によるフレームの停止カウント

        // init
        private bool init_;
        /// <summary>
        /// -1 means no state is requested. Init uses the requested state once and then sets this
        /// back to -1.
        /// </summary>
        public int initState_ = -1;

        //村と領の交換処理に利用
        private data.TerritoryData territory_;

        //フェードに利用
        public const int FADE_NONE = -1;
        public const int FADE_IN = 0;
        public const int FADE_OUT = 1;
        private int fadeFrame_;
        public int backColor_ = Graphics.GetColorOfRGB(255, 0, 255);
        public int skyColor_ = Graphics.GetColorOfRGB(29, 48, 113);
        private int fadeType_;
        private int cursorPressCnt_;

        //世界地図画面カーソル
        public int worldCursorX_;
        public int worldCursorY_;
        //跟随的角色
        public int worldFocusId_;
        public int worldFocusFrame_;

        //世界地図
        public int worldCamX_;
        public int worldCamY_;
        public int[] worldBeginCursor_ = new int[2];
        public int[] worldEndCursor_ = new int[2];
        public int[][] worldSoldier_;
        public int[] worldUpdateSoldiers_ = new int[4];

        //国境开通画面
        public const int WORLDOPENMODE_FALL = 0;
        public const int WORLDOPENMODE_CAPTURE = 1;
        public const int WORLDOPENMODE_CASKET = 2;
        public const int WORLDOPENMODE_CASKET_GET = 3;
        public const int WORLDOPENMODE_CASKET_FIN = 4;
        public LordData openLord_;
        public int worldOpenMode_;
        public int[][] worldOpenCasket_;
        public int worldOpenCasketIndex_;

        // 領減少計算用
        private TerritoryData captureTerritory_;

        // 放置用のお宝
        private int casketMode_;
        private MapChip casket_;
        public const int PINCH_SCALE_PADDING = 40;
        public int scale_;
        public int pinchScaleValue_;
        public int worldScale_;
        public int worldPinchScaleValue_;
        public int worldFreeChara_;
        public int worldMarkLord_;
        public int worldMarkFrame_;
        public bool worldMarkLordSelect_;
        private const int BUILDINFO_OK = 0;
        private const int BUILDINFO_NG = 1;
        private const int BUILDINFO_YET = 2;
        private const int BUILDINFO_EXIST = 3;
        private const int BUILDINFO_WALL = 4;
        private const int BUILDINFO_EQUAL_PLACE = 5;
        private const int BUILDINFO_NO_ROAD = 6;
        private const int BUILDINFO_BRIDGE_NO_LAND = 7;
        private const int BUILDINFO_SLOPE = 8;
        private const int BUILDINFO_UNSLOPE = 9;

        // 施工処理系
        private int buildNo_;
        private int buildFrame_;
        private bool resetOffscreen_;
        private bool[][] buildPermissions_;
        private int[][] buildPerInfo_;
        private int constructBlinkWait_;
        private bool[][] buildAreaPermissions_;
        public int buildEffectX_;
        public int buildEffectY_;
        public int buildEffectWait_;

        // マウス追跡用
        public bool isBuildTrack_;
        public int buildDownX_;
        public int buildDownY_;
        public bool buildLock_;
        private int buildRoadStartX_;
        private int buildRoadStartY_;
        private int replaceFromX_;
        private int replaceFromY_;
        private bool buildRotate_;
        private int buildTouchFrame_;
        private int destructRoadModel_;
        private MapChip expandLotChip_;
        private int[] expandLotArea_;
        private int[] expandLotCam_;

        // focus
        private int camX_;         // カメラ視点の座標
        private int camY_;         // カメラ視点の座標
        private int qCamX_;        // カメラ視点の座標(保存値)
        private int qCamY_;        // カメラ視点の座標(保存値)
        private int cursorHideWait_;
        public Human focus_;
        public bool trackingFocus_;
        public int touchBuildDragFrame_;
        private int focusWait_;
        public Human catchHuman_;
        public MapChip catchMapChip_;
        private int catchFrame_;
        private int catchStartCursorX_;
        private int catchStartCursorY_;
        public bool touchSkip_;
        public bool touchCursorRevision_;
        public MapChip touchChip_;

        // セーブロード
        public bool autoSave_;

        /// <summary>
        /// Each two-int row matches a STATE_ constant in order, so state_ can pick the row. world
        /// is the only row whose first value is not 0.
        /// </summary>
        private static readonly int[][] softLabels_ = new int[][] { /* main */new int[]{0, 4}, /* build */ new int[]{0, 2}, /* buildRoad */ new int[]{0, 2}, 
            /* destruct */ new int[]{0, 2}, /* replace */ new int[]{0, 2}, /* catch */ new int[]{0, 0}, /* territory */ new int[]{0, 0}, /* world */ new int[]{2 , 4}, 
            /* worldOpen */ new int[]{ 0, 0}, /* worldAppear */ new int[]{0, 0}, /* worldAnimal */ new int[]{0, 0}, /* capture */ new int[]{ 0, 0}, /* join */ new int[]{ 0, 0}, 
            /* casket */ new int[] { 0, 0 }, /* territoryenable */ new int[]{0, 0} };

        /// <summary>
        /// オフスクリーン作成
        /// </summary>
        public void GameScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
        {
            // The size grows by 100/60 in integer math, and the multiplication comes first so that
            // only one truncation happens. For a game width of 240 this gives 24000 / 60 + 1 =
            // 401.
            width = view_.GetGameWidth() * DLGID_TESTLIMIT / 60 + 1;
            height = view_.GetGameHeight() * DLGID_TESTLIMIT / 60 + 1;
            format = Image.Format.ARGB4444;
            filterMode = Image.Filter.NEAREST;
            // scale_ is a percentage, so at its starting value of 100 the ratio equals the view's
            // scale ratio. With scale_ at 150 and a view ratio of 2, the ratio is 3.
            float ratio = view_.GetScaleRatio() * scale_ / 100f;
            // The ratio is truncated to int before the modulo. Only whole parts that are multiples
            // of 100 pass, and that includes 0, so any ratio below 1 passes.
            if (((((int)ratio) % DLGID_TESTLIMIT) == 0))
            {
                filterMode = Image.Filter.NEAREST;
            }
        }

        /// <summary>
        /// The _tmp and _result fields are scratch arrays created once with the form. The jagged
        /// ones get their row and column counts from the dimension list given to JTool.MakeArray.
        /// </summary>
        private int[] updateOffscreenTopBar_tmp = new int[2];

        private int[][] updateOffscreen_tmp = JTool.MakeArray<int[][]>(new int[] { 2, 4 });
        private int[][] updateOffscreen_result1 = JTool.MakeArray<int[][]>(new int[] { 1, 4 });
        private int[][] updateOffscreen_result2 = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        private int[] bg_rect = new int[4];

        /// <summary>
        /// The array has a fixed capacity of 0x400 entries, which is 1024 map chips.
        /// </summary>
        private MapChip[] drawMapChips_ = new MapChip[0x400];
        private int drawMapChipCount_;
        private int count;

        private int[] getCurCellLocation_tmp = new int[2];
        private int[] getCellLocation_tmp = new int[2];
        /// <summary>
        /// Holds three offset pairs made of 0s and 1s. Together they cover every combination except
        /// { 0, 0 }.
        /// </summary>
        private int[][] getCellLocation_CHECK = new int[][]{new int[]{0, 1}, new int[]{1, 0}, new int[]{1, 1}};

        private int[] insertStockObject_stock = new int[30];
        private int[][] appearNewVillager_tmp = JTool.MakeArray<int[][]>(new int[] { 4, 4 });
        private int[] getRotateBuildBridge_tmp0 = new int[0];
        private int[] getRotateBuildBridge_tmp1 = new int[1];
        private int[] getRotateBuildBridge_tmp2 = new int[2];

        internal int cloudX_;
        internal int cloudY_;

        private int[][] updateOffscreenWorld_tmp = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        // 世界地図カーソル座標(見かけ上の画面中央になる座標)
        public int qWorldCamX_;
        public int qWorldCamY_;

        // 世界地図カーソル座標
        public int qWorldCursorX_;
        public int qWorldCursorY_;

        public int offWorldFocusId_;

        internal Vector3D touchCameraSpeed_ = new Vector3D();
        internal Vector3D touchCameraDecimal_ = new Vector3D();
        internal FastVector touchCameraPoint_ = new FastVector();

        internal long lastKeyTime_;
        internal long diffKeyTime_;
        public int offX;
        public int offY;
        public int qGameWidth;
        internal bool touchDragCamera_;
        internal bool touchBuildDrag_;
        private int[] getScaleRange_tmp = new int[2];
        private int[] getBuildRoadLastLocation_result = new int[2];

        public override string ToString()
        {
            // Joins state_, errFunc_ and errLine_ with commas after a fixed prefix. State 7 with
            // no error recorded ends in ":7,0,0".
            return "GamemForm:" + state_ + "," + errFunc_ + "," + errLine_;
        }

        public override bool Init()
        {
            base.Init();

            kairo.unity.graphics.Offscreen.SetLowDepthScaling(10.24f);

            // 画面初期化
            if (!init_)
            {
                // バージョンアップ処理
                if (apdat_.save_.ints[0] == 1)
                {
                    // This only runs on the first Init, and only when save value ints[0] is 1.
                    // Every data list from index 1 onward is walked; index 0 is skipped. CheckTerm
                    // runs on each entry whose CheckNotFind returns true.
                    for (int i = 1; i < apdat_.checkScriptData_.Length; i++)
                    {
                        BaseData[] datas = apdat_.checkScriptData_[i];
                        foreach (BaseData data in datas)
                        {
                            if (data.CheckNotFind())
                            {
                                data.CheckTerm();
                            }
                        }
                    }
                    // Pending popups and objects are cleared. The flag is then set back to 0 so
                    // this pass does not run again for the same save.
                    apdat_.popupMessages_.RemoveAllElements();
                    apdat_.objects_.RemoveAllElements();
                    apdat_.save_.ints[0] = 0;
                }
                // 季節が変わっていた場合にオブジェのリソースを開放する
                if (apdat_.resChip_[1] != null)
                {
                    // The chip resource for the season last loaded is disposed before the slot is
                    // cleared and refilled below.
                    apdat_.resChip_[1].Dispose();
                }
                apdat_.resChip_[1] = null;

                // The season comes from save value ints[6] and becomes part of the resource file
                // name, so season 2 loads "img2.inf".
                apdat_.loadedChipResourceSeason_ = apdat_.GetSeason(apdat_.save_.ints[6]);
                apdat_.resChip_[1] = new ResourceManager("img" + apdat_.loadedChipResourceSeason_ + ".inf");
                apdat_.resChip_[1].Load(kairo.unity.io.RecordStore.ReadRecord(1, 6), 3);

                // The menu is created only if none exists, so a form that is entered again keeps
                // its menu.
                if (menu_ == null)
                {
                    menu_ = new SubForm(2, 5, 25);
                }
                // Restores the cursor from save values ints[9] and ints[10].
                SetCursor(apdat_.save_.ints[9], apdat_.save_.ints[10]);
                seasonFrame_ = int.MaxValue;
                loopCounter_ = 0;
                frame_ = 0;
                // -1 equals FADE_NONE, so no fade is active after the first Init.
                fadeType_ = -1;
                script_ = new FastVector();
                apdat_.objects_.RemoveAllElements();
                apdat_.map_.UpdateAlpha();
                // Village and world zoom both start at 100, so GameScreenLayout's ratio starts
                // equal to the view scale ratio. The pinch values both start at 120.
                scale_ = DLGID_TESTLIMIT;
                pinchScaleValue_ = 120;
                worldScale_ = DLGID_TESTLIMIT;
                worldPinchScaleValue_ = 120;
                app_.SetOrientation(apdat_.sysSave_.ints[12]);
                SetTouchValue(393216, GetTouchValue(393216, 0));
            }

            // Unlike the block above, this and everything below runs on every Init.
            ResetCursor();

            // Offscreens left over from an earlier Init are disposed before the game offscreen is
            // created again.
            if (apdat_.offGameScreen_ != null)
            {
                apdat_.offGameScreen_.Dispose();
            }
            if (apdat_.offScreenBottomBar_ != null)
            {
                apdat_.offScreenBottomBar_.Dispose();
            }

            // The new offscreen is wired to three methods. RenderGameScreen draws the frame,
            // StaticRender draws the static layer and GameScreenLayout supplies the size, format
            // and filter.
            apdat_.offGameScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(RenderGameScreen), new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GameScreenLayout), 0);

            // ResetOffscreen sets this flag again and also marks the cached camera, world cursor
            // and focus values as unknown. ResetOffscreenWorld follows it.
            resetOffscreen_ = true;
            ResetOffscreen();
            ResetOffscreenWorld();
            apdat_.PlayBgm(apdat_.GetMainBGM());
            // A requested world state is dropped unless apdat_.Check(16) passes. In that case the
            // form falls back to state 0, STATE_MAIN.
            if (initState_ != -1 && CheckWorldMode(initState_) && !apdat_.Check(16))
            {
                initState_ = -1;
            }
            if (initState_ != -1)
            {
                ChangeState(initState_);
            }
            else
            {
                ChangeState(0);
            }
            // The request is used only once, so a later Init without a new request starts in state
            // 0.
            initState_ = -1;

            // -1 means no war result is pending. Otherwise warResult_ selects the branch for the
            // lord whose index is stored here.
            if (apdat_.warResultLord_ != -1)
            {
                LordData lord = apdat_.lordData_[apdat_.warResultLord_];
                // For lords of type 0, a result of 1 runs event 0x87 the first time only, because
                // CheckAlreadyEvent guards it. A result of 0 opens the first territory whose lord_
                // equals the stored lord index.
                if (lord.type_ == 0)
                {
                    if (apdat_.warResult_ == 1)
                    {
                        if (!apdat_.CheckAlreadyEvent(0x87))
                        {
                            apdat_.ExecEvent(0x87);
                        }
                    }
                    else if (apdat_.warResult_ == 0)
                    {
                        TerritoryData territory = null;
                        for (int i = 0; i < apdat_.territoryData_.Length; i++)
                        {
                            if (apdat_.territoryData_[i].lord_ == apdat_.warResultLord_)
                            {
                                territory = apdat_.territoryData_[i];
                                break;
                            }
                        }
                        OpenTerritory(territory.id_);
                    }
                    // Both war indexes are set back to -1 so the same result is not handled again
                    // on the next Init.
                    apdat_.warResultLord_ = -1;
                    apdat_.warLord_ = -1;
                }
                else if (lord.type_ == 3)
                {
                    // For lords of type 3, a result of 0 is the branch that runs the lord's win
                    // script. Any other result only runs event 159.
                    int[][] winscript = lord.GetWinScript();
                    ImperialData imperial = apdat_.SearchImperial();
                    if (apdat_.warResult_ == 0)
                    {
                        // ダメージボーナス計算
                        int damageBonus = apdat_.GetImperialBonus();
                        apdat_.ExecEvent(0xA5);

                        // おまけアイテム
                        if (imperial != null && imperial.bonusItem_ != -1 && apdat_.itemData_[imperial.bonusItem_].Check(0x200))
                        {
                            //持っていないアイテム限定ドロップ
                            bool equiped = true;
                            // equiped stays true only when stock_ is 0 and no village character
                            // has this item in equip_[2]. In that case event 193 runs. Otherwise a
                            // fixed 100000 money reward is announced, and event 191 receives both
                            // the damage bonus and 100000.
                            ItemData item = apdat_.itemData_[imperial.bonusItem_];
                            if (item.stock_ > 0) { equiped = false; }
                            for (int cri = 0; cri < apdat_.characters_.Length; cri++)
                            {
                                if (apdat_.characters_[cri].CheckVillage() && apdat_.characters_[cri].equip_[2] == item.id_)
                                {
                                    equiped = false;
                                    break;
                                }
                            }
                            if (equiped)
                            {
                                // お宝アイテム
                                apdat_.ExecEvent(193);
                            }
                            else
                            {
                                apdat_.AddPopupMessage(0, LT("お金『<co=0,0,200><0></co>』を入手", YEN(100000)));
                                apdat_.ExecEvent(191, YEN(damageBonus) + "\t" + YEN(100000), new int[] { damageBonus, 100000 });
                            }
                        }
                        else
                        {
                            if (imperial != null && imperial.bonusItem_ != -1)
                            {
                                ItemData item = apdat_.itemData_[imperial.bonusItem_];
                                // Category 8 adds to the stock and calls Find, and category 9 runs
                                // the item's own script. Every other category adds to the stock
                                // and shows a popup, with the equip-slot name added first when the
                                // item can be equipped.
                                if (item.category_ == 8)
                                {
                                    //宝石なら召喚
                                    item.stock_ += imperial.bonusItemNum_;
                                    item.Find();
                                }
                                else if (item.category_ == 9)
                                {
                                    apdat_.ExecuteScript(item.execsScript_, true, null, null, 0);
                                }
                                else
                                {
                                    item.stock_ += imperial.bonusItemNum_;
                                    string eqs = string.Empty;
                                    if (item.CheckEquip())
                                    {
                                        eqs = Character.EQUIPNAME_LONG[item.GetEquipPosition()];
                                    }

                                    // A count of 1 uses the two-field message. A count of 3 uses
                                    // the three-field message, which also shows the number.
                                    if (imperial.bonusItemNum_ == 1)
                                    {
                                        apdat_.AddPopupMessage(0, LT("<0>『<co=0,0,200><1></co>』を入手", eqs + "\t" + item.name_));
                                    }
                                    else
                                    {
                                        apdat_.AddPopupMessage(0, LT("<0>『<co=0,0,200><1></co>を<co=0,0,200><2>個</co>』入手", eqs + "\t" + item.name_ + "\t" + imperial.bonusItemNum_));
                                    }
                                }
                            }
                            else if (imperial != null && imperial.bonusItem_ == -1)
                            {
                                apdat_.AddPopupMessage(0, LT("お金『<co=0,0,200><0></co>』を入手", YEN(imperial.bonusItemNum_)));
                            }

                            // The announcement event depends on the bonus. An item bonus gives
                            // 160, a money bonus gives 191 with both amounts, and no imperial data
                            // gives 158 with the damage bonus alone.
                            if (imperial != null && imperial.bonusItem_ != -1)
                            {
                                apdat_.ExecEvent(160, YEN(damageBonus) + "\t" + apdat_.itemData_[imperial.bonusItem_].name_, new int[] { damageBonus });
                            }
                            else if (imperial != null && imperial.bonusItem_ == -1)
                            {
                                apdat_.ExecEvent(191, YEN(damageBonus) + "\t" + YEN(imperial.bonusItemNum_), new int[] { damageBonus, imperial.bonusItemNum_ });
                            }
                            else
                            {
                                apdat_.ExecEvent(158, YEN(damageBonus), new int[] { damageBonus });
                            }
                        }

                        // The win script runs only if the lord has one. It receives the damage
                        // bonus both as text and as an int.
                        if (winscript.Length > 0)
                        {
                            apdat_.ExecuteScript(winscript, true, YEN(damageBonus), new int[] { damageBonus }, 0);
                        }
                        // save_.ints[40] counts these wins. The high score in sysSave_.lngs[4] is
                        // replaced only when it is strictly lower, so on a tie the earlier name in
                        // strs[2] stays. With a record of 5, a count rising to 6 replaces it.
                        apdat_.save_.ints[40]++;

                        // 軍団消去
                        apdat_.lordImperial_.ResetImperialCorps();

                        // 城主ハイスコア
                        if (apdat_.sysSave_.lngs[4] < apdat_.save_.ints[40])
                        {
                            apdat_.sysSave_.lngs[4] = apdat_.save_.ints[40];
                            apdat_.sysSave_.strs[2] = apdat_.save_.strs[0];
                        }
                    }
                    else
                    {
                        apdat_.ExecEvent(159);
                    }
                    apdat_.warResultLord_ = -1;
                    apdat_.warLord_ = -1;
                }
            }

            // Soldiers come back only when no war lord is pending and the force list is not empty.
            // The list is emptied afterwards so they are placed only once.
            if (apdat_.warLord_ == -1 && apdat_.warBattleForce_.Length > 0)
            {
                for (int i = 0; i < apdat_.warBattleForce_.Length; i++)
                {
                    // Each soldier appears at the center of a randomly chosen building from
                    // GetTypeMapChips(0x4). The soldier faces direction 0 if that building's row
                    // is above 0, and direction 2 if it is on row 0.
                    Character soldier = apdat_.characters_[apdat_.warBattleForce_[i]];
                    soldier.ChangeState(0x2);
                    Building[] buildings = apdat_.map_.GetTypeMapChips(0x4);
                    int index = AppData.Random(buildings.Length);
                    Building building = buildings[index];
                    int[] center = apdat_.GetCellCenter(building.mapchip_.xi_, building.mapchip_.yi_);

                    int direct = 2;
                    if (building.mapchip_.yi_ > 0)
                    {
                        direct = 0;
                    }
                    Human charaHuman = apdat_.CreateHuman(0, soldier.id_);
                    // If a building in modelTypeTable_[1] still holds a human with the same
                    // characterIndex_, the new Human replaces that one and takes the building as
                    // its house.
                    for (int j = 0; j < apdat_.map_.modelTypeTable_[1].Size(); j++)
                    {
                        Building housebuilding = (Building)apdat_.map_.modelTypeTable_[1].ElementAt(j);
                        if (housebuilding.human_ != null && housebuilding.human_.characterIndex_ == charaHuman.characterIndex_)
                        {
                            housebuilding.human_ = charaHuman;
                            charaHuman.house_ = housebuilding;
                            break;
                        }
                    }
                    charaHuman.SetPosition((float)center[0], (float)center[1], (byte)direct);
                    charaHuman.ChangeState((byte)1);
                    // The waits are staggered by list position. Soldier 0 waits 0, and soldier 3
                    // waits 30, before switching to state 0.
                    charaHuman.AddCommandWait(i * 10);
                    charaHuman.AddCommandState((byte)0);
                    if (charaHuman.house_ != null)
                    {
                        charaHuman.AddCommandReturnHome();
                    }
                    else
                    {
                        // Soldiers without a house walk to a random entrance. They first go to the
                        // chip in the entrance's row under the building's column, then go on to
                        // the entrance chip.
                        int[] entrance = apdat_.map_.entrance_[AppData.Random(apdat_.map_.entrance_.Length)];
                        MapChip from = apdat_.map_.mapchips_[entrance[1]][(int)building.mapchip_.xi_];
                        MapChip to = apdat_.map_.mapchips_[entrance[1]][entrance[0]];
                        center = to.GetCenter();

                        int px = center[0];
                        int py = center[1];

                        // The direction depends on where the entrance chip lies relative to the
                        // start chip. In the same row it is 1 if the entrance is to the right and
                        // 3 otherwise; a higher row index gives 2 and a lower one gives 0.
                        direct = 0;
                        if (from.yi_ == to.yi_)
                        {
                            if (from.xi_ < to.xi_)
                            {
                                direct = 1;
                            }
                            else
                            {
                                direct = 3;
                            }
                        }
                        else if (from.yi_ < to.yi_)
                        {
                            direct = 2;
                        }
                        else
                        {
                            direct = 0;
                        }
                        charaHuman.AddCommandMove(from.GetCenter());
                        // The final route point is the entrance center moved by DIRECT4[direct],
                        // scaled by 30 on x and 15 on y.
                        charaHuman.AddCommandMoveRoute(px + AppData.DIRECT4[direct][0] * 30, py + AppData.DIRECT4[direct][1] * 15);
                    }
                }
                apdat_.warBattleForce_ = new int[0];
            }
            // Set only after all the setup above, so the first-time block runs on the first Init
            // alone.
            init_ = true;
            return true;
        }

        public bool StaticRender(Graphics g, Offscreen offscreen)
        {
            // Every state except 7 to 10, the four world states, draws the village map here.
            // CheckWorldMode decides whether the world map is built instead.
            if (state_ == STATE_MAIN || state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_BUILD_ROAD ||
                state_ == STATE_CATCH || state_ == STATE_CAPTURE || state_ == STATE_TERRITORY_ENABLE ||
                state_ == STATE_JOIN || state_ == STATE_CASKET || state_ == STATE_TERRITORY || state_ == STATE_REPLACE)
            {
                // The z-sort list is cleared before anything is drawn, so only chips added during
                // this pass are drawn.
                apdat_.ClearZSortObjects();

                // Background分
                g.GetMeshManager().SetDepth(-10000, false);
                Bg(g);
                g.GetMeshManager().SetDepth(0, false);

                MakeStaticsZMapChips();
                apdat_.DrawZSortObjects(g, 0, -1);
            }
            else if (CheckWorldMode())
            {
                // 世界地図の作成
                UpdateOffscreenWorld(g);
            }
            // Lowered after either branch, and even when neither branch draws, so the flag raised
            // by ResetOffscreen lasts until the next static render.
            resetOffscreen_ = false;
            return true;
        }

        public void ResetOffscreen()
        {
            // int.MaxValue marks the saved camera, world camera, world cursor and world focus id
            // as unknown. The flag set below stays up until StaticRender lowers it.
            qCamX_ = qCamY_ = int.MaxValue;
            qWorldCamX_ = qWorldCamY_ = int.MaxValue;
            qWorldCursorX_ = qWorldCursorY_ = int.MaxValue;
            offWorldFocusId_ = int.MaxValue;
            resetOffscreen_ = true;
        }
    }
}
