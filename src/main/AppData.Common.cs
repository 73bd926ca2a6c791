/*
 * Shared helpers of the partial AppData class: drawing money amounts and short-lived floating
 * money effects, writing and reading lists of Human objects and int scripts on streams, queuing
 * and throttling sound effects and switching background music, converting points between isometric
 * and top views, rotating points by quarter turns, updating the money balance, drawing outlines,
 * and drawing menu commands. Many methods return shared scratch arrays such as crossPointTmp_,
 * rotatePoint_tmp and drawCommand_tmp, which the next call overwrites, so callers must copy any
 * values they keep. AddEffectSurplus adds an effect, UpdateEffect advances it once per update and
 * DrawEffect draws it. Sound effects requested with PlaySe only play when PlaySeFinal runs. Each
 * Serialize method must be read back by its matching Deserialize method in the same order.
 */
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graph;
using kairo.unity.form;
using java.io;
using java.lang;
using data;
using game;
using form;

namespace main
{
    /**
     * アプリケーションデータ
     */
    public partial class AppData
    {
        /** エフェクトを追加する（残金） */
        public void AddEffectSurplus(int xi, int yi, int x, int y, int value)
        {
            // Element layout is {type, xi, yi, x, y, frame counter, amount}; DrawEffect reads x,
            // y, the counter and the amount, UpdateEffect advances the counter from 0, and xi and
            // yi are stored but read by neither.
            effect_.AddElement(new int[] {EFF_SURPLUS, xi, yi, x, y, 0, value});
        }

        /// <summary>
        /// Anchor 17 sets none of the bits 2, 4, 32 or 64 that DrawMoney tests, so the amount
        /// starts at x, y as given; sprite set 35 and the yen mark are the defaults.
        /// </summary>
        public void DrawMoney(Graphics g, int x, int y, int value)
        {
            DrawMoney(g, x, y, value, 17, 35);
        }

        /// <summary>
        /// Same defaults for sprite set 35 and the yen mark, but returns the X where the digits
        /// start.
        /// </summary>
        public int DrawMoney(Graphics g, int x, int y, int value, int anchor)
        {
            return DrawMoney(g, x, y, value, anchor, 35);
        }
        
        /** [Seb.SEB_NUM5_MONEY] [ゲーム] 
         * 【2008.12.20】返り値（金額を描画し始めたX座標）追加
         */
        public int DrawMoney(Graphics g, int x, int y, int value, int anchor, int seb)
        {
            return DrawMoney(g, x, y, value, anchor, seb, true);
        }
        
        /** [Seb.SEB_NUM5_MONEY] [ゲーム] 
         * 【2008.12.20】返り値（金額を描画し始めたX座標）追加
         */
        public int DrawMoney(Graphics g, int x, int y, int value, int anchor, int seb, bool yenMark)
        {
            // keta stays -1 unless the amount ends in at least two zeros and sprite set 35 is
            // used; otherwise it is the trailing zero count minus two, at most 6. Example: 500000
            // passes the tests for 100, 1000, 10000 and 100000 and fails at 1000000, giving 3.
            int keta = -1;
            if (value > 0 && seb == 35)
            {
                int tmp = 100;
                for (int i=0; i<7; i++)
                {
                    if (value%tmp == 0)
                    {
                        keta = i;
                    }
                    else
                    {
                        break;
                    }
                    tmp *= 10;
                }
            }
            
            // space is how many trailing characters of the comma-formatted text are cut: the
            // keta+2 zeros plus the commas between them. For 500000, keta 3 gives 5+5/3 = 6, so
            // '500,000' (7 characters) is cut to '5', and frame 3 of sprite set 36 stands in for
            // the removed zeros.
            int space = 0;
            if (keta != -1)
            {
                space = keta+2+(keta+2)/3;
            }
            
            // width counts 9 for the yen mark and 8 per digit; commas add nothing because they are
            // drawn over the next digit. It counts all digits, before the cut, and is used only
            // for the horizontal anchor shift.
            int width = 0;
            if (yenMark)
                width = 9;
            int num = 0;
            int len = 0;
            // Builds the digits lowest first into the shared buffer drawMoney_tmp1, putting a
            // comma before the fourth, seventh and later groups; the next loop reverses them into
            // drawMoney_tmp2. A value of 0 produces no characters, so only the yen mark is drawn.
            for (int tmp=value; tmp!=0; tmp/=10)
            {
                if (num > 0 && num%3 == 0)
                    drawMoney_tmp1[len++] = ',';
                drawMoney_tmp1[len] = '0'+(tmp%10);
                num++;
                len++;
            }
            for (int i=0; i<len; i++)
            {
                drawMoney_tmp2[i] = drawMoney_tmp1[len-i-1];
            }
            width += num*8;

            // Only the first set bit in the order 2, 4, 32, 64 is applied: 2 centres the text on
            // x, 4 right-aligns it on x, and 32 and 64 subtract 5 or 10 from y.
            if ((anchor & 2) != 0)
            {
                x -= width/2;
            }
            else if ((anchor & 4) != 0)
            {
                x -= width;
            }
            else if ((anchor & 32) != 0)
            {
                y -= 5;
            }
            else if ((anchor & 64) != 0)
            {
                y -= 10;
            }
            
            len -= space;
            
            // The yen mark is frame 11 of the same sprite set and is followed by an 11 pixel step.
            if (yenMark)
            {
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, 11, -1);
                x += 11;
            }
            int digitX = x;
            bool skip = false;
            // A comma does not move x; it sets skip, so frame 10 is drawn 2 pixels left of the
            // next digit, over the gap between the two digits.
            for (int i=0; i<len; i++)
            {
                char chr = (char)drawMoney_tmp2[i];
                if (chr == ',')
                {
                    skip = true;
                    continue;
                }
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, chr-'0', -1);
                if (skip)
                {
                    resCom_.seb[seb].DrawFrame(g, x-2, y, resCom_.img, 10, -1);
                    skip = false;
                }
                x += 8;
            }
            
            // Frame keta of sprite set 36 is drawn right after the last kept digit and stands for
            // the factor 10^(keta+2) that was cut.
            if (keta != -1)
            {
                resCom_.seb[36].DrawFrame(g, x, y, resCom_.img, keta, -1);
            }
            
            // digitX is the X after the yen mark, where the first digit starts. DrawEffect places its
            // icon relative to it.
            return digitX;
        }
        
        /** エフェクトを描画する */
        public void DrawEffect(Graphics g, int camX, int camY)
        {
            for (int i=0; i<effect_.elementCount; i++)
            {
                int[] data = (int[])effect_.elementData[i];
                
                // 残金
                if (data[0] == EFF_SURPLUS)
                {
                    // The drawn y is the start y minus an eased offset that depends on the frame
                    // counter data[5], minus 2, shifted by the camera.
                    int y = data[4] - Graph.Easing( 2, 10, 4, data[5], 100 ) - 2 - camY;
                    
                    // Anchor 2 centres the amount on the effect's x. The icon then goes 8 pixels
                    // left of the returned first digit and cycles through 4 frames, moving to the
                    // next one every 3 counter steps.
                    int digitX = DrawMoney(g, data[3] - camX, y, data[6], 2);
                    // パラメータアイコン
                    resCom_.DrawSeb(g, digitX-8, y-1, RESCOM_SEB_NUM5_MONEY, (data[5]/3)%4);
                }
            }
        }

        /** エフェクトを更新する */
        public void UpdateEffect()
        {
            // Walks backward so that RemoveElementAt(i) only shifts elements already visited. Each
            // call advances every effect's counter by one; surplus effects are removed once the
            // counter passes 20, on the 21st update, and other types are not removed here.
            for (int i=effect_.elementCount-1; i>=0; i--)
            {
                int[] data = (int[])effect_.elementData[i];
                int type = data[0];
                
                data[5]++;
                
                // 残金
                if ( type == EFF_SURPLUS && data[5] > 20 )
                {
                    effect_.RemoveElementAt(i);
                }
            }
        }

        /** 人間リストをシリアライズする */
        public void SerializeHumans(OutputStream os, FastVector humans)
        {
            // A null list is written as count -1 so that DeserializeHumans can return null instead
            // of an empty list.
            if ( humans == null )
            {
                StreamUtil.WriteInt(os, -1);
                return;
            }
            
            StreamUtil.WriteInt(os, humans.elementCount);
            for (int i=0; i<humans.elementCount; i++)
            {
                Human hum = (Human)humans.elementData[i];
                
                hum.Serialize(os);
            }
        }
        
        /** 人間リストをデシリアライズする */
        public FastVector DeserializeHumans(InputStream input)
        {
            // A count of zero, or a negative count other than -1, yields an empty list.
            int count = StreamUtil.ReadInt(input);
            
            if ( count == -1 )
                return null;
            
            // Every Human is created and added before any of them reads its data in the second
            // pass, so all list entries exist while each Deserialize runs; the stream must hold
            // them in the order SerializeHumans wrote them.
            FastVector humans = new FastVector();
            for (int i=0; i<count; i++)
            {
                Human hum = new Human();
                
                humans.AddElement(hum);
            }
            
            for (int i=0; i<humans.elementCount; i++)
            {
                Human hum = (Human)humans.elementData[i];
                
                hum.Deserialize(input);
            }
            
            return humans;
        }

        /** 台本リストをシリアライズする */
        public void SerializeScripts(OutputStream os, FastVector scripts)
        {
            // Layout is the script count, then for each script its length followed by its ints.
            // scripts and every entry must be non-null; unlike SerializeHumans there is no -1
            // marker.
            StreamUtil.WriteInt(os, scripts.elementCount);
            for (int i=0; i<scripts.elementCount; i++)
            {
                int[] script = (int[])scripts.elementData[i];
                StreamUtil.WriteInt(os, script.Length);
                for (int j=0; j<script.Length; j++)
                {
                    StreamUtil.WriteInt(os, script[j]);
                }
            }
        }
        
        /** 台本リストをデシリアライズする */
        public FastVector DeserializeScripts(InputStream input)
        {
            FastVector scripts = new FastVector();
            int count = StreamUtil.ReadInt(input);
            for (int i=0; i<count; i++)
            {
                // The length read here sizes the array, so the stream must follow the layout
                // SerializeScripts writes.
                int[] script = new int[StreamUtil.ReadInt(input)];
                for (int j=0; j<script.Length; j++)
                {
                    script[j] = StreamUtil.ReadInt(input);
                }
                scripts.AddElement(script);
            }
            
            return scripts;
        }

        /** 月を季節に変換する */
        public int GetSeason(int month)
        {
            // month is zero-based. After +1, months 3-5 give 0, 6-8 give 1 and 9-11 give 2; months
            // 12, 1 and 2 and any out-of-range value give 3. Example: month 8 becomes 9 and
            // returns 2.
            month += 1;
            if ( 3 <= month && month <= 5 )
            {
                return 0;
            }
            if ( 6 <= month && month <= 8 )
            {
                return 1;
            }
            if ( 9 <= month && month <= 11 )
            {
                return 2;
            }
            return 3;
        }

        /** BGMを再生する（-1 で停止）。 */
        public void PlayBgm(int bgm)
        {
            // -1 stops every track listed in BGM whose state is 2, then returns without starting
            // anything.
            if (bgm == -1)
            {
                for (int i=0; i<BGM.Length; i++)
                {
                    if (resSound_.sound[BGM[i]].GetState() == 2)
                    {
                        resSound_.sound[BGM[i]].Stop();
                    }
                }
                return;
            }
            // A requested track already in state 2 is left alone, so calling this every frame does
            // not restart it.
            if (resSound_.sound[bgm].GetState() == 2)
            {
                return;
            }
            
            // Otherwise every listed track in state 2 is stopped before the new one starts through
            // the shared SoundPlayer, so the new track does not overlap them.
            for (int i=0; i<BGM.Length; i++)
            {
                if (resSound_.sound[BGM[i]].GetState() == 2)
                {
                    resSound_.sound[BGM[i]].Stop();
                }
            }
            SoundPlayer player = SoundPlayer.GetInstance();
            player.Play(resSound_.sound[bgm]);
        }
        
        /** SEを再生する */
        public void PlaySe(int se)
        {
            // Records the sound as requested, with its 1-based request order for this frame; 0
            // means not requested. Requesting the same index twice keeps only the later order
            // number. Nothing plays until PlaySeFinal runs.
            playSeTable_[se] = 1+playSeCount_++;
        }

        /** SEを再生する（最終チェック） */
        public void PlaySeFinal()
        {
            // The scratch table is allocated once, with the same length as playSeTable_, and
            // reused on later calls.
            if (playSeFinal_table == null)
            {
                playSeFinal_table = new int[playSeTable_.Length];
            }
            int[] table = playSeFinal_table;
            
            long time = JSystem.CurrentTimeMillis();
            int count=0;
            for (int i=0; i<playSeTable_.Length; i++)
            {
                if (playSeTable_[i] == 0)
                    continue;
                
                // 0.15秒以上経過したら再生（150msの間に再生されたらキャンセル）
                if (time-playSeTime_[i] > 150)
                {
                    table[count] = i;
                    count++;
                }
                else
                {
                    // A request inside the 150 ms window is cleared here and is not retried on a
                    // later call.
                    playSeTable_[i] = 0;
                }
            }
            
            if (count == 0)
            {
                return;
            }
            
            SoundPlayer player = SoundPlayer.GetInstance();
            // 再生順にソート
            for (int i=0; i<count-1; i++)
            {
                // Bubble sort of the collected indices by ascending request order, which leaves
                // the most recently requested sound last.
                for (int j=count-1; j>i; j--)
                {
                    if (playSeTable_[table[j-1]] > playSeTable_[table[j]])
                    {
                        ArrayChange(table, j-1, j);
                    }
                }
            }
            
            // The loop starts at count-1, so only the last sorted entry, the latest request, is
            // played and timestamped; the reset below discards the other eligible requests.
            // Example: PlaySe(5) and then PlaySe(2) give orders 1 and 2, so only sound 2 plays.
            for (int i=ClampMin(count-1,0); i<count; i++)
            {
                playSeTime_[table[i]] = time;
                player.Play(resSound_.sound[table[i]]);
            }
            // Clearing the order counter and the table makes the next frame's requests start again
            // from order 1.
            playSeCount_ = 0;
            ArrayInit(playSeTable_, 0);
        }

        /** ジングルを再生する */
        public void PlayJingle(int jingle)
        {
            // The jingle goes to Main.SetJingle and is also queued as a sound effect, so it passes
            // through PlaySeFinal's 150 ms check and ordering as well.
            Main.SetJingle(resSound_.sound[jingle], 20);
            PlaySe(jingle);
        }
        
        /** 交点を求める */
        public int[] GetCrossPoint(int x1, int y1, int x2, int y2, bool side)
        {
            // Both points are converted to top-view coordinates, where one corner of the
            // axis-aligned rectangle they span is chosen and mapped back to isometric view. side
            // chooses (x2, y1) in top view; otherwise (x1, y2). The result is crossPointTmp_,
            // which the next call overwrites.
            int x1t = TransformTopViewX(x1, y1);
            int y1t = TransformTopViewY(x1, y1);
            int x2t = TransformTopViewX(x2, y2);
            int y2t = TransformTopViewY(x2, y2);
            
            if ( side )
            {
                crossPointTmp_[0] = TransformIsometricViewX(x2t, y1t);
                crossPointTmp_[1] = TransformIsometricViewY(x2t, y1t);
            }
            else
            {
                crossPointTmp_[0] = TransformIsometricViewX(x1t, y2t);
                crossPointTmp_[1] = TransformIsometricViewY(x1t, y2t);
            }
            return crossPointTmp_;
        }

        /** 交点を求める */
        public int[][] GetCrossPoint(int x1, int y1, int x2, int y2)
        {
            // Returns both corners at once in crossPoint2Tmp_: [0] is the (x2, y1) corner and [1]
            // the (x1, y2) corner in top view, each mapped back to isometric view.
            int x1t = TransformTopViewX(x1, y1);
            int y1t = TransformTopViewY(x1, y1);
            int x2t = TransformTopViewX(x2, y2);
            int y2t = TransformTopViewY(x2, y2);
            
            crossPoint2Tmp_[0][0] = TransformIsometricViewX(x2t, y1t);
            crossPoint2Tmp_[0][1] = TransformIsometricViewY(x2t, y1t);
            crossPoint2Tmp_[1][0] = TransformIsometricViewX(x1t, y2t);
            crossPoint2Tmp_[1][1] = TransformIsometricViewY(x1t, y2t);
            return crossPoint2Tmp_;
        }

        /** 日付から経過時間を求める */
        public int DateToTime(int year, int month, int day, int time)
        {
            // Multiplies the day count from DateToDays by 86400 and adds time as seconds. The day
            // argument is passed as DateToDays' third parameter and is multiplied by 7 there. The
            // int total stays in range only while the day count is at most 24855.
            return DateToDays(year, month, day)*24*60*60 + time;
        }
        
        /** 日付から経過日数を求める */
        public int DateToDays(int year, int month, int week)
        {
            // Uses a fixed calendar of 28-day months and 12-month, 336-day years; the third value
            // counts weeks. Example: year 1, month 2, week 3 gives 336 + 56 + 21 = 413.
            return year*336 + month*28 + week*7;
        }

        /** 金額を加算する（5桁金額に対応） */
        public long AddMoney(long add)
        {
            // Report category 7 is the default; -1 skips the report.
            return AddMoney(add, 7);
        }
        
        /** 金額を加算する（5桁金額に対応）【2008.02.12】 */
        public long AddMoney(long add, int report)
        {
            // The report is logged with type 0 for additions (SubMoney uses 1) before the balance
            // in save_.lngs[0] changes.
            if (report != -1)
            {
                apdat_.AddReport(0, report, add);
            }
            save_.lngs[0] = Clamp(save_.lngs[0]+add, long.MinValue, long.MaxValue);
            // When save_.ints[14] is 0, a new balance above sysSave_.lngs[2] becomes the stored
            // record, together with save_.strs[0].
            if (save_.ints[14] == 0)
            {
                if (save_.lngs[0] > sysSave_.lngs[2])
                {
                    sysSave_.strs[1] = save_.strs[0];
                    sysSave_.lngs[2] = save_.lngs[0];
                }
            }
            
            FormManager frmMan = FormManager.GetInstance();
            // Only when frmGame_ is not the top form are both of its offscreen buffers reset and
            // every form redrawn.
            if (frmMan.GetTopForm() != frmGame_)
            {
                frmGame_.ResetOffscreen();
                frmGame_.ResetOffscreenWorld();
                frmMan.DrawAllForms();
            }
            return save_.lngs[0];
        }
        
        /** 金額を減算する（5桁金額に対応） */
        public long SubMoney(long sub)
        {
            return SubMoney(sub, 7);
        }
        
        /** 金額を減算する（5桁金額に対応）【2008.02.12】 */
        public long SubMoney(long sub, int report)
        {
            // Mirrors AddMoney with report type 1, but a lower balance never changes the record in
            // sysSave_.
            if (report != -1)
            {
                apdat_.AddReport(1, report, sub);
            }
            save_.lngs[0] = Clamp(save_.lngs[0]-sub, long.MinValue, long.MaxValue);
            
            FormManager frmMan = FormManager.GetInstance();
            if (frmMan.GetTopForm() != frmGame_)
            {
                frmGame_.ResetOffscreen();
                frmGame_.ResetOffscreenWorld();
                frmMan.DrawAllForms();
            }
            return save_.lngs[0];
        }

        /** 点を回転させる */
        public int[] RotatePoint(int x, int y, int dir)
        {
            // Quarter turns: dir 1 maps (x, y) to (-y, x), dir 2 negates both and dir 3 maps to
            // (y, -x). Example: (3, 1) with dir 1 becomes (-1, 3). Any other dir leaves
            // rotatePoint_tmp holding the previous call's result.
            if ( dir == 0 )
            {
                rotatePoint_tmp[0] = x;
                rotatePoint_tmp[1] = y;
            }
            else if ( dir == 1 )
            {
                rotatePoint_tmp[0] = -y;
                rotatePoint_tmp[1] =  x;
            }
            else if ( dir == 2 )
            {
                rotatePoint_tmp[0] = -x;
                rotatePoint_tmp[1] = -y;
            }
            else if ( dir == 3 )
            {
                rotatePoint_tmp[0] =  y;
                rotatePoint_tmp[1] = -x;
            }
            
            return rotatePoint_tmp;
        }

        /** 点を回転させる（小数点対応バージョン） */
        public float[] RotatePoint(float x, float y, int dir)
        {
            // Same mapping as the int version, written into the separate rotatePointF_tmp buffer.
            if ( dir == 0 )
            {
                rotatePointF_tmp[0] = x;
                rotatePointF_tmp[1] = y;
            }
            else if ( dir == 1 )
            {
                rotatePointF_tmp[0] = -y;
                rotatePointF_tmp[1] =  x;
            }
            else if ( dir == 2 )
            {
                rotatePointF_tmp[0] = -x;
                rotatePointF_tmp[1] = -y;
            }
            else if ( dir == 3 )
            {
                rotatePointF_tmp[0] =  y;
                rotatePointF_tmp[1] = -x;
            }
            
            return rotatePointF_tmp;
        }

        /** 座標を回転させる */
        public int[] RotateCellPoint(int x, int y, int dir)
        {
            // y is scaled by 2.107 before the rotation and by 0.474 after it, a product of about
            // 0.9987. A negative result is shifted by 59 in x and by 58.996 in scaled y, then both
            // values are rounded half up. Example: (10, 5) with dir 1 becomes (-10.535, 10); x
            // shifts to 48.465 and y scales to 4.74, giving (48, 5).
            float[] point = RotatePoint(x*1.0f, y*2.107f, dir);
            if ( point[0] < 0 )
                point[0] += 59;
            if ( point[1] < 0 )
                point[1] += 58.996f;
            point[1] *= 0.474f;
            
            rotateCellPoint_tmp[0] = (int)(point[0] + 0.5f);
            rotateCellPoint_tmp[1] = (int)(point[1] + 0.5f);
            
            return rotateCellPoint_tmp;
        }
        
        /** 分岐以外のメニューフォームを全て削除する */
        public bool RemoveAllMenuForms()
        {
            // Walks the forms from the last index down and pops only SubForms whose IsMenu is
            // true; forms with another id and SubForms that are not menus stay. Always returns
            // true.
            FormManager frmMan = FormManager.GetInstance();
            int formNum = frmMan.GetFormsNum();
            
            // 全メニュー削除
            for (int i=formNum-1; i>=0; i--)
            {
                FormBase form = frmMan.GetForm(i);
                
                if ( form.GetId() != FORMID_SUB )
                    continue;
                
                SubForm sForm = (SubForm)form;
                if ( sForm.IsMenu() )
                {
                    frmMan.Pop(sForm);
                }
            }
            
            return true;
        }
        
        /** 文字や画像などに縁取り線をつける（Seb版）（色は(255,255,255)の方を変更する） */
        public void DrawOutline(Graphics g, int x, int y, Seb[] seb, Image[][] images, int[] frame, int[][] offset, int lineWidth, int color)
        {
            // The union bounding box of all sprites, each shifted by its offset, is built in rect
            // as {left, top, right, bottom}. seb must have at least one entry, and images, frame
            // and offset are indexed in step with it.
            int[] rect = new int[4];
            JSystem.Arraycopy(seb[0].GetBoundingRect(), 0, rect, 0, rect.Length);
            rect[0] += offset[0][0];
            rect[1] += offset[0][1];
            rect[2] += offset[0][0];
            rect[3] += offset[0][1];
            
            for (int i=1; i<seb.Length; i++)
            {
                int[] rect2 = seb[i].GetBoundingRect();
                int x1 = rect2[0] + offset[i][0];
                int y1 = rect2[1] + offset[i][1];
                int x2 = rect2[2] + offset[i][0];
                int y2 = rect2[3] + offset[i][1];
                
                if (x1 < rect[0])
                    rect[0] = x1;
                if (y1 < rect[1])
                    rect[1] = y1;
                if (x2 > rect[2])
                    rect[2] = x2;
                if (y2 > rect[3])
                    rect[3] = y2;
            }
            
            // The work area adds lineWidth on each side. Example: a union box from (-4, -6) to
            // (20, 10) with lineWidth 2 gives 28 by 20.
            int width = rect[2]-rect[0]+lineWidth*2;
            int height = rect[3]-rect[1]+lineWidth*2;
            
            // もし縁取りサイズよりも小さければ解放
            if (imgOutline1_ != null)
            {
                // The two shared buffers are replaced only when too small and never shrunk, so
                // they can be larger than width by height; only that top-left area is copied out
                // below.
                if (imgOutline1_.GetWidth() < width ||
                    imgOutline1_.GetHeight() < height)
                {
                    graOutline1_.Dispose(false);
                    graOutline1_ = null;
                    imgOutline1_.Dispose();
                    imgOutline1_ = null;
                    graOutline2_.Dispose(false);
                    graOutline2_ = null;
                    imgOutline2_.Dispose();
                    imgOutline2_ = null;
                }
            }
            // 指定されたサイズで作成
            if (imgOutline1_ == null)
            {
                imgOutline1_ = Image.CreateImage(width, height, Image.Format.ARGB8888, Image.Filter.NEAREST);
                graOutline1_ = imgOutline1_.GetGraphics();
                imgOutline2_ = Image.CreateImage(width, height, Image.Format.ARGB8888, Image.Filter.NEAREST);
                graOutline2_ = imgOutline2_.GetGraphics();
            }
            
            // 縁取り作成用レンダリング（src==#FFFFFF以外は消す）
            graOutline1_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
            graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
            graOutline1_.SetRenderMode(0, 0, 0);
            // Each sprite is stamped eight times, at each position of a 3x3 grid spaced lineWidth
            // apart except the centre, which spreads its silhouette by lineWidth in every
            // direction on the white background.
            for (int j=0; j<seb.Length; j++)
            {
                for (int i=0; i<3; i++)
                {
                    for (int k=0; k<3; k++)
                    {
                        if (i == 1 && k == 1)
                            continue;

                        seb[j].DrawFrame(graOutline1_, k*lineWidth-rect[0]+offset[j][0], i*lineWidth-rect[1]+offset[j][1], 
                                                    images[j], frame[j], -1);
                    }
                }
            }

            // 縁取り作成
            graOutline1_.SetRenderMode(0, 255, 0);
            // The second buffer is filled with the outline colour, and the stamped silhouette from
            // the first buffer is drawn over it with render mode 2.
            graOutline2_.SetColor(color);
            graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
            graOutline2_.SetRenderMode(2, 255, 255);
            graOutline2_.DrawImage(imgOutline1_, 0, 0, 0, 0, width, height);

            // 縁取り後の文字描画
            graOutline2_.SetRenderMode(0, 0, 0);
            // The sprites are drawn once more at the centre offset lineWidth, over the outline.
            for (int j=0; j<seb.Length; j++)
            {
                seb[j].DrawFrame(graOutline2_, lineWidth-rect[0]+offset[j][0], lineWidth-rect[1]+offset[j][1], 
                                            images[j], frame[j], -1);
            }
            graOutline2_.SetRenderMode(0, 255, 0);

            // Black pixels in the result become transparent. The result is then drawn to g, placed
            // so the sprites land at x, y relative to their bounding boxes.
            imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0,0,0));
            imgOutline2_.SetTransparentEnabled(true);

            g.DrawImage(imgOutline2_, x+rect[0]-lineWidth, y+rect[1]-lineWidth, 0, 0, width, height);
        }

        /** 文字や画像などに縁取り線をつける（Seb版）（色は(255,255,255)の方を変更する） */
        public void DrawOutline(Graphics g, int x, int y, Seb seb, Image[] images, int frame, int lineWidth, int color)
        {
            // Single-sprite form of the previous overload. It uses the sprite's own bounding box
            // with no offsets and shares the same outline buffers.
            int[] rect = seb.GetBoundingRect();
            
            int width = rect[2]-rect[0]+lineWidth*2;
            int height = rect[3]-rect[1]+lineWidth*2;
            
            // もし縁取りサイズよりも小さければ解放
            if (imgOutline1_ != null)
            {
                if (imgOutline1_.GetWidth() < width ||
                    imgOutline1_.GetHeight() < height)
                {
                    graOutline1_.Dispose(false);
                    graOutline1_ = null;
                    imgOutline1_.Dispose();
                    imgOutline1_ = null;
                    graOutline2_.Dispose(false);
                    graOutline2_ = null;
                    imgOutline2_.Dispose();
                    imgOutline2_ = null;
                }
            }
            // 指定されたサイズで作成
            if (imgOutline1_ == null)
            {
                imgOutline1_ = Image.CreateImage(width, height, Image.Format.ARGB8888, Image.Filter.NEAREST);
                graOutline1_ = imgOutline1_.GetGraphics();
                imgOutline2_ = Image.CreateImage(width, height, Image.Format.ARGB8888, Image.Filter.NEAREST);
                graOutline2_ = imgOutline2_.GetGraphics();
            }
            
            // 縁取り作成用レンダリング（src==#FFFFFF以外は消す）
            graOutline1_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
            graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
            graOutline1_.SetRenderMode(0, 0, 0);
            for (int i=0; i<3; i++)
            {
                for (int j=0; j<3; j++)
                {
                    if (i == 1 && j == 1)
                        continue;

                    seb.DrawFrame(graOutline1_, j*lineWidth-rect[0], i*lineWidth-rect[1], 
                                                images, frame, -1);
                }
            }

            // 縁取り作成
            graOutline1_.SetRenderMode(0, 255, 0);
            graOutline2_.SetColor(color);
            graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
            graOutline2_.SetRenderMode(2, 255, 255);
            graOutline2_.DrawImage(imgOutline1_, 0, 0, 0, 0, width, height);

            // 縁取り後の文字描画
            graOutline2_.SetRenderMode(0, 0, 0);
            seb.DrawFrame(graOutline2_, lineWidth-rect[0], lineWidth-rect[1], 
                                        images, frame, -1);
            graOutline2_.SetRenderMode(0, 255, 0);

            imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0,0,0));
            imgOutline2_.SetTransparentEnabled(true);

            g.DrawImage(imgOutline2_, x+rect[0]-lineWidth, y+rect[1]-lineWidth, 0, 0, width, height);
        }
        
        /** 文字や画像などに縁取り線をつける（色は(255,255,255)の方を変更する） */
        public void DrawOutline(Graphics g, int x, int y, Image img, int u, int v, int w, int h, int lineWidth, int color)
        {
            // Unlike the sprite overloads, this one creates two images of w+2*lineWidth by
            // h+2*lineWidth on every call and disposes them at the end. x, y is where the top-left
            // of the u, v, w, h source region lands.
            Image imgOutline1 = Image.CreateImage(w+lineWidth*2, h+lineWidth*2, Image.Format.ARGB8888, Image.Filter.NEAREST);
            Graphics graOutline1 = imgOutline1.GetGraphics();
            Image imgOutline2 = Image.CreateImage(imgOutline1.GetWidth(), imgOutline1.GetHeight(), Image.Format.ARGB8888, Image.Filter.NEAREST);
            Graphics graOutline2 = imgOutline2.GetGraphics();
            
            // 縁取り作成用レンダリング（src==#FFFFFF以外は消す）
            graOutline1.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
            graOutline1.FillRect(0, 0, imgOutline1.GetWidth(), imgOutline1.GetHeight());
            graOutline1.SetRenderMode(0, 0, 0);
            for (int i=0; i<3; i++)
            {
                for (int j=0; j<3; j++)
                {
                    if (i == 1 && j == 1)
                        continue;

                    graOutline1.DrawImage(img, j*lineWidth, i*lineWidth, u, v, w, h);
                }
            }

            // 縁取り作成
            graOutline1.SetRenderMode(0, 255, 0);
            graOutline2.SetColor(color);
            graOutline2.FillRect(0, 0, imgOutline2.GetWidth(), imgOutline2.GetHeight());
            graOutline2.SetRenderMode(2, 255, 255);
            graOutline2.DrawImage(imgOutline1, 0, 0);

            // 縁取り後の文字描画
            graOutline2.SetRenderMode(0, 0, 0);
            graOutline2.DrawImage(img, lineWidth, lineWidth, u, v, w, h);
            graOutline2.SetRenderMode(0, 255, 0);

            imgOutline2.SetTransparentColor(Graphics.GetColorOfRGB(0,0,0));
            imgOutline2.SetTransparentEnabled(true);

            g.DrawImage(imgOutline2, x-lineWidth, y-lineWidth);
            
            graOutline1.Dispose(false);
            imgOutline1.Dispose();
            graOutline2.Dispose(false);
            imgOutline2.Dispose();
        }
        
        /** データを配列サイズ=data.idに調整する（欠番に対応するのに最大値をとらないといけないので少し時間がかかる） */
        public BaseData[] AdjustDataList(BaseData[] list, int id)
        {
            // 配列の最大値を求める
            int max = 0;
            // Finds the highest id_. The new array gets max+1 slots, so every id is a valid index
            // and missing ids stay null. Example: ids 0, 3 and 1 give length 4, with slot 2 null.
            for (int i=0; i<list.Length; i++)
            {
                if (max < list[i].id_)
                {
                    max = list[i].id_;
                }
            }
            max++;

            BaseData[] newList = null;
            // Only these five ids create an array; for any other id newList stays null. The array
            // has the concrete element type, so storing an entry of another BaseData subclass
            // throws ArrayTypeMismatchException.
            if (id == DATA_CHIP)
                newList = new ChipModel[max];
            if (id == DATA_EVENT)
                newList = new EventData[max];
            if (id == DATA_TERRITORY)
                newList = new TerritoryData[max];
            if (id == DATA_MOTIONSET)
                newList = new MotionSetData[max];
            if (id == DATA_STGOBJ)
                newList = new StageObjectData[max];
            
            // idを添え字に指定して代入する
            for (int i=0; i<list.Length; i++)
            {
                // With duplicate ids the later entry is kept; a negative id_ throws.
                newList[list[i].id_] = list[i];
            }
            
            return newList;
        }
        
        /** 時間帯かどうか */
        public static bool CheckTimeZone(int time, int start, int end)
        {
            // Half-open range from start up to, but not including, end. When start > end it wraps
            // around: start 22, end 5 accepts 23 and 3 but not 12. When start equals end, no time
            // matches.
            return ( ( start <= end ) ? ( time-start >= 0 && end-time > 0 ) : ( time-start >= 0 || end-time > 0 ) );
        }
        
        /** 配列の添え字を検索 */
        public static int Search(int[] array, int key)
        {
            // Returns the first matching index; a null array gives -1.
            if ( array == null )
                return -1;
            
            for (int i=0; i<array.Length; i++)
            {
                if ( array[i] == key )
                    return i;
            }
            return -1;
        }
        
        /** 配列の添え字を検索 */
        public static int Search(int[] array, int key, int none)
        {
            // A null array returns -1, not none; none is returned only when a non-null array has
            // no match.
            if ( array == null )
                return -1;
            
            for (int i=0; i<array.Length; i++)
            {
                if ( array[i] == key )
                    return i;
            }
            return none;
        }
        
        /** 配列の添え字を検索 */
        public static int Search(string[] array, string key)
        {
            if ( array == null )
                return -1;
            
            for (int i=0; i<array.Length; i++)
            {
                // A null key matches a null entry.
                if ( array[i] == key || ( array[i] != null && array[i].Equals(key) ) )
                    return i;
            }
            return -1;
        }
        
        /** 配列の添え字を検索 */
        public static int Search(string[] array, string key, int none)
        {
            if ( array == null )
                return -1;
            
            for (int i=0; i<array.Length; i++)
            {
                if ( array[i] == key || ( array[i] != null && array[i].Equals(key) ) )
                    return i;
            }
            return none;
        }

        /** 人間が滞在する場所を検索 */
        public Human SearchHuman(int chara)
        {
            // Searches allHumans_.
            return SearchHuman(chara, allHumans_);
        }

        /** 人間が滞在する場所を検索 */
        public Human SearchHuman(int chara, FastVector humans)
        {
            // Returns the first Human with the given characterIndex_, or null when none matches;
            // humans must not be null.
            int index = SearchHumanIndex(chara, humans);
            if (index == -1)
            {
                return null;
            }
            return (Human)humans.elementData[index];
        }
        
        /** 人間が滞在する場所を検索 */
        public int SearchHumanIndex(int chara)
        {
            return SearchHumanIndex(chara, allHumans_);
        }

        /** 人間が滞在する場所を検索 */
        public int SearchHumanIndex(int chara, FastVector humans)
        {
            // Linear scan; if several Humans share a characterIndex_, the first one wins.
            for (int i=0; i<humans.elementCount; i++)
            {
                Human hum = (Human)humans.elementData[i];
                if ( hum.characterIndex_ == chara )
                {
                    return i;
                }
            }
            return -1;
        }
        
        /** コマンドを描画する */
        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame)
        {
            // The default selected text colour is COLOR_COMMAND_TEXT, with no TextFormat.
            return DrawCommand(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT);
        }

        /** コマンドを描画する（LanguageFormat対応版） */
        public int[] DrawCommand(TextFormat lf, Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame)
        {
            return DrawCommand(lf, g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT);
        }

        /** コマンドを描画する（文字色指定版） */
        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor)
        {
            return DrawCommand(null, g, str, x, y, anchor, active, margin, cursor, form, frame, selectTextColor);
        }

        /** コマンドを描画する（LanguageFormat対応 ＆ 文字色指定版） */
        public int[] DrawCommand(TextFormat lf, Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor)
        {
            // lf changes font size, position and anchor only for non-Japanese languages when a
            // TextFormat is given. The size is changed on the Font object taken from g and is
            // restored before returning.
            int oldFontSize = -1;
            Font oldFont = g.GetFont(null);
            if (!Language.Japanese() && lf != null)
            {
                if (lf.GetFont() != -1 && lf.GetFont() != oldFont.GetSize())
                {
                    oldFontSize = oldFont.GetSize();
                    oldFont.SetSize(lf.GetFont());
                    g.SetFont(oldFont);
                }
                x = (int)lf.GetX(x);
                y = (int)lf.GetY(y);
                anchor = lf.GetAnchor(anchor);
            }

            int w = oldFont.StringWidth(str);
            int h = oldFont.GetHeight();
            
            // GetAnchorPosition turns x, y and the anchor into the text's top-left corner in anc.
            int[] anc = Graphics.GetAnchorPosition(x, y, w, h, anchor);
            
            int color = g.GetColor();
            // アクティブ
            if ( active && IsTopForm(form) )
            {
                // The highlight needs both active and form on top. It extends margin pixels past
                // the text on each side and 1 pixel above and below.
                g.SetColor(COLOR_COMMAND_BG);
                g.FillRect(anc[0]-margin, anc[1]-1, w+margin*2, h+2);
                
                // Text drawn in grey (128, 128, 128) keeps that colour; any other colour switches
                // to selectTextColor.
                if ( color != Graphics.GetColorOfRGB(128, 128, 128) )
                {
                    color = selectTextColor;
                }
            }
            
            // g stays set to this text colour after the call.
            g.SetColor(color);
            g.DrawString(str, anc[0], anc[1]);
            
            if ( cursor && IsTopForm(form) )
            {
                // The cursor, sprite set 10, sits 7 pixels right of the highlight and loops
                // through its frames using frame.
                resCom_.DrawSeb(g, anc[0]+w+margin+7, anc[1]+6, 10, frame%resCom_.seb[10].GetMaxFrame());
            }
            
            if (oldFontSize != -1)
            {
                oldFont.SetSize(oldFontSize);
                g.SetFont(oldFont);
            }
            
            // Returns the shared drawCommand_tmp, which is 4 pixels wider than the highlight on
            // each side and 1 pixel taller at top and bottom. Example: text 40 by 12 at (100, 50)
            // with margin 6 is highlighted at (94, 49, 52, 14) and returns (90, 48, 60, 16).
            drawCommand_tmp[0] = anc[0]-margin-4;
            drawCommand_tmp[1] = anc[1]-1-1;
            drawCommand_tmp[2] = w+margin*2+8;
            drawCommand_tmp[3] = h+2+2;
            return drawCommand_tmp;
        }
        
        /** コマンドを描画する（fmtを使える簡易バージョン） */
        public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame)
        {
            // Fixed-width variant: the highlight and the returned rect run exactly from x to x+w.
            // Highlighting depends on active alone, while the cursor still needs form on top.
            Font font = g.GetFont(null);
            int fontHeight = font.GetHeight();
            
            int color = g.GetColor();
            // アクティブ
            if ( active )
            {
                g.SetColor(COLOR_COMMAND_BG);
                g.FillRect(x, y-1, w, fontHeight+2);
                
                if ( color != Graphics.GetColorOfRGB(128, 128, 128) )
                {
                    color = COLOR_COMMAND_TEXT;
                }
            }
            
            g.SetColor(color);
            // If neither bit 16 nor bit 64 of anchor is set, bit 32 is added before TextLayout
            // draws the text.
            if ((anchor & 80) == 0)
                anchor |= 32;
            TextLayout.Draw(g, str, x, y, w, 12, color, 0,
                anchor);
            
            if ( cursor && IsTopForm(form) )
            {
                resCom_.DrawSeb(g, x+w+7, y+6, 10, frame%resCom_.seb[10].GetMaxFrame());
            }
            
            // Returns the highlight rect in the shared drawCommand_tmp.
            drawCommand_tmp[0] = x;
            drawCommand_tmp[1] = y-1;
            drawCommand_tmp[2] = w;
            drawCommand_tmp[3] = fontHeight+2;
            return drawCommand_tmp;
        }

        /** セレクトコマンドを描画する */
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame)
        {
            // The defaults are COLOR_SELECT_TEXT and no shadow.
            return DrawSelect(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_SELECT_TEXT, false);
        }

        /** セレクトコマンドを描画する（文字色指定版） */
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor)
        {
            // Passes the given text colour with no shadow.
            return DrawSelect(g, str, x, y, anchor, active, margin, cursor, form, frame, selectTextColor, false);
        }

        /** セレクトコマンドを描画する（文字色指定・影付き版） */
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, bool shadow)
        {
            // Uses COLOR_SELECT_TEXT with the given shadow flag.
            return DrawSelect(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_SELECT_TEXT, shadow);
        }
    }
}
