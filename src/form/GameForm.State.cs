/*
 * Draws the overlays on top of the game view: the drag arrows while building, the bottom info bars
 * for the build, destruct, road, replace and main states, the march countdown, popup messages and
 * the casket reward popup. It also advances world-map animations at fixed frame_ values inside the
 * same draw call. ChangeState switches state_: it resets the per-state fields, places the world
 * cursor on entering the world map, and prepares the opening, appearance and animal sequences. It
 * sets the soft-key labels through SetStateSoftLabel, which does nothing while a fade is running.
 */
using System;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.form;
using java.util;
using main;
using data;
using game;


namespace form
{
	public partial class GameForm : MyFormBase
	{
		public void _draw2 (Graphics g) {
			// Popup messages are suppressed while in scene mode.
			bool showPopups = !sceneMode_;
			g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			if ((state_ == STATE_BUILD) || ((state_ == STATE_REPLACE) || ((state_ == STATE_BUILD_ROAD) || (state_ == STATE_DESTRUCT)))) {
				if (view_.CheckFirstTouch(18) && (!isBuildTrack_ && touchBuildDrag_)) {
					// touchBuildDragFrame_ counts the frames drawn during the drag. For the first
					// 20 the arrows are opaque; after that the alpha comes from Graph.Easing from
					// 255 toward 0, and at 0 the arrows are skipped.
					touchBuildDragFrame_++;
					int colorA = 255;
					if (touchBuildDragFrame_ > 20) {
						colorA = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
					}
					if (colorA > 0) {
						g.SetRenderMode(1, colorA);
						int[] cellLocation = GetCurCellLocation();
						int cellX = cellLocation[0];
						int cellY = cellLocation[1];
						// The computed isometric position is used only when the cell is off the
						// map; inside the map the chip's own draw position replaces it.
						int[] isometric = apdat_.GetIsometric(cellX, cellY);
						if (apdat_.map_.CheckDataRange(cellX, cellY)) {
							isometric[0] = apdat_.map_.mapchips_[cellY][cellX].GetDrawX();
							isometric[1] = apdat_.map_.mapchips_[cellY][cellX].GetDrawY();
						}
						// The cell centre (draw position + (30,15)) is offset by the camera and
						// scaled by scale_ percent. A draw x of 100, camX_ of 40 and scale_ of 200
						// give VIEW_X + 180.
						int centerX = VIEW_X + (((isometric[0] + 30) - camX_) * scale_) / 100;
						int centerY = VIEW_Y + (((isometric[1] + 15) - camY_) * scale_) / 100;
						// Four frames of seb 54 are drawn at the diagonal offsets ±60, ±30 around
						// the centre.
						apdat_.resGame_.DrawSeb(g, centerX + 60, centerY - 30, 54, 0);
						apdat_.resGame_.DrawSeb(g, centerX + 60, centerY + 30, 54, 1);
						apdat_.resGame_.DrawSeb(g, centerX - 60, centerY + 30, 54, 2);
						apdat_.resGame_.DrawSeb(g, (centerX - 60) - 2, (centerY - 30) - 7, 54, 3);
						g.SetRenderMode();
					}
					// When the last touch lies within 24 px of a view edge, that edge gets a strip
					// from seb 52 and an arrow from seb 53. The height excludes the 22 px bottom
					// bar.
					int lastTouchX = view_.lastTouchX;
					int lastTouchY = view_.lastTouchY;
					int width = VIEW_W;
					int height = VIEW_H - 22;
					if (lastTouchY < (VIEW_Y + 24)) {
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 0, width, -1);
						apdat_.resGame_.DrawSeb(g, VIEW_X + (width / 2), VIEW_Y, 53, 0);
					}
					if (lastTouchX > ((VIEW_X + width) - 24)) {
						apdat_.DrawSebScale(g, VIEW_X + width, VIEW_Y, apdat_.resGame_.seb[52], 1, -1, height);
						apdat_.resGame_.DrawSeb(g, VIEW_X + width, VIEW_Y + (height / 2), 53, 1);
					}
					if (lastTouchY > ((VIEW_Y + height) - 24)) {
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + height, apdat_.resGame_.seb[52], 2, width, -1);
						apdat_.resGame_.DrawSeb(g, VIEW_X + (width / 2), VIEW_Y + height, 53, 2);
					}
					if (lastTouchX < (VIEW_X + 24)) {
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 3, -1, height);
						apdat_.resGame_.DrawSeb(g, VIEW_X, VIEW_Y + (height / 2), 53, 3);
					}
				}
			}
			g.ClearClip();
			// The bar spans the game width minus a side soft area on each side, and the game width
			// is raised so that the bar is at least 240 px before scaling.
			int gameWidth = AppData.ClampMin(view_.GetGameWidth(), 240 + (view_.GetSideSoftWidth() * 2));
			int sideWidth = view_.GetSideSoftWidth();
			int barWidth = gameWidth - (sideWidth * 2);
			int x = sideWidth;
			int y = (VIEW_Y + VIEW_H) + 0;
			// barScale stretches the fixed column positions on wide bars and stays 1 on narrow
			// ones. With a bar width of 360 it is 1.5, so 92 px becomes 138 px.
			float barScale = AppData.ClampMin(barWidth, 240) / 240f;
			bool scaled = false;
			// A bar narrower than 240 px is drawn at 240 logical px inside a shrinking matrix,
			// which is undone at the end.
			if (barWidth < 240) {
				g.PushMatrix(Matrix.ScaleTemporary(barWidth / 240f, barWidth / 240f, 0f, 0f));
				g.BeginLocalCoordination(ref x, ref y);
				barWidth = 240;
				scaled = true;
			}
			// Each bar row drawn subtracts 18 from barBottom, so later rows and popups stack above
			// it.
			int barBottom = view_.GetGameHeight();
			if (state_ == STATE_BUILD) {
				ChipModel chipModel = apdat_.chipModels_[buildNo_];
				string name = chipModel.name_;
				int price = chipModel.price_;
				apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
				if (buildEffectWait_ > 0) {
					string label;
					if (chipModel.buildWait_ == 0) {
						label = MyFormBase.LT("", name);
					} else {
						label = MyFormBase.LT("", name);
					}
					g.SetColor(255, 255, 255);
					g.DrawString(label, x + 8, (barBottom - 17) + 1);
				} else {
					// A value of -1 means no error text or no price to show.
					int buildInfo = -1;
					int shownPrice = -1;
					MapChip cursorChip = GetCursorChip();
					if (cursorChip != null) {
						// The permission grids are indexed [y][x].
						if (buildPermissions_[cursorChip.yi_][cursorChip.xi_]) {
							g.SetColor(255, 255, 255);
							g.DrawString(MyFormBase.LT("住所(<0>,<1>)", cursorChip.xi_ + "\t" + cursorChip.yi_), x + 8, (barBottom - 17) + 1);
							if ((cursorChip != null) && (cursorChip.GetModelType() == 1)) {
								DrawHouseResidentInfo(g, x + ((int)(92f * barScale)), (barBottom - 17) + 1, cursorChip);
							}
							shownPrice = price;
						} else {
							buildInfo = buildPerInfo_[cursorChip.yi_][cursorChip.xi_];
						}
					} else {
						// When there is no chip under the cursor, explanation code 1 is shown.
						buildInfo = 1;
					}
					if (shownPrice != -1) {
						string priceText = MyFormBase.YEN(shownPrice);
						// The price is drawn red when it exceeds save_.lngs[0] and cyan otherwise;
						// the other bars follow the same rule.
						if (shownPrice > apdat_.save_.lngs[0]) {
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						} else {
							g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
						}
						g.DrawString(priceText, (x + barWidth) - 8, (barBottom - 17) + 1, 4);
					}
					if (buildInfo != -1) {
						string explain = GetBuildImpossibleExplain(buildInfo);
						g.SetColor(255, 255, 255);
						g.DrawString(explain, x + 8, (barBottom - 17) + 1);
					}
				}
			}
			if (state_ == STATE_DESTRUCT) {
				int price = -1;
				apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
				MapChip cursorChip = GetCursorChip();
				// Before a range start is set, the bar shows the name and removal cost of the chip
				// under the cursor. After that it shows the price of removing the range.
				if (buildRoadStartX_ == -1) {
					string name = null;
					if (((cursorChip != null) && (cursorChip.GetModel() != null)) && buildPermissions_[cursorChip.yi_][cursorChip.xi_]) {
						ChipModel chipModel = cursorChip.GetModel();
						name = chipModel.name_;
						price = chipModel.removal_;
					}
					if (name != null) {
						g.SetColor(255, 255, 255);
						g.DrawString(MyFormBase.LT("", name), x + 8, (barBottom - 17) + 1);
					}
				} else {
					g.SetColor(255, 255, 255);
					g.DrawString("どこまで撤去しますか？", x + 8, (barBottom - 17) + 1);
					price = GetDestructRoadPrice(destructRoadModel_);
				}
				if (price > 0) {
					string priceText = MyFormBase.YEN(price);
					if (price > apdat_.save_.lngs[0]) {
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
					}
					g.DrawString(priceText, (x + barWidth) - 8, (barBottom - 17) + 1, 4);
				}
			}
			if (state_ == STATE_BUILD_ROAD) {
				string name = apdat_.chipModels_[buildNo_].name_;
				apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
				if (buildRoadStartX_ == -1) {
					g.SetColor(255, 255, 255);
					g.DrawString(MyFormBase.LT("", name), x + 8, (barBottom - 17) + 1);
				} else {
					g.SetColor(255, 255, 255);
					g.DrawString("どこまで敷きますか？", x + 8, (barBottom - 17) + 1);
					int buildRoadPrice = GetBuildRoadPrice();
					if (buildRoadPrice != -1) {
						string priceText = MyFormBase.YEN(buildRoadPrice);
						if (buildRoadPrice > apdat_.save_.lngs[0]) {
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						} else {
							g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
						}
						g.DrawString(priceText, (x + barWidth) - 8, (barBottom - 17) + 1, 4);
					}
				}
			}
			if (state_ == STATE_REPLACE) {
				int price = -1;
				apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
				MapChip cursorChip = GetCursorChip();
				// buildNo_ of -1 means no facility has been picked yet. Picking one costs the
				// fixed fee of 20.
				if (buildNo_ == -1) {
					string name = null;
					if (((cursorChip != null) && (cursorChip.GetModel() != null)) && buildPermissions_[cursorChip.yi_][cursorChip.xi_]) {
						ChipModel chipModel = cursorChip.GetModel();
						name = chipModel.name_;
					}
					if (name != null) {
						g.SetColor(255, 255, 255);
						g.DrawString(MyFormBase.LT("", name), x + 8, (barBottom - 17) + 1);
						price = 20;
					} else {
						g.SetColor(255, 255, 255);
						g.DrawString("どの施設を配置換えしますか？", x + 8, (barBottom - 17) + 1);
					}
				} else {
					g.SetColor(255, 255, 255);
					// On the original cell, the same frame asks for a destination, while a
					// different frame means the facility rotates in place with no fee.
					if (((cursorChip != null) && (cursorChip.xi_ == replaceFromX_)) && (cursorChip.yi_ == replaceFromY_)) {
						if (buildFrame_ == cursorChip.GetFrame()) {
							g.DrawString("どこに移動しますか？", x + 8, (barBottom - 17) + 1);
						} else {
							g.DrawString("その場で回転します", x + 8, (barBottom - 17) + 1);
						}
					} else {
						g.DrawString("どこに配置しますか？", x + 8, (barBottom - 17) + 1);
						price = 20;
					}
				}
				if (price > 0) {
					string priceText = MyFormBase.YEN(price);
					if (price > apdat_.save_.lngs[0]) {
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
					}
					g.DrawString(priceText, (x + barWidth) - 8, (barBottom - 17) + 1, 4);
				}
			}
			if ((state_ == STATE_MAIN) && Active()) {
				// The cursor x comes from save_.ints[9] and the y from the map. A touched chip
				// overrides the building found there.
				int[] cell = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
				Building building = apdat_.map_.GetBuilding(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
				if (touchChip_ != null) {
					building = touchChip_.GetBuilding();
				}
				TerritoryData territory = apdat_.map_.GetTerritory(cell[0], cell[1]);
				// A state of -1 means there is no territory. State 1 shows the lord's row, state 0
				// shows "not visible" only while the cell lies within the map's view bounds, and
				// any other value falls through to the building rows.
				int territoryState = (territory == null) ? -1 : territory.state_;
				if (territoryState == 1) {
					apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
					int textX = x + 8;
					int textY = (barBottom - 17) + 1;
					g.SetColor(255, 255, 255);
					g.DrawString(LF("10,,+1"), territory.name_, textX, textY);
					g.SetColor(200, 0xff, 0xff);
					g.DrawString(LF("10,,+1"), "領主", x + (110f * barScale), textY);
					g.SetColor(255, 255, 255);
					g.DrawString(LF("10,-10,+1"), apdat_.lordData_[territory.lord_].fname_, x + (190f * barScale), textY, 2);
					if (territory.ruler_ == 3) {
						apdat_.DrawResident(g, (x + barWidth) - 12, textY + 14, 0, 0, apdat_.characters_[territory.ruler_].talk_);
					} else {
						apdat_.DrawHuman(g, (x + barWidth) - 12, textY + 14, 1, 0, territory.ruler_);
					}
					barBottom -= 18;
				} else if (territoryState == 0) {
					if (((apdat_.map_.mcViewLeft_ <= cell[0]) && (cell[0] <= apdat_.map_.mcViewRight_)) && ((apdat_.map_.mcViewTop_ <= cell[1]) && (cell[1] <= apdat_.map_.mcViewBottom_))) {
						apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
						int textX = x + 8;
						int textY = (barBottom - 17) + 1;
						g.SetColor(255, 255, 255);
						g.DrawString(LF("10,,+1"), "この土地は見えていません", textX, textY);
						barBottom -= 18;
					}
				} else {
					// The shop row for types 3 and 5 appears only when nothing is focused.
					if ((focus_ == null) && (building != null)) {
						if ((building.model_.type_ == 3) || (building.model_.type_ == 5)) {
							apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
							int textX = x + 8;
							int textY = (barBottom - 17) + 1;
							g.SetColor(0x3c, DLGID_TESTLIMIT, 200);
							if (building.model_.type_ == 3) {
								if (building.saleItem_ == -1) {
									g.SetColor(255, 255, 255);
									g.DrawString(LF("10,,+1"), building.model_.name_, textX, textY);
									g.SetColor(200, 0, 0);
									g.DrawString(LF("10,,+1"), "営業停止中", (x + barWidth) - 10, textY, 4);
								} else {
									apdat_.resCom_.DrawSeb(g, x + 2, textY - 1, 20, apdat_.itemData_[building.saleItem_].icon_);
									g.SetColor(255, 255, 255);
									g.DrawString(LF("10,,+1"), apdat_.itemData_[building.saleItem_].name_, textX + 15, textY);
									textX += 80;
									if (!MyFormBase.Jp()) {
										textX += 10;
									}
									// The gauge width follows barScale, so it stays 100 px on a
									// 240 px bar.
									apdat_.DrawRankingGauge(g, textX, textY + 1, (int)(100f * barScale), building.GetStockTotal(), building.GetStockMax(), 0);
									g.SetColor(255, 255, 255);
									apdat_.DrawMoney(g, (x + barWidth) - 8, textY + 2, apdat_.itemData_[building.saleItem_].price_, 4, 35);
								}
							} else if (building.model_.type_ == 5) {
								g.SetColor(255, 255, 255);
								g.DrawString(LF("10,,+1"), apdat_.itemData_[building.GetProductItem()].name_, textX + 36, textY, 2);
								textX += 77;
								if (!MyFormBase.Jp()) {
									textX += 10;
								}
								apdat_.DrawRankingGauge(g, textX, textY + 1, (int)(100f * barScale), building.GetStockTotal(), building.GetStockMax(), 0);
								g.SetColor(255, 255, 255);
								apdat_.DrawMoney(g, (x + barWidth) - 8, textY + 2, apdat_.itemData_[building.GetProductItem()].price_, 4, 35);
							}
							barBottom -= 18;
						}
					}
					// The residence row stacks on top of any row already drawn.
					if ((building != null) && (building.model_.type_ == 1)) {
						apdat_.DrawSebScale(g, x, barBottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
						int textX = x + 8;
						int textY = (barBottom - 17) + 1;
						g.SetColor(255, 255, 255);
						g.DrawString(LF("10,,+1"), building.model_.name_, textX, textY);
						g.SetColor(200, 0xff, 0xff);
						g.DrawString(LF("10,,+1"), "住民", (int)(100f * barScale), textY);
						Human human = building.human_;
						g.SetColor(255, 255, 255);
						if (human == null) {
							g.DrawString(LF("10,,+1"), "------", (int)(185f * barScale), textY, 2);
						} else {
							g.DrawString(LF("10,,+1", g, human.GetCharacter().name_, 72), human.GetCharacter().name_, (int)(185f * barScale), textY, 2);
							apdat_.DrawHuman(g, (x + barWidth) - 12, textY + 14, 1, 0, human.characterIndex_);
						}
						barBottom -= 18;
					}
				}
			}
			if (scaled) {
				g.EndLocalCoordination();
				g.PopMatrix();
			}
			if (((apdat_.warLord_ != -1) && (apdat_.warMarchTimeMax_ != -1)) && (apdat_.warMarchTime_ < apdat_.warMarchTimeMax_)) {
				if ((state_ == STATE_MAIN) || (state_ == STATE_WORLD)) {
					int markX = 2;
					int markY = 2;
					if (CheckWorldMode()) {
						markY += AppData.WORLDVIEW_Y;
					} else {
						markY += VIEW_Y;
					}
					int oneDay = 86400;
					// This rounds (remaining - 7200) seconds up to whole days. A remaining time of
					// 93600 gives 172799 / 86400 = 1 day, and one second more gives 2 days.
					int daysLeft = ((((apdat_.warMarchTimeMax_ - apdat_.warMarchTime_) + oneDay) - 1) - 7200) / oneDay;
					apdat_.resGame_.DrawSeb(g, markX, markY, 34);
					apdat_.DrawNumImage(g, 65, daysLeft, (markX + 77) + (MyFormBase.Jp() ? 0 : 10), markY + 13, 0, 68);
				}
			}
			if (apdat_.IsTopForm(this) && showPopups) {
				// Popups appear only when this form is on top. The build, road and destruct states
				// show category 100 only and reserve the 22 px bar; the main and world states pass
				// -1.
				if (((state_ == STATE_MAIN) || (state_ == STATE_WORLD)) || ((state_ == STATE_BUILD) || ((state_ == STATE_BUILD_ROAD) || (state_ == STATE_DESTRUCT)))) {
					int category = -1;
					if ((state_ != STATE_MAIN) && (state_ != STATE_WORLD)) {
						category = 100;
					}
					if (state_ == STATE_WORLD) {
						barBottom = AppData.WORLDVIEW_Y + AppData.WORLDVIEW_H;
						g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, barBottom - AppData.WORLDVIEW_Y);
					} else {
						if ((state_ == STATE_BUILD) || ((state_ == STATE_BUILD_ROAD) || (state_ == STATE_DESTRUCT))) {
							barBottom -= 22;
						}
						g.SetClip(VIEW_X, VIEW_Y, VIEW_W, barBottom - VIEW_Y);
					}
					apdat_.DrawPopupMessage(g, barBottom, category);
					apdat_.DrawPopupMessage(g, barBottom, true, category);
					g.ClearClip();
				}
			}
			if ((state_ == STATE_CASKET) && (casketMode_ == 1)) {
				ChipModel casketModel = casket_.GetModel();
				ItemData itemData = null;
				string valueText = null;
				// The popup shows the item name when execItem_ is set and the money amount
				// otherwise.
				if (casketModel.execItem_ != -1) {
					itemData = apdat_.itemData_[casketModel.execItem_];
					valueText = itemData.name_;
				} else {
					valueText = MyFormBase.YEN(casketModel.execItemNum_);
				}
				int popupY = VIEW_Y + (VIEW_H / 2);
				popupY -= 6;
				// The alpha eases in from frame 0 and, after frame 20, eases back out.
				int alpha = Graph.Easing(0, 255, 2, frame_, 0);
				if (frame_ > 20) {
					alpha = Graph.Easing(255, 0, 2, frame_ - 20, 0);
				}
				g.SetRenderMode(1, alpha, 255 - alpha);
				apdat_.resWorld_.DrawSeb(g, view_.GetGameWidth() / 2, popupY, 9, 1);
				popupY -= 14;
				// The text appears at frame 3 and settles 2, 1 and then 0 px down over the next
				// frames. The icon follows at frame 5.
				if (frame_ >= 3) {
					int localFrame = frame_ - 3;
					g.SetColor(0xff, 0xff, 0xff);
					g.DrawStringBold(MyFormBase.LT("", valueText), view_.GetGameWidth() / 2, (popupY + 8) + AppData.ClampMin(2 - localFrame, 0), Graphics.GetColorOfRGB(0, 0, 0), 2);
				}
				if (frame_ >= 5) {
					apdat_.resCom_.seb[48].Frame();
					apdat_.resCom_.DrawSeb(g, (view_.GetGameWidth() / 2) + 85, popupY + 20, 48);
				}
				g.SetRenderMode();
			}
			if (state_ == STATE_WORLD_OPEN) {
				if (worldOpenMode_ == WORLDOPENMODE_FALL) {
					// At frame 40, types 4 and 5 are removed from the worldMapLord_ grid; at frame
					// 42, type 1 only changes state. Setting qWorldCamX_ and qWorldCursorX_ to
					// 0x7fffffff matches the marker used by ResetOffscreenWorld.
					if (frame_ == 40) {
						if ((openLord_.type_ == 4) || (openLord_.type_ == 5)) {
							openLord_.ChangeState(2);
							apdat_.worldMapLord_[openLord_.position_[1]][openLord_.position_[0]] = -1;
							qWorldCamX_ = 0x7fffffff;
							qWorldCursorX_ = 0x7fffffff;
							worldFocusId_ = -1;
							worldFocusFrame_ = 0;
						}
					}
					if ((frame_ == 42) && (openLord_.type_ == 1)) {
						openLord_.ChangeState(2);
						qWorldCamX_ = 0x7fffffff;
						qWorldCursorX_ = 0x7fffffff;
						worldFocusId_ = -1;
						worldFocusFrame_ = 0;
					}
				}
			} else if (state_ == STATE_WORLD_APPEAR) {
				// At frame 23 the lord is placed on the grid and focused. At frame 26 the popup
				// text is chosen by type, and the state returns to the world map.
				if (frame_ == 23) {
					openLord_.ChangeState(1);
					apdat_.worldMapLord_[openLord_.position_[1]][openLord_.position_[0]] = openLord_.id_;
					qWorldCamX_ = 0x7fffffff;
					qWorldCursorX_ = 0x7fffffff;
					worldFocusId_ = openLord_.id_;
					worldFocusFrame_ = 0;
				}
				if (frame_ == 26) {
					if (openLord_.type_ == 3) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=0,0,200><0></co>』が開放されました", openLord_.name_));
					} else if (openLord_.type_ == 4) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=200,0,0><0></co>』が出現しました", openLord_.name_));
					} else if (openLord_.type_ == 5) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=200,0,0><0></co>』が姿を現しました!!", openLord_.name_));
					} else {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=200,0,0><0></co>』が出現しました", openLord_.name_));
					}
					ChangeState(STATE_WORLD);
					if (openLord_.type_ == 5) {
						apdat_.WorldMapRoadUpdate();
					}
				}
			} else if ((state_ == STATE_WORLD_ANIMAL) && (frame_ == 20)) {
				// At frame 20 the animal lord is removed from the grid and the focus is cleared.
				openLord_.ChangeState(2);
				apdat_.worldMapLord_[openLord_.position_[1]][openLord_.position_[0]] = -1;
				qWorldCamX_ = 0x7fffffff;
				qWorldCursorX_ = 0x7fffffff;
				worldFocusId_ = -1;
				worldFocusFrame_ = 0;
			}
			errLine_ = 33;
		}

		override public bool Resume () {
			base.Resume();
			return true;
		}
		override public bool Finish () {
			base.Finish();
			apdat_.ClearPopupMessages();
			apdat_.effect_.RemoveAllElements();
			// Orientation is reset only when the manager no longer holds the action form.
			if (formMan_.GetFormIndex(apdat_.frmAction_) == -1) {
				app_.ResetOrientation();
			}
			return true;
		}
		public void ChangeState (int state) {
			// Entering world mode resets the world offscreen. Leaving it resets the town offscreen
			// and restarts the main BGM.
			if (CheckWorldMode(state)) {
				ResetOffscreenWorld();
			} else if (CheckWorldMode(state_)) {
				ResetOffscreen();
				apdat_.PlayBgm(apdat_.GetMainBGM());
			}
			// The labels are set for the new state before state_ is updated.
			SetStateSoftLabel(state);
			int stateBackup = state_;
			frame_ = 0;
			worldMarkLord_ = -1;
			worldMarkLordSelect_ = false;
			dialog_ = null;
			state_ = state;
			if ((state == STATE_WORLD) && !apdat_.Check(4)) {
				apdat_.save_.ints[11] |= 4;
			}
			// Arriving from one of the three world animation states skips this block, so the
			// cursor and sequence stay where the animation left them.
			if (CheckWorldMode() && ((stateBackup != STATE_WORLD_OPEN) && ((stateBackup != STATE_WORLD_APPEAR) && (stateBackup != STATE_WORLD_ANIMAL)))) {
				if (!CheckWorldMode(stateBackup)) {
					LordData lordData = apdat_.lordData_[0];
					int[] isometric = apdat_.GetIsometric(lordData.position_[0], lordData.position_[1], 10, 5);
					// Coming from the town puts the cursor on the cell of lordData_[0], raised by
					// the height from WORLDCHIPINFO, and focuses that lord.
					SetCursor(isometric[0] + 10, (isometric[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[lordData.position_[1]][lordData.position_[0]][0]][0]);
					worldFocusId_ = lordData.id_;
					worldFocusFrame_ = 0;
				}
				MakeLordSoldierView();
				if (state_ == STATE_WORLD_OPEN) {
					LordData lord = openLord_ = apdat_.lordData_[apdat_.warLord_];
					// warLord_ is reset to -1 once read, so Update's march-arrival check stops
					// firing.
					apdat_.warLord_ = -1;
					worldBeginCursor_[0] = worldCursorX_;
					worldBeginCursor_[1] = worldCursorY_;
					int[] isometric = apdat_.GetIsometric(lord.position_[0], lord.position_[1], 10, 5);
					worldEndCursor_[0] = isometric[0] + 10;
					worldEndCursor_[1] = (isometric[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[lord.position_[1]][lord.position_[0]][0]][0];
					worldFocusId_ = -1;
					worldOpenMode_ = WORLDOPENMODE_FALL;
					Vector vector = new Vector();
					// Each win item passing CheckGetWinItem becomes {winItems_[i][0], 0, 0,
					// winItems_[i][1]} in worldOpenCasket_, in order.
					for (int i = 0; i < lord.winItems_.Length; i++) {
						if (lord.CheckGetWinItem(i)) {
							vector.AddElement(new int[] { lord.winItems_[i][0], 0, 0, lord.winItems_[i][1] });
						}
					}
					worldOpenCasket_ = new int[vector.Size()][];
					for (int j = 0; j < worldOpenCasket_.Length; j++) {
						worldOpenCasket_[j] = (int[])vector.ElementAt(j);
					}
					worldOpenCasketIndex_ = 0;
				}
				if (state_ == STATE_WORLD_APPEAR) {
					LordData lord = openLord_;
					int[] appearPos = lord.GetAppearPosition();
					worldBeginCursor_[0] = worldCursorX_;
					worldBeginCursor_[1] = worldCursorY_;
					int[] isometric = apdat_.GetIsometric(appearPos[0], appearPos[1], 10, 5);
					worldEndCursor_[0] = isometric[0] + 10;
					worldEndCursor_[1] = (isometric[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[appearPos[1]][appearPos[0]][0]][0];
					worldFocusId_ = -1;
				}
				if (state_ == STATE_WORLD_ANIMAL) {
					LordData lord = openLord_ = apdat_.lordData_[apdat_.warLord_];
					apdat_.warLord_ = -1;
					worldBeginCursor_[0] = worldCursorX_;
					worldBeginCursor_[1] = worldCursorY_;
					int[] isometric = apdat_.GetIsometric(lord.position_[0], lord.position_[1], 10, 5);
					worldEndCursor_[0] = isometric[0] + 10;
					worldEndCursor_[1] = (isometric[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[lord.position_[1]][lord.position_[0]][0]][0];
					// worldFreeChara_ is taken from the first command 15, or from the first
					// command-9 item of category 4 whose equipSpecial_[0] is 1. It stays -1 if
					// neither is found.
					int[][] winScript = lord.GetWinScript();
					worldFreeChara_ = -1;
					for (int k = 0; k < winScript.Length; k++) {
						int command = winScript[k][0];
						if (command == 15) {
							worldFreeChara_ = winScript[k][1];
							break;
						}
						if (command == 9) {
							ItemData item = apdat_.itemData_[winScript[k][1]];
							if ((item.category_ == 4) && (item.equipSpecial_[0] == 1)) {
								worldFreeChara_ = item.equipSpecial_[1];
								break;
							}
						}
					}
					worldFocusId_ = -1;
				}
			}
			if ((state == STATE_WORLD) && !apdat_.CheckAlreadyEvent(140)) {
				apdat_.PlayBgm(2);
				// Any exception from event 140 is discarded, so the rest of the state change still
				// runs.
				try {
					apdat_.ExecEvent(140, null, null);
				} catch (Exception) {
				}
			}
			sceneMode_ = false;
			if (state == STATE_TERRITORY_ENABLE) {
				focus_ = null;
				trackingFocus_ = false;
				catchFrame_ = 0;
				catchStartCursorX_ = apdat_.save_.ints[9];
				catchStartCursorY_ = apdat_.save_.ints[10];
				sceneMode_ = true;
				// Territory enable starts scene mode and widens the map view by 240 px to the left
				// and 120 px upward.
				apdat_.map_.viewX_ -= 240;
				apdat_.map_.viewW_ += 240;
				apdat_.map_.viewY_ -= 120;
				apdat_.map_.viewH_ += 120;
			}
			isBuildTrack_ = false;
		}
		public void SetStateSoftLabel () {
			SetStateSoftLabel(state_);
		}
		public void SetStateSoftLabel (int state) {
			// Nothing changes during a fade; Update reapplies the labels when fade-in ends.
			if (fadeType_ != FADE_NONE) {
			} else {
				int[] labels = softLabels_[state];
				// A null entry in softLabels_ leaves the current labels unchanged.
				if (labels != null) {
					int left = labels[0];
					int right = labels[1];
					if (((state == STATE_BUILD) || ((state == STATE_BUILD_ROAD) && (buildRoadStartX_ == -1))) || ((state == STATE_REPLACE) && (buildNo_ != -1))) {
						bool rotate = apdat_.chipModels_[buildNo_].CheckRotate();
						// Model 31 shows the rotate label only when GetRotateBuildBridge returns
						// exactly two entries.
						if ((rotate && (buildNo_ == 31)) && (GetRotateBuildBridge().Length != 2)) {
							rotate = false;
						}
						if (rotate) {
							left = AppData.SOFT_ROTATE;
						}
					}
					// In the main state, flag 0x10 replaces the left label with the map label.
					if ((state == STATE_MAIN) && apdat_.Check(0x10)) {
						left = AppData.SOFT_MAP;
					}
					// Once a road start is set, the right label becomes cancel.
					if ((state == STATE_BUILD_ROAD) && (buildRoadStartX_ != -1)) {
						right = AppData.SOFT_CANCEL;
					}
					SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
				}
			}
		}
	}
}
