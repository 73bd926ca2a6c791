/*
 * Draws one frame of the game screen into a Graphics target, in one of two modes: a local map view
 * for a fixed set of edit and play states, or a world-map view when CheckWorldMode holds. Each
 * mode clears the shared off-screen buffer and sets its static and dynamic transforms to the
 * camera offset. It then queues sprites into the app data's z-sort list with InsertGameObject, and
 * DrawZSortObjects draws that list by depth. Some overlays are drawn straight to g between and
 * after the sorted passes, so they appear above the sorted objects. Both modes temporarily change
 * shared view sizes and put them back in a finally block.
 */
namespace form
{
	using System;

	using Config = kairo.common.cfg.Config;
	using KairoMath = kairo.unity.math.KairoMath;
	using BitUtil = kairo.unity.util.BitUtil;
	using Log = kairo.unity.util.Log;
    using Graph = kairo.unity.graph.Graph;
	using Graphics = kairo.unity.ui.Graphics;
	using Offscreen = kairo.unity.graphics.Offscreen;
	using AppData = main.AppData;
	using Character = data.Character;
	using ChipModel = data.ChipModel;
	using LordData = data.LordData;
	using TerritoryData = data.TerritoryData;
	using MapChip = game.MapChip;
	using Human = game.Human;
	using Building = game.Building;
	using Map = game.Map;

	public partial class GameForm : MyFormBase
	{				
		/// <summary>
		/// Returns false only from the early exit below. Otherwise it returns true, including when
		/// the state matches neither mode and nothing is drawn.
		/// </summary>
		public bool RenderGameScreen(Graphics g, Offscreen offscreen)
		{
			// The cursor is hidden in scene mode and during any fade, that is, whenever fadeType_
			// is not -1.
			bool showCursor = (!sceneMode_); // 通常
			if (fadeType_ != -1)
			{
					showCursor = false;
			}
			// These are the view sizes that the map path restores in its finally block after
			// temporarily widening them.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
            // The scale is clamped to the range from GetScaleMin() to GetScaleMax() + 40. SetScale
            // runs only when the clamp changed the value; for example, a scale_ below the minimum
            // is raised to it.
            int scale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
			if (scale != scale_)
			{
				SetScale(scale);
			}

			// 昔の人の家キャラ・ワールドデータ残りをオフスクリーンに反映している場合にはデータを更新しない
			if (!offscreen.IsEmpty && !apdat_.IsTopForm(this) && !CheckWorldMode())
			{
				// Drawing is skipped when the off-screen already holds content, another form is on
				// top, and the world view is not active.
				return false;
			}

			// errLine_ is a progress marker that is updated at several checkpoints through the
			// method.
			errLine_ = 3;
			// These are saved so the finally block can undo the full-size widening below, even if
			// drawing throws.
			int savedViewW = VIEW_W;
			int savedViewH = VIEW_H;
			VIEW_W = GetGameWidth();
			VIEW_H = GetGameHeight();
			MapChip cursorChip = GetCursorChip();

			// This maps map coordinates to screen coordinates: screen x = map x + VIEW_X - camX_.
			// The human culling and the focus arrow rely on it.
			offX = VIEW_X - camX_;
			offY = VIEW_Y - camY_;
			if (state_ == 0
				|| state_ == 1
				|| state_ == 3
				|| state_ == 2
				|| state_ == 5
				|| state_ == STATE_CAPTURE
				|| state_ == STATE_TERRITORY_ENABLE
				|| state_ == STATE_JOIN
				|| state_ == STATE_CASKET
				|| state_ == 6
				|| state_ == 4)
			{
				// The clear sets all four colour components to zero, so the game layer starts
				// fully transparent.
				apdat_.offGameScreen_.Clear(0, 0, 0, 0);
				// territory stays null when there is no cursor chip or the chip's territory_ is
				// -1, and every territory overlay below checks for that.
				TerritoryData territory = null;
				if (cursorChip != null && cursorChip.territory_ != -1)
				{
					territory = apdat_.territoryData_[cursorChip.territory_];
				}

				try
				{
					// オフスクリーンに残す静的画像設定
					if (resetOffscreen_)
					{
						// RenderStatics is called here and again after the transforms are set
						// below, both times only when resetOffscreen_ is set.
						offscreen.RenderStatics();
					}
					// オフスクリーンに残す動的画像設定
					try
					{
						// draw_ and the head anchor are reset from the last drawX_/drawY_ before
						// the visibility test. Because of this, invisible humans always end the
						// loop with draw_ false.
						for (int i = 0; i < apdat_.allHumans_.elementCount; i++)
						{
							Human ch = (Human)apdat_.allHumans_.elementData[i];
							ch.draw_ = false;
							int height = ch.GetHeight(); // 背が高いのもいる
							ch.headCenterX_ = ch.drawX_;
							ch.headTopY_ = ch.drawY_ - height;
							if (!ch.Visible())
							{
								continue;
							}
							// Culling uses a fixed 20x32 box. Only humans whose box overlaps the
							// view get draw_ set and fresh paint info.
							int x = (int)ch.x_ + offX - STATE_WORLD_ANIMAL;
							int y = (int)ch.y_ + offY - height - 30; // 部屋内カメラ場所
							int w = 20;
							int h = 32;
							if (VIEW_X <= x + w && VIEW_Y <= y + h && VIEW_X + GetGameWidth() >= x && VIEW_Y + GetGameHeight() >= y)
							{
								ch.draw_ = true;
								ch.UpdatePaintInfo(offX, offY);
							}
						}
					}
					catch (Exception e)
					{
						// An exception ends the loop and is logged only when Config.PRINT is set,
						// so the frame still renders. Humans after the failing one keep the draw_
						// value from the previous frame.
						if (Config.PRINT)
						{
							Log.Info(e);
						}
					}

					offscreen.SetStaticsTransform(offX, offY, 0, 1, 1);
					offscreen.SetDynamicsTransform(offX, offY, 0, 1, 1);
					// Camera depth uses camY_ times DLGID_TESTLIMIT, the same multiplier that
					// turns a row y into the object ids and depths used below.
					g.SetCameraDepth(camY_ * DLGID_TESTLIMIT);
					if (resetOffscreen_)
					{
						offscreen.RenderStatics();
					}

					// 通常の背景の描画は他の描画と同様にz-sort
					apdat_.ClearZSortObjects();
					g.SetColor(255, 255, 255);

					// --------
					i4_[0] = camX_;
					i4_[1] = camY_;
					i4_[2] = VIEW_W;
					i4_[3] = VIEW_H;
					// Map chips are queued first. MakeZObjects then gets the camera rectangle in
					// i4_ as camX_, camY_, VIEW_W, VIEW_H.
					MakeZMapChips_();
					MakeZObjects(i4_);

					// cursorSeb decides whether cursor highlights are shown. In the build states
					// the blink and touch counters also advance here, each cycling 0..19, but only
					// on frames where a cursor chip exists.
					bool cursorSeb = (cursorChip != null);
					if (cursorSeb)
					{
						// In states 0 and 5 the highlight is dropped for chips that cannot be
						// selected, and also while the camera is tracking or a focus is set.
						if (state_ == 0 || state_ == 5)
						{
							if (!cursorChip.CheckSelect())
							{
								cursorSeb = false; // 選択できないので表示しない（家具、壁）
							}
							if (trackingFocus_ || focus_ != null)
							{
								cursorSeb = false;
							}
						}
						else if (state_ == 1 || state_ == 2)
						{
							constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
							buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
						}
						else if (state_ == 3)
						{
							buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
						}
						else if (state_ == 4)
						{
							constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
							buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
						}
					}

					errLine_ = 16;
					// ---------- 家具の配置可能範囲の塗りつぶしの表示
					if (state_ == 1 && apdat_.chipModels_[buildNo_].type_ == 1) // 家具立体物
					{
						// buildAreaPermissions_ is indexed [y][x] like mapchips_. Only permitted
						// cells that have a type-1 model and overlap the view get a marker, and
						// the marker's id is y * DLGID_TESTLIMIT + x.
						for (int y = 0; y < buildAreaPermissions_.Length; y++)
						{
							for (int x = 0; x < buildAreaPermissions_[y].Length; x++)
							{
								if (!buildAreaPermissions_[y][x])
								{
									continue;
								}
								MapChip mapChip = apdat_.map_.mapchips_[y][x];
								if (mapChip == null)
								{
									continue;
								}
								if (mapChip.GetModelType() != 1)
								{
									continue;
								}
								int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[STATE_WORLD_ANIMAL], mapChip.GetDrawX(), mapChip.GetDrawY(), 0);
								// This tests the view rectangle (camX_ - VIEW_X, camY_ - VIEW_Y,
								// VIEW_W, VIEW_H) in map space against the sprite's bounds, given
								// as x, y, width, height.
								if (camX_ - VIEW_X <= brect[0] + brect[2] && camY_ - VIEW_Y <= brect[1] + brect[3] && camX_ - VIEW_X + VIEW_W >= brect[0] && camY_ - VIEW_Y + VIEW_H >= brect[1])
								{
									int model = STATE_WORLD_ANIMAL; // 白丸
									int frame = 0;
									int depth = mapChip.GetDepth(240);
									int drawY = mapChip.GetDrawY();
									// The marker is raised by the model height, except while the
									// chip is still under construction.
									if (!mapChip.IsConstructing())
									{
										drawY -= mapChip.GetModel().height_;
									}
									apdat_.InsertGameObject(0, 3, y * DLGID_TESTLIMIT + x, depth, model, frame, mapChip.GetDrawX(), drawY);
								}
							}
						}
					}

					// --------
					// ---------- 通常の境界
					if (territory != null && territory.state_ == 1) // 計画中
					{
						// save_.ints[2] == 1 fills every chip of the territory; any other value
						// draws only the outline cells.
						if (apdat_.save_.ints[2] == 1) // 全体表示
						{
							for (int i = 0; i < territory.mapchips_.Size(); i++)
							{
								MapChip mapChip = (MapChip)territory.mapchips_.ElementAt(i);
								int slopeIndex = mapChip.GetSlopeIndex();

								int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[STATE_JOIN], mapChip.GetDrawX(), mapChip.GetDrawY(), 0);
								// The top edge moves up 15 and the height grows by 15, so the
								// bottom edge stays where it was. For example, a rect with y 100
								// and h 40 becomes y 85, h 55, and still ends at 140.
								brect[1] -= 15;
								brect[3] += 15;
								if (camX_ - VIEW_X <= brect[0] + brect[2] && camY_ - VIEW_Y <= brect[1] + brect[3] && camX_ - VIEW_X + VIEW_W >= brect[0] && camY_ - VIEW_Y + VIEW_H >= brect[1])
								{
									int drawY = mapChip.GetDrawY();
									apdat_.InsertGameObject(0, 9, 0, mapChip.GetDepth(30) - 15, slopeIndex, 15, mapChip.GetDrawX(), drawY, Graphics.GetColorOfRGB(0, 55, 255));
								}
							}
						}
						else // 白枠
						{
							// Each outline entry is [x, y, frame]; pt[2] chooses the border sprite
							// frame.
							for (int i = 0; i < territory.outlines_.Length; i++)
							{
								int[] pt = territory.outlines_[i];

								MapChip mapChip = apdat_.map_.mapchips_[pt[1]][pt[0]];
								int slopeIndex = mapChip.GetSlopeIndex();

								int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[STATE_JOIN], mapChip.GetDrawX(), mapChip.GetDrawY(), 0);
								brect[1] -= 15;
								brect[3] += 15;
								if (camX_ - VIEW_X <= brect[0] + brect[2] && camY_ - VIEW_Y <= brect[1] + brect[3] && camX_ - VIEW_X + VIEW_W >= brect[0] && camY_ - VIEW_Y + VIEW_H >= brect[1])
								{
									int drawY = mapChip.GetDrawY();
									apdat_.InsertGameObject(0, 9, 0, mapChip.GetDepth(30) - 15, slopeIndex, pt[2], mapChip.GetDrawX(), drawY, Graphics.GetColorOfRGB(255, 0, 255));
								}
							}
						}
					}

					// ---------- 買った地主の境界
					errLine_ = 17;
					if (territory != null && territory.state_ == 2 && cursorSeb) // select:買った
					{
						if ((cursorHideWait_ > 0 && showCursor) || state_ == 3 || state_ == 1 || state_ == 2 || state_ == 4) // 工事中７秒以内または動く工事以外で表示		
						{
							if (cursorChip != null)
							{
								// In state 1 this highlight shows only while the blink counter is
								// at least STATE_WORLD_ANIMAL. The build cursor further down shows
								// only below that value, so within each 20-frame cycle the two
								// take turns.
								if (state_ != 1 || constructBlinkWait_ >= STATE_WORLD_ANIMAL) // 表示する場合
								{
									int frame = 0;
									int drawY = cursorChip.GetDrawY();
									if (!cursorChip.IsConstructing())
									{
										drawY -= cursorChip.GetModel().height_;
									}
									MapChip parent = cursorChip.GetParent();
									if (state_ == 3) // 撤去
									{
										int model = STATE_CAPTURE; // 撤去ブロックの強調
										// The depth is one above the parent chip, so the removal
										// highlight sorts in front of it.
										int depth = parent.GetDepth(240) + 1;
										// The animation advances every 4 loops and wraps at the
										// sprite's frame count; loopCounter_ 37 gives 9 modulo the
										// maximum frame.
										frame = (loopCounter_ / 4) % apdat_.resGame_.seb[model].GetMaxFrame();
										apdat_.InsertGameObject(0, 3, cursorChip.yi_ * DLGID_TESTLIMIT + cursorChip.xi_, depth, model, frame, cursorChip.GetDrawX(), drawY);
									}
									else // 自動ブロック編集
									{
										int depth = parent.GetDepth(240);
										frame = (loopCounter_ / 4) % apdat_.resGame_.seb[27].GetMaxFrame();
										apdat_.InsertGameObject(0, 3, cursorChip.yi_ * DLGID_TESTLIMIT + cursorChip.xi_, depth, 27, frame, cursorChip.GetDrawX(), drawY);
										if (state_ == 4 && buildNo_ == -1)
										{
											apdat_.InsertGameObject(0, 3, cursorChip.yi_ * DLGID_TESTLIMIT + cursorChip.xi_, cursorChip.GetDepth(30) - 1, 2, 1, cursorChip.GetDrawX(), cursorChip.GetDrawY() - 5);
										}
									}
								}
							}
						}
					}

					// ----------	地主の「広まりの範囲エフェクト」
					if (state_ == 1 && apdat_.chipModels_[buildNo_].type_ == 7 && cursorChip != null) // 広まり反映
					{
						// Fields [2] and [3] of the rect are its width and height. A cell is
						// skipped when both its offsets lie strictly inside 1 < o < size - 2,
						// which leaves a border band two cells thick. With a 7x7 rect, offsets 2
						// to 4 on both axes are skipped.
						int[] buildRect = Building.GetAroundRect(apdat_.chipModels_[buildNo_], cursorChip.xi_, cursorChip.yi_, buildFrame_, 2);
						for (int yo = 0; yo < buildRect[3]; yo++)
						{
							for (int xo = 0; xo < buildRect[2]; xo++)
							{
								if ((1 < yo && yo < buildRect[3] - 2) && (1 < xo && xo < buildRect[2] - 2))
								{
									continue;
								}
								// Integer halving centres the rect on the cursor cell; with width
								// 7, xo 0 maps to the cursor x - 3.
								int x = cursorChip.xi_ + xo - buildRect[2] / 2;
								int y = cursorChip.yi_ + yo - buildRect[3] / 2;
								if (!apdat_.map_.CheckDataRange(x, y))
								{
									continue;
								}
								MapChip mapChip = apdat_.map_.mapchips_[y][x];
								// Only flat cells whose territory has state 2 receive the effect.
								TerritoryData territory2 = mapChip.GetTerritoryData();
								if (territory2.state_ != 2) // 境界線
								{
									continue;
								}
								if (mapChip.GetSlopeIndex() != -1) // 平面のみ
								{
									continue;
								}
								// The effect power is passed as the sprite frame of model 48.
								int val = Building.GetAttractionEffectPower(xo, yo, buildRect[2], buildRect[3]);
								apdat_.InsertGameObject(0, 3, mapChip.yi_ * DLGID_TESTLIMIT + mapChip.xi_, mapChip.GetDepth() + 15 + 25, 48, val, mapChip.GetDrawX(), mapChip.GetDrawY() - mapChip.GetHeight());
							} // for
						} // for
					}

					// 試験中のアイコン
					// 試験中の部屋に地主を配置したときに表示
					if (cursorChip != null)
					{
						// The test icon appears only when the cursor is on a type-1 chip whose
						// building has a human in state 5.
						if (cursorChip.GetModelType() == 1)
						{
							Building building = cursorChip.GetBuilding();
							if (building.human_ != null)
							{
								if (building.human_.state_ == 5) // 試験中
								{
									apdat_.InsertGameObject(0, 24, cursorChip.yi_ * DLGID_TESTLIMIT + cursorChip.xi_, cursorChip.GetDepth(16) + 50, 0, 1, cursorChip.GetDrawX() + 30, cursorChip.GetDrawY() + 15 - 20);
								}
							}
						}
					}

					// ---------- 攻め落とし中の境界
					for (int i = 0; i < apdat_.territoryData_.Length; i++)
					{
						// Every territory in state 1 that is marked capture_ and fails Check(8)
						// gets three layers at its centre chip. The middle layer animates through
						// frames 1..3, changing every 2 loops.
						TerritoryData territory2 = apdat_.territoryData_[i];
						if (territory2.state_ == 1 && !territory2.Check(8) && territory2.capture_)
						{
							int[] pt = territory2.center_;
							MapChip mapChip = apdat_.map_.mapchips_[pt[1]][pt[0]];
							int x = mapChip.GetDrawX() + 30;
							int y = mapChip.GetDrawY() + 15;

							// マル
							apdat_.InsertGameObject(0, 3, -1, mapChip.GetDepth(15) + 4, 35, 0, x, y);
							// アニメション
							apdat_.InsertGameObject(0, 3, -1, mapChip.GetDepth(15) + 5, 35, 1 + (loopCounter_ / 2) % 3, x, y);
							// 内側外側on/off
							apdat_.InsertGameObject(0, 3, -1, mapChip.GetDepth(315), 35, 4, x, y + STATE_JOIN);
						}
					}

					// ---------- 攻め落とし表示演出
					if (state_ == STATE_CAPTURE && frame_ >= STATE_WORLD_ANIMAL)
					{
						// The capture effect starts STATE_WORLD_ANIMAL frames into the state. The
						// x and y offsets ease from (-6, -18) toward zero while alpha eases toward
						// 255, and alpha is passed as 1000 + alpha.
						int eFrame = frame_ - STATE_WORLD_ANIMAL;
						TerritoryData territory2 = captureTerritory_;
						int[] pt = territory2.center_;
						int x = Graph.Easing(-6, 0, 2, eFrame, 0);
						int y = Graph.Easing(-18, 0, 2, eFrame, 0);
						int alpha = Graph.Easing(0, 255, 2, eFrame + 1, 80);
						MapChip mapChip = apdat_.map_.mapchips_[pt[1]][pt[0]];
						int mx = mapChip.GetDrawX() + 30;
						int my = mapChip.GetDrawY() + 15;
						apdat_.InsertGameObject(0, 3, -1, mapChip.GetDepth(15) + 4, 35, 0, mx, my, 0, -1, 1000 + alpha);
						apdat_.InsertGameObject(0, 3, -1, mapChip.GetDepth(15) + 5, 35, 1, mx + x, my + y, 0, -1, 1000 + alpha);
						// The third layer starts another STATE_WORLD_ANIMAL frames later, with its
						// own rise and fade-in.
						if (eFrame >= STATE_WORLD_ANIMAL)
						{
							eFrame -= STATE_WORLD_ANIMAL;
							y = Graph.Easing(3, 0, 4, eFrame, 80);
							alpha = Graph.Easing(0, 255, 4, eFrame + 1, 80);
							apdat_.InsertGameObject(0, 3, -1, mapChip.GetDepth(315), 35, 4, mx, my + STATE_JOIN + y, 0, -1, 1000 + alpha);
						}
					}

					// --------
					g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);

					// --------
					apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 1));

					// ---------- 家具を設置できない場所（緑色になるエフェクトのみ）
					int[] curCellLocation = GetCurCellLocation();
					// By operator precedence the test reads: state 1, or state 2 on a lot, or
					// state 4 with a replace start, or state 3 with a road start.
					if (state_ == 1 || (state_ == 2 && apdat_.map_.CheckLot(curCellLocation[0], curCellLocation[1])
						|| (state_ == 4 && replaceFromX_ != -1 || state_ == 3 && buildRoadStartX_ != -1)))
					{
						if (apdat_.map_.CheckDataRange(curCellLocation[0], curCellLocation[1]))
						{
							// This frame is the touch counter shifted by STATE_TERRITORY_ENABLE,
							// modulo 20. Zoom grows as 1.1 + 0.02 * frame, so frame 10 gives 1.3,
							// while alpha eases from 128 toward 0 across the 20 frames.
							int frame = (buildTouchFrame_ + STATE_TERRITORY_ENABLE) % 20;
							int model = STATE_CASKET; // 板
							int f = 0;
							if (state_ == 3)
							{
								model = STATE_CAPTURE; // 撤去ブロックの強調（家具はできない）
								f = 1; // 真中に一定サイズ表示
								// f is clamped to the last frame if the removal sprite has fewer
								// frames than expected.
								if (f >= apdat_.resGame_.seb[model].GetMaxFrame())
								{
									f = apdat_.resGame_.seb[model].GetMaxFrame() - 1;
								}
							}
							int[] sprite = apdat_.resGame_.seb[model].GetSprite(f, 0);
							float zoom = 1.1f + (frame * 0.02f); // 少し膨らむ
							int alpha = Graph.Easing(128, 0, 20, frame, 0);

							// 拡大アニメーション
							int imgWidth = (int)(sprite[4] * zoom);
							// Half the size difference is added to the position so the sprite
							// grows about its centre. A 60-pixel sprite at zoom 1.3 becomes 78
							// wide and shifts by -9.
							int imgHeight = (int)(sprite[5] * zoom);
							if (apdat_.map_.CheckDataRange(curCellLocation[0], curCellLocation[1]))
							{
								g.SetRenderMode(1, alpha);
								MapChip mapChip = apdat_.map_.mapchips_[curCellLocation[1]][curCellLocation[0]];
								// In the road states the effect goes on the last cell of the
								// dragged road, not on the cell under the pointer.
								if (state_ == 2 || (state_ == 3 && buildRoadStartX_ != -1))
								{ // （家具はそのままで）交差点
									mapChip = GetBuildRoadLast();
								}
								apdat_.DrawSebScale(g, mapChip.GetDrawX() + (sprite[4] - imgWidth) / 2, mapChip.GetDrawY() - mapChip.GetHeight() + (sprite[5] - imgHeight) / 2, apdat_.resGame_.seb[model], f, imgWidth, imgHeight);
								g.SetRenderMode();
							}
						}
					}

					// ---------- ドラッグ中
					if (GetTouchValue(393216, 0) == 1)
					{
						// While touch value 1 is active, z-sort layer 2 is redrawn
						// semi-transparently, and the render mode is reset right after.
						g.SetRenderMode(1, 96, 159);
						apdat_.DrawZSortObjects(g, 0, 2);
						g.SetRenderMode(0, 255, 0);
					}

					// ---------- カーソルの表示
					if (cursorSeb)
					{
						if ((state_ == 1 && buildNo_ != -1) || (state_ == 4 && buildNo_ != -1))
						{
							// The ghost of the chosen model is drawn at the cursor during the
							// blink phase opposite to the highlight above.
							if (constructBlinkWait_ < STATE_WORLD_ANIMAL && cursorChip != null) // 表示する場合
							{
								ChipModel model = apdat_.chipModels_[buildNo_];
								// 家具じゃない！
								if (state_ == 2 && buildRoadStartX_ != -1)
								{
								}
								else
								{
									apdat_.DrawChipModel(g, model, cursorChip.GetDrawX(), cursorChip.GetDrawY(), false, buildFrame_, false, null, null, loopCounter_);
								}
							}
						}
					}

					// ---------- 高さの表示
					errLine_ = 20;
					if (showCursor)
					{
						// Layer 1 of the sorted objects is drawn only when the cursor may be
						// shown.
						apdat_.DrawZSortObjects(g, 0, 1);
					}

					// ---------- アイテムが個数制限ある場合は表示
					if (state_ == 1)
					{
						ChipModel model = apdat_.chipModels_[buildNo_];
						// The remaining count is shown only for models that pass Check(128).
						if (cursorChip != null && model.Check(128)) // 個数たりない
						{
							apdat_.DrawNumImage(g, 34, ":", model.haveNum_, string.Empty, cursorChip.GetDrawX() + 60 + STATE_CAPTURE, cursorChip.GetDrawY() - STATE_TERRITORY_ENABLE, 2, 4);
						}
					}

					// ---------- 最後のドラッグの交差点マークの表示
					errLine_ = 26;
					if (state_ == 2 || (state_ == 3 && buildRoadStartX_ != -1))
					{
						// Road list entries are [x, y]. Flat cells use frame 0 of sprite 55,
						// slopes 0 and 2 use frame 1, and slopes 1 and 3 use frame 2, each drawn
						// only when its bounds overlap the view.
						java.util.Vector cells = GetBuildRoadList();
						for (int i = 0; i < cells.Size(); i++)
						{
							int[] pt = (int[])cells.ElementAt(i);
							MapChip mapChip = apdat_.map_.mapchips_[pt[1]][pt[0]];

							int x = mapChip.GetDrawX();
							int y = mapChip.GetDrawY();
							g.SetColor(255, 0, 0);
							int[] sp = null;
							int slopeIndex = mapChip.GetSlopeIndex();

							if (slopeIndex == -1)
							{
								int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[55], x, y, 0);
								if (KairoMath.CheckHitRect(camX_ - VIEW_X, camY_ - VIEW_Y, VIEW_W, VIEW_H, brect[0], brect[1], brect[2], brect[3]))
								{
									apdat_.resGame_.seb[55].DrawFrame(g, x, y, apdat_.resGame_.img, 0, -1);
								}
							}
							else
							{
								sp = Map.SLOPE_ALTITUDE[slopeIndex];
								if (slopeIndex == 0 || slopeIndex == 2)
								{
									int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[55], x, y, 1);
									if (KairoMath.CheckHitRect(camX_ - VIEW_X, camY_ - VIEW_Y, VIEW_W, VIEW_H, brect[0], brect[1], brect[2], brect[3]))
									{
										apdat_.resGame_.seb[55].DrawFrame(g, x, y, apdat_.resGame_.img, 1, -1);
									}
								}
								if (slopeIndex == 1 || slopeIndex == 3)
								{
									int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[55], x, y, 2);
									if (KairoMath.CheckHitRect(camX_ - VIEW_X, camY_ - VIEW_Y, VIEW_W, VIEW_H, brect[0], brect[1], brect[2], brect[3]))
									{
										apdat_.resGame_.seb[55].DrawFrame(g, x, y, apdat_.resGame_.img, 2, -1);
									}
								}
							}

						} // for
					} // if

					// ---------- モップ
					if (state_ == 0)
					{
						// The effect layer is drawn only in state 0.
						apdat_.DrawEffect(g, 0, 0);
					}

					// ---------- ポインタ
					errLine_ = 31;
					// The focus arrow is drawn 4 pixels above the focused human's head top. The
					// paint-info x is turned back to screen space by subtracting offX.
					if (apdat_.IsTopForm(this) && !trackingFocus_ && cursorHideWait_ > 0 && showCursor && focus_ != null && state_ != STATE_JOIN)
					{
						apdat_.resCom_.DrawSeb(g, focus_.paintInfo_[0][5] - offX, focus_.headTopY_ - 4, 9, 0); // 矢印は６色まで
					}

					// The pointer uses the position stored in save_.ints[9] and
					// save_.ints[STATE_WORLD_ANIMAL].
					if (apdat_.IsTopForm(this) && cursorHideWait_ > 0 && !trackingFocus_ && showCursor && state_ != STATE_JOIN)
					{
						int mapFrame = 0;
						if (state_ == 1 || state_ == 3 || state_ == 4)
						{
							// In states 1, 3 and 4, frame 1 marks a cell that is not buildable, or
							// no cell at all.
							if (cursorChip == null || !buildPermissions_[cursorChip.yi_][cursorChip.xi_])
							{
								mapFrame = 1;
							}
						}
						// While a build effect is pending in state 1, the pointer is forced back
						// to frame 0.
						if (state_ == 1 && buildEffectWait_ > 0)
						{
							mapFrame = 0;
						}
						apdat_.resCom_.DrawSeb(g, apdat_.save_.ints[9], apdat_.save_.ints[STATE_WORLD_ANIMAL], 4, mapFrame);
					}

					// ----------
					errLine_ = 32;
					// The clip is cleared inside the try, so an exception above would leave it
					// set.
					g.ClearClip();
				}
				finally
				{
					// ----- ------ ---- ---
					VIEW_W = savedViewW;
					VIEW_H = savedViewH;
					// ----- ------ ---- ---
				}
			} // if s
			else if (CheckWorldMode())
			{
				// The world view uses its own camera, and its offsets map world-iso coordinates to
				// the screen.
				offX = AppData.WORLDVIEW_X - worldCamX_;
				offY = AppData.WORLDVIEW_Y - worldCamY_;
				apdat_.offGameScreen_.Clear(0, 0, 0, 0);
				offscreen.SetStaticsTransform(offX, offY, 0, 1, 1);
				offscreen.SetDynamicsTransform(offX, offY, 0, 1, 1);

				// The world view size is saved here and written back in the finally block.
				int w = AppData.WORLDVIEW_W;
				int h = AppData.WORLDVIEW_H;
				try
				{
					// The q-prefixed fields hold the last frame's camera, cursor and game width.
					// Any difference from the current values rebuilds the world off-screen.
					if (qWorldCamX_ != worldCamX_ || qWorldCamY_ != worldCamY_ || qWorldCursorX_ != worldCursorX_ || qWorldCursorY_ != worldCursorY_ || qGameWidth != view_.GetGameWidth())
					{
						ResetOffscreenWorld();
					}

					if (resetOffscreen_)
					{
						offscreen.RenderStatics();
					}

					g.SetColor(255, 255, 0);
					apdat_.ClearZSortObjects(0);
					g.SetColor(255, 255, 0);

					// Each world cell is projected to isometric screen x and z, with depth z *
					// DLGID_TESTLIMIT. It is culled with a 20x30 box that starts 20 above the
					// point.
					for (int y = 0; y < apdat_.worldMap_.Length; y++)
					{
						for (int x = 0; x < apdat_.worldMap_[y].Length; x++)
						{
							int[] iso = apdat_.GetIsometric(x, y, STATE_WORLD_ANIMAL, 5);
							int xx = iso[0];
							int zz = iso[1];
							int zj = iso[1] * DLGID_TESTLIMIT;

							if (!KairoMath.CheckHitRect(worldCamX_ - AppData.WORLDVIEW_X, worldCamY_ - AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, AppData.WORLDVIEW_H, xx, zz - 20, 20, 30))
							{
								continue;
							}

							int hei = 0; // 地主の高さを上にずらす
							// Each cell stacks layers, and -1 marks an empty slot. Layers with
							// zero height, and positive-height layers whose info has bit 1 set,
							// only add to hei. Other layers in a cell that has a lord are skipped.
							// Each drawn layer is raised by the running height, including its own.
							for (int k = 0; k < apdat_.worldMap_[y][x].Length; k++)
							{
								if (apdat_.worldMap_[y][x][k] == -1)
								{
									continue;
								}
								int model = apdat_.worldMap_[y][x][k];
								if (AppData.WORLDCHIPINFO[model][0] == 0 || (AppData.WORLDCHIPINFO[model][0] > 0 && BitUtil.Check(AppData.WORLDCHIPINFO[model][1], 1)))
								{
									hei += AppData.WORLDCHIPINFO[model][0];
									continue;
								}
								// 地主の場所
								int dep = zj;
								// バックグラウンドを表示している地主
								if (BitUtil.Check(AppData.WORLDCHIPINFO[model][1], 1))
								{
									dep -= 10000;
								}
								// 通常攻撃中の地主
								else if (apdat_.worldMapLord_[y][x] != -1)
								{
									continue;
								}
								hei += AppData.WORLDCHIPINFO[model][0];
								apdat_.InsertGameObject(0, 20, -1, dep, 7, model, xx, zz - hei);
							} // for

							// ---------- 地主
							if (apdat_.worldMapLord_[y][x] != -1)
							{
								// The lord's marks use a fixed lift of 5, replacing the layer
								// height.
								LordData lord = apdat_.lordData_[apdat_.worldMapLord_[y][x]];
								hei = 5;

								if (lord.state_ != 0) // １以上のみ表示（説明書き再帰で読み込むため）
								{
									// The flag normally sorts behind the cell. When this lord is
									// hovered and touch 18 is not active, it moves to zj + 400 and
									// a marker is added at zj + 300. The lord itself always sorts
									// at zj + 500.
									int dep = zj - 3 - 10000; // 地主の背景アニメ
									// マウスオーバー中は表示を一番上に
									if (worldMarkLord_ == lord.id_ && !view_.CheckTouch(18))
									{
										dep = zj + 400; // 兵士高さは400
										apdat_.InsertGameObject(0, 25, -1, zj + 300, 0, 0, xx, zz - hei - 1);
									}

									// 旗（地主の色変更）
									if (lord.state_ == 2) // 敵
									{
										apdat_.InsertGameObject(0, 20, -1, dep, 7, 3, xx, zz - hei); // 赤
									}
									else if (lord.state_ == 1) // 味方
									{
										apdat_.InsertGameObject(0, 20, -1, dep, 7, 4, xx, zz - hei); // 青
									}

									// 地主
									int chipNo = lord.GetWorldChip();
									if (chipNo == 26)
									{
										// Chip 26 alternates with chip 27, switching every 8
										// frames.
										chipNo += frame_ / 8 % 2; // アニメーション（友好表示）
									}
									apdat_.InsertGameObject(0, 20, -1, zj + 500, 7, chipNo, xx, zz - hei - 1);
								}

								// 決戦の場合ハイライト
								if (apdat_.warLord_ == lord.id_)
								{
									// The war lord's highlight toggles every STATE_WORLD_ANIMAL
									// loops and sorts above the other objects queued for the cell.
									apdat_.InsertGameObject(0, 20, -1, zj + 10000, 0, loopCounter_ / STATE_WORLD_ANIMAL % 2, xx + STATE_WORLD_ANIMAL, zz - hei - 15);
								} // if
							} // if

							if (state_ == 7 && apdat_.worldMapLord_[y][x] != -1 && apdat_.worldMapLord_[y][x] == worldFocusId_)
							{
								apdat_.InsertGameObject(0, 20, -1, zj - 1, 4, 0, xx, zz - hei); // 地主の背景アニメ
							}
						} // for
					} // for

					// ---------- 決戦マーチ
					if (apdat_.warLord_ != -1)
					{
						if (apdat_.lordData_[apdat_.warLord_].type_ == 1 || apdat_.lordData_[apdat_.warLord_].type_ == 5) // 決戦
						{
							LordData lord = apdat_.lordData_[apdat_.warLord_];
							int[][] route = apdat_.worldMapMarchRoute_[lord.id_];
							// Progress is measured in units of DLGID_TESTLIMIT per route step.
							// With U as that unit and a 3-cell route, march = max(2U - 75, 0).
							// marchC starts at 25 and adds warMarchTime_ / warMarchTimeMax_ of
							// march, or all of it when the maximum is -1.
							int march = AppData.ClampMin((route.Length - 1) * DLGID_TESTLIMIT - 50 - 25, 0); // 戦争到着まで
							int marchC = 25; // 戦争開始まで
							if (apdat_.warMarchTimeMax_ == -1)
							{
								marchC += march;
							}
							else
							{
								marchC += (march * apdat_.warMarchTime_) / apdat_.warMarchTimeMax_;
							}

							// The whole part picks the route cell and the remainder interpolates
							// linearly toward the next cell, which is clamped to the last cell of
							// the route.
							int cell = marchC / DLGID_TESTLIMIT;
							int cellLast = AppData.ClampMax(cell + 1, route.Length - 1);
							int cellProgress = marchC % DLGID_TESTLIMIT;
							int[] p2 = apdat_.GetIsometric(route[cell][0], route[cell][1], STATE_WORLD_ANIMAL, 5);
							int bx1 = p2[0] + STATE_WORLD_ANIMAL;
							int by1 = p2[1] + 5;
							p2 = apdat_.GetIsometric(route[cellLast][0], route[cellLast][1], STATE_WORLD_ANIMAL, 5);
							int bx2 = p2[0] + STATE_WORLD_ANIMAL;
							int by2 = p2[1] + 5;
							int x = bx1 + (bx2 - bx1) * cellProgress / DLGID_TESTLIMIT;
							int y = by1 + (by2 - by1) * cellProgress / DLGID_TESTLIMIT;
							int z = y * DLGID_TESTLIMIT;

							// Vertical movement is checked before horizontal, and an unchanged
							// cell keeps direction 1. The frame is direction * 5 plus a walk step
							// that cycles 0..2 every 4 loops.
							int direction = 1;
							if (route[cell][1] < route[cellLast][1])
							{ // 下向き
								direction = 2;
							}
							else if (route[cell][1] > route[cellLast][1])
							{ // 上向き
								direction = 0;
							}
							else if (route[cell][0] < route[cellLast][0])
							{ // 右向き
								direction = 1;
							}
							else if (route[cell][0] > route[cellLast][0])
							{ // 左向き
								direction = 3;
							}

							apdat_.InsertGameObject(0, 20, -1, z, STATE_WORLD_ANIMAL, direction * 5 + (loopCounter_ / 4) % 3, x, y - 5);
						}
					}

					// ---------- エフェクト
					i4_[0] = AppData.WORLDVIEW_X;
					i4_[1] = AppData.WORLDVIEW_Y;
					i4_[2] = AppData.WORLDVIEW_W;
					i4_[3] = AppData.WORLDVIEW_H;
					// World effects are drawn into the world view rectangle before the sort.
					apdat_.DrawEffect3D(0, 0, i4_, true);

					// ---------- 描画
					apdat_.Zsort(0);
					g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, AppData.WORLDVIEW_H);
					apdat_.DrawZSortObjects(g, 0);
					g.ClearClip();

					// ---------- 世界パンダ動く
					if (state_ == STATE_WORLD_ANIMAL && worldFreeChara_ != -1 && frame_ > 20)
					{
						int eFrame = frame_ - 20;
						int model = 27; // 横
						int wTate = 0;
						int wYoko = 0;
						int x = openLord_.position_[0];
						int y = openLord_.position_[1];
						// This checks the two cells below and the two cells to the right. A
						// friendly lord adds 2 at either distance; an enemy adds 1 only when
						// adjacent. The vertical model wins only on a strict majority, so ties
						// stay horizontal.
						for (int i = 1; i <= 2; i++)
						{
							int lordid = apdat_.worldMapLord_[y + i][x];
							if (lordid != -1)
							{
								if (apdat_.lordData_[lordid].state_ == 1)
								{
									wTate += 2;
								} // 一番近いと２倍
								else if (apdat_.lordData_[lordid].state_ == 2 && i == 1)
								{
									wTate++;
								} // 敵が一番近いと
							}
							lordid = apdat_.worldMapLord_[y][x + i];
							if (lordid != -1)
							{
								if (apdat_.lordData_[lordid].state_ == 1)
								{
									wYoko += 2;
								} // 一番近いと２倍
								else if (apdat_.lordData_[lordid].state_ == 2 && i == 1)
								{
									wYoko++;
								} // 敵が一番近い
							}
						}
						if (wTate > wYoko)
						{
							model = 26; // 縦
						}

						int npandax = Graph.Easing(worldEndCursor_[0], worldEndCursor_[0], 8, eFrame, 20);
						int npanday = worldEndCursor_[1] + 4;
						// qH is the jump height, and the shadow is drawn only while it is above
						// zero.
						int qH = AppData.Easing2(0, STATE_JOIN, 8, eFrame, 80);
						int frame = 0; // 後ろ向き
						// eFrame 0..4 faces right, 5..8 faces left, and later frames face away.
						if (eFrame <= 4)
						{
							frame = 5; // 右向き
						}
						else if (eFrame <= 8)
						{
							frame = 6; // 左向き
						}

						Character chara = apdat_.characters_[worldFreeChara_];
						if (qH > 0)
						{
							apdat_.resGame_.DrawSeb(g, npandax, npanday, 28, chara.shadow_);
						}
						// The body sprite is replaced by the character's equipment sprite before
						// drawing.
						model = apdat_.GetEquipSeb(chara, model);
						int bodyFrame = apdat_.GetBodyFrame(chara, frame, frame_, false, 0);

						apdat_.DrawHuman(g, npandax, npanday - qH, model, bodyFrame, chara.id_);
					}

					// ---------- ワールドマップパンダの箱開け
					if (state_ == 8)
					{
						// Each casket entry is [item, phase, timer], and phase 0 is not drawn.
						// Caskets 0 and 1 sit left and right of the end cursor, and any later one
						// sits above it.
						for (int i = 0; i < worldOpenCasket_.Length; i++)
						{
							if (worldOpenCasket_[i][1] == 0)
							{
								continue;
							}
							int btnx = worldEndCursor_[0];
							int btny = worldEndCursor_[1];
							int frame = 0;
							int caskX = btnx; // 標準
							int caskY = btny;
							if (i == 0) // 左
							{
								caskX -= 25;
							}
							else if (i == 1) // 右
							{
								caskX += 23;
							}
							else // 上
							{
								caskX -= 3;
								caskY += 20;
							}

							if (worldOpenCasket_[i][1] == 1) // ジャンプ中
							{
								// While jumping, the casket eases from the button position to its
								// slot and is lifted by qH.
								caskX = Graph.Easing(btnx, caskX, 8, worldOpenCasket_[i][2] + 1, 20);
								caskY = Graph.Easing(btny, caskY, 8, worldOpenCasket_[i][2] + 1, 20);
								int qH = AppData.Easing2(0, STATE_JOIN, 8, worldOpenCasket_[i][2] + 1, 80);
								caskY -= qH;
							}
							else if (worldOpenCasket_[i][1] == 2) // とびだし
							{
								frame = 1;
							}
							else if (worldOpenCasket_[i][1] == 3) // とびだし中
							{
								frame = 1;
							}
							else if (worldOpenCasket_[i][1] == 4) // おしまい
							{
								frame = 0;
								// In the final phase the box is hidden once the timer reaches
								// STATE_WORLD_ANIMAL.
								if (worldOpenCasket_[i][2] >= STATE_WORLD_ANIMAL)
								{
									frame = -1;
								} // 一定時間
							}

							if (frame != -1)
							{
								apdat_.resWorld_.DrawSeb(g, caskX, caskY, 8, frame); // 箱
							}

							if (worldOpenCasket_[i][1] == 2 && worldOpenCasket_[i][2] >= 1) // とびだし（最低１フレームは表示）
							{
								// Icon 300 is used when the entry holds no item (-1); otherwise
								// the item's own icon is used.
								int iconSeb = 300;
								if (worldOpenCasket_[i][0] != -1)
								{
									iconSeb = apdat_.itemData_[worldOpenCasket_[i][0]].icon_;
								}
								apdat_.resCom_.DrawSeb(g, -6 + caskX, -7 + caskY - Graph.Easing(STATE_CASKET, 30, 5, worldOpenCasket_[i][2] - 1, 80), 20, iconSeb); // アイテム箱背景でアイコン表示
							}

							if (worldOpenCasket_[i][1] == 4 && worldOpenCasket_[i][2] >= STATE_WORLD_ANIMAL)
							{
								// The pickup effect advances one sprite frame every 2 timer ticks
								// and stops drawing once the frames run out.
								frame = (worldOpenCasket_[i][2] - STATE_WORLD_ANIMAL) / 2;
								if (frame < apdat_.resCom_.seb[5].GetMaxFrame())
								{
									apdat_.resCom_.DrawSeb(g, caskX, caskY + STATE_WORLD_ANIMAL, 5, frame); // ゲット（地面に表示）
								}
							}
						} // for
					} // if

					// ---------- マウスカーソル
					if (state_ == 7 && apdat_.IsTopForm(this) && showCursor && !view_.CheckTouch(18))
					{
						// The world cursor appears only while the camera's touch speed is zero on
						// both axes.
						if (touchCameraSpeed_.GetX() == 0 && touchCameraSpeed_.GetZ() == 0)
						{
							apdat_.resCom_.DrawSeb(g, worldCursorX_, worldCursorY_, 4);
						}
					}
				} // try
				finally
				{
					// ----- ------ ---- ---
					AppData.WORLDVIEW_W = w;
					AppData.WORLDVIEW_H = h;
					// The game width is recorded so the next frame can detect a resize and rebuild
					// the world off-screen.
					qGameWidth = view_.GetGameWidth();
					// ----- ------ ---- ---
				}

				// カメラ遷移時の画面外は黒で塗りつぶし
				g.SetColor(0, 0, 0);
				// A black strip 0.5 tall, centred on VIEW_Y, is drawn across the full game width.
				g.FillRect(0, VIEW_Y - 0.25f, view_.GetGameWidth(), 0.5f);
			} // if state

			return true;
		}
	}
}
