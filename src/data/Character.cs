/*
 * Holds one character's fixed definition, read by Load from a tab-separated record, together with
 * its per-game progress: state, base status values, level, equipment, skill, formation and join
 * flag. NewGame resets progress from the definition fields. Deserialize calls NewGame and then
 * overwrites progress from a stream in the same order Serialize writes it, so the two methods must
 * change together. Effective status, guard ratio, costs, motion and soldier type are worked out on
 * demand from status_, equip_ and the skill, using the shared apdat_ item and skill tables.
 * UpdateRenderInfo rebuilds the per-layer sprite lists whenever equipment changes.
 */
using form;
using main;
using java.io;
using java.lang;
using java.util;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;

namespace data {
   // キャラクターデータ
  public class  Character : BaseData {

    // 種類
    public  const  int  TYPE_SPECIAL  = -1  ;  // 特殊
    // 種類
    public  const  int  TYPE_VILLAGER  = 0  ;  // 村人
    // 種類
    public  const  int  TYPE_TRAVELER  = 1  ;  // 旅人
    // 種類
    public  const  int  TYPE_MERCHANT  = 2  ;  // 行商人
    // 種類
    public  const  int  TYPE_ANIMAL  = 3  ;  // 動物
    //====================
    // キャラクター
    //====================
    public  const  int  STATUS_HP  = 0  ;
    /// <summary>
    /// STATUS_* values index status_, the rows of statusDefinition_, each item's equipStatus_ and
    /// the STATUSNAME tables; STATUS_END (6) sizes the shared result buffers.
    /// </summary>
    public  const  int  STATUS_STR  = 1  ;
    public  const  int  STATUS_SHT  = 2  ;
    public  const  int  STATUS_WRK  = 3  ;
    public  const  int  STATUS_OFFENSE  = 4  ;
    public  const  int  STATUS_DEFENSE  = 5  ;
    public  const  int  STATUS_END  = 6  ;
    /// <summary>
    /// Each name table has one entry per STATUS_* index, in the same order, so all of them must
    /// stay STATUS_END long.
    /// </summary>
    public  static  readonly  string[]  STATUSNAME  = { "体力" , "腕力" , "射撃" , "労働" , "攻撃力" , "防御力" } ;
    public  static  readonly  string[]  STATUSNAME_OMIT  = { "体" , "腕" , "射" , "労" , "攻撃" , "防御" } ;
    public  static  readonly  string[]  STATUSNAME_OMIT2  = { "体 " , "腕" , "射" , "労" , "攻" , "防" } ;
    public  static  readonly  string[]  STATUSNAME_2CHARA  = { "体力" , "腕力" , "射撃" , "労働" , "攻撃" , "防御" } ;

    /// <summary>
    /// Indexed by STATUS_*; the HP cap is twice the cap of the other values.
    /// </summary>
    public  static  readonly  int[]  STATUSMAX  = { 300 , 150 , 150 , 150 , 150 , 150 } ;

    /// <summary>
    /// This and the arrays below are lists of STATUS_* indices for picking a subset: MAIN_STATUS
    /// holds the four base values and MAIN_STATUS2 all six.
    /// </summary>
    public  static  readonly  int[]  MAIN_STATUS  = { STATUS_HP , STATUS_STR , STATUS_SHT , STATUS_WRK } ;

    public  static  readonly  int[]  MAIN_STATUS2  = { STATUS_HP , STATUS_STR , STATUS_SHT , STATUS_WRK , STATUS_OFFENSE , STATUS_DEFENSE } ;

    public  static  readonly  int[]  HPMP_STATUS  = { STATUS_HP } ;

    public  static  readonly  int[]  OFFDEF_STATUS  = { STATUS_OFFENSE , STATUS_DEFENSE } ;

    public  static  readonly  int[]  OFFHP_STATUS  = { STATUS_OFFENSE , STATUS_HP } ;

    //====================
    // フラグ
    //====================
    // 初期判定
    public  const  int  FLAG_INIT_FIND  = 0x01  ;
    // 初期判定
    public  const  int  FLAG_INIT_VILLAGER  = 0x02  ;
    // 密偵
    public  const  int  FLAG_SPY  = 0x04  ;
    // 騎乗
    public  const  int  FLAG_RIDE  = 0x08  ;
    // 風呂敷
    public  const  int  FLAG_FUROSIKI  = 0x10  ;
    // 飛行
    public  const  int  FLAG_FLY  = 0x20  ;
    // 生産
    public  const  int  FLAG_MAKE  = 0x40  ;
    // モブ
    public  const  int  FLAG_MOB  = 0x80  ;
    // チンパン
    public  const  int  FLAG_CHIMPAN  = 0x100  ;
    // サンプル
    public  const  int  FLAG_SAMPLE  = 0x200  ;
    //====================
    // 性別
    //====================
    public  static  readonly  string[]  GENDER  = { "男性" , "女性" } ;

    /// <summary>
    /// GENDER_* index GENDER, and CheckEquip compares gender_ with them to choose the item bit it
    /// tests.
    /// </summary>
    public  const  int  GENDER_MALE  = 0  ;

    public  const  int  GENDER_FEMALE  = 1  ;

    public  const  int  GENDER_END  = 2  ;


    // 状態
    public  const  int  STATE_UNFINDED  = 0  ;
    // 状態
    public  const  int  STATE_FINDED  = 1  ;
    // 状態
    public  const  int  STATE_VILLAGE  = 2  ;
    // 状態
    public  const  int  STATE_WAR  = 3  ;
    //====================
    // 装備
    //====================
    public  const  int  EQUIP_ARMS  = 0  ;

    /// <summary>
    /// EQUIP_* are slot indices into equip_ and the EQUIPNAME tables; a slot holds an item id into
    /// apdat_.itemData_, and -1 marks an empty slot.
    /// </summary>
    public  const  int  EQUIP_HELM  = 1  ;

    public  const  int  EQUIP_ARMOR  = 2  ;

    public  const  int  EQUIP_SPECIAL  = 3  ;

    public  const  int  EQUIP_END  = 4  ;

    public  static  readonly  string[]  EQUIPNAME  = { "武器" , "頭" , "体" , "特殊" } ;

    public  static  readonly  string[]  EQUIPNAME_OMIT  = { "武" , "頭" , "体" , "特" } ;

    public  static  readonly  string[]  EQUIPNAME_LONG  = { "武器" , "頭の装備" , "体の装備" , "特殊装備" } ;

    public  static  readonly  string[]  EQUIPNAME_LONG2  = { "武器" , "頭装備" , "体装備" , "特殊装備" } ;

    // 職業
    public  const  int  JOB_FARMER  = 0  ;
    // 職業
    public  const  int  JOB_MERCHANT  = 1  ;
    // 職業
    public  const  int  JOB_NINJA  = 2  ;
    // 職業
    public  const  int  JOB_SAMURAI  = 3  ;
    // 職業
    public  const  int  JOB_END  = 4  ;

    /// <summary>
    /// Indexed by job_; CheckBackArms treats JOB_NINJA specially.
    /// </summary>
    public  static  readonly  string[]  JOBNAME  = { "百姓" , "商人" , "忍者" , "武士" } ;
    //====================
    // 描画
    //====================
    public  const  int  RENDER_MOSTBACK  = 0  ;
    /// <summary>
    /// RENDER_* are draw layers that index renderInfo_ and renderId_; an equip image's depthBase_
    /// picks its layer, so it must be below RENDER_END.
    /// </summary>
    public  const  int  RENDER_BACK  = 1  ;
    public  const  int  RENDER_ARMS  = 2  ;
    public  const  int  RENDER_HEAD  = 3  ;
    public  const  int  RENDER_BODY  = 4  ;
    public  const  int  RENDER_LEG  = 5  ;
    public  const  int  RENDER_FRONT  = 6  ;
    public  const  int  RENDER_MOSTFRONT  = 7  ;
    public  const  int  RENDER_END  = 8  ;
    //====================
    // 成長
    //====================
    public  const  int  MAX_LEVEL  = 30  ;
    //====================
    // 生産
    //====================
    public  const  int  DROP_EXP  = 0  ;

    public  const  int  DROP_MONEY  = 1  ;


    // 場所
    public  const  int  FORMATION_BACK  = 0  ;
    // 場所
    public  const  int  FORMATION_MIDDLE  = 1  ;
    // 場所
    public  const  int  FORMATION_FRONT  = 2  ;
    // 場所
    public  const  int  FORMATION_END  = 3  ;

    /// <summary>
    /// Indexed by FORMATION_*; ChangeState treats a formation_ of -1 as unset.
    /// </summary>
    public  static  readonly  string[]  FORMATIONNAME  = { "後" , "中" , "前" } ;

    //====================
    // ステータスチェック結果
    //====================
            private  static  int[]  statusResult_ = null  ;

    //====================
    // snsデータ
    //====================
      public string name_    ;
      /// <summary>
      /// Short display name; TakeCopy rebuilds it as a width-limited prefix of the name.
      /// </summary>
      public string omit_    ;
      public  int  type_    ;
      public  int  job_    ;
      public  int  motion_    ;
      public  int  gender_    ;  // 性別
      public  int  shadow_    ;  // 影
      public  int  firstFormation_    ;  // 戦闘時の位置
      public  int  defaultSoldierType_    ;
      public  int  appearBase_    ;  // 出現位置
      public  int  appearRange_    ;  // 出現位置ランダム幅
      /// <summary>
      /// Each row is a pair of a shop id and an affinity value, searched in order by GetAffinity.
      /// </summary>
      public int[][] affinities_    ;  // 相性
      public int[] drops_    ;  // ドロップ
      public  int  series_    ;  // シリーズ
      public  int  ratioValue_    ;  // 配置率補正
      public  int  head_    ;  // 顔
      public int[] body_    ;  // 体
      public  int  talk_    ;  // 話す
            /// <summary>
            /// Private because callers read it through GetCost, which scales any cost above 200.
            /// </summary>
            private  int  cost_    ;  // コスト
      public  int  firstLevel_    ;  // 初期レベル
      /// <summary>
      /// One row per status: column 0 is the starting value used by NewGame and column 1 the
      /// maximum returned by GetStatusMax; the row count also sets the length of status_.
      /// </summary>
      public int[][] statusDefinition_    ;  // ステータス定義
      /// <summary>
      /// Entry 0 is the starting skill, and entries 1 to 3 are offered by GetAcquireSkill at 3, 6
      /// and 9 levels above firstLevel_.
      /// </summary>
      public int[] skills_    ;  // 技
      public int[] equipImages_    ;  // 装備画像
      public int[] firstEquip_    ;  // 初期装備
      public  int  timing_    ;  // 入手タイミング
      /// <summary>
      /// These scripts are run by apdat_: the terms script by CheckTerm, the exec script by Find,
      /// and the others by code outside this class.
      /// </summary>
      public  int[][]  termsScript_    ;  // 発見条件検査
      public  int[][]  execsScript_    ;  // 発見時実行
      public  int[][]  comeScript_    ;  // 仲間になる時
      public  int[][]  employScript_    ;  // 雇うとき
      public  int  specialExecTalkType_    ;
      /// <summary>
      /// Load stores null rather than an empty array when there is no special talk text.
      /// </summary>
      public string[] specialExecTalkText_    ;
      public  int  specialComeTalkType_    ;
      public string[] specialComeTalkText_    ;
      public  int  specialEmployTalkType_    ;
      public string[] specialEmployTalkText_    ;
      /// <summary>
      /// One of STATE_*; set it through ChangeState so the system-save record and the new_ flag
      /// stay consistent.
      /// </summary>
      public  int  state_    ;
      public  bool  new_    ;
      /// <summary>
      /// Base values only; GetStatus adds equipment and skill on top of them for villagers and
      /// animals.
      /// </summary>
      public int[] status_    ;
      public  int  level_    ;
      public  bool  changeSkill_    ;
      public  int  skill_    ;
      /// <summary>
      /// Item id per EQUIP_* slot, or -1; SetEquip also adjusts item stock, while direct writes do
      /// not.
      /// </summary>
      public int[] equip_    ;
      /// <summary>
      /// Built by MakeNPCSeriesTable; row i lists the characters whose series_ equals i.
      /// </summary>
      public static Character[][] seriesTable_;
      public  int  appearTime_    ;
      public  bool  comeScriptFlag_    ;
      public  int  formation_    ;
      public  bool  join_    ;
          // 表示
          public int[][] renderInfo_ = new int[RENDER_END][];
          /// <summary>
          /// Runs parallel to renderInfo_ and holds the equip image id for each packed entry, or -1
          /// for the head and body base entries.
          /// </summary>
          public int[][] renderId_ = new int[RENDER_END][];
          /// <summary>
          /// A static buffer shared by all characters and overwritten by each GetEquipTest call.
          /// </summary>
          private static int[] getEquipTestResult_;
      /// <summary>
      /// Leaves every field at its default; TakeCopy or Load must fill in the definition before
      /// NewGame is called.
      /// </summary>
      public Character() {
      }
      /// <summary>
      /// Sets id_ first so that the record parsed by Load belongs to that id.
      /// </summary>
      public Character(int id, string src) {
id_ = id;
        Load(src);
        }
      /// <summary>
      /// Copies the definition fields of chara under a new name. Array fields are assigned by
      /// reference, so the copy shares those arrays with chara. Scripts, timing_, flag_ and all
      /// progress fields are not copied.
      /// </summary>
      public void TakeCopy(Character chara, string name) {
name_ = name;
        omit_ = name;
        Font font = new Font();
        // A name up to 24 wide is used whole; a wider one is rebuilt one character at a time and
        // cut off before the character that would push it past maxWidth.
        if (font.StringWidth(omit_) > 24) {
          omit_ = string.Empty;
          int width = 0;
          int maxWidth = 24;
          if (!Language.Japanese()) {
            // Outside Japanese the limit becomes the measured width of the text "10" in the Maruko
            // font, not the fixed 24.
            maxWidth = font.StringWidth(TextFormat.Create("10"), "Maruko");
          }
          for (int j = 0; j < name.Length; j++) {
            string str = JString.ValueOf(StringEx.CharAt(name, j));
            
            int w = font.StringWidth(TextFormat.Create("10"), str);
            if (width + w > maxWidth) {
              break;
            }
            omit_ += str;
            width += w;
          }
        }
        type_ = chara.type_;
        job_ = chara.job_;
        motion_ = chara.motion_;
        gender_ = chara.gender_;
        shadow_ = chara.shadow_;
        firstFormation_ = chara.firstFormation_;
        defaultSoldierType_ = chara.defaultSoldierType_;
        appearBase_ = chara.appearBase_;
        appearRange_ = chara.appearRange_;
        affinities_ = chara.affinities_;
        drops_ = chara.drops_;
        series_ = chara.series_;
        ratioValue_ = chara.ratioValue_;
        head_ = chara.head_;
        body_ = chara.body_;
        talk_ = chara.talk_;
        cost_ = chara.cost_;
        firstLevel_ = chara.firstLevel_;
        statusDefinition_ = chara.statusDefinition_;
        skills_ = chara.skills_;
        equipImages_ = chara.equipImages_;
        firstEquip_ = chara.firstEquip_;
      }
             /// <summary>
             /// Resets all progress from the definition, so it needs statusDefinition_, firstEquip_
             /// and a non-empty skills_ to be set.
             /// </summary>
             public void NewGame() {
status_ = new int[statusDefinition_.Length];
                for (int i = 0; i < status_.Length; i++) {
                            status_[i] = statusDefinition_[i][0];
                        }
                level_ = firstLevel_;
                equip_ = AppData.ArrayCopy(firstEquip_);
                appearTime_ = 0;
                comeScriptFlag_ = false;
                formation_ = firstFormation_;
                join_ = false;
                skill_ = skills_[0];
                changeSkill_ = false;
                new_ = false;
                // Moving to UNFINDED first and then to FINDED gives the FINDED path its side
                // effects: new_ becomes true again, overriding the line above, and non-villagers
                // are marked in the system save.
                ChangeState(STATE_UNFINDED);
                if (Check(FLAG_INIT_FIND)) {
                  ChangeState(STATE_FINDED);
                }
                UpdateRenderInfo();
        }
      /// <summary>
      /// Reads the columns in a fixed order, and each cou++ consumes one column, so a missing
      /// column throws and an extra column shifts every later field.
      /// </summary>
      public void Load(string src) {
        int cou = 0;
        string[] param = StringUtil.Split(src, "\t");
        name_ = param[cou++];
        omit_ = param[cou++];
        type_ = JInteger.ParseInt(param[cou++]);
        job_ = JInteger.ParseInt(param[cou++]);
        motion_ = JInteger.ParseInt(param[cou++]);
        gender_ = JInteger.ParseInt(param[cou++]);
        shadow_ = JInteger.ParseInt(param[cou++]);
        firstFormation_ = JInteger.ParseInt(param[cou++]);
        defaultSoldierType_ = JInteger.ParseInt(param[cou++]);
        appearBase_ = JInteger.ParseInt(param[cou++]);
        appearRange_ = JInteger.ParseInt(param[cou++]);
        affinities_ = AppData.GetInt2Array(param[cou++]);
        drops_ = AppData.GetIntArray(param[cou++]);
        series_ = JInteger.ParseInt(param[cou++]);
        ratioValue_ = JInteger.ParseInt(param[cou++]);
        head_ = JInteger.ParseInt(param[cou++]);
        body_ = AppData.GetIntArray(param[cou++]);
        talk_ = JInteger.ParseInt(param[cou++]);
        cost_ = JInteger.ParseInt(param[cou++]);
        firstLevel_ = JInteger.ParseInt(param[cou++]);
        statusDefinition_ = AppData.GetInt2Array(param[cou++]);
        skills_ = AppData.GetIntArray(param[cou++]);
        equipImages_ = AppData.GetIntArray(param[cou++]);
        firstEquip_ = AppData.GetIntArray(param[cou++]);
        timing_ = JInteger.ParseInt(param[cou++]);
        termsScript_ = EventData.ReadScript(param[cou++]);
        execsScript_ = EventData.ReadScript(param[cou++]);
        comeScript_ = EventData.ReadScript(param[cou++]);
        employScript_ = EventData.ReadScript(param[cou++]);
        specialExecTalkType_ = JInteger.ParseInt(param[cou++]);
        specialExecTalkText_ = StringUtil.Split(param[cou++], "|");
        specialComeTalkType_ = JInteger.ParseInt(param[cou++]);
        specialComeTalkText_ = StringUtil.Split(param[cou++], "|");
        specialEmployTalkType_ = JInteger.ParseInt(param[cou++]);
        specialEmployTalkText_ = StringUtil.Split(param[cou++], "|");
        // This column is skipped without being read.
        cou++;
        flag_ = JInteger.ParseInt(param[cou++]);
        // When talk text is present but the matching script column was empty, a one-command script
        // is put in its place, so that event still has a script to run.
        if (specialExecTalkText_.Length > 0 && execsScript_.Length == 0) {
          execsScript_ = new int[][] { new int[] { 25 } } ;
        }
        if (specialComeTalkText_.Length > 0 && comeScript_.Length == 0) {
          comeScript_ = new int[][] { new int[] { 25 } } ;
        }
        if (specialEmployTalkText_.Length > 0 && employScript_.Length == 0) {
          employScript_ = new int[][] { new int[] { 25 } } ;
        }
        // ゼロ要素をnullにする
        if (specialExecTalkText_.Length == 0) {
          specialExecTalkText_ = null;
        }
        if (specialComeTalkText_.Length == 0) {
          specialComeTalkText_ = null;
        }
        if (specialEmployTalkText_.Length == 0) {
          specialEmployTalkText_ = null;
        }
      }
      /// <summary>
      /// On the first move into the village (not already in village or war state), an unset
      /// formation becomes middle. A rideable animal also fires the ride event once; its exceptions
      /// are swallowed, and the special-equip event counter is set whether or not the event
      /// succeeded.
      /// </summary>
      public void ChangeState(int state) {
        if (!CheckVillage() && state == STATE_VILLAGE) {
          if (formation_ == -1) {
            formation_ = FORMATION_MIDDLE;
          }
          if (type_ == TYPE_ANIMAL && Check(FLAG_RIDE) && !apdat_.CheckAlreadyEvent(AppData.EVENT_GET_RIDE)) {
            try {
              apdat_.ExecEvent(AppData.EVENT_GET_RIDE, name_, null);
            } catch (System.Exception) {}
            apdat_.eventNum_[ AppData.EVENT_GET_SPECIAL_EQUIP ] = 1;
          }
        }
        // The state is stored before the save flags below are checked, because CheckVillage reads
        // state_.
        state_ = state;
        if (state == STATE_FINDED) {
          new_ = true;
        }
        // Villagers are marked in the system save once they are in village or war state; every
        // other type is marked as soon as it is found.
        if (type_ == Character.TYPE_VILLAGER) {
          if (CheckVillage()) {
            BaseData.apdat_.sysSave_.bins[AppData.SYSSAVEB_CHARAS][id_] = 1;
          }
        } else {
          if (state_ == STATE_FINDED) {
            BaseData.apdat_.sysSave_.bins[AppData.SYSSAVEB_CHARAS][id_] = 1;
          }
        }
      }
      public void Serialize(OutputStream os) {
        // スペシャルデータは、不正防止のため、セーブしないようにした。
        if (type_ == Character.TYPE_SPECIAL) {
          return;
        }
        // Values are written as short, byte, boolean and int in a fixed order; equip ids, skill
        // and formation go out as signed bytes, so they round-trip only within -128 to 127.
        StreamUtil.WriteShort(os, (short)(state_));
        StreamUtil.WriteBoolean(os, new_);
        for (int i = 0; i < status_.Length; i++) {
          StreamUtil.WriteShort(os, (short)(status_[i]));
        }
        for (int i = 0; i < equip_.Length; i++) {
          StreamUtil.WriteByte(os, (sbyte)(equip_[i]));
        }
        StreamUtil.WriteByte(os, (sbyte)(skill_));
        StreamUtil.WriteBoolean(os, changeSkill_);
        StreamUtil.WriteInt(os, level_);
        StreamUtil.WriteInt(os, appearTime_);
        StreamUtil.WriteBoolean(os, comeScriptFlag_);
        StreamUtil.WriteByte(os, (sbyte)(formation_));
        StreamUtil.WriteBoolean(os, join_);
      }
      /// <summary>
      /// NewGame runs first, so special characters, which are never saved, still get their default
      /// progress and render info. The status and equip counts are taken from the current
      /// definition and must match the ones in force when the data was saved.
      /// </summary>
      public void Deserialize(InputStream input) {
        NewGame();
        if (type_ != Character.TYPE_SPECIAL) {
          state_ = StreamUtil.ReadShort(input);
          new_ = StreamUtil.ReadBoolean(input);
          status_ = new int[statusDefinition_.Length];
          for (int i = 0; i < status_.Length; i++) {
            status_[i] = StreamUtil.ReadShort(input);
          }
          equip_ = new int[firstEquip_.Length];
          for (int i = 0; i < equip_.Length; i++) {
            equip_[i] = StreamUtil.ReadByte(input);
          }
          skill_ = StreamUtil.ReadByte(input);
          changeSkill_ = StreamUtil.ReadBoolean(input);
          level_ = StreamUtil.ReadInt(input);
          appearTime_ = StreamUtil.ReadInt(input);
          comeScriptFlag_ = StreamUtil.ReadBoolean(input);
          formation_ = StreamUtil.ReadByte(input);
          join_ = StreamUtil.ReadBoolean(input);
        }
        // Render info is rebuilt because the equipment read back may differ from the starting
        // equipment.
        UpdateRenderInfo();
      }
      public override int GetTiming() {
        return timing_;
      }
      /// <summary>
      /// Has a side effect: when the terms script passes, the character is found at once.
      /// </summary>
      public override bool CheckTerm() {
        bool res = apdat_.CheckTermScript(termsScript_);
        if (res) {
          Find();
        }
        return res;
      }
      public override bool CheckNotFind() {
        return state_ == STATE_UNFINDED;
      }
      /// <summary>
      /// The save slot is set to this id before the exec script runs, so the script can refer to
      /// the character it belongs to.
      /// </summary>
      public void Find() {
        ChangeState(Character.STATE_FINDED);
        apdat_.save_.ints[AppData.SAVEI_TALK_CHARA] = id_;
        apdat_.ExecuteScript(execsScript_, true, name_, null, 0);
        if (type_ == Character.TYPE_VILLAGER) {
          apdat_.AddPopupMessage(0, MyFormBase.LT("仲間「%０%」が見つかった！",name_));
        }
      }
      /// <summary>
      /// Returns 0 when the weapon slot is empty, which the motion and soldier-type checks treat
      /// like an unspecified weapon.
      /// </summary>
      public int GetArmsType() {
        if (equip_[EQUIP_ARMS] != -1) {
          return apdat_.itemData_[equip_[EQUIP_ARMS]].armsType_;
        }
        return 0;
      }
      /// <summary>
      /// An empty weapon slot also counts as short range.
      /// </summary>
      public bool CheckShortRange() {
        ItemData weapon = GetEquip(EQUIP_ARMS);
        return (weapon == null) || weapon.targetReach_ == 0;
      }
      public ItemData GetEquip(int equipNo) {
        if (equip_[equipNo] != -1) {
          return apdat_.itemData_[equip_[equipNo]];
        }
        return null;
      }
      public int GetStatus(int status) {
        return GetStatus(status, false);
      }
      public int GetStatusMax(int status) {
        return statusDefinition_[status][1];
      }
      /// <summary>
      /// Only villagers and animals receive equipment and skill bonuses; other types return the raw
      /// base value. Example for offense: base 10 plus half of an effective STR of 20 gives 20,
      /// plus 5 from equipment gives 25, and a type-0 skill with data 20 sets the ratio to 120,
      /// giving 25*120/100 = 30.
      /// </summary>
      public int GetStatus(int status, bool war) {
        int res = status_[status];
        if (type_ != Character.TYPE_VILLAGER && type_ != Character.TYPE_ANIMAL) {
          return res;
        }
        int equipAdd = 0;
        for (int i = 0; i < equip_.Length; i++) {
          if (equip_[i] == -1) {
            continue;
          }
          ItemData item = BaseData.apdat_.itemData_[equip_[i]];
          equipAdd += item.equipStatus_[status];
        }
        SkillData skill = GetSkill();
        int skillRatio = 100;
        if (skill != null) {
          // Only a type-0 skill scales offense; a type-1 skill adds a flat amount to defense
          // before the equipment bonus is added.
          if (status == STATUS_OFFENSE && skill.type_ == 0) {
            skillRatio += skill.data_[0];
          }
          if (status == STATUS_DEFENSE && skill.type_ == 1) {
            res += skill.data_[0];
          }
        }
        switch (status) {
          case STATUS_OFFENSE:
            // Arms types 3 and 4 take half of effective SHT and all others half of effective STR;
            // the nested call includes that stat's own equipment bonus.
            int armsType = GetArmsType();
            if (armsType == 3 || armsType == 4) {
              res += GetStatus(STATUS_SHT) / 2;
            } else {
              res += GetStatus(STATUS_STR) / 2;
            }
            res = (res + equipAdd) * skillRatio / 100;
            break;
          case STATUS_DEFENSE:
            res = (res + equipAdd) * skillRatio / 100;
            break;
          default:
            res = (res + equipAdd) * skillRatio / 100;
            break;
        }
        // Negative equipment bonuses can push the total below zero, so the result is floored at 0.
        res = AppData.ClampMin(res, 0);
        return res;
      }
      /// <summary>
      /// Returns a static buffer shared by all characters; the next call on any character
      /// overwrites it, so copy it if it must be kept.
      /// </summary>
      public int[] GetStatus() {
        if (statusResult_ == null) {
          statusResult_ = new int[STATUS_END];
        }
        for (int i = 0; i < statusResult_.Length; i++) {
          statusResult_[i] = GetStatus(i);
        }
        return statusResult_;
      }
      /// <summary>
      /// Grows linearly: 20 at level 1 and 60 at level 5.
      /// </summary>
      public int GetNextExp() {
        return 20 + (level_ - 1) * 10;
      }
      /// <summary>
      /// Tries an item in a slot, records all six effective statuses and then restores the slot;
      /// stock and render info are left untouched.
      /// </summary>
      public int[] GetEquipTest(int pos, int item) {
        if (getEquipTestResult_ == null) {
          getEquipTestResult_ = new int[STATUS_END];
        }
        int save = equip_[pos];
        equip_[pos] = item;
        for (int i = 0; i < STATUS_END; i++) {
          getEquipTestResult_[i] = GetStatus(i);
        }
        equip_[pos] = save;
        return getEquipTestResult_;
      }
      /// <summary>
      /// The item leaving the slot goes back to stock, and the incoming item takes one from stock,
      /// floored at 0.
      /// </summary>
      public void SetEquip(int pos, int item) {
        if (equip_[pos] != -1) {
          apdat_.itemData_[equip_[pos]].stock_++;
        }
        if (item != -1) {
          apdat_.itemData_[item].stock_ = AppData.ClampMin(apdat_.itemData_[item].stock_ - 1, 0);
        }
        equip_[pos] = item;
        UpdateRenderInfo();
      }
      /// <summary>
      /// Builds entries of the form resource, image, depthOffset, replace, flag, id for each layer.
      /// It adds the head and body base entries (resource 100), then the character's own equip
      /// images, leaving out any whose resource is replaced by an equipped item, then every
      /// equipped item's images. Each layer is then sorted, trimmed and packed.
      /// </summary>
      public void UpdateRenderInfo() {
        Vector[] vecs = new Vector[RENDER_END];
        for (int i = 0; i < vecs.Length; i++) {
          vecs[i] = new Vector();
        }
        bool[] onReplace = new bool[RENDER_END];
        if (head_ != -1) {
          int[] info = new int[] { 100, 0, 0, 1, 0, -1 };
          vecs[RENDER_HEAD].AddElement(info);
        }
        if (body_[1] != -1) {
          int[] info = new int[] { 100, 0, 0, 1, 0, -1 };
          vecs[RENDER_BODY].AddElement(info);
        }
        for (int i = 0; i < equipImages_.Length; i++) {
          if (equipImages_[i] == -1) {
            continue;
          }
          EquipImageData equipImage = apdat_.equipImageData_[equipImages_[i]];
          bool ok = true;
          for (int j = 0; j < equip_.Length; j++) {
            if (equip_[j] == -1) {
              continue;
            }
            ItemData item = apdat_.itemData_[equip_[j]];
            for (int k = 0; k < item.equipImages_.Length; k++) {
              EquipImageData equipImage2 = apdat_.equipImageData_[item.equipImages_[k]];
              if (equipImage2.replace_ == true && equipImage2.resource_ == equipImage.resource_) {
                ok = false;
                break;
              }
            }
            if (ok == false) {
              break;
            }
          }
          if (ok == false) {
            continue;
          }
          int[] info = new int[] { equipImage.resource_, equipImage.image_, equipImage.depthOffset_, equipImage.replace_ ? 1 : 0, equipImage.flag_, equipImage.id_ };
          vecs[equipImage.depthBase_].AddElement(info);
        }
        for (int i = 0; i < equip_.Length; i++) {
          if (equip_[i] == -1) {
            continue;
          }
          ItemData item = apdat_.itemData_[equip_[i]];
          for (int j = 0; j < item.equipImages_.Length; j++) {
            EquipImageData equipImage = apdat_.equipImageData_[item.equipImages_[j]];
            int[] info = new int[] { equipImage.resource_, equipImage.image_, equipImage.depthOffset_, equipImage.replace_ ? 1 : 0, equipImage.flag_, equipImage.id_ };
            vecs[equipImage.depthBase_].AddElement(info);
          }
        }
        for (int j = 0; j < vecs.Length; j++) {
          Vector vec = vecs[j];
          // A bubble sort that orders each layer by ascending depthOffset and keeps insertion
          // order for equal offsets.
          for (int i = 0; i < vec.Size() - 1; i++) {
            for (int k = vec.Size() - 1; k > i; k--) {
              int[] info1 = (int[])vec.ElementAt(k - 1);
              int[] info2 = (int[])vec.ElementAt(k);
              if (info1[2] > info2[2]) {
                AppData.ArrayChange(vec, k - 1, k);
              }
            }
          }
          int flag = 0;
          bool ok = true;
          Vector vec2 = new Vector();
          // Walks from the front-most entry backwards and keeps entries until one with replace set
          // has been kept; after that only entries with an offset of -10 or lower stay. Example:
          // offsets -5, 0 (replace), 5 keep 5 and 0 and drop -5, while an offset of -10 would be
          // kept.
          for (int i = vec.Size() - 1; i >= 0; i--) {
            int[] info = (int[])vec.ElementAt(i);
            if (ok || info[2] <= -10) {
              vec2.InsertElementAt(info, 0);
              flag |= info[4];
            }
            if (info[3] == 1) {
              ok = false;
            }
          }
          renderInfo_[j] = new int[vec2.Size()];
          renderId_[j] = new int[vec2.Size()];
          for (int i = 0; i < vec2.Size(); i++) {
            int[] info = (int[])vec2.ElementAt(i);
            // When any kept entry carries bit 0x01, that bit is inverted on every kept entry of
            // the layer.
            if ((flag & 0x01) != 0) {
              if ((info[4] & 0x01) == 0) {
                info[4] = BitUtil.On(info[4], 0x01);
              } else {
                info[4] = BitUtil.Off(info[4], 0x01);
              }
            }
            // Packing assumes the image fits in 16 bits and the flag in 8, since wider values
            // would overlap the fields above them.
            renderInfo_[j][i] = (info[0] << 24) | (info[1] << 8) | info[4];
            renderId_[j][i] = info[5];
          }
        }
      }
      /// <summary>
      /// Weapon arms types 1 to 4 give their own motion; any other value, including an empty slot,
      /// falls back to motion_.
      /// </summary>
      public int GetMotionType() {
        int armsType = GetArmsType();
        if (armsType == 1) {
          return 1;
        }
        if (armsType == 2) {
          return 2;
        }
        if (armsType == 3) {
          return 3;
        }
        if (armsType == 4) {
          return 4;
        }
        return motion_;
      }
      /// <summary>
      /// A pet exists only when the special-slot item has equipSpecial_[0] equal to 1;
      /// equipSpecial_[1] is then an index into apdat_.characters_.
      /// </summary>
      public Character GetPet() {
        if (equip_[EQUIP_SPECIAL] == -1) {
          return null;
        }
        ItemData item = apdat_.itemData_[ equip_[ EQUIP_SPECIAL ] ];
        if (item.equipSpecial_[ 0 ] == 1) {
          return apdat_.characters_[ item.equipSpecial_[ 1 ] ];
        }
        return null;
      }
      /// <summary>
      /// Animals need item bit 0x02. Other types need bit 0x01 plus 0x04 if male or 0x08 if female.
      /// </summary>
      public bool CheckEquip(ItemData item) {
        if (type_ == TYPE_ANIMAL) {
          if (!BitUtil.Check(item.equipTerm_, 0x02)) {
            return false;
          }
        } else {
          if (!BitUtil.Check(item.equipTerm_, 0x01)) {
            return false;
          }
          if (gender_ == GENDER_MALE && !BitUtil.Check(item.equipTerm_, 0x04)) {
            return false;
          }
          if (gender_ == GENDER_FEMALE && !BitUtil.Check(item.equipTerm_, 0x08)) {
            return false;
          }
        }
        return true;
      }
      /// <summary>
      /// Applies only to arms type 1. It is true for ninjas or when the armor item has flag 0x02;
      /// otherwise the armor item is tested for the FLAG_MAKE bit.
      /// </summary>
      public bool CheckBackArms() {
        if (GetArmsType() != 1) {
          return false;
        }
        if (job_ == JOB_NINJA || ( equip_[EQUIP_ARMOR] != -1 && apdat_.itemData_[equip_[EQUIP_ARMOR]].Check(0x02))) {
          return true;
        }
        if (equip_[EQUIP_ARMOR] == -1) {
          return false;
        }          
        return apdat_.itemData_[equip_[EQUIP_ARMOR]].Check(FLAG_MAKE);
      }
      /// <summary>
      /// Must run after apdat.characters_ is filled. It fills 40 rows in character-index order,
      /// skips null entries, and leaves out characters whose series_ is outside 0 to 39.
      /// </summary>
      public static void MakeNPCSeriesTable() {
        AppData apdat = AppData.GetInstance();
        seriesTable_ = new Character[40][];
        for (int i = 0; i < seriesTable_.Length; i++) {
          Vector vec = new Vector();
          for (int j = 0; j < apdat.characters_.Length; j++) {
            Character chara = apdat.characters_[j];
            if (chara != null && chara.series_ == i) {
              vec.AddElement(chara);
            }
          }
          seriesTable_[i] = new Character[vec.Size()];
          for (int j = 0; j < seriesTable_[i].Length; j++) {
            seriesTable_[i][j] = (Character)vec.ElementAt(j);
          }
        }
      }

      /// <summary>
      /// The checks run in priority order: a rideable pet with a short-range weapon gives 3, then
      /// arms type 3 gives 1, arms type 4 gives 2, and otherwise the default applies.
      /// </summary>
      public int GetSoldierType() {
        Character pet = GetPet();
        int armsType = GetArmsType();
        if (pet != null && pet.Check(Character.FLAG_RIDE) && CheckShortRange() == true) {
          return 3;
        }
        if (armsType == 3) {
          return 1;
        }
        if (armsType == 4) {
          return 2;
        }
        return defaultSoldierType_;
      }
      /// <summary>
      /// The guard ratio is clamped to at most 99, so the divisor is at least 1. Example: HP 50
      /// with guard 20 gives 5000/80 = 62.
      /// </summary>
      public int GetDurability() {
        return GetStatus(STATUS_HP) * 100 / (100 - GetGuardRatio());
      }
      public bool CheckVillage() {
        return state_ == STATE_VILLAGE || state_ == STATE_WAR;
      }
      public bool CheckCompatibleReach(int xi) {
        return true;
      }
      /// <summary>
      /// Returns -1 at the maximum level. The quadratic cost is halved above 4000 and again above
      /// 20000, then rounded down to a multiple of 10. Example: level 29 gives lv 28 and
      /// 200+1960+5488 = 7648, which becomes 4000+1824 = 5824 and then 5820.
      /// </summary>
      public int GetLevelUpCost() {
        if (CheckMaxLevel() == true) {
          return -1;
        }
        int lv = level_ - 1;
        long res = 200 + (70 * lv) + (70 * lv * lv) / 10;
        if (res > 4000) {
          res = 4000 + (res - 4000) / 2;
        }
        if (res > 20000) {
          res = 20000 + (res - 20000) / 2;
        }
        return (int)res / 10 * 10;
      }
      public bool CheckMaxLevel() {
        return level_ >= Character.MAX_LEVEL;
      }
      /// <summary>
      /// Marching is free for a lord of type 3; otherwise it costs 5 per level, with the part above
      /// 1000 halved.
      /// </summary>
      public int GetMarchCost(LordData lord) {
        if (lord.type_ == 3) {
          return 0;
        }
        int res = level_ * 5;
        if (res > 1000) {
          res = 1000 + (res - 1000) / 2;
        }
        return res;
      }
      /// <summary>
      /// Effective HP is HP scaled by defense percent plus a defense*3 bonus that is halved beyond
      /// 30, 50 and 70. Example: HP 100 and defense 20 give 120; the bonus of 60 becomes 45, for
      /// 165 in all, and the guard is 100-10000/165 = 40, clamped to 0 to 99.
      /// </summary>
      public int GetGuardRatio() {
        int defense = GetStatus(STATUS_DEFENSE);
        int hp = GetStatus(STATUS_HP);
        int res = hp * (100 + defense) / 100;
        int add = defense * 3;
        if (add > 30) {
          add = 30 + (add - 30) / 2;
        }
        if (add > 50) {
          add = 50 + (add - 50) / 2;
        }
        if (add > 70) {
          add = 70 + (add - 70) / 2;
        }
        res += add;
        int guard = 100 - hp * 100 / res;
        return AppData.Clamp(guard, 0, 99);
      }
      /// <summary>
      /// Returns a percentage: 200 at a work value of 80 or more, 150 from 40, and 100 below that.
      /// </summary>
      public int GetMoveMagnifying() {
        int work = GetStatus(STATUS_WRK);
        if (work >= 80) {
          return 200;
        }
        if (work >= 40) {
          return 150;
        }
        return 100;
      }
      public int GetWorkMagnifying() {
        int work = GetStatus(STATUS_WRK);
        if (work >= 60) {
          return 2;
        }
        return 1;
      }
      /// <summary>
      /// Returns -1 when no skill is set.
      /// </summary>
      public int GetSkillType() {
        if (skill_ == -1) {
          return -1;
        }
        return apdat_.skillData_[skill_].type_;
      }
      public SkillData GetSkill() {
        if (skill_ == -1) {
          return null;
        }
        return apdat_.skillData_[skill_];
      }

      /// <summary>
      /// Offers a skill only if the skill has not been changed and the level is exactly 3, 6 or 9
      /// above the starting level; skills_ must hold an entry for each of those steps reached.
      /// </summary>
      public int GetAcquireSkill(int level) {
        if (changeSkill_) {
          return -1;
        }
        int dif = level - firstLevel_;
        if (dif == 3) {
          return skills_[1];
        } else if (dif == 6) {
          return skills_[2];
        } else if (dif == 9) {
          return skills_[3];
        }
        return -1;
      }

      /// <summary>
      /// Costs up to 200 are returned unchanged. Above 200, the excess is passed with the employ
      /// count from the save to Graph.Easing, added back to 200, and rounded down to a multiple of
      /// 10.
      /// </summary>
      public int GetCost() {
        if (cost_ <= 200) {
          return cost_;
        }
        int dif = cost_ - 200;
        int res = 200 + Graph.Easing(0, dif, 25, apdat_.save_.ints[AppData.SAVEI_EMPLOY_COUNT], 0);
        return (res / 10) * 10;
      }
        
      /// <summary>
      /// Returns the value of the first row whose shop id matches, or 0 when no row matches.
      /// </summary>
      public int GetAffinity(ChipModel shop) {
        for (int i = 0; i < affinities_.Length; i++) {
          if (affinities_[i][0] == shop.id_) {
            return affinities_[i][1];
          }
        }
        return 0;
      }
  }
}
