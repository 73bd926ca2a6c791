/*
 * Holds helper logic for a partial game-data class: it draws digit strings and meters from sprite
 * sets, keeps a registry of humans in one list of all humans plus one list per type, and manages
 * short-lived effects stored as int arrays in objects_. Effects are added as records, advanced and
 * culled by UpdateEffect3D, then turned into game objects by DrawEffect3D each frame. Queue
 * helpers scan the human lists to count, rank and place humans waiting at a map tile or building.
 * Several methods return a shared buffer field that the next call overwrites, so callers must copy
 * a result they keep. LoadTakeData must run before SaveTakeData, because it creates the flag
 * arrays that saving writes.
 */
using System;
using java.lang;
using kairo.common.cfg;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using form;

namespace main
{

    public partial class AppData
    {
        /// <summary>
        /// Draws the header, an optional minus sign, the digits of value and the footer as one row
        /// of equal cells. Each character maps to sprite frame c - '0', and a space advances x
        /// without drawing. Anchor bit 2 centres horizontally and bit 4 right-aligns; bit 32
        /// centres vertically and bit 64 bottom-aligns. Example: value -305 with no header or
        /// footer gives 3 digits plus the sign, so 4 cells; with width 8 and padding 1 the row is 4
        /// * 9 - 1 = 35 pixels wide.
        /// </summary>
        public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor)
        {
            // Entries 4 and 5 of frame 0 in sprite set seb give the cell width and height, and
            // every glyph is laid out with that size.
            int[] sprite1 = resCom_.seb[seb].GetSprite(0, 0);
            int width = sprite1[4];
            int height = sprite1[5];
            bool minus = value < 0;
            if (value < 0)
            {
                value *= -1;
            }
            long len = 1;
            long div = 1;
            long v = value;
            // Counts the digits and leaves div at the highest power of ten in value. For 305, v
            // goes 305, 30, 3, so len is 3 and div is 100. A value of 0 keeps len 1 and div 1, so
            // a single "0" is drawn.
            while (v / 10 > 0)
            {
                v /= 10;
                div *= 10;
                len++;
            }
            long netWidth = len + StringEx.Length(header) + StringEx.Length(footer);
            if (minus)
            {
                netWidth++;
            }
            // Converts the cell count to pixels; padding sits only between cells, so one padding
            // is removed at the end.
            netWidth = netWidth * (width + padding) - padding;
            if ((anchor & 2) != 0)
            {
                x -= (int)(netWidth / 2);
            }
            else if ((anchor & 4) != 0)
            {
                x -= (int)netWidth;
            }
            if ((anchor & 32) != 0)
            {
                y -= height / 2;
            }
            else if ((anchor & 64) != 0)
            {
                y -= height;
            }
            for (int i = 0; i < StringEx.Length(header); i++)
            {
                char c = StringEx.CharAt(header, i);
                if (c != ' ')
                {
                    resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c - '0', -1);
                }
                x += width + padding;
            }
            // The minus sign uses frame 45 and is drawn only when the sprite set has more than 45
            // frames; otherwise it is omitted and x does not advance, although netWidth already
            // counted its cell.
            if (minus && 45 < resCom_.seb[seb].GetMaxFrame())
            {
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, 45, -1);
                x += width + padding;
            }
            v = value;
            for (int i = 0; i < len; i++)
            {
                // v / div is the leading digit, v %= div drops it and div /= 10 moves to the next
                // place. For 305 this emits 3, then 0 (from 5 / 10), then 5.
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, (int)(v / div), -1);
                v %= div;
                div /= 10;
                x += width + padding;
            }
            for (int i = 0; i < StringEx.Length(footer); i++)
            {
                char c = StringEx.CharAt(footer, i);
                if (c != ' ')
                {
                    resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c - '0', -1);
                }
                x += width + padding;
            }
        }

        /// <summary>
        /// Anchor 17 contains none of the bits 2, 4, 32 or 64, so the string is drawn with its
        /// top-left corner at (x, y).
        /// </summary>
        public int DrawNumImage(Graphics g, int seb, string value, int x, int y)
        {
            return DrawNumImage(g, seb, value, x, y, 0, 17);
        }

        public int DrawNumImage(Graphics g, int seb, string value, int x, int y, int padding)
        {
            return DrawNumImage(g, seb, value, x, y, padding, 17);
        }

        /// <summary>
        /// Draws each character of value as sprite frame c - '0', positioned with the same anchor
        /// bits as the numeric overload, and returns the pixel width. An empty string draws nothing
        /// and returns -padding.
        /// </summary>
        public int DrawNumImage(Graphics g, int seb, string value, int x, int y, int padding, int anchor)
        {
            int[] sprite1 = resCom_.seb[seb].GetSprite(0, 0);
            int width = sprite1[4];
            int height = sprite1[5];
            int netWidth = StringEx.Length(value) * (width + padding) - padding;
            if ((anchor & 2) != 0)
            {
                x -= netWidth / 2;
            }
            else if ((anchor & 4) != 0)
            {
                x -= netWidth;
            }
            if ((anchor & 32) != 0)
            {
                y -= height / 2;
            }
            else if ((anchor & 64) != 0)
            {
                y -= height;
            }
            for (int i = 0; i < StringEx.Length(value); i++)
            {
                char c = StringEx.CharAt(value, i);
                if (c != ' ')
                {
                    resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c - '0', -1);
                }
                x += width + padding;
            }
            return netWidth;
        }

        /// <summary>
        /// Adds the new human to allHumans_ and to the list for its type; humans_[type] must
        /// already exist.
        /// </summary>
        public Human CreateHuman(int type, int charaIndex)
        {
            Human human = new Human(type, charaIndex);
            allHumans_.AddElement(human);
            humans_[type].AddElement(human);
            return human;
        }

        /// <summary>
        /// Ignores null. Otherwise it sets state 4, drops the human from focus and from building
        /// references, unlinks its workshop, removes it from both lists and disposes it. Any
        /// exception is caught and logged only when Config.PRINT is set, so a failure partway
        /// through leaves the remaining steps undone.
        /// </summary>
        public void RemoveHuman(Human human)
        {
            if (human == null)
            {
                return;
            }
            try
            {
                human.ChangeState(4);
                // focus delete
                if (frmGame_.focus_ == human)
                {
                    frmGame_.focus_ = null;
                }
                // chip refer delete
                for (int i = 0; i < map_.modelTable_.Length && i < chipModels_.Length; i++)
                {
                    if (chipModels_[i] == null || map_.modelTable_[i].Size() == 0)
                    {
                        continue;
                    }
                    ChipModel model = chipModels_[i];
                    if (!model.Check(32768))
                    {
                        continue;
                    }
                    for (int j = 0; j < map_.modelTable_[i].Size(); j++)
                    {
                        Building building = (Building)map_.modelTable_[i].ElementAt(j);
                        if (building.human_ == human)
                        {
                            building.human_ = null;
                        }
                    }
                }
                human.workshop_ = null;
                allHumans_.RemoveElement(human);
                // Removal from the per-type list relies on human.type_ still matching the list the
                // human was added to.
                humans_[human.type_].RemoveElement(human);
                human.Dispose();
            }
            catch (System.Exception e)
            {
                if (Config.PRINT)
                {
                    Log.Info(e);
                }
            }
        }

        /// <summary>
        /// Copies the humans into a snapshot first, because RemoveHuman removes from allHumans_ and
        /// would otherwise shift the list during the loop. The lists are cleared afterward, so
        /// humans whose removal threw are dropped anyway.
        /// </summary>
        public void RemoveAllHumans()
        {
            Human[] humans = new Human[allHumans_.elementCount];
            for (int i = 0; i < allHumans_.elementCount; i++)
            {
                humans[i] = (Human)allHumans_.elementData[i];
            }
            for (int i = 0; i < humans.Length; i++)
            {
                RemoveHuman(humans[i]);
            }
            allHumans_.RemoveAllElements();
            for (int i = 0; i < humans_.Length; i++)
            {
                humans_[i].RemoveAllElements();
            }
        }

        /// <summary>
        /// If one rectangle is null, the other is returned as is; if both are null, the result is
        /// null. Otherwise the shared compositeRect_ buffer is returned.
        /// </summary>
        public int[] CompositeRect(int[] rc1, int[] rc2)
        {
            if (rc1 == null)
            {
                return rc2;
            }
            else if (rc2 == null)
            {
                return rc1;
            }
            return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }

        /// <summary>
        /// Returns the bounding box of two x, y, width, height rectangles. Example: (0,0,10,10) and
        /// (5,-2,10,4) give left 0, top -2, right 15, bottom 10, so the result is (0,-2,15,12). The
        /// result is written into compositeRect_, which each call overwrites.
        /// </summary>
        public int[] CompositeRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            int l = x1;
            int t = y1;
            int r = x1 + w1;
            int b = y1 + h1;
            if (x2 < l)
            {
                l = x2;
            }
            if (y2 < t)
            {
                t = y2;
            }
            if (r < x2 + w2)
            {
                r = x2 + w2;
            }
            if (b < y2 + h2)
            {
                b = y2 + h2;
            }
            compositeRect_[0] = l;
            compositeRect_[1] = t;
            compositeRect_[2] = r - l;
            compositeRect_[3] = b - t;
            return compositeRect_;
        }

        public short[] CompositeRect(short[] rc1, short[] rc2)
        {
            if (rc1 == null)
            {
                return rc2;
            }
            else if (rc2 == null)
            {
                return rc1;
            }
            return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }

        /// <summary>
        /// Same union for short rectangles. Edges are computed in int and narrowed on store, so
        /// results outside the short range wrap on the cast. The result lives in the shared
        /// compositeRectShort_ buffer.
        /// </summary>
        public short[] CompositeRect(short x1, short y1, short w1, short h1, short x2, short y2, short w2, short h2)
        {
            int l = x1;
            int t = y1;
            int r = x1 + w1;
            int b = y1 + h1;
            if (x2 < l)
            {
                l = x2;
            }
            if (y2 < t)
            {
                t = y2;
            }
            if (r < x2 + w2)
            {
                r = x2 + w2;
            }
            if (b < y2 + h2)
            {
                b = y2 + h2;
            }
            compositeRectShort_[0] = (short)l;
            compositeRectShort_[1] = (short)t;
            compositeRectShort_[2] = (short)(r - l);
            compositeRectShort_[3] = (short)(b - t);
            return compositeRectShort_;
        }

        /// <summary>
        /// Scales the sine of angle by scale and rounds half away from zero. Example: -2.5 has
        /// magnitude 2.5, which becomes 3, so the result is -3.
        /// </summary>
        public int RotaryMotion(int angle, int scale)
        {
            float scaled = FastMath.Sin(angle) * scale;
            if (scaled == 0f)
            {
                return 0;
            }
            float magnitude = FastMath.Abs(scaled);
            int sign = (scaled >= 0) ? 1 : -1;
            return (int)(magnitude + 0.5f) * sign;
        }

        /// <summary>
        /// Rounds half away from zero by rounding the magnitude and restoring the sign: 2.5 gives
        /// 3, -2.5 gives -3 and -2.4 gives -2.
        /// </summary>
        public static int RoundFloat(float value)
        {
            float f = value;
            int sign = 1;
            if (f < 0f)
            {
                f = -f;
                sign = -1;
            }
            return (int)(f + 0.5f) * sign;
        }

        /// <summary>
        /// Returns -1 for a null or empty array; otherwise sums the weights and delegates.
        /// </summary>
        public static int RandomChoice(int[] ratio)
        {
            if (ratio == null || ratio.Length == 0)
            {
                return -1;
            }
            int total = 0;
            for (int i = 0; i < ratio.Length; i++)
            {
                total += ratio[i];
            }
            return RandomChoice(ratio, total);
        }

        /// <summary>
        /// Walks the running sum of the weights and returns the first index whose bound exceeds
        /// rdm, which comes from Random(ratioTotal). Example: with weights {1,3} and total 4, rdm 0
        /// gives index 0 and rdm 1 to 3 give index 1. If rdm reaches past the summed weights, -1 is
        /// returned. A zero total also returns -1.
        /// </summary>
        public static int RandomChoice(int[] ratio, int ratioTotal)
        {
            if (ratio == null || ratio.Length == 0 || ratioTotal == 0)
            {
                return -1;
            }
            int rdm = Random(ratioTotal);
            int bound = 0;
            for (int i = 0; i < ratio.Length; i++)
            {
                bound += ratio[i];
                if (rdm < bound)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Time effects are on only when save slot ints[2] holds exactly 1.
        /// </summary>
        public bool IsTimeEffectEnable()
        {
            return save_.ints[2] == 1;
        }

        /// <summary>
        /// A null param yields an empty string rather than the bare query.
        /// </summary>
        public static string MakeQuery(string query, string param)
        {
            if (param == null)
            {
                return string.Empty;
            }
            return query + param;
        }

        /// <summary>
        /// Applies the args replacement first, then fills the &lt;name&gt; and &lt;fname&gt; tags
        /// from save strings 0 and 1.
        /// </summary>
        public string Replace(string text, string args)
        {
            text = StringUtil.Replace(text, args);
            text = StringUtil.Replace(text, "<name>", save_.strs[0]);
            text = StringUtil.Replace(text, "<fname>", save_.strs[1]);
            return text;
        }

        /// <summary>
        /// Each of these three geometry wrappers passes its own static result buffer, so the
        /// returned array is overwritten by the next call to the same method.
        /// </summary>
        public static float[] GetInscribedCircle(float ax, float ay, float bx, float by, float cx, float cy)
        {
            return KairoMath.GetInscribedCircle(ax, ay, bx, by, cx, cy, getInscribedCircle_result);
        }

        public static float[] GetCircumscribedCircle(float ax, float ay, float bx, float by, float cx, float cy)
        {
            return KairoMath.GetCircumscribedCircle(ax, ay, bx, by, cx, cy, getCircumscribedCircle_result);
        }

        public static float[] GetEscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, int side)
        {
            return KairoMath.GetEscribedCircle(ax, ay, bx, by, cx, cy, side, getEscribedCircle_result);
        }

        /// <summary>
        /// Uses the default meter height of 12.
        /// </summary>
        public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor)
        {
            DrawMeter(g, x, y, value, max, scaleNum, reverse, anchor, 12);
        }

        /// <summary>
        /// Draws scaleNum one-pixel bars spaced 2 pixels apart inside a frame scaleNum * 2 + 3
        /// pixels wide. Anchor bit 4 right-aligns and bit 2 centres. Each bar stands for max /
        /// scaleNum units and fills in proportion to what is left of value. Example: max 100,
        /// scaleNum 5 and height 12 give 20 units per bar and bars 4 pixels tall; a value of 50
        /// fills bars 0 and 1 fully, bar 2 to 2 pixels, and leaves the rest empty.
        /// </summary>
        public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor, int height)
        {
            // The black frame is drawn at y + 2, so this shift keeps the frame's top at the
            // caller's y.
            y -= 2;
            if ((anchor & 4) != 0)
            {
                x -= scaleNum * 2 + 3;
            }
            else if ((anchor & 2) != 0)
            {
                x -= (scaleNum * 2 + 3) / 2;
            }
            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            g.FillRect(x, y + 2, scaleNum * 2 + 3, height - 4);
            if (height > 8)
            {
                g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
                g.FillRect(x + 1, y + 3, scaleNum * 2 + 1, height - 6);
            }
            else
            {
                // Meters 8 pixels or shorter skip the grey inset and stretch upward, so the bars
                // keep some height.
                y--;
                height += 2;
            }
            int start = 0;
            int end = scaleNum;
            int step = 1;
            // Reverse runs the bars from right to left, so the meter fills from the right edge.
            if (reverse)
            {
                start = scaleNum - 1;
                end = -1;
                step = -1;
            }
            // max must be at least scaleNum; otherwise scaleValue is 0 and the division below
            // throws.
            int scaleValue = max / scaleNum;
            int v = value;
            for (int i = start; i != end; i += step)
            {
                int netHeight = height - 8;
                g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
                g.FillRect(x + 2 + i * 2, y + 4, 1, netHeight);
                // A bar whose remaining value is zero or negative gets netValue of 0 or less and
                // shows only its dark track.
                int netValue = ClampMax(v * netHeight / scaleValue, netHeight);
                if (netValue > 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(64, 255, 128));
                    g.FillRect(x + 2 + i * 2, y + 4 + netHeight - netValue, 1, netValue);
                }
                v -= scaleValue;
            }
        }

        /// <summary>
        /// Converts v to a string and pads it to len with pad using StringUtil.FormatString.
        /// </summary>
        public static string Format(int v, int len, char pad)
        {
            return StringUtil.FormatString(JString.ValueOf(v), len, pad);
        }

        /// <summary>
        /// Divides the tick count by the speed from BODY_PARAMS and clamps it to at least 0.
        /// Looping sets wrap modulo the frame count; other sets hold on the last frame. Example:
        /// speed 2, tick 9 and 4 frames give 4, which becomes 0 when looping and 3 otherwise.
        /// </summary>
        public int GetBodyFrame(int seb, int frame)
        {
            int[] param = BODY_PARAMS[seb];
            frame = ClampMin(frame / param[BODYPARAM_SPEED], 0);
            if (param[BODYPARAM_LOOP] == 1)
            {
                frame %= resBody_.seb[seb].GetMaxFrame();
            }
            else
            {
                frame = Clamp(frame, 0, resBody_.seb[seb].GetMaxFrame() - 1);
            }
            return frame;
        }

        /// <summary>
        /// Uses the motion's own speed for this posture.
        /// </summary>
        public int GetBodyFrame(data.Character chara, int motionId, int frame, bool drow, int posture)
        {
            MotionData motion = GetMotion(chara, motionId, drow);
            return GetBodyFrame(chara, motionId, frame, drow, posture, motion.motionSpeed_[posture]);
        }

        /// <summary>
        /// Returns the frame number stored in motionFrames_, not the position in that list. A speed
        /// of 0 or less falls back to the motion's speed, and a posture with no frames returns 0.
        /// Flag 1 on the motion set makes it loop. Example: frames {5,6,7}, speed 3 and tick 10
        /// give position 3, which yields 5 when looping and 7 when clamped.
        /// </summary>
        public int GetBodyFrame(data.Character chara, int motionId, int frame, bool drow, int posture, int speed)
        {
            MotionSetData param = motionSetData_[motionId];
            MotionData motion = GetMotion(chara, motionId, drow);
            if (motion.motionMaxFrame_[posture] <= 0)
            {
                if (Config.PRINT)
                {
                    Log.Info("getBodyFrame:motionId=" + motionId + ",posture=" + posture + " がありません");
                }
                return 0;
            }
            if (speed <= 0)
            {
                speed = motion.motionSpeed_[posture];
            }
            if (frame < 0)
            {
                frame = 0;
            }
            frame /= speed;
            if (param.Check(1))
            {
                frame %= motion.motionFrames_[posture].Length;
            }
            else
            {
                frame = Clamp(frame, 0, motion.motionFrames_[posture].Length - 1);
            }
            return motion.motionFrames_[posture][frame];
        }

        /// <summary>
        /// Motions are indexed by the character's motion type, then by the drow flag (1 when true,
        /// 0 when false).
        /// </summary>
        public MotionData GetMotion(data.Character chara, int motionId, bool drow)
        {
            int motionType = chara.GetMotionType();
            return motionSetData_[motionId].motions_[motionType][(drow ? 1 : 0)];
        }

        /// <summary>
        /// Sums each model's upkeep times the number of its entries in map_.modelTable_. Example:
        /// upkeep 5 with 3 placed gives 15. Models that are null or have zero upkeep are skipped.
        /// </summary>
        public int GetUpkeep()
        {
            int upkeep = 0;
            for (int i = 0; i < chipModels_.Length; i++)
            {
                if (chipModels_[i] == null || chipModels_[i].upkeep_ == 0)
                {
                    continue;
                }
                upkeep += chipModels_[i].upkeep_ * map_.modelTable_[i].Size();
            }
            return upkeep;
        }

        /// <summary>
        /// Effect records share one layout: kind, x, y, height and a counter, then optional extras.
        /// Steam rises one unit each update.
        /// </summary>
        public void AddEffectSteam(int x, int y, int h)
        {
            objects_.AddElement(new int[] { EFF3D_STEAM, x, y, h, 0 });
        }

        public void AddEffectDestructRun(int x, int y, int h)
        {
            objects_.AddElement(new int[] { EFF3D_DESTRUCT_RUN, x, y, h, 0, 0, 0, 0 });
        }

        /// <summary>
        /// For mines, slot 5 is the sprite set used when drawing and slot 6 is the counter step per
        /// update.
        /// </summary>
        public void AddEffectMine(int x, int y, int h, int seb, int speed)
        {
            objects_.AddElement(new int[] { EFF3D_MINE, x, y, h, 0, seb, speed });
        }

        public void AddEffectWorldSmoke(int x, int y, int h)
        {
            objects_.AddElement(new int[] { EFF3D_WORLD_SMOKE, x, y, h, 0 });
        }

        public void AddEffectWorldExplosion(int x, int y, int h)
        {
            objects_.AddElement(new int[] { EFF3D_WORLD_EXPLOSION, x, y, h, 0 });
        }

        public void AddEffectTerritory(int x, int y, int h)
        {
            objects_.AddElement(new int[] { EFF3D_TERRITORY, x, y, h, 0 });
        }

        public void AddEffectConstructSmoke(int x, int y, int h)
        {
            objects_.AddElement(new int[] { EFF3D_CONSTRUCT_SMOKE, x, y, h, 0, 0, 0, 0 });
        }

        /// <summary>
        /// Iterates backward so that RemoveElementAt does not skip the record after the removed
        /// one. Steam and world smoke rise one unit per update and expire after 24 updates. World
        /// explosion and construct smoke compare counter / 2 with the frame count, so each sprite
        /// frame shows for two updates. Mines advance by their own speed.
        /// </summary>
        public void UpdateEffect3D()
        {
            for (int i = objects_.elementCount - 1; i >= 0; i--)
            {
                int[] effect = (int[])objects_.elementData[i];
                if (effect[0] == EFF3D_STEAM)
                {
                    effect[4] += 1;
                    effect[3] += 1;
                    if (effect[4] >= 24)
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
                else if (effect[0] == EFF3D_DESTRUCT_RUN)
                {
                    effect[4]++;
                    if (effect[4] >= resGame_.seb[7].GetMaxFrame())
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
                else if (effect[0] == EFF3D_MINE)
                {
                    effect[4] += effect[6];
                    if (effect[4] >= resGame_.seb[20].GetMaxFrame())
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
                else if (effect[0] == EFF3D_WORLD_SMOKE)
                {
                    effect[4] += 1;
                    effect[3] += 1;
                    if (effect[4] >= 24)
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
                else if (effect[0] == EFF3D_WORLD_EXPLOSION)
                {
                    effect[4]++;
                    if (effect[4] / 2 >= resCom_.seb[60].GetMaxFrame())
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
                else if (effect[0] == EFF3D_TERRITORY)
                {
                    effect[4]++;
                    if (effect[4] >= resGame_.seb[36].GetMaxFrame())
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
                else if (effect[0] == EFF3D_CONSTRUCT_SMOKE)
                {
                    effect[4]++;
                    if (effect[4] / 2 >= resCom_.seb[5].GetMaxFrame())
                    {
                        objects_.RemoveElementAt(i);
                    }
                }
            }
        }

        public void DrawEffect3D(int ofsX, int ofsY, int[] clip)
        {
            DrawEffect3D(ofsX, ofsY, clip, false);
        }

        /// <summary>
        /// Records with a negative counter are skipped. Screen y is y - height + ofsY, so a rising
        /// height lifts the sprite. World mode draws only world smoke and world explosions.
        /// Otherwise the other five kinds are inserted only when their sprite bounds from
        /// GetBRectSeb overlap the clip rectangle.
        /// </summary>
        public void DrawEffect3D(int ofsX, int ofsY, int[] clip, bool worldMode)
        {
            for (int i = 0; i < objects_.elementCount; i++)
            {
                int[] effect = (int[])objects_.elementData[i];
                if (effect[4] < 0)
                {
                    continue;
                }
                if (worldMode)
                {
                    if (effect[0] == EFF3D_WORLD_SMOKE)
                    {
                        // Counter / 6 capped at 3 steps through frames 0 to 3, six updates each,
                        // across the 24-update life.
                        int frame = ClampMax(effect[4] / 6, 3);
                        InsertGameObject(0, 3, 0, effect[2] * 100 + 10, 29, frame, effect[1] + ofsX, effect[2] - effect[3] + ofsY);
                    }
                    else if (effect[0] == EFF3D_WORLD_EXPLOSION)
                    {
                        int frame = effect[4] / 2;
                        InsertGameObject(0, 4, 0, effect[2] * 100 + 10, 60, frame, effect[1] + ofsX, effect[2] - effect[3] + ofsY);
                    }
                }
                else
                {
                    if (effect[0] == EFF3D_STEAM)
                    {
                        int frame = ClampMax(effect[4] / 6, 3);
                        int[] rc = GetBRectSeb(resGame_.seb[51], effect[1] + ofsX, effect[2] - effect[3] + ofsY, frame);
                        if (KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], rc[0], rc[1], rc[2], rc[3]))
                        {
                            InsertGameObject(0, 3, 0, (effect[2] + 30) * 100, 51, frame, effect[1] + ofsX, effect[2] - effect[3] + ofsY);
                        }
                    }
                    else if (effect[0] == EFF3D_DESTRUCT_RUN)
                    {
                        int[] rc = GetBRectSeb(resGame_.seb[7], effect[1] + ofsX, effect[2] - effect[3] + ofsY, effect[4]);
                        if (KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], rc[0], rc[1], rc[2], rc[3]))
                        {
                            InsertGameObject(0, 3, 0, (effect[2] + 30) * 100, 7, effect[4], effect[1] + ofsX, effect[2] - effect[3] + ofsY);
                        }
                    }
                    else if (effect[0] == EFF3D_MINE)
                    {
                        int[] rc = GetBRectSeb(resGame_.seb[20], effect[1] + ofsX, effect[2] - effect[3] + ofsY, effect[4]);
                        if (KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], rc[0], rc[1], rc[2], rc[3]))
                        {
                            InsertGameObject(0, 3, 0, (effect[2] + 28) * 100, effect[5], effect[4], effect[1] + ofsX, effect[2] - effect[3] + ofsY);
                        }
                    }
                    else if (effect[0] == EFF3D_TERRITORY)
                    {
                        // Territory sprites are drawn 30 pixels right and 15 pixels down from the
                        // recorded point, and the clip test uses the same shift.
                        int[] rc = GetBRectSeb(resGame_.seb[36], effect[1] + 30 + ofsX, effect[2] + 15 - effect[3] + ofsY, effect[4]);
                        if (KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], rc[0], rc[1], rc[2], rc[3]))
                        {
                            InsertGameObject(0, 3, 0, (effect[2] + 15 + 5) * 100, 36, effect[4], effect[1] + 30 + ofsX, effect[2] + 15 - effect[3] + ofsY);
                        }
                    }
                    else if (effect[0] == EFF3D_CONSTRUCT_SMOKE)
                    {
                        // Construct smoke is drawn 10 pixels below the lifted point and shows
                        // frame counter / 2, matching the expiry test in UpdateEffect3D.
                        int h = effect[2] - effect[3] + ofsY + 10;
                        int[] rc = GetBRectSeb(resCom_.seb[5], effect[1] + ofsX, h, effect[4] / 2);
                        if (KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], rc[0], rc[1], rc[2], rc[3]))
                        {
                            InsertGameObject(0, 4, 0, (effect[2] + 15 + 2) * 100, 5, effect[4] / 2, effect[1] + ofsX, h);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the entry, tagged with the app version, to saved string 11 and keeps only its
        /// last 1024 characters. Example: at 1100 characters the first 76 are dropped. A failed
        /// save is ignored, so logging never throws from SaveSystem.
        /// </summary>
        public void AddErrorLog(string log)
        {
            sysSave_.strs[11] = sysSave_.strs[11] + "[" + APPLI_VERSION + "]" + log;
            if (StringEx.Length(sysSave_.strs[11]) > 1024)
            {
                sysSave_.strs[11] = StringEx.SubstringJ(sysSave_.strs[11], StringEx.Length(sysSave_.strs[11]) - 1024);
            }
            try
            {
                SaveSystem();
            }
            catch (System.Exception)
            {
            }
            if (Config.PRINT)
            {
                Log.Info(log);
            }
        }

        /// <summary>
        /// Recreates the flag arrays at the current table sizes, all false, then fills them from
        /// the stored blob. An empty blob leaves every flag false. Flags are read in the order
        /// chips, characters, items, which must match SaveTakeData.
        /// </summary>
        public void LoadTakeData()
        {
            takeChips_ = new bool[chipModels_.Length];
            takeCharas_ = new bool[characters_.Length];
            takeItems_ = new bool[itemData_.Length];
            if (sysSave_.bins[1].Length == 0)
            {
                return;
            }
            java.io.ByteArrayInputStream input = null;
            try
            {
                input = new java.io.ByteArrayInputStream(sysSave_.bins[1]);
                for (int i = 0; i < takeChips_.Length; i++)
                {
                    takeChips_[i] = StreamUtil.ReadBoolean(input);
                }
                for (int i = 0; i < takeCharas_.Length; i++)
                {
                    takeCharas_[i] = StreamUtil.ReadBoolean(input);
                }
                for (int i = 0; i < takeItems_.Length; i++)
                {
                    takeItems_[i] = StreamUtil.ReadBoolean(input);
                }
            }
            finally
            {
                if (input != null)
                {
                    input.Close();
                }
            }
        }

        /// <summary>
        /// Writes the flags in the same order LoadTakeData reads them, stores the bytes in slot 1,
        /// then saves. The arrays must already exist, and exceptions from SaveSystem reach the
        /// caller.
        /// </summary>
        public void SaveTakeData()
        {
            java.io.ByteArrayOutputStream output = null;
            try
            {
                output = new java.io.ByteArrayOutputStream();
                for (int i = 0; i < takeChips_.Length; i++)
                {
                    StreamUtil.WriteBoolean(output, takeChips_[i]);
                }
                for (int i = 0; i < takeCharas_.Length; i++)
                {
                    StreamUtil.WriteBoolean(output, takeCharas_[i]);
                }
                for (int i = 0; i < takeItems_.Length; i++)
                {
                    StreamUtil.WriteBoolean(output, takeItems_[i]);
                }
                sysSave_.bins[1] = output.ToByteArray();
            }
            finally
            {
                if (output != null)
                {
                    output.Close();
                }
            }
            SaveSystem();
        }

        public int GetQueueNum(int xi, int yi, int type)
        {
            return GetQueueNum(xi, yi, type, null, 0);
        }

        public int GetQueueNum(int xi, int yi, int type, int queueType)
        {
            return GetQueueNum(xi, yi, type, null, queueType);
        }

        /// <summary>
        /// Counts queued humans (type -1 means all types) that are not excluded, have the same
        /// queueType_ and a queue tile set, and whose queue tile is the target tile or belongs to
        /// the same building. Each match adds 1. The overloads default to no exclusion and queue
        /// type 0.
        /// </summary>
        public int GetQueueNum(int xi, int yi, int type, Human exclude, int queueType)
        {
            MapChip[][] chips = map_.mapchips_;
            Building building = null;
            if (chips[yi][xi] != null)
            {
                building = chips[yi][xi].GetBuilding();
            }
            FastVector humans = allHumans_;
            if (type != -1)
            {
                humans = humans_[type];
            }
            int count = 0;
            if (humans != null)
            {
                for (int i = 0; i < humans.elementCount; i++)
                {
                    Human human = (Human)humans.elementData[i];
                    if (human.queueXi_ == -1 || human == exclude)
                    {
                        continue;
                    }
                    if (human.queueType_ != queueType)
                    {
                        continue;
                    }
                    const int size = 1;
                    Building queued = null;
                    if (chips[human.queueYi_][human.queueXi_] != null)
                    {
                        queued = chips[human.queueYi_][human.queueXi_].GetBuilding();
                    }
                    // && binds tighter than ||, so a match means the same non-null building or the
                    // exact same tile.
                    if (building != null && building == queued || xi == human.queueXi_ && yi == human.queueYi_)
                    {
                        count += size;
                    }
                }
            }
            return count;
        }

        public int GetLastQueueIndex(int xi, int yi, int type, int queueType)
        {
            return GetLastQueueIndex(xi, yi, type, null, queueType);
        }

        /// <summary>
        /// Returns the highest queueIndex_ among humans matched as in GetQueueNum, or -1 if none
        /// match. The target tile and every queued tile must be non-null, because GetBuilding is
        /// called on them without a check.
        /// </summary>
        public int GetLastQueueIndex(int xi, int yi, int type, Human exclude, int queueType)
        {
            MapChip[][] chips = map_.mapchips_;
            Building building = chips[yi][xi].GetBuilding();
            FastVector humans = allHumans_;
            if (type != -1)
            {
                humans = humans_[type];
            }
            int index = -1;
            for (int i = 0; i < humans.elementCount; i++)
            {
                Human human = (Human)humans.elementData[i];
                if (human.queueXi_ == -1 || human == exclude || human.queueType_ != queueType)
                {
                    continue;
                }
                Building queued = chips[human.queueYi_][human.queueXi_].GetBuilding();
                if (building != null && building == queued || xi == human.queueXi_ && yi == human.queueYi_)
                {
                    if (index < human.queueIndex_)
                    {
                        index = human.queueIndex_;
                    }
                }
            }
            return index;
        }

        public int GetLastQueueIndexNode(Building building, int node, Human exclude)
        {
            return GetLastQueueIndexNode(building, node, exclude, -1);
        }

        /// <summary>
        /// Matches humans by the building they are visiting rather than by tile, and returns the
        /// highest queueIndex_, or -1 if none. The shorter overload uses queue type -1.
        /// </summary>
        public int GetLastQueueIndexNode(Building building, int node, Human exclude, int queueType)
        {
            FastVector humans = allHumans_;
            int index = -1;
            for (int i = 0; i < humans.elementCount; i++)
            {
                Human human = (Human)humans.elementData[i];
                if (human.visit_ != building || human == exclude || human.queueType_ != queueType)
                {
                    continue;
                }
                int temp = human.queueIndex_;
                if (index < temp)
                {
                    index = temp;
                }
            }
            return index;
        }

        public Human GetQueueHuman(int xi, int yi, int type, int index)
        {
            return GetQueueHuman(xi, yi, type, index, 0);
        }

        /// <summary>
        /// Returns the first human queued at the tile or its building whose index and queue type
        /// both match, or null. Exclusion is not applied here.
        /// </summary>
        public Human GetQueueHuman(int xi, int yi, int type, int index, int queueType)
        {
            MapChip[][] chips = map_.mapchips_;
            Building building = chips[yi][xi].GetBuilding();
            FastVector humans = allHumans_;
            if (type != -1)
            {
                humans = humans_[type];
            }
            for (int i = 0; i < humans.elementCount; i++)
            {
                Human human = (Human)humans.elementData[i];
                if (human.queueXi_ == -1)
                {
                    continue;
                }
                Building queued = chips[human.queueYi_][human.queueXi_].GetBuilding();
                if (building != null && building == queued || xi == human.queueXi_ && yi == human.queueYi_)
                {
                    if (human.queueIndex_ == index && human.queueType_ == queueType)
                    {
                        return human;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Computes the pixel spot where a queued human stands in front of tile (xi, yi), facing
        /// dir. A null tile returns the shared buffer unchanged, holding the previous result.
        /// </summary>
        public int[] GetOrderPosition(int xi, int yi, int dir, int index, Human human, int queueType)
        {
            MapChip[][] chips = map_.mapchips_;
            MapChip chip = chips[yi][xi];
            if (chip == null)
            {
                return getOrderPosition_tmp;
            }
            // For index > 0, the slot becomes the count of other type-1 humans on this exact tile
            // who face the same way with a lower index, plus any at index 0, and it is at least 1.
            // Example: two others facing dir with indices 0 and 1, and this human at index 3, give
            // slot 2.
            if (index > 0)
            {
                int minIndex = int.MaxValue;
                int minIndexDir = 0;
                int adjustIndex = 0;
                for (int i = 0; i < humans_[1].elementCount; i++)
                {
                    Human another = (Human)humans_[1].elementData[i];
                    if (another == human)
                    {
                        continue;
                    }
                    if (another.queueXi_ == -1 || another.queueXi_ != xi || another.queueYi_ != yi || another.queueIndex_ == -1)
                    {
                        continue;
                    }
                    if (another.queueIndex_ < minIndex)
                    {
                        minIndex = another.queueIndex_;
                        minIndexDir = another.queueDirection_;
                    }
                    const int size = 1;
                    if (another.queueDirection_ == dir && another.queueIndex_ < index)
                    {
                        adjustIndex += size;
                    }
                    else if (another.queueIndex_ == 0)
                    {
                        adjustIndex += size;
                    }
                }
                if (adjustIndex == 0 && minIndex <= 1 && minIndexDir != dir)
                {
                    adjustIndex = 1;
                }
                if (adjustIndex == 0 && index != 0)
                {
                    adjustIndex = 1;
                }
                index = adjustIndex;
            }
            ChipModel model = chip.GetModel();
            int offsetType = 0;
            int[][] offset = QUEUE_OFFSET[offsetType];
            int[] center;
            // The base point is the centre of the neighbouring tile in direction dir; that tile
            // must be non-null.
            MapChip next = chips[yi + DIRECT1[dir][1]][xi + DIRECT1[dir][0]];
            center = next.GetCenter();
            int[] offset1 = offset[ClampMax(index, offset.Length - 1)];
            int[][] evadeMap = next.GetEvadeMap();
            if (evadeMap != null)
            {
                int[] offset2 = next.GetRelationalOffset();
                int x = offset2[0] * 3;
                int y = offset2[1] * 3;
                int dx = center[0] - next.drawX_;
                int dy = center[1] - next.drawY_;
                // Maps the centre's offset inside the 60-by-30 tile diamond to a 3-by-3 sub-cell,
                // clamped to 0 to 2. Example: dx 30 and dy 15 give xi2 = 90 / 60 = 1 and yi2 = 45
                // / 30 = 1, the middle cell.
                int xi2 = Clamp((dx + dy * 30 / 15 - 30) * 3 / (30 * 2), 0, 2);
                int yi2 = Clamp((dy - dx * 15 / 30 + 15) * 3 / 30, 0, 2);
                // offset2 times 3 selects this tile's 3-by-3 block in the evade map. When that
                // sub-cell is 0, the centre moves one sub-cell toward the source tile and is
                // rebuilt using steps of 10 by 5 pixels.
                if (evadeMap[y + yi2][x + xi2] == 0)
                {
                    int xSize = 10;
                    int ySize = 5;
                    int xd = xi - next.xi_;
                    int yd = yi - next.yi_;
                    xi2 = Clamp(xi2 + xd, 0, 2);
                    yi2 = Clamp(yi2 + yd, 0, 2);
                    center[0] = next.drawX_ + 30 + xi2 * xSize - yi2 * xSize;
                    center[1] = next.drawY_ + ySize + xi2 * ySize + yi2 * ySize;
                }
            }
            int xAdd;
            int yAdd;
            // Rotates the slot offset (a, b) in quarter turns: dir 0 gives (a, b), 1 gives (-b,
            // a), 2 gives (-a, -b) and 3 gives (b, -a).
            if (dir == 0)
            {
                xAdd = offset1[0];
                yAdd = offset1[1];
            }
            else if (dir == 1)
            {
                xAdd = -offset1[1];
                yAdd = offset1[0];
            }
            else if (dir == 2)
            {
                xAdd = -offset1[0];
                yAdd = -offset1[1];
            }
            else
            {
                xAdd = offset1[1];
                yAdd = -offset1[0];
            }
            // Projects the offset isometrically: x moves 4 * (xAdd - yAdd) and y moves 2 * (xAdd +
            // yAdd). Example: offset (3, 1) gives +8 and +8.
            int x1 = center[0] + xAdd * 2 * 2 - yAdd * 2 * 2;
            int y1 = center[1] + xAdd * 2 + yAdd * 2;
            // The result goes into the shared getOrderPosition_tmp buffer, with the third entry
            // set to -1.
            getOrderPosition_tmp[0] = x1;
            getOrderPosition_tmp[1] = y1;
            getOrderPosition_tmp[2] = -1;
            return getOrderPosition_tmp;
        }
    }
}
