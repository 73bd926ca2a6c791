/*
 * Draws the world-map view and its information panel, and turns touch input into camera pans,
 * pinch zoom, selection and build-drag actions for both world mode and the main map.
 * UpdateOffscreenWorld scrolls the existing offscreen image by the camera movement since its last
 * call and redraws only the exposed strips through BgWorld, which paints isometric map chips cell
 * by cell. OnTouchCamera handles touch phases: DOWN picks a lord, human or map chip; MOVE pans
 * through SetCameraPosition and records recent deltas; UP turns them into a fling speed; PINCH
 * rescales through SetScale. Camera and scale are kept separately per mode, chosen by
 * CheckWorldMode, and GetGameWidth/GetGameHeight turn screen size into world units with the
 * current scale. The main-map cursor lives in save_.ints[9] and save_.ints[STATE_WORLD_ANIMAL],
 * read and written by several of these methods.
 */
namespace form {
    using game;
    using data;
    using java.lang;
    using kairo.unity.form;
    using kairo.unity.math;
    using kairo.unity.ui;
    using kairo.unity.util;
    using main;
    using UnityEngine;
    using Graphics = kairo.unity.ui.Graphics;

    public partial class GameForm : MyFormBase {
        /**
	 * ワールドモードオフスクリーン更新
	 */
        public int[][] UpdateOffscreenWorld(Graphics g) {
            // Rows of the preallocated updateOffscreenWorld_tmp buffer are filled from index 0,
            // and clipUpdateSize counts how many this call wrote. The same array object is
            // returned on every call.
            int[][] clipUpdate = updateOffscreenWorld_tmp;
            int clipUpdateSize = 0;
            // WORLDVIEW_W/H are overwritten with the scaled game size while this method runs, so
            // the strip math and BgWorld work in world units. The saved values are put back in the
            // finally block.
            int w = AppData.WORLDVIEW_W;
            int h = AppData.WORLDVIEW_H;
            try {
                AppData.WORLDVIEW_W = GetGameWidth();
                AppData.WORLDVIEW_H = GetGameHeight();
                // int.MaxValue in qWorldCamX_ means there is no earlier frame to scroll from. The
                // whole view becomes a single update rect and is repainted from scratch.
                if (qWorldCamX_ == int.MaxValue) {
                    clipUpdate[clipUpdateSize][0] = AppData.WORLDVIEW_X;
                    clipUpdate[clipUpdateSize][1] = AppData.WORLDVIEW_Y;
                    clipUpdate[clipUpdateSize][2] = AppData.WORLDVIEW_W;
                    clipUpdate[clipUpdateSize][3] = AppData.WORLDVIEW_H;
                    ++clipUpdateSize;
                    //			ジオメトリマップ描画
                    g.SetColor(backColor_);
                    g.FillRect(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, AppData.WORLDVIEW_H);
                    // The clip keeps BgWorld, which draws whole tiles that can overhang, inside
                    // the filled area.
                    g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, AppData.WORLDVIEW_H);
                    BgWorld(g);
                    g.ClearClip();
                } else {
                    /**			描画領域更新 */
                    int diffX = qWorldCamX_ - worldCamX_;
                    int diffY = qWorldCamY_ - worldCamY_;
                    int diffXAbs = JMath.Abs(diffX);
                    int diffYAbs = JMath.Abs(diffY);
                    int toCopyX = AppData.WORLDVIEW_X;
                    int toCopyY = AppData.WORLDVIEW_Y;
                    int toCopyW = AppData.WORLDVIEW_W;
                    int toCopyH = AppData.WORLDVIEW_H;
                    // The copy source shrinks by the amount moved on each axis. When the camera
                    // moved right or down, the source starts that far in. Example: width 200 and
                    // diffX = -10 give a source at X+10, width 190, copied 10 to the left.
                    toCopyW -= diffXAbs;
                    if (diffX < 0) {
                        toCopyX += diffXAbs;
                    }
                    toCopyH -= diffYAbs;
                    if (diffY < 0) {
                        toCopyY += diffYAbs;
                    }
                    //			コピー先がない場合
                    if (toCopyW < 0 || toCopyH < 0) {
                        clipUpdate[clipUpdateSize][0] = AppData.WORLDVIEW_X;
                        clipUpdate[clipUpdateSize][1] = AppData.WORLDVIEW_Y;
                        clipUpdate[clipUpdateSize][2] = AppData.WORLDVIEW_W;
                        clipUpdate[clipUpdateSize][3] = AppData.WORLDVIEW_H;
                        ++clipUpdateSize;
                    } else {
                        /**				コピー */
                        if (diffX != 0 || diffY != 0) {
                            g.CopyArea(toCopyX, toCopyY, toCopyW, toCopyH, diffX, diffY);
                        }
                        /**				帯描画 */
                        if (diffX < 0) {
                            clipUpdate[clipUpdateSize][0] = AppData.WORLDVIEW_W - diffXAbs;
                            clipUpdate[clipUpdateSize][1] = AppData.WORLDVIEW_Y;
                            clipUpdate[clipUpdateSize][2] = diffXAbs;
                            clipUpdate[clipUpdateSize][3] = AppData.WORLDVIEW_H;
                            ++clipUpdateSize;
                        } else if (diffX > 0) {
                            clipUpdate[clipUpdateSize][0] = 0;
                            clipUpdate[clipUpdateSize][1] = AppData.WORLDVIEW_Y;
                            clipUpdate[clipUpdateSize][2] = diffXAbs;
                            clipUpdate[clipUpdateSize][3] = AppData.WORLDVIEW_H;
                            ++clipUpdateSize;
                        }
                        /**				帯描画 */
                        if (diffY < 0) {
                            clipUpdate[clipUpdateSize][0] = AppData.WORLDVIEW_X;
                            clipUpdate[clipUpdateSize][1] = AppData.WORLDVIEW_Y + AppData.WORLDVIEW_H - diffYAbs;
                            clipUpdate[clipUpdateSize][2] = AppData.WORLDVIEW_W;
                            clipUpdate[clipUpdateSize][3] = diffYAbs;
                            ++clipUpdateSize;
                        } else if (diffY > 0) {
                            clipUpdate[clipUpdateSize][0] = AppData.WORLDVIEW_X;
                            clipUpdate[clipUpdateSize][1] = AppData.WORLDVIEW_Y;
                            clipUpdate[clipUpdateSize][2] = AppData.WORLDVIEW_W;
                            clipUpdate[clipUpdateSize][3] = diffYAbs;
                            ++clipUpdateSize;
                        }
                    }
                    //			ジオメトリマップ描画
                    g.SetColor(backColor_);
                    // Each queued rect is cleared to the background colour and then repainted by
                    // BgWorld, clipped to that rect only.
                    for (int i = 0; i < clipUpdateSize; ++i) {
                        g.FillRect(clipUpdate[i][0], clipUpdate[i][1], clipUpdate[i][2], clipUpdate[i][3]);
                        g.SetClip(clipUpdate[i][0], clipUpdate[i][1], clipUpdate[i][2], clipUpdate[i][3]);
                        BgWorld(g);
                        g.ClearClip();
                    }
                }
                // The camera and cursor stored here are the baseline for the next call's scroll
                // delta.
                qWorldCamX_ = worldCamX_;
                qWorldCamY_ = worldCamY_;
                qWorldCursorX_ = worldCursorX_;
                qWorldCursorY_ = worldCursorY_;
            } finally {
                // Restoring in finally keeps the global view size correct even if drawing throws.
                AppData.WORLDVIEW_W = w;
                AppData.WORLDVIEW_H = h;
            }
            return clipUpdate;
        }

        /**
	 * ワールドモード情報画像更新
	 */
        public void UpdateWorldInfoImage(Graphics g) {
            // A worldFocusId_ of -1 means no lord is focused. The panel frame is still drawn, but
            // no lord details.
            LordData ld = null;
            if (worldFocusId_ != -1) {
                ld = apdat_.lordData_[worldFocusId_];
            }
            int left = 0;
            int width = view_.GetGameWidth();
            int dst = width - left;
            // scaleD is the panel width relative to a 240-unit layout, so a 480-wide panel gives
            // 2.0. It spreads the soldier sprites and the gauge spacing.
            float scaleD = dst / 240f;
            // The panel takes the bottom 94 pixels of the screen, which matches the 94 that
            // GetGameHeight subtracts in world mode.
            int y = view_.GetGameHeight() - 94;
            apdat_.DrawSebScale(g, left + AppData.WORLDVIEW_X, y, apdat_.resCom_.seb[64], 0, dst, -1);
            int line2Image;
            // Chooses the second-row frame: variant 1 for lord types 2 and 4; variant 0 for lord
            // id 0 or a hidden-connect lord; variant 2 for no focus or anything else.
            if (ld == null) {
                line2Image = 2;
            } else if (ld.type_ == 2 || ld.type_ == 4) {
                line2Image = 1;
            } else if (ld.id_ == 0 || ld.state_ == LordData.ST_HIDDEN_CONNECT) {
                line2Image = 0;
            } else {
                line2Image = 2;
            }
            apdat_.DrawSebScale(g, left + AppData.WORLDVIEW_X, y + 24, apdat_.resWorld_.seb[6], line2Image, dst,
                -1);
            int h = 24;
            if (ld != null) {
                if (ld.kamon_ != -1) {
                    apdat_.resCom_.DrawSeb(g, left + 1, y + 1, 22, ld.kamon_);
                }
                int textY = y + 7;
                g.SetColor(255, 255, 255);
                g.DrawStringBold(ld.fname_, left + 35, textY, Graphics.GetColorOfRGB(0, 0, 0));
                // Lord id 0 and alive lords get the cyan label. Id 0 reads "協力" and any other
                // alive lord reads "攻略".
                if (ld.id_ == 0 || ld.state_ == LordData.ST_ALIVE) {
                    apdat_.resWorld_.DrawSeb(g, width - 60, y + 5, 5, 1);
                    g.SetColor(0, 255, 255);
                    if (ld.id_ == 0) {
                        g.DrawStringBold(LF("10,,+1"), "協力", width - STATE_WORLD_ANIMAL, textY, Graphics.GetColorOfRGB(0, 0, 0), 4);
                    } else {
                        g.DrawStringBold(LF("10,,+1"), "攻略", width - STATE_WORLD_ANIMAL, textY, Graphics.GetColorOfRGB(0, 0, 0), 4);
                    }
                } else if (ld.state_ == LordData.ST_HIDDEN_CONNECT) {
                    // A hidden-connect lord of type 3 shows an icon with
                    // save_.ints[SAVEI_IMPERIAL_LEVEL] as a number. Other hidden-connect lords get
                    // the red "敵対" label.
                    if (ld.type_ == 3) {
                        apdat_.resCom_.DrawSebAnchor(g, width - 35, textY + STATE_JOIN, 23, 68);
                        apdat_.DrawNumImage(g, 32, apdat_.save_.ints[AppData.SAVEI_IMPERIAL_LEVEL], width - 5, textY + STATE_JOIN, 0, 68);
                    } else {
                        apdat_.resWorld_.DrawSeb(g, width - 60, y + 5, 5, 2);
                        g.SetColor(255, 0, 0);
                        g.DrawStringBold(LF("10,+2,+1"), "敵対", width - STATE_WORLD_ANIMAL, textY, Graphics.GetColorOfRGB(0, 0, 0), 4);
                    }
                }
                // The troop section appears for lordGeneral_ or for any lord not in ST_ALIVE.
                // Other alive lords show only the top rows.
                if (ld == apdat_.lordGeneral_ || ld.state_ != LordData.ST_ALIVE) {
                    y += h;
                    h = 33;
                    // For lord types 1, 3 and 5, a 33-pixel clipped band draws each worldSoldier_
                    // entry. Index 1 is the x position scaled by scaleD, index 2 is the y offset
                    // from the band bottom, and index0*2 + index3 picks the frame. A flag image is
                    // drawn near each end of the band.
                    if (ld.type_ == 1 || ld.type_ == 3 || ld.type_ == 5) {
                        g.SetClip(left, y, width, h);
                        for (int i = 0; i < worldSoldier_.Length; ++i) {
                            apdat_.resWorld_.DrawSeb(g, left + worldSoldier_[i][1] * scaleD,
                                y + h - 4 + worldSoldier_[i][2], 1, worldSoldier_[i][0] * 2 + worldSoldier_[i][3]);
                        }
                        // Elements 6 and 7 of the sprite data offset the draw position, and
                        // elements 2 to 5 are passed on to DrawImage in order.
                        int[] src = apdat_.resFlag_.seb[1].GetSprite(0, 0);
                        g.DrawImage(apdat_.resFlag_.img[ld.flagNo_], left + 5 + src[6], y + h + src[7], src[2], src[3],
                            src[4], src[5]);
                        g.DrawImage(apdat_.resFlag_.img[ld.flagNo_], width - 15 + src[6], y + h + src[7], src[2], src[3],
                            src[4], src[5]);
                        g.ClearClip();
                    }
                    y += h;
                    // The stats area fills the rest of the screen height. left grows by the side
                    // soft width and width shrinks by it, so dst shrinks by twice that width and
                    // scaleD is recomputed to match.
                    h = view_.GetGameHeight() - y;
                    int softWidth = view_.GetSideSoftWidth();
                    left += softWidth;
                    width -= softWidth;
                    dst = width - left;
                    scaleD = dst / 240f;
                    // The four soldier types sit in a 2×2 grid. i/2 picks the row (16 pixels
                    // apart) and i%2 picks the column from GetEvenlyDivisionArea.
                    for (int i = 0; i < 4; ++i) {
                        int ty = y + 5 + i / 2 * 16;
                        int[] area = apdat_.GetEvenlyDivisionArea(left + 5, width - 5, (int) (10f * scaleD), i % 2, 2);
                        g.SetColor(60, DLGID_TESTLIMIT, 200);
                        if (ld.type_ == 2 || ld.type_ == 4) {
                            g.SetColor(255, 255, 255);
                        }
                        g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES[i], area[0], ty);
                        // The label sits at area[0], the number 65 to the right of it, and the
                        // gauge 5 further on up to area[1], scaled against a maximum of 999.
                        long num = ld.GetSoldierPowerMax(i);
                        area[0] += 65;
                        apdat_.DrawForceNum(g, num, area[0], ty, 4);
                        area[0] += 5;
                        apdat_.DrawSoldierGauge(g, area[0], ty, area[1] - area[0], (int) num, 999);
                    }
                }
            }
            // Records which focus id this panel image was drawn for.
            offWorldFocusId_ = worldFocusId_;
        }

        /**
	 * ワールドマップ
	 */
        public void BgWorld(Graphics g) {
            // The visible cell range comes from the four corners of the camera rect. Top-left
            // gives the lowest x, top-right the lowest y, bottom-right the highest x and
            // bottom-left the highest y, as fits a grid whose axes run diagonally on screen.
            int xFrom = 0, xFromTo = 0, yFrom = 0, yFromTo = 0;
            xFrom = apdat_.GetWorldMapLocation(worldCamX_, worldCamY_)[0];
            yFrom = apdat_.GetWorldMapLocation(worldCamX_ + GetGameWidth(), worldCamY_)[1];
            xFromTo = apdat_.GetWorldMapLocation(worldCamX_ + GetGameWidth(), worldCamY_ + GetGameHeight())[0];
            yFromTo = apdat_.GetWorldMapLocation(worldCamX_, worldCamY_ + GetGameHeight())[1];
            for (int py = yFrom; py <= yFromTo; ++py) {
                for (int px = xFrom; px <= xFromTo; ++px) {
                    int[] iso = apdat_.GetIsometric(px, py, STATE_WORLD_ANIMAL, 5);
                    int drawX = iso[0];
                    int drawY = iso[1];
                    int cellIndex = iso[1] * DLGID_TESTLIMIT;
                    // Cells outside the world, or with -1 as their base chip, get a single filler
                    // chip instead of a stack.
                    if (!apdat_.CheckWorldInside(px, py) || apdat_.worldMap_[py][px][0] == -1) {
                        apdat_.resWorld_.DrawSeb(g, drawX, drawY, 7, STATE_CAPTURE);
                    } else {
                        int calcY = 0;
                        // Layers stack upward: each non -1 chip raises calcY by its WORLDCHIPINFO
                        // height and is drawn that far above the cell. A chip with positive height
                        // draws chip 23 when the base chip of the neighbour at py+1 or px+1 has
                        // height 0. Such a chip is itself skipped unless its WORLDCHIPINFO[no][1]
                        // equals 1.
                        for (int i = 0; i < apdat_.worldMap_[py][px].Length; ++i) {
                            if (apdat_.worldMap_[py][px][i] == -1) {
                                continue;
                            }
                            int no = apdat_.worldMap_[py][px][i];
                            if (AppData.WORLDCHIPINFO[no][0] > 0) {
                                if (AppData.WORLDCHIPINFO[apdat_.worldMap_[py + 1][px][0]][0] == 0 ||
                                    AppData.WORLDCHIPINFO[apdat_.worldMap_[py][px + 1][0]][0] == 0) {
                                    apdat_.resWorld_.DrawSeb(g, drawX, drawY - calcY, 7, 23);
                                }
                                if (AppData.WORLDCHIPINFO[no][1] != 1) {
                                    continue;
                                }
                            }
                            int cellIndexCur = cellIndex;
                            if (BitUtil.Check(AppData.WORLDCHIPINFO[no][1], 1)) {
                                cellIndexCur -= 10000;
                            }
                            calcY += AppData.WORLDCHIPINFO[no][0];
                            apdat_.resWorld_.DrawSeb(g, drawX, drawY - calcY, 7, no);
                        }
                        // A road on the cell is drawn 5 pixels up and also passed to
                        // InsertGameObject with cellIndex - 2.
                        if (apdat_.worldMapRoad_[py][px] != -1) {
                            apdat_.InsertGameObject(0, 20, -1, cellIndex - 2, 7, apdat_.worldMapRoad_[py][px], drawX,
                                drawY - 5);
                            apdat_.resWorld_.DrawSeb(g, drawX, drawY - 5, 7, apdat_.worldMapRoad_[py][px]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no chip or building. An empty building shows "空き家" centred in
        /// a 72-wide area. Otherwise the resident's name is centred there and the character sprite
        /// is drawn 8 pixels to the right of the area.
        /// </summary>
        private void DrawHouseResidentInfo(Graphics g, int x, int y, MapChip mc) {
            if (mc == null) {
                return;
            }
            Building building = mc.GetBuilding();
            if (building == null) {
                return;
            }
            Human h = building.human_;
            int areaW = 72;
            g.SetColor(255, 255, 255);
            if (h == null) {
                g.DrawString("空き家", x + areaW / 2, y, 2);
            } else {
                g.DrawString(LF(null, g, h.GetCharacter().name_, areaW), h.GetCharacter().name_, x + areaW / 2, y, 2);
                apdat_.DrawHuman(g, x + areaW + 8, y + STATE_TERRITORY_ENABLE, 1, 0, h.characterIndex_);
            }
        }

        /// <summary>
        /// Passes straight through to the base form.
        /// </summary>
        public override int GetTouchValue(int type, int index) {
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value) {
            base.SetTouchValue(type, value);
        }

         /// <summary>
         /// Only component 18 is handled here, being routed to OnTouchCamera with false returned.
         /// Every other component returns true.
         /// </summary>
         public override bool OnTouchEvent(TouchEvent e) {
             switch (e.component.id) {
             case 18:
                 OnTouchCamera(e.type, e.component.value, e);
                 return false;
             }
             return true;
         }

        /// <summary>
        /// Screen points become world coordinates as camera + screen × DLGID_TESTLIMIT /
        /// GetScale(), with the integer multiply done before the divide. World mode uses the world
        /// camera and WORLDVIEW_Y instead of the main camera and VIEW_Y.
        /// </summary>
        public void OnTouchCamera(int type, int v, TouchEvent e) {
            int[] tmp = null;
            int x = camX_ + e.x * DLGID_TESTLIMIT / GetScale();
            int y = camY_ + (e.y - VIEW_Y) * DLGID_TESTLIMIT / GetScale();
            if (CheckWorldMode()) {
                x = worldCamX_ + e.x * DLGID_TESTLIMIT / GetScale();
                y = worldCamY_ + (e.y - AppData.WORLDVIEW_Y) * DLGID_TESTLIMIT / GetScale();
            }
            float dx = e.dx * DLGID_TESTLIMIT / GetScale();
            float dy = e.dy * DLGID_TESTLIMIT / GetScale();
            switch (type) {
            // DOWN clears the drag history and the fling speed and starts as a camera drag, which
            // build mode may switch to a build drag below. buildDownX_/Y_ and buildLock_ feed the
            // 4-pixel dead zone checked in MOVE.
            case TouchEvent.DOWN:
                touchCameraPoint_.RemoveAllElements();
                touchCameraSpeed_.Set(0f, 0f, 0f);
                touchDragCamera_ = true;
                touchBuildDrag_ = false;
                cursorHideWait_ = CURSOR_HIDE_WAIT;
                buildDownX_ = e.x;
                buildDownY_ = e.y;
                isBuildTrack_ = false;
                buildLock_ = true;
                touchBuildDragFrame_ = 0;
                touchChip_ = null;
                // Picks the nearest lord: its position must be set, the worldMapLord_ cell at that
                // position must hold its id, and it must be hidden-connect or alive. Its marker
                // point is raised by the base chip height plus 4. The vertical distance is
                // doubled, and 625 (25 squared) is the hit radius. Example: 20 right and 5 below
                // gives 400 + 100 = 500, which counts as a hit.
                if (state_ == STATE_WORLD) {
                    worldCursorX_ = x;
                    worldCursorY_ = y;
                    touchCursorRevision_ = true;
                    int n = -1;
                    int d = int.MaxValue;
                    for (int i = 0; i < apdat_.lordData_.Length; ++i) {
                        LordData ld = apdat_.lordData_[i];
                        if (ld.position_.Length == 0 || apdat_.worldMapLord_[ld.position_[1]][ld.position_[0]] != ld.id_) {
                            continue;
                        }
                        if (ld.state_ == LordData.ST_HIDDEN_CONNECT || ld.state_ == LordData.ST_ALIVE) {
                            int[] iso = apdat_.GetIsometric(ld.position_[0], ld.position_[1], STATE_WORLD_ANIMAL, 5);
                            iso[0] = STATE_WORLD_ANIMAL + iso[0];
                            iso[1] = 5 + iso[1] - AppData.WORLDCHIPINFO[
                                apdat_.worldMap_[ld.position_[1]][ld.position_[0]][0]][0] - 4;
                            int lordDx = iso[0] - worldCursorX_;
                            int lordDy = (iso[1] - worldCursorY_) * 2;
                            int rr = lordDx * lordDx + lordDy * lordDy;
                            if (rr < d) {
                                d = rr;
                                n = i;
                            }
                        }
                    }
                    int oldFocusId = worldFocusId_;
                    if (d < 625) {
                        worldFocusId_ = n;
                    } else {
                        worldFocusId_ = -1;
                    }
                    // A DOWN on the lord marked by the previous DOWN sets worldMarkLordSelect_,
                    // which CLICK turns into a key click. Otherwise a newly focused hidden-connect
                    // lord, or lord 0, becomes the mark, so two taps confirm.
                    if (worldMarkLord_ != -1 && worldMarkLord_ == worldFocusId_) {
                        worldMarkLordSelect_ = true;
                    }
                    else {
                        worldMarkLordSelect_ = false;
                    }
                    worldMarkLord_ = -1;
                    if (worldFocusId_ != -1 && !worldMarkLordSelect_) {
                        if (apdat_.lordData_[worldFocusId_].state_ == LordData.ST_HIDDEN_CONNECT || worldFocusId_ == 0) {
                            worldMarkLord_ = worldFocusId_;
                        }
                    }
                    // A change of focus resets the mark and focus frames, rebuilds the soldier
                    // view and offscreen image, and adds effect 4 with the lord as its argument,
                    // unless this tap confirmed a mark.
                    if (oldFocusId != worldFocusId_) {
                        worldMarkFrame_ = 0;
                        worldFocusFrame_ = 0;
                        MakeLordSoldierView();
                        ResetOffscreenWorld();
                        if (worldFocusId_ != -1 && !worldMarkLordSelect_) {
                            LordData ld = apdat_.lordData_[worldFocusId_];
                            surface.TouchEffect effect = view_.AddEffect(4, 0, 0, -1, null);
                            effect.arg_ = ld;
                        }
                    }
                } else if (state_ == STATE_MAIN) {
                    // Main mode moves the cursor to the touch point and hit-tests humans there.
                    // With no hit, the current focus is dropped if the chip under the cursor has
                    // flag 64 or focusWait_ has run out. A new human gets focus with focusWait_ 6,
                    // tracking off, and effect 2.
                    apdat_.save_.ints[9] = x;
                    apdat_.save_.ints[STATE_WORLD_ANIMAL] = y;
                    touchCursorRevision_ = true;
                    Human h = GetHuman();
                    if (h == null) {
                        if (focus_ != null) {
                            int[] pos = GetCurCellLocation();
                            if (apdat_.map_.CheckDataRange(pos[0], pos[1])) {
                                MapChip mc = apdat_.map_.mapchips_[pos[1]][pos[0]];
                                if (mc.Check(64)) {
                                    focus_ = null;
                                }
                            }
                            if (focusWait_ <= 0) {
                                focus_ = null;
                            }
                        }
                    } else if (h != null && focus_ != h) {
                        focus_ = h;
                        focusWait_ = 6;
                        trackingFocus_ = false;
                        surface.TouchEffect effect = view_.AddEffect(2, 0, 0, -1, null);
                        effect.arg_ = focus_;
                    }
                    // With no focus, a chip of model type 1, 3 or 5 becomes touchChip_. Event
                    // types 3 and 10 clear it.
                    if (focus_ == null) {
                        int[] pos = GetCurCellLocation();
                        if (apdat_.map_.CheckDataRange(pos[0], pos[1])) {
                            MapChip mc = apdat_.map_.mapchips_[pos[1]][pos[0]];
                            int mct = mc.GetModelType();
                            if (mct == 3 || mct == 5 || mct == 1) {
                                touchChip_ = mc;
                            }
                        }
                    }
                } else if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT ||
                           state_ == STATE_REPLACE) {
                    touchBuildDrag_ = false;

                    // GetPointY adjusts the y coordinate before the cell lookup. In road mode a
                    // touch off a lot breaks out early and stays a camera drag.
                    int ye = apdat_.map_.GetPointY(x, y);
                    int[] pos = apdat_.map_.GetCellLocation(x, ye);
                    int px = pos[0];
                    int py = pos[1];
                    int[] from = GetBuildRoadLastLocation();
                    if (state_ == STATE_BUILD_ROAD) {
                        if (!apdat_.map_.CheckLot(px, py)) {
                            break;
                        }
                    }
                    // A touch on the last build location (the same cell, or passing
                    // CheckTouchCell) turns the gesture into a build drag. When road building has
                    // not started, the dummy entry added to touchCameraPoint_ makes the CLICK
                    // handling below skip this gesture.
                    if (from != null && apdat_.map_.CheckDataRange(from[0], from[1])) {
                        if ((px == from[0] && py == from[1]) || CheckTouchCell(from[0], from[1], x, y)) {
                            touchBuildDrag_ = true;
                            touchDragCamera_ = false;
                            if (state_ == STATE_BUILD_ROAD) {
                                if (buildRoadStartX_ == -1) {
                                    touchCameraPoint_.AddElement(new int[] {0, 0});
                                    canvas_.KeyClick(1048576);
                                }
                            }
                        }
                    }
                }
                break;
            case TouchEvent.MOVE:
                // Moves with two or more touches are ignored and left to PINCH.
                if (UnityEngine.Input.touchCount >= 2) {
                    break;
                }
                // Movement within 4 pixels of the DOWN point is ignored while buildLock_ holds.
                // Once exceeded, the lock stays off for the rest of the gesture.
                if (buildLock_ && JMath.Abs(buildDownX_ - e.x) < 4 && JMath.Abs(buildDownY_ - e.y) < 4) {
                    break;
                } else {
                    buildLock_ = false;
                }

                if (touchDragCamera_) {
                    // On the first drag after a tap, the cursor is put back at the view centre.
                    if (touchCursorRevision_) {
                        if (CheckWorldMode()) {
                            SetCursor(worldCamX_ + GetGameWidth() / 2, worldCamY_ + GetGameHeight() / 2);
                        } else {
                            SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
                        }
                        touchCursorRevision_ = false;
                    }
                    // A single delta longer than 25 world units sets touchSkip_.
                    if (dx * dx + dy * dy > 625f) {
                        touchSkip_ = true;
                    }
                    cursorHideWait_ = 0;
                    // Build modes move the cursor against the finger. Other modes move the camera
                    // against the finger, so the map follows the finger.
                    if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT ||
                        state_ == STATE_REPLACE) {
                        SetCursor(apdat_.save_.ints[9] - (int) dx, apdat_.save_.ints[STATE_WORLD_ANIMAL] - (int) dy);
                    } else if (CheckWorldMode()) {
                        SetCameraPosition(worldCamX_ - (int) dx, worldCamY_ - (int) dy);
                    } else {
                        SetCameraPosition(camX_ - (int) dx, camY_ - (int) dy);
                    }
                }
                // During a build drag the cursor tracks the finger's world position.
                if (touchBuildDrag_) {
                    apdat_.save_.ints[9] = x;
                    apdat_.save_.ints[STATE_WORLD_ANIMAL] = y;
                    touchCursorRevision_ = true;
                }
                if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT ||
                    state_ == STATE_REPLACE) {
                    cursorHideWait_ = CURSOR_HIDE_WAIT;
                }
                tmp = null;
                // touchCameraPoint_ keeps at most 5 deltas with the newest at index 0. At 5
                // entries the oldest array is recycled as the new first entry.
                if (touchCameraPoint_.Size() < 5) {
                    tmp = new int[] {(int) dx, (int) dy};
                } else {
                    tmp = (int[]) touchCameraPoint_.LastElement();
                    tmp[0] = (int) dx;
                    tmp[1] = (int) dy;
                    touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
                }
                touchCameraPoint_.InsertElementAt(tmp, 0);
                break;
            case TouchEvent.CLICK:
                // A click is handled only when no move was recorded, so drags never also act as
                // taps.
                if (touchCameraPoint_.Size() == 0) {
                    if (state_ == STATE_MAIN) {
                        if (focus_ != null) {
                            // While already tracking, a tap on the 26×38 box anchored at the
                            // focused human's drawn position sends the key click. Otherwise
                            // tracking starts from the view-centre cursor, and the one-time hint
                            // is shown only until bit 2048 of save_.ints[STATE_CAPTURE] is set.
                            if (trackingFocus_) {
                                int cx = camX_ + e.x * DLGID_TESTLIMIT / GetScale();
                                int cy = camY_ + (e.y - VIEW_Y) * DLGID_TESTLIMIT / GetScale();
                                int fx = focus_.drawX_;
                                int fy = focus_.drawY_ - focus_.GetHeight() - focus_.h_;
                                if (focus_.Visible() && KairoMath.CheckHitPointRect(cx, cy, fx - STATE_CASKET, fy - 38, 26, 38)) {
                                    canvas_.KeyClick(1048576);
                                }
                            } else {
                                apdat_.save_.ints[9] = camX_ + GetGameWidth() / 2;
                                apdat_.save_.ints[STATE_WORLD_ANIMAL] = camY_ + GetGameHeight() / 2;
                                StartCatch(focus_);
                                if (!BitUtil.Check(apdat_.save_.ints[STATE_CAPTURE], 2048)) {
                                    Push(SubForm.MakeTalkForm(0, "人の追跡を開始します。<br>このあと、もう一回人をタッチすると詳しい情報も見れます。", string.Empty));
                                    apdat_.save_.ints[STATE_CAPTURE] |= 2048;
                                }
                            }
                        } else {
                            canvas_.KeyClick(1048576);
                        }
                    }
                    if (state_ == STATE_WORLD) {
                        if (worldMarkLordSelect_) {
                            canvas_.KeyClick(1048576);
                        }
                        worldMarkLordSelect_ = false;
                    }
                    // Ending a build drag sends the key click and adds effect 3 with cell,
                    // buildNo_ and buildFrame_. BUILD needs a permitted cursor cell. REPLACE also
                    // needs a chosen build and source, and a target different from the source.
                    if (touchBuildDrag_) {
                        canvas_.KeyClick(1048576);
                        int[] pos = GetCurCellLocation();
                        MapChip cursor = GetCursorChip();
                        bool enabled = false;
                        if (state_ == STATE_REPLACE && buildNo_ != -1 && replaceFromX_ != -1 && cursor != null &&
                            buildPermissions_[cursor.yi_][cursor.xi_]) {
                            if (cursor.xi_ != replaceFromX_ || cursor.yi_ != replaceFromY_) {
                                enabled = true;
                            }
                        }
                        if ((state_ == STATE_BUILD && cursor != null && buildPermissions_[cursor.yi_][cursor.xi_]) ||
                            (state_ == STATE_REPLACE && enabled)) {
                            if (apdat_.map_.CheckDataRange(pos[0], pos[1])) {
                                surface.TouchEffect effect = view_.AddEffect(3, 0, 0, -1, null);
                                effect.arg_ = new int[] {pos[0], pos[1], buildNo_, buildFrame_};
                            }
                        }
                    } else if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT ||
                               state_ == STATE_REPLACE) {
                        int xe = camX_ + e.x * DLGID_TESTLIMIT / GetScale();
                        int ye = camY_ + (e.y - VIEW_Y) * DLGID_TESTLIMIT / GetScale();
                        ye = apdat_.map_.GetPointY(xe, ye);
                        int[] pos = apdat_.map_.GetCellLocation(xe, ye);
                        if (apdat_.map_.CheckDataRange(pos[0], pos[1])) {
                            apdat_.save_.ints[9] = camX_ + GetGameWidth() / 2;
                            apdat_.save_.ints[STATE_WORLD_ANIMAL] = camY_ + GetGameHeight() / 2;
                            StartCatch2(apdat_.map_.mapchips_[pos[1]][pos[0]]);
                        }
                    }
                }
                break;
            case TouchEvent.UP:
                // The fling speed is the UP event's delta minus the newest stored delta, put into
                // the x and z components. The fractional carry is reset.
                if (touchCameraPoint_.Size() > 0 && touchDragCamera_) {
                    int[] u = (int[]) touchCameraPoint_.FirstElement();
                    touchCameraSpeed_.Set((int) dx - u[0], 0, (int) dy - u[1]);
                    touchCameraDecimal_.Set(0f, 0f, 0f);
                }
                touchDragCamera_ = false;
                break;
            case TouchEvent.PINCH:
                // Pinch totals are kept per mode and clamped to [min, max + PINCH_SCALE_PADDING].
                // Above DLGID_TESTLIMIT the padding is taken off but never below DLGID_TESTLIMIT,
                // so the scale stays at DLGID_TESTLIMIT across a band PINCH_SCALE_PADDING wide.
                // SetScale then clamps again to the real range.
                touchBuildDrag_ = false;

                if (CheckWorldMode()) {
                    worldPinchScaleValue_ = AppData.Clamp(worldPinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + PINCH_SCALE_PADDING);
                }
                else {
                    pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + PINCH_SCALE_PADDING);
                }
                int pinchScale = CheckWorldMode() ? worldPinchScaleValue_ : pinchScaleValue_;
                if (pinchScale > DLGID_TESTLIMIT) {
                    pinchScale = AppData.ClampMin(pinchScale - PINCH_SCALE_PADDING, DLGID_TESTLIMIT);
                }
                SetScale(pinchScale);

                touchDragCamera_ = false;
                break;
            case 3:
            case 10:
                touchChip_ = null;
                break;
            }
        }

        /// <summary>
        /// The camera is clamped so the view stays inside the map view rect. For Y the max clamp
        /// runs last, so it wins when the map is shorter than the view.
        /// </summary>
        public void SetCameraPosition(int x, int y) {
            Map map = apdat_.map_;
            if (CheckWorldMode()) {
                int limitW = apdat_.worldMapView_[0] + apdat_.worldMapView_[2];
                int limitH = apdat_.worldMapView_[1] + apdat_.worldMapView_[3];
                worldCamX_ = AppData.Clamp(x, apdat_.worldMapView_[0], limitW - GetGameWidth());
                worldCamY_ = AppData.ClampMin(y, apdat_.worldMapView_[1]);
                worldCamY_ = AppData.ClampMax(worldCamY_, limitH - GetGameHeight());
                // A map narrower or shorter than the view is centred, which makes the camera
                // negative. Example: map width 200 at 0 and view 300 give camera x -50.
                if (apdat_.worldMapView_[2] < GetGameWidth()) {
                    worldCamX_ = apdat_.worldMapView_[0] + (apdat_.worldMapView_[2] - GetGameWidth()) / 2;
                }
                if (apdat_.worldMapView_[3] < GetGameHeight()) {
                    worldCamY_ = apdat_.worldMapView_[1] + (apdat_.worldMapView_[3] - GetGameHeight()) / 2;
                }
                // World mode keeps its cursor at the view centre. The main map stores its centre
                // in the save slots instead.
                worldCursorX_ = worldCamX_ + GetGameWidth() / 2;
                worldCursorY_ = worldCamY_ + GetGameHeight() / 2;
            } else {
                int limitW = map.viewX_ + map.viewW_;
                int limitH = map.viewY_ + map.viewH_;
                camX_ = AppData.Clamp(x, map.viewX_, limitW - GetGameWidth());
                camY_ = AppData.ClampMin(y, map.viewY_);
                camY_ = AppData.ClampMax(camY_, limitH - GetGameHeight());
                apdat_.save_.ints[9] = camX_ + GetGameWidth() / 2;
                apdat_.save_.ints[STATE_WORLD_ANIMAL] = camY_ + GetGameHeight() / 2;
            }
        }

        /// <summary>
        /// Returns the shared getScaleRange_tmp buffer, so callers must read it before the next
        /// call.
        /// </summary>
        private int[] GetScaleRange() {
            getScaleRange_tmp[0] = GetScaleMin();
            getScaleRange_tmp[1] = GetScaleMax();
            return getScaleRange_tmp;
        }

        /// <summary>
        /// Screens wider than 240 get a higher minimum scale (75 instead of 60). The maximum is
        /// fixed at 200.
        /// </summary>
        private int GetScaleMin() {
            if (view_.GetGameWidth() > 240) {
                return 75;
            }
            return 60;
        }

        private int GetScaleMax() {
            return 200;
        }

        /// <summary>
        /// Rescaling keeps the view centre fixed: the camera moves by half the change in game size.
        /// Example: game width 200 shrinking to 100 moves the camera 50 to the right. An unchanged
        /// scale returns before ResetOffscreen.
        /// </summary>
        private void SetScale(int scale) {
            int[] r = GetScaleRange();
            scale = AppData.Clamp(scale, r[0], r[1]);
            if (CheckWorldMode()) {
                if (scale == worldScale_) {
                    return;
                }
                int ogw = GetGameWidth();
                int ogh = GetGameHeight();
                worldScale_ = scale;
                SetCameraPosition(worldCamX_ - (GetGameWidth() - ogw) / 2, worldCamY_ - (GetGameHeight() - ogh) / 2);
            } else {
                if (scale == scale_) {
                    return;
                }
                int ogw = GetGameWidth();
                int ogh = GetGameHeight();
                scale_ = scale;
                SetCameraPosition(camX_ - (GetGameWidth() - ogw) / 2, camY_ - (GetGameHeight() - ogh) / 2);
            }
            ResetOffscreen();
        }

        public int GetScale() {
            // A zero or negative scale falls back to DLGID_TESTLIMIT so the conversions never
            // divide by zero.
            int r = CheckWorldMode() ? worldScale_ : scale_;
            if (r <= 0) {
                r = DLGID_TESTLIMIT;
            }
            return r;
        }

        /// <summary>
        /// Visible width in world units is screen width minus the view offset, times
        /// DLGID_TESTLIMIT over the scale. In world mode the height also leaves out the 94-pixel
        /// info panel.
        /// </summary>
        public int GetGameWidth() {
            if (CheckWorldMode()) {
                return (view_.GetGameWidth() - AppData.WORLDVIEW_X) * DLGID_TESTLIMIT / GetScale();
            } else {
                return (view_.GetGameWidth() - VIEW_X) * DLGID_TESTLIMIT / GetScale();
            }
        }

        public int GetGameHeight() {
            if (CheckWorldMode()) {
                return (view_.GetGameHeight() - AppData.WORLDVIEW_Y - 94) * DLGID_TESTLIMIT / GetScale();
            } else {
                return (view_.GetGameHeight() - VIEW_Y) * DLGID_TESTLIMIT / GetScale();
            }
        }

        internal Human GetHuman() {
            // Hit-tests at the main-map cursor held in the save slots.
            return GetHuman(apdat_.save_.ints[9], apdat_.save_.ints[STATE_WORLD_ANIMAL]);
        }

        internal Human GetHuman(int x, int y) {
            // Uses a default padding of 6 on each axis.
            return GetHuman(x, y, 6, 6);
        }

        internal Human GetHuman(int x, int y, int px, int py) {
            // The hit box is (16 + px) wide and (28 + py) tall, centred on paintInfo_[0][5] and
            // rising from paintInfo_[0][6], less the paint offsets. Edges do not count. Only
            // drawn, visible humans of type 0 or 1 are tested, and among the hits the one nearest
            // a point 15 above its y_ wins. Returns null when nothing is hit.
            int width = 16 + px;
            int height = 28 + py;
            Human h = null;
            int d = int.MaxValue;
            for (int i = 0; i < apdat_.allHumans_.Size(); ++i) {
                Human candidate = (Human) apdat_.allHumans_.ElementAt(i);
                if (!candidate.draw_ || (candidate.type_ != 0 && candidate.type_ != 1)) {
                    continue;
                }
                int[] pi = candidate.paintInfo_[0];
                int htx = pi[5] - candidate.paintCalcOffsetX_ - width / 2;
                int hty = pi[6] - candidate.paintCalcOffsetY_ - height;
                bool hit = (htx < x && x < htx + width && hty < y && y < hty + height);
                if (hit && candidate.Visible()) {
                    int dx = (int) (candidate.x_ - x);
                    int dy = (int) (candidate.y_ - 15 - y);
                    int dr = dx * dx + dy * dy;
                    if (dr < d) {
                        h = candidate;
                        d = dr;
                    }
                }
            }
            return h;
        }

        /// <summary>
        /// Tracking a chip clears any human focus and catch target, and records the cursor the
        /// tracking starts from. isBuildTrack_ marks it as build tracking until the next DOWN
        /// clears it.
        /// </summary>
        public void StartCatch2(MapChip mc) {
            focus_ = null;
            catchHuman_ = null;
            catchMapChip_ = mc;
            catchFrame_ = 0;
            catchStartCursorX_ = apdat_.save_.ints[9];
            catchStartCursorY_ = apdat_.save_.ints[STATE_WORLD_ANIMAL];
            trackingFocus_ = false;
            isBuildTrack_ = true;
        }

        /// <summary>
        /// Adding this offset to a world coordinate gives its screen position for the active mode's
        /// view.
        /// </summary>
        public int GetViewOffsetX() {
            return CheckWorldMode() ? AppData.WORLDVIEW_X - worldCamX_ : VIEW_X - camX_;
        }

        public int GetViewOffsetY() {
            return CheckWorldMode() ? AppData.WORLDVIEW_Y - worldCamY_ : VIEW_Y - camY_;
        }

        /// <summary>
        /// Returns the cursor chip, the same as GetCursorChip.
        /// </summary>
        public MapChip GetBuildRoadLast() {
            return GetCursorChip();
        }
    }
}
