/*
 * Draws the game's menus, speech bubbles and map scene, and keeps small helpers for game time,
 * sorting and geometry. The main path is a per-list z-sort queue: callers clear a list, push
 * fixed-size int records with InsertGameObject, order them by depth with Zsort, then render them
 * with DrawZSortObjects. Each record is an int array whose slots hold type, id, depth, sprite,
 * frame, x, y, flag, layer and alpha. Records are reused across frames, so clearing only resets
 * the count. Several helpers return one shared scratch array that the next call overwrites, so
 * callers must copy the values if they need to keep them.
 */
using System;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;
using MeshManager = kairo.unity.graphics.MeshManager;

using battle;
using data;
using game;

namespace main {
    public partial class AppData {
        //枠で囲った選択肢呼出し
        //指定座標が box 左上になり，box 幅は文図列の長さで決まる．
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active,
                                int margin, bool cursor, FormBase form, int frame, int selectTextColor, bool shadow) {
            // The box is sized from the current font, so the string's pixel width and the font
            // height set the box dimensions before the anchor moves the origin.
            Font font = g.GetFont(null);
            int w = font.StringWidth(str);
            int h = font.GetHeight();
            // pos holds the top-left corner after the anchor is applied; every later coordinate,
            // including the returned rectangle, is measured from it.
            int[] pos = Graphics.GetAnchorPosition(x, y, w, h, anchor);
            int color = g.GetColor();
            // The highlight and the selected text color only appear when the owning form is on
            // top, so options on a covered form look inactive.
            if(active && IsTopForm(form)) {
                g.SetColor(COLOR_SELECT_BG);
                g.FillRect(pos[0] - margin, pos[1] - 1, w + margin * 2, h + 2);
                // For example, with w 40, h 12 and margin 4, the filled box is 48 by 14, starting
                // 4 pixels left of and 1 pixel above the text.
                if(color != Graphics.GetColorOfRGB(128, 128, 128)) {
                    color = selectTextColor;	//灰色文字でない場合は選択色に
                }
            }
            // The black copy is offset by one pixel and drawn first, so the real text lands on top
            // of it.
            if(shadow) {
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                g.DrawString(str, pos[0] + 1, pos[1] + 1);
            }
            g.SetColor(color);
            g.DrawString(str, pos[0], pos[1]);
            if(cursor && IsTopForm(form)) {
                // The cursor sits 7 pixels past the box's right edge, and the frame counter wraps
                // by the animation length of sprite 10, so the cursor loops for any frame value.
                resCom_.DrawSeb(g, pos[0] + w + margin + 7, pos[1] + 6, 10,
                    frame % resCom_.seb[10].GetMaxFrame());
            }
            // The returned rectangle matches the highlight area, margin included, whether or not
            // the highlight was drawn. The same array is returned on every call.
            drawSelect_tmp[0] = pos[0] - margin;
            drawSelect_tmp[1] = pos[1] - 1;
            drawSelect_tmp[2] = w + margin * 2;
            drawSelect_tmp[3] = h + 2;
            return drawSelect_tmp;
        }

        /// <summary>
        /// Fixed-width variant that draws no shadow.
        /// </summary>
        public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active,
            bool cursor, FormBase form, int frame) {
            return DrawSelect(g, str, x, y, w, anchor, active, cursor, form, frame, false);
        }

        //枠で囲った選択肢呼出し
        //文字列は左上から表示される．
        public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor,
            FormBase form, int frame, bool shadow) {
            // Unlike the first overload, the box here is exactly x to x + w and is not widened by
            // a margin. The highlight is not gated on IsTopForm, but the cursor is.
            Font font = g.GetFont(null);
            int h = font.GetHeight();
            int px = x;
            int py = y;
            //文字列表示座標決定
            if((anchor & 2) != 0) {
                px += w / 2;
            } else if((anchor & 4) != 0) {
                px += w;
            }
            if((anchor & 32) != 0) {
                py += h / 2;
            } else if((anchor & 64) != 0) {
                py += h;
            }
            int color = g.GetColor();
            if(active) {
                g.SetColor(COLOR_SELECT_BG);
                // The fill starts one pixel above y and is h + 2 tall. The returned rectangle
                // below is y and h, without that extra pixel.
                g.FillRect(x, y - 1, w, h + 2);
                if(color != Graphics.GetColorOfRGB(128, 128, 128)) {
                    color = COLOR_SELECT_TEXT;	//灰色文字でない場合は選択色に
                }
            }
            g.SetColor(color);
            // When neither bit 16 nor bit 64 of anchor is set, bit 32 is added, so text with no
            // vertical anchor bit is laid out with bit 32.
            if((anchor & 80) == 0) {
                anchor |= 32;
            }
            TextLayout.Draw(g, str, x, y, w, 12, color, 0, anchor);
            if(cursor && IsTopForm(form)) {
                // Same cursor placement rule as the margin overload, measured from the fixed box's
                // right edge.
                resCom_.DrawSeb(g, x + w + 7, y + 6, 10,
                    frame % resCom_.seb[10].GetMaxFrame());
            }
            drawSelect_tmp[0] = x;
            drawSelect_tmp[1] = y;
            drawSelect_tmp[2] = w;
            drawSelect_tmp[3] = h;
            return drawSelect_tmp;
        }

        public int GetMainBGM() {
            return RESSOUND_SND_MAIN1;
        }

        /// <summary>
        /// Adds the same amount to one [type][index] counter in every report set in recordReports_,
        /// so all of them change together.
        /// </summary>
        public void AddReport(int type, int index, long add) {
            for(int i = 0; i < recordReports_.Length; ++i) {
                recordReports_[i][type][index] += add;
            }
        }
        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        public static void Gc() {
        }

        //ソート(昇順)
        public static void Sort(int[] list) {
            // Sorts in place, smallest first.
            Sort(list, true);
        }

        //ソート
        public static void Sort(int[] list, bool order) {
            // Bubble sort that carries the smallest (or largest) remaining value from the end down
            // to position i on each pass. Only strict comparisons swap, so equal values keep their
            // order. Arrays of length 0 or 1 skip both loops.
            if(order) {
                for(int i = 0; i < list.Length - 1; i++) {
                    for(int j = list.Length - 1; j > i; j--) {
                        if(list[j-1] > list[j]) {
                            int t = list[j];
                            list[j] = list[j-1];
                            list[j-1] = t;
                        }
                    }
                }
            } else {
                for(int i = 0; i < list.Length - 1; i++) {
                    for(int j = list.Length - 1; j > i; j--) {
                        if(list[j-1] < list[j]) {
                            int t = list[j];
                            list[j] = list[j-1];
                            list[j-1] = t;
                        }
                    }
                }
            }
        }

        public int GetTime() {
            // save_.ints[7] is passed as the week and save_.ints[8] as the raw time to the
            // two-argument overload.
            return GetTime(save_.ints[7], save_.ints[8]);
        }

        public int GetHour() {
            // Integer division gives whole hours, truncating any partial hour.
            return GetTime() / TIME_HOUR;
        }

        //指定した週・時間のゲーム内時刻を返す
        public int GetTime(int week, int time) {
            int result = 0;
            // Only week % 4 counts, so weeks cycle every four, and each week adds 6 * TIME_HOUR.
            // For example, week 5 and time 40 give 1 * 6 * TIME_HOUR + 10.
            result += (week % 4) * 6 * TIME_HOUR;
            // The raw time is divided by 4 before it is added, so four raw units make one unit of
            // game time.
            result += time / 4;
            return result;
        }

        //現在のタイムゾーンを 0:昼 1:夕方 2:夜 で返す
        public int GetTimezone() {
            return GetTimezone(GetTime());
        }

        //指定した時間のタイムゾーンを 0:昼 1:夕方 2:夜 で返す
        public int GetTimezone(int time) {
            // Hours 9 to 16 give TIMEZONE_MORNING. Hours 20 and up, or 4 and below, give
            // TIMEZONE_NIGHT. The remaining hours 5 to 8 and 17 to 19 give TIMEZONE_EVENING.
            int h = time / TIME_HOUR;
            if (9 <= h && h <= 16) {
                return TIMEZONE_MORNING; //昼
            } else if (20 <= h || h <= 4) {
                return TIMEZONE_NIGHT; //夜
            } else {
                return TIMEZONE_EVENING; //夕方
            }
        }

        //夜なら true
        public bool CheckNight() {
            return (GetTimezone(GetTime()) == TIMEZONE_NIGHT);
        }

        //ある時間なら true
        public bool CheckNight(int time) {
            return (GetTimezone(time) == TIMEZONE_NIGHT);
        }

        public bool CheckLamp() {
            // The lamp window is wider than night in GetTimezone: it covers hour 19 and up and
            // hour 5 and below.
            int h = GetTime() / TIME_HOUR;
            if (19 <= h || h <= 5) {
                return true;
            } else {
                return false;
            }
        }

        //多角形の内外判定(奇遇数で判定)
        internal bool CheckPointInPolygon(int x, int y, int[][] aPoint) {
            // Counts signed crossings of a ray going right from (x, y) and reports inside when the
            // total is nonzero, so it follows a nonzero rule rather than plain parity. An empty
            // aPoint throws at aPoint[0].
            int i;
            bool d1;
            bool d2;
            int nCount;
            int[] posi;
            int[] posi2;

            posi = aPoint[0];
            // d1 and d2 record which side of x and y the current vertex is on (at or beyond the
            // point counts as true). They are carried into the next step so each vertex is
            // compared only once.
            d1 = posi[0] >= x;
            d2 = posi[1] >= y;
            nCount = 0;
            // The loop runs Length times, and i % Length wraps the last step back to vertex 0 to
            // close the polygon.
            for (i = 1; i < aPoint.Length + 1; ++i) {
                posi2 = aPoint[i % aPoint.Length];
                bool d12 = posi2[0] >= x;
                bool d22 = posi2[1] >= y;
                // Only edges whose ends lie on opposite sides of y can cross the ray. This also
                // makes the y difference in the division below nonzero.
                if (d2 != d22) {
                    // If both ends are on the same side of x, the edge crosses the ray only when
                    // both are at or right of x. No intersection needs computing.
                    if (d1 == d12) {
                        if (d1) {
                            nCount += d2 ? -1 : 1;
                        }
                    } else {
                        // The edge straddles x, so its x at height y is found by integer
                        // interpolation. The crossing counts if that x is at or right of the
                        // point.
                        if (x <= posi[0] + (posi2[0] - posi[0]) * (y - posi[1]) / (posi2[1] - posi[1])) {
                            // Edges going down and edges going up add opposite signs, so a ray
                            // that enters and leaves the polygon cancels to zero.
                            nCount += d2 ? -1 : 1;
                        }
                    }
                }
                posi = posi2;
                d1 = d12;
                d2 = d22;
            }
            return nCount != 0;
        }

        public void DrawFukidashiWindow(Graphics g, int x, int y, int width) {
            DrawFukidashiWindow(g, x, y, width, true);
        }

        public void DrawFukidashiWindow(Graphics g, int x, int y, int width, bool fukiTail) {
            int useWidth = width;
            // Widens to an even width plus 4, so halving is exact. For example, 31 becomes 36 and
            // 30 becomes 34.
            useWidth += useWidth % 2 + 4;
            // Frames 0 and 1 of the bubble sprite are the left and right caps, placed half the
            // padded width either side of the center x.
            resCom_.DrawSeb(g, x - useWidth / 2, y, RESCOM_SEB_FUKIDASHI_BASE, 0);
            resCom_.DrawSeb(g, x + useWidth / 2, y, RESCOM_SEB_FUKIDASHI_BASE, 1);
            int[] sprite = resCom_.seb[RESCOM_SEB_FUKIDASHI_BASE].GetSprite(2, 0);
            // Frame 2 is tiled across the padded width in steps of sprite[4]. The last tile is cut
            // to the remaining width so the body never overruns the right cap.
            for (int i = 0; i < useWidth; ) {
                int useWidth2 = sprite[4];
                if (i + useWidth2 > useWidth) {
                    useWidth2 = useWidth - i;
                }
                g.DrawImage(resCom_.img[sprite[1]], x - useWidth / 2 + i + sprite[6], y + sprite[7],
                    sprite[2], sprite[3], useWidth2, sprite[5]);
                i += useWidth2;
            }
            if (fukiTail) {
                // Frame 3 is drawn at the center x and is left out when fukiTail is false.
                resCom_.DrawSeb(g, x, y, RESCOM_SEB_FUKIDASHI_BASE, 3);
            }
        }

        public int GetFukidashiY(int y, int fukidashiId, int time) {
            // Ids at or beyond FUKIDASHITEXT's length keep the base y.
            if (fukidashiId >= FUKIDASHITEXT.Length) {
                return y;
            }
            // The type column of FUKIDASHIPARAM chooses the motion; any type not listed below
            // leaves y unchanged.
            int drawType = FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_TYPE];
            int useY = y;
            if (drawType == 1) //点滅
            {
                if (time < 16) {
                    // time / 4 % 2 alternates 0 and 1 every four ticks (time 0 to 3 gives y, 4 to
                    // 7 gives y - 1), and after tick 16 the bubble rests at y.
                    useY = y - (time / 4 % 2);
                }
            } else if (drawType == 2) {
                // Types 2 and 3 use the same Graph.Easing value, subtracted for type 2 and added
                // for type 3, so they move in opposite directions.
                useY = y - Graph.Easing(0, 3, 3, time, 0);
            } else if (drawType == 3) //自由落下(3pix)
            {
                useY = y + Graph.Easing(0, 3, 3, time, 0);
            } else if (drawType == 4) //浮遊
            {
                // Like type 1, but the one-pixel bob never stops.
                useY = y - (time / 4 % 2);
            }
            else if (drawType == 5) {
                useY = y - ClampMax(time, 4) + 2;
            }
            return useY;
        }

        public void DrawFukidashi(Graphics g, int x, int y, int fukidashiId, int time) {
            // Uses the same id guard as GetFukidashiY, so an out-of-range id draws nothing.
            if (fukidashiId >= FUKIDASHITEXT.Length) {
                return;
            }
            int drawType = FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_TYPE];
            int useY = GetFukidashiY(y, fukidashiId, time);
            string fukidashiText = FUKIDASHITEXT[fukidashiId];
            // Ids with no text draw a fixed sprite whose frame number is the id. Ids with text get
            // a window sized to the string.
            if (fukidashiText == null) {
                resCom_.DrawSeb(g, x, useY, RESCOM_SEB_FUKIDASHI, fukidashiId);
            } else {
                Font font = g.GetFont(null);
                int w = font.StringWidth(fukidashiText);
                DrawFukidashiWindow(g, x, useY, w);
                // A gray copy is drawn one pixel lower first, then the main copy goes on top in
                // red for warning bubbles and blue otherwise.
                g.SetColor(172, 172, 172);
                g.DrawString(FUKIDASHITEXT[fukidashiId], x, useY - 15 + 1, 2);
                if (FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_WARN] == 1) {
                    g.SetColor(255, 56, 56);
                } else {
                    g.SetColor(12, 69, 251);
                }
                g.DrawString(FUKIDASHITEXT[fukidashiId], x, useY - 15, 2);
                if (fukidashiId == FUKIDASHI_EFFHEAL_UP || fukidashiId == FUKIDASHI_EFFMAKE_UP || fukidashiId == FUKIDASHI_EFFSALE_UP) {
                    // The up arrow sits 10 pixels left of the text's right end, and the down arrow
                    // 18 pixels left, both 1 pixel above the text line.
                    resCom_.DrawSeb(g, x + w / 2 - 10, useY - 15 - 1, RESCOM_SEB_UP_DOWN, 0);
                }
                if (fukidashiId == FUKIDASHI_EFFHEAL_DOWN || fukidashiId == FUKIDASHI_EFFMAKE_DOWN || fukidashiId == FUKIDASHI_EFFSALE_DOWN) {
                    resCom_.DrawSeb(g, x + w / 2 - 18, useY - 15 - 1, RESCOM_SEB_UP_DOWN, 1);
                }
            }
        }

        public bool CheckFukidashiPriority(int src, int dest) {
            // True when src ranks at least as high as dest. Since only -1 ranks lower, this is
            // false only when src is -1 and dest is not.
            return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
        }

        public int GetFukidashiPriority(int fukidashi) {
            if (fukidashi == -1) {
                return -1;
            } else {
                return 0;
            }
        }

        public int[] GetEvenlyDivisionArea(int left, int right, int padding,
            int index, int max) {
            // A single slot takes the whole span with no padding.
            if(max == 1) {
                getEvenlyDivisionArea_tmp_[0] = left;
                getEvenlyDivisionArea_tmp_[1] = right;
                return getEvenlyDivisionArea_tmp_;
            }
            // Slot width excludes the max - 1 gaps. For example, left 0, right 100, padding 10,
            // max 3 gives w = 26, and index 1 spans 36 to 62. The shared result array is
            // overwritten on each call.
            int w = (right - left - padding * (max - 1)) / max;
            getEvenlyDivisionArea_tmp_[0] = left + index * (w + padding);
            getEvenlyDivisionArea_tmp_[1] = left + index * (w + padding) + w;
            return getEvenlyDivisionArea_tmp_;
        }

        public Human SearchHumanId(int id) {
            // Linear scan over the used part of allHumans_; it returns the first human whose id_
            // matches, or null if none does.
            for (int i = 0; i < allHumans_.elementCount; ++i) {
                Human human = (Human) allHumans_.elementData[i];
                if (human.id_ == id) {
                    return human;
                }
            }
            return null;
        }

        /// <summary>
        /// Sorts largest first in place, the same as Sort(list, false).
        /// </summary>
        public void BubbleSort(int[] list) {
            for (int i = 0; i < list.Length - 1; i++) {
                for (int j = list.Length - 1; j > i; j--) {
                    if (list[j-1] < list[j]) {
                        int t = list[j];
                        list[j] = list[j-1];
                        list[j-1] = t;
                    }
                }
            }
        }

        /// <summary>
        /// Only the counts are reset. Record arrays stay allocated and are overwritten by the next
        /// inserts.
        /// </summary>
        public void ClearZSortObjects() {
            for(int i = 0; i < ZLIST_END; ++i) {
                this.gameObjectSize_[i] = 0;
            }
        }
        public void ClearZSortObjects(int listId) {
            this.gameObjectSize_[listId] = 0;
        }

        
        public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame,
            int x, int y) {
            // Defaults are flag 0 and layer -1, with alpha filled as 0xff by the next overload.
            // The value 0xff is the one DrawZSortObjects treats as opaque and skips render-mode
            // changes for.
            InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0, -1);
        }
        public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame,
            int x, int y, int flag) {
            InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1, 0xff);
        }
        public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame,
            int x, int y, int flag, int layer) {
            InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, 0xff);
        }
        public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame,
            int x, int y, int flag, int layer, int alpha) {
            int[][] gameObjects = this.gameObjects_[zlist];
            int size = this.gameObjectSize_[zlist];
            // When the list is full, it grows by 100 slots. Old record references are copied, and
            // every new slot gets its own GOBJP_END-length array, so later inserts never allocate.
            if (gameObjects.Length <= size) {
                int[][] tmp = new int[gameObjects.Length + 100][];
                for (int i = 0; i < gameObjects.Length; ++i) {
                    tmp[i] = gameObjects[i];
                }
                for (int j = gameObjects.Length; j < tmp.Length; ++j) {
                    tmp[j] = new int[GOBJP_END];
                }
                // The grown array is written back to gameObjects_ so the next insert and the draw
                // see it.
                gameObjects = (this.gameObjects_[zlist] = tmp);
            }
            int[] obj = gameObjects[size];
            // Slot layout: 0 type, 1 id, 2 depth (the sort key), 3 sprite or resource code, 4
            // frame, 5 x, 6 y, 7 flag, 8 layer or packed range, 9 alpha.
            obj[0] = type;
            obj[1] = id;
            obj[2] = depth;
            obj[3] = seb;
            obj[4] = frame;
            obj[5] = x;
            obj[6] = y;
            obj[7] = flag;
            obj[8] = layer;
            obj[9] = alpha;
            this.gameObjectSize_[zlist]++;
        }

        public void DrawZSortObjects(Graphics g, int zlist) {
            // Draws every type.
            DrawZSortObjects(g, zlist, GOBJTYPEBITS_ALL);
        }

        /// <summary>
        /// Objects are drawn in stored order, so Zsort must run first for back-to-front depth
        /// order. Each object's depth is also passed to the mesh manager.
        /// </summary>
        public void DrawZSortObjects(Graphics g, int zlist, int typeBits) {
            Human human = null;
            Character chara = null;
            // If the caller has already set a blend mode, objects with their own alpha are skipped
            // rather than overriding it.
            bool useAlphaByColorRender = g.GetRenderModeOperator() != 0 ||
                g.GetRenderModeSrcRatio() != 0xff;
            // A missing save counts as high quality here. save_.ints[2] == 1 is the high-quality
            // setting, also returned by GetQualityLevel.
            bool high = save_ == null || save_.ints[2] == 1;
            int size = gameObjectSize_[zlist];
            int[][] objs = gameObjects_[zlist];
            MeshManager manager = g.GetMeshManager();
            for (int i = 0; i < size; ++i) {
                int[] obj = objs[i];
                int type = obj[0];
                // typeBits holds one bit per object type, 1 << type.
                if (!BitUtil.Check(typeBits, 1 << type)) {
                    continue;
                }
                if (obj[9] != 0xff && useAlphaByColorRender) {
                    continue;
                }
                if (obj[9] != 0xff) {
                    // An alpha of 1000 or more encodes alpha + 1000, clamped to 0 to 255, and
                    // forces the blended mode for any type. Types 14, 23 and 15 get that mode with
                    // a plain alpha, and the others get mode 0.
                    if (obj[9] >= 1000) {
                        int alpha = Clamp(obj[9] - 1000, 0, 0xff);
                        g.SetRenderMode(1, alpha, 0xff - alpha);
                    } else if (type == 14 || type == 23 || type == 15) {
                        g.SetRenderMode(1, obj[9], 0xff - obj[9]);
                    } else {
                        g.SetRenderMode(0, obj[9], 0);
                    }
                }
                manager.SetDepth(obj[2], false);
                switch (type) {
                case 0: //吹き出し
                    // For bubbles, the frame slot holds the bubble id and the layer slot holds the
                    // animation time.
                    DrawFukidashi(g, obj[5], obj[6], obj[4], obj[8]);
                    break;
                case 1: //人物
                    // The id slot is an index into allHumans_, not a human's id_. Humans with
                    // hideCount_ above zero are skipped.
                    human = (Human) this.allHumans_.elementData[obj[1]];
                    if(human.hideCount_ > 0) {
                        break;
                    }
                    MapChip mapChip = human.GetMapChip();
                    if(save_.ints[2] == 1 && mapChip.GetModelType() == 4) {
                        // Horizontal distance is halved before the length is taken. alpha =
                        // distance * 255 / 12, so a distance of 12 or more draws opaque and 6
                        // gives about 127.
                        float px = (mapChip.drawX_ + 30 - human.x_) / 2.0f;
                        float py = (mapChip.drawY_ + 15 - human.y_);
                        float magnify = FastMath.Sqrt(px * px + py * py);
                        int renderAlpha = (((int) (magnify * 255)) / 12);
                        if(renderAlpha < 0xff) {
                            g.PushRenderMode(1, renderAlpha, 0xff - renderAlpha);
                            DrawHuman(g, obj[5], obj[6],  obj[3], obj[4], human);
                            g.PopRenderMode();
                        } else {
                            DrawHuman(g, obj[5], obj[6],  obj[3], obj[4], human);
                        }
                    } else {
                        DrawHuman(g, obj[5], obj[6],  obj[3], obj[4], human);
                    }
                    break;
                case 2: //アイテム
                    // The sprite slot packs the resource index times 1000 plus the sprite index;
                    // for example, 2015 is sprite 15 of resChip_[2].
                    ResourceManager src = this.resChip_[obj[3] / 1000];
                    if(obj[1] == -1) {
                        Seb seb = src.seb[obj[3] % 1000];
                        // Layer -1 draws all layers. Otherwise the high 16 bits give the first
                        // layer and the low 16 bits give the end, which is not drawn.
                        if(obj[8] == -1) {
                            seb.DrawFrame(g, obj[5], obj[6], src.img, obj[4], -1);
                        } else {
                            int start = obj[8] >> 16;
                            int end = obj[8] & 0xffff;
                            for(int j = start; j < end; ++j) {
                                seb.DrawFrame(g, obj[5], obj[6], src.img, obj[4], j);
                            }
                        }
                    } else {
                        // A non-negative id packs part * 10000 + y * 100 + x, picking a map chip
                        // and a chip model. For example, 30512 is part 3, x 12, y 5.
                        int part   = (obj[1] / 10000);
                        int x      = (obj[1] % 10000) % 100;
                        int y      = (obj[1] % 10000) / 100;
                        bool isRotate = false;
                        if(isRotate) {
                            g.SetImageClip(0, 0, 240, (float)obj[6] + 15);
                        }
                        MapChip itemChip = map_.mapchips_[y][x];
                        ChipModel model = chipModels_[part];
                        Seb seb = src.seb[obj[3] % 1000];
                        if(obj[8] == -1) {
                            if (zlist == 1 || zlist == 2 || high) {
                                seb.DrawFrame(g, obj[5], obj[6], src.img, obj[4], -1);
                            } else {
                                seb.DrawFrame(g, obj[5], obj[6], src.img, obj[4], -1);
                            }
                        } else {
                            int start = obj[8] >> 16;
                            int end = obj[8] & 0xffff;
                            for(int j = start; j < end; ++j) {
                                seb.DrawFrame(g, obj[5], obj[6], src.img, obj[4], j);
                            }
                        }
                        // The image clip is cleared after every map-chip item.
                        g.ClearImageClip();
                    }
                    break;
                case 4: //共通SEB
                    // The layer slot is passed through to DrawFrame for shared sprites.
                    resCom_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resCom_.img, obj[4], obj[8]);
                    break;
                case 3: //GAME.SEB
                    resGame_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resGame_.img, obj[4], obj[8]);
                    break;
                case 5: //TILE
                    if(obj[9] != 0xff) {
                        // Tiles push their own blend around the draw and pop it after.
                        g.PushRenderMode(0, obj[9], 0xff - obj[9]);
                    }
                    resChip_[obj[3] / 1000].seb[obj[3] % 1000].DrawFrame(g, obj[5], obj[6],
                        resChip_[obj[3] / 1000].img, obj[4], obj[8]);
                    if(obj[9] != 0xff) {
                        g.PopRenderMode();
                    }
                    break;
                case 6: //ゲージウィンドウ
                    resGame_.DrawSeb(g, obj[5], obj[6], 32, 0);
                    // The frame slot is multiplied by 10 and passed with 1000, so a frame of 50
                    // gives 500 against 1000.
                    DrawSeb(g, obj[5], obj[6], resGame_.seb[32], resGame_.img, 1, obj[4] * 10, 1000);
                    break;
                case 7: //GAME.SEB
                    int[][] sp = resGame_.seb[31].GetSprites(obj[4]);
                    foreach (int[] sprite in sp) {
                        if(sprite[1] >= 0)
                        {
                            // Switches between image sprite[1] and sprite[1] + 1 every 12 counts of
                            // save_.ints[23]. Sprites with a negative image index are not drawn.
                            int image = sprite[1] + (save_.ints[23] / 12) % 2;
                            g.DrawImage(resGame_.img[image], obj[5] + sprite[6], obj[6] + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
                        }
                    }
                    break;
                case 8: //GADGET.DAT
                    int layerStart = 0;
                    // Layer -1 draws every layer. Otherwise, unlike item ranges, the low 16 bits
                    // are the first layer and the high 16 bits the last, and both ends are drawn.
                    int layerEnd = resGadget_.seb[obj[3]].GetLayersNum() - 1;
                    if(obj[8] != -1) {
                        layerStart = obj[8] & 0xffff;
                        layerEnd   = (obj[8] >> 16) & 0xffff;
                    }
                    for(int j = layerStart; j <= layerEnd; ++j) {
                        resGadget_.DrawSeb(g, obj[5], obj[6], obj[3], obj[4], j);
                    }
                    break;
                case 9: // SLOPE POLY
                    int slope = obj[3];
                    int cheightSize = 15;
                    // Slope -1 draws a flat diamond using altitude row 0 with zero height. The
                    // line color comes from the flag slot.
                    if(slope == -1) {
                        cheightSize = 0;
                    }
                    int[] altitude = Map.SLOPE_ALTITUDE[ClampMin(slope, 0)];
                    int x1 = obj[5];
                    int y1 = obj[6];
                    int cwidth = 30;
                    int cheight = 15;
                    int edges = obj[4];
                    g.SetColor(obj[7]);
                    if(obj[9] != 0xff) {
                        g.PushRenderMode(1, obj[9], 0xff - obj[9]);
                    }
                    // Each bit of edges draws one edge of a 60 x 30 diamond, with every corner raised
                    // by its altitude times 15. Bit 1 is top to right, 2 is right to bottom, 4 is
                    // bottom to left, and 8 is left to top.
                    if((edges & 0x01) != 0)
                    {
                        g.DrawLine(x1 + cwidth, y1 - altitude[0] * cheightSize,
                            x1 + cwidth * 2, y1 + cheight - altitude[1] * cheightSize, 1);
                    }
                    if((edges & 0x02) != 0)
                    {
                        g.DrawLine(x1 + cwidth * 2, y1 + cheight - altitude[1] * cheightSize,
                            x1 + cwidth, y1 + cheight * 2 - altitude[2] * cheightSize, 1);
                    }
                    if((edges & 0x04) != 0)
                    {
                        g.DrawLine(x1 + cwidth, y1 + cheight * 2 - altitude[2] * cheightSize,
                            x1, y1 + cheight - altitude[3] * cheightSize, 1);
                    }
                    if((edges & 0x08) != 0)
                    {
                        g.DrawLine(x1, y1 + cheight - altitude[3] * cheightSize,
                            x1 + cwidth, y1 - altitude[0] * cheightSize, 1);
                    }
                    if(obj[9] != 0xff) {
                        g.PopRenderMode();
                    }
                    break;
                case 10: //EquipActionSeb
                    resEquipAction_[0].seb[obj[3]].DrawFrame(g, obj[5], obj[6],
                        resEquipAction_[0].img, obj[4], obj[8]);
                    break;
                case 11: //BattleFighter
                    Fighter fighter = null;
                    // Id ranges pick the source list: below 1000 is ownFighters_, 1000-1999 is
                    // foeFighters_, 2000-2999 is viewFighters_, and 3000 and up is viewFighters2_. The
                    // index is always id % 1000.
                    if(obj[1] < 1000) {
                        fighter = (Fighter) this.frmAction_.ownFighters_.elementData[obj[1]];
                    } else if(obj[1] < 2000) {
                        fighter = (Fighter) this.frmAction_.foeFighters_.elementData[obj[1] % 1000];
                    } else if(obj[1] >= 3000) {
                        fighter = (Fighter) this.viewFighters2_.elementData[obj[1] % 1000];
                    } else {
                        if(viewFighters_ != null) {
                            fighter = (Fighter) this.viewFighters_.elementData[obj[1] % 1000];
                        }
                    }
                    DrawHuman(g, obj[5], obj[6], obj[3], obj[4], fighter);
                    break;
                case 12: //Body
                    // Any exception from the body draw is swallowed, so that object is simply not
                    // drawn.
                    try {
                        resBody_.DrawSeb(g, obj[5], obj[6], obj[3], obj[4]);
                    } catch (Exception) {
                    }
                    break;
                case 13: //BATTLE.SEB
                    resBattle_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resBattle_.img, obj[4], obj[8]);
                    break;
                case 14: //damage
                    // Damage numbers use the short DrawNumImage overload, with padding 0 and
                    // anchor 2.
                    DrawNumImage(g, obj[3], obj[4], obj[5], obj[6], 0, 2);
                    break;
                case 15: //FLIGHT.SEB
                    int[][] sp2 = resFlight_.seb[obj[3]].GetSprites(obj[4]);
                    for(int j = 0; j < sp2.Length; ++j) {
                        // The layer slot selects the image used for every sprite of the frame, and
                        // each sprite may flip.
                        DrawSebImage(g, obj[5], obj[6], sp2[j], resFlight_.img[obj[8]]);
                    }
                    break;
                case 16: //VOICE_BUBBLE.SEB
                    // The layer slot packs the clip's left x in the high 16 bits and its width in
                    // the low 16 bits. The clip spans 1024 pixels from y 0 and is popped right
                    // after the draw.
                    g.ClipRect(obj[8] >> 16 & 0xffff, 0, obj[8] & 0xffff, 1024, true);
                    resGame_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resGame_.img, obj[4], -1);
                    g.PopClip();
                    break;
                case 17: //STG_OBJECT
                    resStgObj_.DrawSeb(g, obj[5], obj[6], obj[3], obj[4]);
                    break;
                case 18: //Block
                    short[] tmp = null;
                    // The x slot packs block x and width, and the y slot packs y and height, as
                    // two shorts each, so values must fit in 16 bits.
                    tmp = BitUtil.Split(obj[5]);
                    int blockx  = tmp[0];
                    int blockw = tmp[1];
                    tmp = BitUtil.Split(obj[6]);
                    int blocky  = tmp[0];
                    int blockh = tmp[1];
                    g.SetColor(obj[3]);
                    // Frame 0 fills a rectangle. A positive frame fills the lower-right half
                    // triangle, and a negative frame fills the lower-left half.
                    if(obj[4] == 0) {
                        g.FillRect(blockx, blocky, blockw, blockh);
                    } else if(obj[4] > 0) { //justified bottom
                        g.FillTriangle(blockx, blocky + blockh, blockx + blockw, blocky, blockx + blockw, blocky + blockh);
                    } else if(obj[4] < 0) { //justified top
                        g.FillTriangle(blockx, blocky, blockx + blockw, blocky + blockh, blockx, blocky + blockh);
                    }
                    break;
                case 19: //Light
                    DrawLight(g, obj[5], obj[6], obj[3], obj[4], obj[8]);
                    break;
                case 20: //WorldMaps
                    resWorld_.DrawSeb(g, obj[5], obj[6], obj[3], obj[4]);
                    break;
                case 21: //Resident
                    DrawResident(g, obj[5], obj[6], obj[3], obj[4], obj[8]);
                    break;
                case 22: //Human
                    DrawHuman(g, obj[5], obj[6], obj[3], obj[4], obj[8]);
                    break;
                case 23: //Num
                    DrawNumImage(g, obj[3], obj[4], obj[5], obj[6], 0, 2);
                    break;
                case 24: //Gauge
                    // The id slot packs a map chip x and y as in items. The gauge shows that
                    // chip's building owner's power, 20 pixels wide and centered on x.
                    int chipXi = (obj[1] % 10000) % 100;
                    int chipYi = (obj[1] % 10000) / 100;
                    Building building = map_.mapchips_[chipYi][chipXi].GetBuilding();
                    Human owner = building.human_;
                    // Power and max are both scaled by 100 to include powerDecimal_. For example,
                    // power 3 with decimal 50 and max 10 gives 350 against 1000.
                    DrawGauge(g, obj[5] - 10, obj[6], 20, owner.power_ * 100 + owner.powerDecimal_, owner.GetPowerMax() * 100, resCom_.seb[RESCOM_SEB_LIFE_GAUGE]);
                    // A MAX marker is added once power reaches the maximum.
                    if(owner.power_ >= owner.GetPowerMax()) {
                        resCom_.DrawSebAnchor(g, obj[5], obj[6] + 2, RESCOM_SEB_MAX, 66);
                    }
                    break;
                case 25: //キャラクター下のキラキラした光
                    float x2 = obj[5];
                    float y2 = obj[6];
                    float width = 20;
                    float height = 10;
                    // Padding is divided by the screen scale, keeping the glow about the same on
                    // screen. At 100 it becomes x - 2, y - 7, 24 by 19; at 200 it becomes x - 4, y
                    // - 14, 28 by 28.
                    float scale = frmGame_.GetScale() / 100f;
                    y2 -= (5 / scale);
                    height += (5 / scale);
                    float expand = 2 / scale;
                    x2 = x2 - expand;
                    width = width + expand * 2;
                    y2 -= expand;
                    height = height + expand * 2;
                    g.SetRenderMode(1, 220, 35);
                    g.SetColor(COLOR_SELECT_BG);
                    g.FillRoundRect(x2, y2, width, height, 2);
                    // Resets the render mode right after, so the glow's blend never reaches later
                    // objects.
                    g.SetRenderMode();
                    break;
                }
                if(obj[9] != 0xff) {
                    // Objects with their own alpha leave the render mode reset, so the next object
                    // starts unblended.
                    g.SetRenderMode(0, 0xff, 0);
                }
            }
            // After the loop, the depth is set back to the front so later drawing is not placed at
            // the last object's depth.
            manager.SetDepthFront();
        }

        public void DrawLight(Graphics g, int x, int y, int seb, int frame, int lightType) {
            bool high = save_.ints[2] == 1;
            // Only light type 0 draws, and only at high quality. The seb and frame arguments are
            // not used.
            if(lightType == 0 && high) {
                int render_ratio = 0xff;
                render_ratio = Clamp(render_ratio, 0x00, 0xff);
                g.SetRenderMode(1, render_ratio, 0xff);
                g.SetColor(Graphics.GetColorOfRGB(64, 48, 32));
                // Three filled circles share one center, with radii 8, 14 and 50 and a darker
                // color for each larger one, all under one blend mode that is reset afterwards.
                g.FillArc(x - 8, y - 8, 16, 16, 0, 360);
                g.SetColor(Graphics.GetColorOfRGB(40, 32, 24));
                g.FillArc(x - 14, y - 14, 28, 28, 0, 360);
                g.SetColor(Graphics.GetColorOfRGB(20, 12, 8));
                g.FillArc(x - 50, y - 50, 100, 100, 0, 360);
                g.SetRenderMode(0, 0xff, 0);
            }
        }

        public void DrawSebImage(Graphics g, int x, int y, int[] sp, Image img) {
            // Slot 8 sets flip bit 1 and slot 9 sets flip bit 2, so both give mode 3. Any flip is
            // undone after the draw.
            int flipMode = sp[8] * 1 + sp[9] * 2;
            if (flipMode != 0) {
                g.SetFlipMode(flipMode);
            }
            g.DrawImage(img, x + sp[6], y + sp[7], sp[2], sp[3], sp[4], sp[5]);
            if (flipMode != 0) {
                g.SetFlipMode(0);
            }
        }

        public void Zsort(int zlist) {
            Zsort(zlist, true);
        }

        public void Zsort(int zlist, bool quick) {
            // Empty lists return at once, which also keeps QuickSort from getting an end index of
            // -1.
            if(gameObjectSize_[zlist] <= 0) {
                return;
            }
            if(quick) {
                QuickSort(gameObjects_[zlist], 0, gameObjectSize_[zlist] - 1);
            } else {
                // The bubble path orders by depth, smallest first, and keeps equal depths in
                // insertion order. The quick path does not keep that order.
                int[][] gos = gameObjects_[zlist];
                int count = gameObjectSize_[zlist];
                for (int i = 0; i < count - 1; i++) {
                    for (int j = count - 1; j > i; j--) {
                        if (gos[j][2] < gos[j - 1][2]) {
                            int[] tmp = gos[j];
                            gos[j] = gos[j - 1];
                            gos[j - 1] = tmp;
                        }
                    }
                }
            }
        }

        void QuickSort(int[][] a, int i, int j) {
            // A one-element range is done. Ranges where every depth is equal end when Pivot
            // returns -1.
            if(i == j) {
                return;
            }
            int p = Pivot(a, i, j);
            if (p != -1) {
                // Partition splits the range into depths below the pivot and depths at or above
                // it. k is the first index of the upper part, and both parts are sorted.
                int k = Partition(a, i, j, a[p][2]);
                QuickSort(a, i, k - 1);
                QuickSort(a, k, j);
            }
        }

        int Pivot(int[][] a, int i, int j) {
            // Skips depths equal to the first one. If every depth in the range matches, -1 means
            // nothing is left to sort.
            int k = i + 1;
            while(k <= j && a[i][2] == a[k][2]) ++k;
            if(k > j) return -1;
            // Taking the larger of the first two distinct depths keeps at least one element below
            // the pivot, so both parts are non-empty and the recursion always shrinks.
            if(a[i][2] >= a[k][2]) return i;
            return k;
        }

        int Partition(int[][] a, int i, int j, int x) {
            int l = i, r = j;
            // Swaps out-of-place pairs until the scans cross. For example, depths 3, 1, 2 with
            // pivot 3 become 2, 1, 3, and the split point 2 is returned.
            while(l <= r) {
                while(l <= j && a[l][2] < x)  ++l;
                while(r >= i && a[r][2] >= x) --r;
                if(l > r) break;
                int[] tmp = a[l];
                a[l] = a[r];
                a[r] = tmp;
            }
            return l;
        }

        public void AddPopupScriptBuffer(int[] script, int popId, string popMsg) {
            // A null script becomes an empty array and a null message becomes an empty string, so
            // every buffered entry is a full three-part Object array.
            if(script == null) {
                script = new int[0];
            }
            if(popMsg == null) {
                popMsg = string.Empty;
            }
            // popId is boxed as a JInteger inside the entry.
            popupScriptBuffer_.AddElement(new Object[] {script, new java.lang.JInteger(popId), popMsg});
        }

        public ChipModel ConvertRotateModel(ChipModel model) {
            // Returns the model it was given, including null.
            if(model == null) {
                return null;
            }
            return model;
        }

        public int[] GetContainRect(int x1, int y1, int w1, int h1,
            int x2, int y2, int w2, int h2) {
            // Clips the second rectangle to the first. For example, (0, 0, 100, 50) and (80, 40,
            // 40, 40) give (80, 40, 20, 10).
            int right = x2 + w2;
            if(right > x1 + w1) {
                right = x1 + w1;
            }
            int bottom = y2 + h2;
            if(bottom > y1 + h1) {
                bottom = y1 + h1;
            }
            if(x2 < x1) {
                x2 = x1;
            }
            if(y2 < y1) {
                y2 = y1;
            }
            w2 = right - x2;
            h2 = bottom - y2;
            // When the rectangles do not overlap, width or height is clamped to 0, but x2 and y2
            // can still lie outside the first rectangle.
            if(w2 < 0) {
                w2 = 0;
            }
            if(h2 < 0) {
                h2 = 0;
            }
            // The result goes into a shared array that the next call overwrites.
            getContainRect_tmp[0] = x2;
            getContainRect_tmp[1] = y2;
            getContainRect_tmp[2] = w2;
            getContainRect_tmp[3] = h2;
            return getContainRect_tmp;
        }

        public int GetQualityLevel() {
            // 1 is the value treated as high quality by DrawZSortObjects and DrawLight.
            return save_.ints[2];
        }

        public void DrawNumImage(Graphics g, int seb, long value, int x, int y)
        {
            // These overloads fill in an empty header and footer, padding 0 and anchor 1 unless
            // given.
            DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, 0, 1);
        }

        public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding)
        {
            DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, 1);
        }

        public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor)
        {
            DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, anchor);
        }

        public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y)
        {
            DrawNumImage(g, seb, header, value, footer, x, y, 0, 1);
        }

        public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding)
        {
            DrawNumImage(g, seb, header, value, footer, x, y, padding, 1);
        }
    }
}
