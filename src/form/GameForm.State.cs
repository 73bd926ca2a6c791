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
			bool flag = !sceneMode_;
			g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			if ((state_ == 1) || ((state_ == 4) || ((state_ == 2) || (state_ == 3)))) {
				if (view_.CheckFirstTouch(18) && (!isBuildTrack_ && touchBuildDrag_)) {
					touchBuildDragFrame_++;
					int colorA = 255;
					if (touchBuildDragFrame_ > 20) {
						colorA = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
					}
					if (colorA > 0) {
						g.SetRenderMode(1, colorA);
						int[] cellLocation = GetCurCellLocation();
						int num = cellLocation[0];
						int num2 = cellLocation[1];
						int[] isometric = apdat_.GetIsometric(num, num2);
						if (apdat_.map_.CheckDataRange(num, num2)) {
							isometric[0] = apdat_.map_.mapchips_[num2][num].GetDrawX();
							isometric[1] = apdat_.map_.mapchips_[num2][num].GetDrawY();
						}
						int num3 = VIEW_X + (((isometric[0] + 30) - camX_) * scale_) / 100;
						int num4 = VIEW_Y + (((isometric[1] + 15) - camY_) * scale_) / 100;
						apdat_.resGame_.DrawSeb(g, (float)(num3 + 60), (float)(num4 - 30), 54, 0);
						apdat_.resGame_.DrawSeb(g, (float)(num3 + 60), (float)(num4 + 30), 54, 1);
						apdat_.resGame_.DrawSeb(g, (float)(num3 - 60), (float)(num4 + 30), 54, 2);
						apdat_.resGame_.DrawSeb(g, (float)((num3 - 60) - 2), (float)((num4 - 30) - 7), 54, 3);
						g.SetRenderMode();
					}
					int lastTouchX = view_.lastTouchX;
					int lastTouchY = view_.lastTouchY;
					int width = VIEW_W;
					int height = VIEW_H - 22;
					if (lastTouchY < (VIEW_Y + 24)) {
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 0, width, -1);
						apdat_.resGame_.DrawSeb(g, (float)(VIEW_X + (width / 2)), (float)VIEW_Y, 53, 0);
					}
					if (lastTouchX > ((VIEW_X + width) - 24)) {
						apdat_.DrawSebScale(g, VIEW_X + width, VIEW_Y, apdat_.resGame_.seb[52], 1, -1, height);
						apdat_.resGame_.DrawSeb(g, (float)(VIEW_X + width), (float)(VIEW_Y + (height / 2)), 53, 1);
					}
					if (lastTouchY > ((VIEW_Y + height) - 24)) {
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + height, apdat_.resGame_.seb[52], 2, width, -1);
						apdat_.resGame_.DrawSeb(g, (float)(VIEW_X + (width / 2)), (float)(VIEW_Y + height), 53, 2);
					}
					if (lastTouchX < (VIEW_X + 24)) {
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 3, -1, height);
						apdat_.resGame_.DrawSeb(g, (float)VIEW_X, (float)(VIEW_Y + (height / 2)), 53, 3);
					}
				}
			}
			g.ClearClip();
			int num5 = AppData.ClampMin(view_.GetGameWidth(), 240 + (view_.GetSideSoftWidth() * 2));
			int num6 = view_.GetSideSoftWidth();
			int num7 = num5 - (num6 * 2);
			int x = num6;
			int y = (VIEW_Y + VIEW_H) + 0;
			float num10 = ((float)AppData.ClampMin(num7, 240)) / 240f;
			bool flag2 = false;
			if (num7 < 240) {
				g.PushMatrix(Matrix.ScaleTemporary(((float)num7) / 240f, ((float)num7) / 240f, 0f, 0f));
				g.BeginLocalCoordination(ref x, ref y);
				num7 = 240;
				flag2 = true;
			}
			int height_ = view_.GetGameHeight();
			if (state_ == 1) {
				ChipModel chipModel = apdat_.chipModels_[buildNo_];
				string name = chipModel.name_;
				int num13 = chipModel.price_;
				apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
				if (buildEffectWait_ > 0) {
					string str11;
					if (chipModel.buildWait_ == 0) {
						str11 = MyFormBase.LT("", name);
					} else {
						str11 = MyFormBase.LT("", name);
					}
					g.SetColor(255, 255, 255);
					g.DrawString(str11, (float)(x + 8), (float)((height_ - 17) + 1));
				} else {
					int num14 = -1;
					int num15 = -1;
					MapChip cursorChip = GetCursorChip();
					if (cursorChip != null) {
						if (buildPermissions_[cursorChip.yi_][cursorChip.xi_]) {
							g.SetColor(255, 255, 255);
							g.DrawString(MyFormBase.LT("住所(<0>,<1>)", cursorChip.xi_ + "\t" + cursorChip.yi_), (float)(x + 8), (float)((height_ - 17) + 1));
							if ((cursorChip != null) && (cursorChip.GetModelType() == 1)) {
								DrawHouseResidentInfo(g, x + ((int)(92f * num10)), (height_ - 17) + 1, cursorChip);
							}
							num15 = num13;
						} else {
							num14 = buildPerInfo_[cursorChip.yi_][cursorChip.xi_];
						}
					} else {
						num14 = 1;
					}
					if (num15 != -1) {
						string str12 = MyFormBase.YEN((long)num15);
						if (num15 > apdat_.save_.lngs[0]) {
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						} else {
							g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
						}
						g.DrawString(str12, (x + num7) - 8, (float)((height_ - 17) + 1), 4);
					}
					if (num14 != -1) {
						string str13 = GetBuildImpossibleExplain(num14);
						g.SetColor(255, 255, 255);
						g.DrawString(str13, (float)(x + 8), (float)((height_ - 17) + 1));
					}
				}
			}
			if (state_ == 3) {
				int destructRoadModel = -1;
				apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
				MapChip chip4 = GetCursorChip();
				if (buildRoadStartX_ == -1) {
					string str8 = null;
					if (((chip4 != null) && (chip4.GetModel() != null)) && buildPermissions_[chip4.yi_][chip4.xi_]) {
						ChipModel chipModel2 = chip4.GetModel();
						str8 = chipModel2.name_;
						destructRoadModel = chipModel2.removal_;
					}
					if (str8 != null) {
						g.SetColor(255, 255, 255);
						g.DrawString(MyFormBase.LT("", str8), (float)(x + 8), (float)((height_ - 17) + 1));
					}
				} else {
					g.SetColor(255, 255, 255);
					g.DrawString("どこまで撤去しますか？", (float)(x + 8), (float)((height_ - 17) + 1));
					destructRoadModel = GetDestructRoadPrice(destructRoadModel_);
				}
				if (destructRoadModel > 0) {
					string str9 = MyFormBase.YEN((long)destructRoadModel);
					if (destructRoadModel > apdat_.save_.lngs[0]) {
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
					}
					g.DrawString(str9, (x + num7) - 8, (float)((height_ - 17) + 1), 4);
				}
			}
			if (state_ == 2) {
				string name = apdat_.chipModels_[buildNo_].name_;
				apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
				if (buildRoadStartX_ == -1) {
					g.SetColor(255, 255, 255);
					g.DrawString(MyFormBase.LT("", name), (float)(x + 8), (float)((height_ - 17) + 1));
				} else {
					g.SetColor(255, 255, 255);
					g.DrawString("どこまで敷きますか？", (float)(x + 8), (float)((height_ - 17) + 1));
					int buildRoadPrice = GetBuildRoadPrice();
					if (buildRoadPrice != -1) {
						string str10 = MyFormBase.YEN((long)buildRoadPrice);
						if (buildRoadPrice > apdat_.save_.lngs[0]) {
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						} else {
							g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
						}
						g.DrawString(str10, (x + num7) - 8, (float)((height_ - 17) + 1), 4);
					}
				}
			}
			if (state_ == 4) {
				int num16 = -1;
				apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
				MapChip chip5 = GetCursorChip();
				if (buildNo_ == -1) {
					string str14 = null;
					if (((chip5 != null) && (chip5.GetModel() != null)) && buildPermissions_[chip5.yi_][chip5.xi_]) {
						ChipModel chipModel3 = chip5.GetModel();
						str14 = chipModel3.name_;
					}
					if (str14 != null) {
						g.SetColor(255, 255, 255);
						g.DrawString(MyFormBase.LT("", str14), (float)(x + 8), (float)((height_ - 17) + 1));
						num16 = 20;
					} else {
						g.SetColor(255, 255, 255);
						g.DrawString("どの施設を配置換えしますか？", (float)(x + 8), (float)((height_ - 17) + 1));
					}
				} else {
					g.SetColor(255, 255, 255);
					if (((chip5 != null) && (chip5.xi_ == replaceFromX_)) && (chip5.yi_ == replaceFromY_)) {
						if (buildFrame_ == chip5.GetFrame()) {
							g.DrawString("どこに移動しますか？", (float)(x + 8), (float)((height_ - 17) + 1));
						} else {
							g.DrawString("その場で回転します", (float)(x + 8), (float)((height_ - 17) + 1));
						}
					} else {
						g.DrawString("どこに配置しますか？", (float)(x + 8), (float)((height_ - 17) + 1));
						num16 = 20;
					}
				}
				if (num16 > 0) {
					string str15 = MyFormBase.YEN((long)num16);
					if (num16 > apdat_.save_.lngs[0]) {
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
					}
					g.DrawString(str15, (x + num7) - 8, (float)((height_ - 17) + 1), 4);
				}
			}
			if ((state_ == 0) && Active()) {
				int[] iArray4 = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
				Building building = apdat_.map_.GetBuilding(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
				if (touchChip_ != null) {
					building = touchChip_.GetBuilding();
				}
				TerritoryData territory = apdat_.map_.GetTerritory(iArray4[0], iArray4[1]);
				int num17 = (territory == null) ? -1 : territory.state_;
				if (num17 == 1) {
					apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
					int num18 = x + 8;
					int num19 = (height_ - 17) + 1;
					g.SetColor(255, 255, 255);
					g.DrawString(LF("10,,+1"), territory.name_, (float)num18, (float)num19);
					g.SetColor(200, 0xff, 0xff);
					g.DrawString(LF("10,,+1"), "領主", x + (110f * num10), (float)num19);
					g.SetColor(255, 255, 255);
					g.DrawString(LF("10,-10,+1"), apdat_.lordData_[territory.lord_].fname_, x + (190f * num10), (float)num19, 2);
					if (territory.ruler_ == 3) {
						apdat_.DrawResident(g, (x + num7) - 12, num19 + 14, 0, 0, apdat_.characters_[territory.ruler_].talk_);
					} else {
						apdat_.DrawHuman(g, (x + num7) - 12, num19 + 14, 1, 0, territory.ruler_);
					}
					height_ -= 0x12;
				} else if (num17 == 0) {
					if (((apdat_.map_.mcViewLeft_ <= iArray4[0]) && (iArray4[0] <= apdat_.map_.mcViewRight_)) && ((apdat_.map_.mcViewTop_ <= iArray4[1]) && (iArray4[1] <= apdat_.map_.mcViewBottom_))) {
						apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
						int num20 = x + 8;
						int num21 = (height_ - 17) + 1;
						g.SetColor(255, 255, 255);
						g.DrawString(LF("10,,+1"), "この土地は見えていません", (float)num20, (float)num21);
						height_ -= 0x12;
					}
				} else {
					if ((focus_ == null) && (building != null)) {
						if ((building.model_.type_ == 3) || (building.model_.type_ == 5)) {
							apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
							int num22 = x + 8;
							int num23 = (height_ - 17) + 1;
							g.SetColor(0x3c, DLGID_TESTLIMIT, 200);
							if (building.model_.type_ == 3) {
								if (building.saleItem_ == -1) {
									g.SetColor(255, 255, 255);
									g.DrawString(LF("10,,+1"), building.model_.name_, (float)num22, (float)num23);
									g.SetColor(200, 0, 0);
									g.DrawString(LF("10,,+1"), "営業停止中", (float)((x + num7) - 10), (float)num23, 4);
								} else {
									apdat_.resCom_.DrawSeb(g, (float)(x + 2), (float)(num23 - 1), 20, apdat_.itemData_[building.saleItem_].icon_);
									g.SetColor(255, 255, 255);
									g.DrawString(LF("10,,+1"), apdat_.itemData_[building.saleItem_].name_, (float)(num22 + 15), (float)num23);
									num22 += 80;
									if (!MyFormBase.Jp()) {
										num22 += 10;
									}
									int num24 = num22;
									apdat_.DrawRankingGauge(g, num24, num23 + 1, (int)(100f * num10), building.GetStockTotal(), building.GetStockMax(), 0);
									g.SetColor(255, 255, 255);
									apdat_.DrawMoney(g, (x + num7) - 8, num23 + 2, apdat_.itemData_[building.saleItem_].price_, 4, 0x23);
								}
							} else if (building.model_.type_ == 5) {
								g.SetColor(255, 255, 255);
								g.DrawString(LF("10,,+1"), apdat_.itemData_[building.GetProductItem()].name_, (float)(num22 + 0x24), (float)num23, 2);
								num22 += 0x4d;
								if (!MyFormBase.Jp()) {
									num22 += 10;
								}
								int num25 = num22;
								apdat_.DrawRankingGauge(g, num25, num23 + 1, (int)(100f * num10), building.GetStockTotal(), building.GetStockMax(), 0);
								g.SetColor(255, 255, 255);
								apdat_.DrawMoney(g, (x + num7) - 8, num23 + 2, apdat_.itemData_[building.GetProductItem()].price_, 4, 0x23);
							}
							height_ -= 0x12;
						}
					}
					if ((building != null) && (building.model_.type_ == 1)) {
						apdat_.DrawSebScale(g, x, height_ - 22, apdat_.resGame_.seb[0], 0, num7, -1);
						int num26 = x + 8;
						int num27 = (height_ - 17) + 1;
						g.SetColor(255, 255, 255);
						g.DrawString(LF("10,,+1"), building.model_.name_, (float)num26, (float)num27);
						g.SetColor(200, 0xff, 0xff);
						g.DrawString(LF("10,,+1"), "住民", (float)((int)(100f * num10)), (float)num27);
						Human human = building.human_;
						g.SetColor(255, 255, 255);
						if (human == null) {
							g.DrawString(LF("10,,+1"), "------", (float)((int)(185f * num10)), (float)num27, 2);
						} else {
							g.DrawString(LF("10,,+1", g, human.GetCharacter().name_, 0x48), human.GetCharacter().name_, (float)((int)(185f * num10)), (float)num27, 2);
							apdat_.DrawHuman(g, (x + num7) - 12, num27 + 14, 1, 0, human.characterIndex_);
						}
						height_ -= 0x12;
					}
				}
			}
			if (flag2) {
				g.EndLocalCoordination();
				g.PopMatrix();
			}
			if (((apdat_.warLord_ != -1) && (apdat_.warMarchTimeMax_ != -1)) && (apdat_.warMarchTime_ < apdat_.warMarchTimeMax_)) {
				if ((state_ == 0) || (state_ == 7)) {
					int num28 = 2;
					int num29 = 2;
					if (CheckWorldMode()) {
						num29 += AppData.WORLDVIEW_Y;
					} else {
						num29 += VIEW_Y;
					}
					int num30 = 0x15180;
					int num31 = ((((apdat_.warMarchTimeMax_ - apdat_.warMarchTime_) + num30) - 1) - 7200) / num30;
					apdat_.resGame_.DrawSeb(g, (float)num28, (float)num29, 34);
					apdat_.DrawNumImage(g, 0x41, num31, (num28 + 0x4d) + (MyFormBase.Jp() ? 0 : 10), num29 + 13, 0, 68);
				}
			}
			if (apdat_.IsTopForm(this) && flag) {
				if (((state_ == 0) || (state_ == 7)) || ((state_ == 1) || ((state_ == 2) || (state_ == 3)))) {
					int num32 = -1;
					if ((state_ != 0) && (state_ != 7)) {
						num32 = 100;
					}
					if (state_ == 7) {
						height_ = AppData.WORLDVIEW_Y + AppData.WORLDVIEW_H;
						g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, height_ - AppData.WORLDVIEW_Y);
					} else {
						if ((state_ == 1) || ((state_ == 2) || (state_ == 3))) {
							height_ -= 22;
						}
						g.SetClip(VIEW_X, VIEW_Y, VIEW_W, height_ - VIEW_Y);
					}
					apdat_.DrawPopupMessage(g, height_, num32);
					apdat_.DrawPopupMessage(g, height_, true, num32);
					g.ClearClip();
				}
			}
			if ((state_ == 13) && (casketMode_ == 1)) {
				ChipModel model2 = casket_.GetModel();
				ItemData itemData = null;
				string str16 = null;
				if (model2.execItem_ != -1) {
					itemData = apdat_.itemData_[model2.execItem_];
					str16 = itemData.name_;
				} else {
					str16 = MyFormBase.YEN((long)model2.execItemNum_);
				}
				int y3 = VIEW_Y + (VIEW_H / 2);
				y3 -= 6;
				int num36 = Graph.Easing(0, 0xff, 2, frame_, 0);
				if (frame_ > 20) {
					num36 = Graph.Easing(0xff, 0, 2, frame_ - 20, 0);
				}
				g.SetRenderMode(1, num36, 0xff - num36);
				apdat_.resWorld_.DrawSeb(g, (float)(view_.GetGameWidth() / 2), (float)y3, 9, 1);
				y3 -= 14;
				if (frame_ >= 3) {
					int num37 = frame_ - 3;
					g.SetColor(0xff, 0xff, 0xff);
					g.DrawStringBold(MyFormBase.LT("", str16), (float)(view_.GetGameWidth() / 2), (float)((y3 + 8) + AppData.ClampMin(2 - num37, 0)), Graphics.GetColorOfRGB(0, 0, 0), 2);
				}
				if (frame_ >= 5) {
					apdat_.resCom_.seb[0x30].Frame();
					apdat_.resCom_.DrawSeb(g, (float)((view_.GetGameWidth() / 2) + 0x55), (float)(y3 + 20), 0x30);
				}
				g.SetRenderMode();
			}
			if (state_ == 8) {
				if (worldOpenMode_ == 0) {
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
					if ((frame_ == 0x2a) && (openLord_.type_ == 1)) {
						openLord_.ChangeState(2);
						qWorldCamX_ = 0x7fffffff;
						qWorldCursorX_ = 0x7fffffff;
						worldFocusId_ = -1;
						worldFocusFrame_ = 0;
					}
				}
			} else if (state_ == 9) {
				if (frame_ == 0x17) {
					openLord_.ChangeState(1);
					apdat_.worldMapLord_[openLord_.position_[1]][openLord_.position_[0]] = openLord_.id_;
					qWorldCamX_ = 0x7fffffff;
					qWorldCursorX_ = 0x7fffffff;
					worldFocusId_ = openLord_.id_;
					worldFocusFrame_ = 0;
				}
				if (frame_ == 0x1a) {
					if (openLord_.type_ == 3) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=0,0,200><0></co>』が開放されました", openLord_.name_));
					} else if (openLord_.type_ == 4) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=200,0,0><0></co>』が出現しました", openLord_.name_));
					} else if (openLord_.type_ == 5) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=200,0,0><0></co>』が姿を現しました!!", openLord_.name_));
					} else {
						apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=200,0,0><0></co>』が出現しました", openLord_.name_));
					}
					ChangeState(7);
					if (openLord_.type_ == 5) {
						apdat_.WorldMapRoadUpdate();
					}
				}
			} else if ((state_ == 10) && (frame_ == 20)) {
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
			if (formMan_.GetFormIndex(apdat_.frmAction_) == -1) {
				app_.ResetOrientation();
			}
			return true;
		}
		public void ChangeState (int state) {
			if (CheckWorldMode(state)) {
				ResetOffscreenWorld();
			} else if (CheckWorldMode(state_)) {
				ResetOffscreen();
				apdat_.PlayBgm(apdat_.GetMainBGM());
			}
			SetStateSoftLabel(state);
			int stateBackup = state_;
			frame_ = 0;
			worldMarkLord_ = -1;
			worldMarkLordSelect_ = false;
			dialog_ = null;
			state_ = state;
			if ((state == 7) && !apdat_.Check(4)) {
				apdat_.save_.ints[11] |= 4;
			}
			if (CheckWorldMode() && ((stateBackup != 8) && ((stateBackup != 9) && (stateBackup != 10)))) {
				if (!CheckWorldMode(stateBackup)) {
					LordData lordData = apdat_.lordData_[0];
					int[] isometric = apdat_.GetIsometric(lordData.position_[0], lordData.position_[1], 10, 5);
					SetCursor(isometric[0] + 10, (isometric[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[lordData.position_[1]][lordData.position_[0]][0]][0]);
					worldFocusId_ = lordData.id_;
					worldFocusFrame_ = 0;
				}
				MakeLordSoldierView();
				if (state_ == 8) {
					LordData lord = openLord_ = apdat_.lordData_[apdat_.warLord_];
					apdat_.warLord_ = -1;
					worldBeginCursor_[0] = worldCursorX_;
					worldBeginCursor_[1] = worldCursorY_;
					int[] numArray2 = apdat_.GetIsometric(lord.position_[0], lord.position_[1], 10, 5);
					worldEndCursor_[0] = numArray2[0] + 10;
					worldEndCursor_[1] = (numArray2[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[lord.position_[1]][lord.position_[0]][0]][0];
					worldFocusId_ = -1;
					worldOpenMode_ = 0;
					Vector vector = new Vector();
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
				if (state_ == 9) {
					LordData data4 = openLord_;
					int[] numArray3 = data4.GetAppearPosition();
					worldBeginCursor_[0] = worldCursorX_;
					worldBeginCursor_[1] = worldCursorY_;
					int[] numArray4 = apdat_.GetIsometric(numArray3[0], numArray3[1], 10, 5);
					worldEndCursor_[0] = numArray4[0] + 10;
					worldEndCursor_[1] = (numArray4[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[numArray3[1]][numArray3[0]][0]][0];
					worldFocusId_ = -1;
				}
				if (state_ == 10) {
					LordData data5 = openLord_ = apdat_.lordData_[apdat_.warLord_];
					apdat_.warLord_ = -1;
					worldBeginCursor_[0] = worldCursorX_;
					worldBeginCursor_[1] = worldCursorY_;
					int[] numArray5 = apdat_.GetIsometric(data5.position_[0], data5.position_[1], 10, 5);
					worldEndCursor_[0] = numArray5[0] + 10;
					worldEndCursor_[1] = (numArray5[1] + 5) - AppData.WORLDCHIPINFO[apdat_.worldMap_[data5.position_[1]][data5.position_[0]][0]][0];
					int[][] winScript = data5.GetWinScript();
					worldFreeChara_ = -1;
					for (int k = 0; k < winScript.Length; k++) {
						int num7 = winScript[k][0];
						if (num7 == 15) {
							worldFreeChara_ = winScript[k][1];
							break;
						}
						if (num7 == 9) {
							ItemData data6 = apdat_.itemData_[winScript[k][1]];
							if ((data6.category_ == 4) && (data6.equipSpecial_[0] == 1)) {
								worldFreeChara_ = data6.equipSpecial_[1];
								break;
							}
						}
					}
					worldFocusId_ = -1;
				}
			}
			if ((state == 7) && !apdat_.CheckAlreadyEvent(140)) {
				apdat_.PlayBgm(2);
				try {
					apdat_.ExecEvent(140, null, null);
				} catch (Exception) {
				}
			}
			sceneMode_ = false;
			if (state == 14) {
				focus_ = null;
				trackingFocus_ = false;
				catchFrame_ = 0;
				catchStartCursorX_ = apdat_.save_.ints[9];
				catchStartCursorY_ = apdat_.save_.ints[10];
				sceneMode_ = true;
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
			if (fadeType_ != -1) {
			} else {
				int[] numArray = softLabels_[state];
				if (numArray != null) {
					int left = numArray[0];
					int right = numArray[1];
					if (((state == 1) || ((state == 2) && (buildRoadStartX_ == -1))) || ((state == 4) && (buildNo_ != -1))) {
						bool flag = apdat_.chipModels_[buildNo_].CheckRotate();
						if ((flag && (buildNo_ == 0x1f)) && (GetRotateBuildBridge().Length != 2)) {
							flag = false;
						}
						if (flag) {
							left = 10;
						}
					}
					if ((state == 0) && apdat_.Check(0x10)) {
						left = 13;
					}
					if ((state == 2) && (buildRoadStartX_ != -1)) {
						right = 0x12;
					}
					SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
				}
			}
		}
	}
}
