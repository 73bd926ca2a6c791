/*
 * Builds the per-frame draw list for the visible map: it gathers the map chips whose spatial cells
 * and tile coordinates fall inside the view, then queues sprites for each chip, its territory
 * overlays, construction and production animations, building effects, terrain side walls and
 * speech bubbles. MakeZMapChips drives the process and calls InsertGameObjectMapChip for chip
 * sprites, GetZListBitsFront to test each sprite rectangle against the front clip rectangle, and
 * the InsertGameObject/InsertGameObjectLayer overloads, which forward each sprite to the z-lists
 * held by apdat_. The chips' inserted_ flags are shared state that the gathering pass sets and
 * clears within one call. Some building fields (param_[2], drawFukidashiTime_) are advanced as a
 * side effect of drawing.
 */
using UnityEngine;
namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Collects and queues every sprite for the visible map. frontClips is the clip rectangle
		/// passed down to every GetZListBitsFront test; with null, only the chip layers from
		/// InsertGameObjectMapChip are queued.
		/// </summary>
		public void MakeZMapChips(int[] frontClips)
		{
			bool timeEffect = this.apdat_.IsTimeEffectEnable();
			bool territory = this.apdat_.save_.ints[2] == 1;
			int[] cell = this.apdat_.map_.GetCellLocation(this.apdat_.save_.ints[9], this.apdat_.map_.GetCursorY());
			bool landClearChecker = this.apdat_.map_.CheckLot(cell[0], cell[1]);
			game.Map map = this.apdat_.map_;
			int viewCellX = this.camX_ - map.worldView_[0];
			int viewCellY = this.camY_ - map.worldView_[1];
			// bspList_ is indexed [row][column] with cells 60 px wide and 45 px tall. For example,
			// a view offset of 250 px gives column 250 / 60 = 4, clamped into the grid.
			int viewCellLeft = main.AppData.Clamp(viewCellX / 60, 0, map.bspList_[0].Length - 1);
			int viewCellTop = main.AppData.Clamp(viewCellY / 45, 0, map.bspList_.Length - 1);
			int viewCellRight = main.AppData.Clamp((viewCellX + form.GameForm.VIEW_W) / 60, 0, map.bspList_[0].Length - 1);
			int viewCellBottom = main.AppData.Clamp((viewCellY + form.GameForm.VIEW_H) / 45, 0, map.bspList_.Length - 1);
			// While capturing, the cell range grows by 3 cells on each side, still clamped to the
			// grid.
			if (this.formMan_.IsCapturing())
			{
				viewCellLeft = main.AppData.Clamp(viewCellLeft - 3, 0, this.apdat_.map_.bspList_[0].Length - 1);
				viewCellTop = main.AppData.Clamp(viewCellTop - 3, 0, this.apdat_.map_.bspList_.Length - 1);
				viewCellRight = main.AppData.Clamp(viewCellRight + 3, 0, this.apdat_.map_.bspList_[0].Length - 1);
				viewCellBottom = main.AppData.Clamp(viewCellBottom + 3, 0, this.apdat_.map_.bspList_.Length - 1);
			}
			// drawMapChips_ must be large enough to hold every visible chip plus its parent; the
			// count restarts each call.
			this.drawMapChipCount_ = 0;
			for (int y = viewCellTop; y <= viewCellBottom; ++y)
			{
				for (int x = viewCellLeft; x <= viewCellRight; ++x)
				{
					java.util.Vector zpl = map.bspList_[y][x];
					if (null == zpl)
					{
						continue;
					}
					for (int i = 0; i < zpl.Size(); ++i)
					{
						game.MapChip mc = (game.MapChip)zpl.ElementAt(i);
						// inserted_ stops a chip that sits in several cells, or that is also
						// another chip's parent, from being listed twice.
						if (null == mc || mc.inserted_)
						{
							continue;
						}
						if (mc.xi_ < map.mcViewLeft_ || map.mcViewRight_ < mc.xi_ || mc.yi_ < map.mcViewTop_ || map.mcViewBottom_ < mc.yi_)
						{
							continue;
						}
						this.drawMapChips_[this.drawMapChipCount_] = mc;
						++this.drawMapChipCount_;
						mc.inserted_ = true;
						// A chip that is its own parent was just flagged, so it is skipped here.
						// Parents are added even when they lie outside the mcView bounds, so a
						// multi-tile object is still drawn when only one of its tiles is visible.
						mc = mc.GetParent();
						if (mc.inserted_)
						{
							continue;
						}
						this.drawMapChips_[this.drawMapChipCount_] = mc;
						++this.drawMapChipCount_;
						mc.inserted_ = true;
					}
				}
			}
			// Clears the flags straight away so the next call starts with every chip unflagged.
			for (int i = 0; i < this.drawMapChipCount_; ++i)
			{
				this.drawMapChips_[i].inserted_ = false;
			}
			game.MapChip[] mcs = this.drawMapChips_;
			int mcsLen = this.drawMapChipCount_;
			for (int i = 0; i < mcsLen; ++i)
			{
				game.MapChip mc = mcs[i];
				data.ChipModel model = mc.GetModel();
				int modelId = model.id_;
				int type = model.type_;
				int drawX = mc.GetDrawX();
				int drawY = mc.GetDrawY();
				int depth = mc.GetDepth(0);
				int flag = 0;
				int alpha = 255;
				int angle = mc.GetSlopeIndex();
				// Each chip reads its territory entry. State 0 only queues the seb 45 overlay and
				// draws nothing else for the chip.
				data.TerritoryData territoryData = this.apdat_.territoryData_[mc.territory_];
				if (territoryData.state_ == 0)
				{
					int no = 0;
					// Flat chips (slope index -1) use frame 0, and slope n uses frame n + 1.
					if (angle != -1)
					{
						no = 1 + angle;
					}
					kairo.unity.ui.Seb seb = this.apdat_.resGame_.seb[45];
					int[] clip = this.apdat_.GetBRectSeb(seb, drawX, drawY, no);
					int zlist = this.GetZListBitsFront(frontClips, clip);
					if (zlist != 0)
					{
						this.InsertGameObject(zlist, 3, -1, depth, 45, no, drawX, drawY);
					}
				}
				else
				{
					// A state 1 territory gets the seb 46 overlay when save_.ints[2] is 0, and is
					// drawn at alpha 96 when it is 1.
					if (territoryData.state_ == 1 && this.apdat_.save_.ints[2] == 0)
					{
						int no = 0;
						if (angle != -1)
						{
							no = 1 + angle;
						}
						kairo.unity.ui.Seb seb = this.apdat_.resGame_.seb[46];
						int[] clip = this.apdat_.GetBRectSeb(seb, drawX, drawY, no);
						int zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							this.InsertGameObject(zlist, 3, -1, mc.GetDepth() + 200 + 70, 46, no, drawX, drawY);
						}
					}
					if (territoryData.state_ == 1 && this.apdat_.save_.ints[2] == 1)
					{
						alpha = 96;
					}
					int dataId = modelId;
					// Chips with space get their ground model one depth unit behind the chip
					// itself.
					if (mc.CheckSpace())
					{
						this.InsertGameObjectMapChip(drawX, drawY, depth - 1, flag, mc, mc.groundModel_, mc.groundFrame_, frontClips, alpha, true);
					}
					// Only the parent tile draws the object and its effects; child tiles stop
					// after their overlays and ground.
					if (mc.GetParent() != mc)
					{
						continue;
					}
					// A building under construction, unless its type is 8, is drawn tile by tile
					// over its footprint in place of its normal sprite.
					if (mc.IsConstructing() && type != 8)
					{
						int buildseb = this.apdat_.chipModels_[1].seb_;
						game.Building building = mc.GetBuilding();
						int wNum = model.GetWidthNum(mc.GetFrame());
						int hNum = model.GetHeightNum(mc.GetFrame());
						int wait = building.buildMaxWait_ - building.buildWait_;
						for (int hli = 0; hli < hNum; ++hli)
						{
							for (int wli = 0; wli < wNum; ++wli)
							{
								// The parent is the last row and column of the footprint, so
								// offsets run back from its xi_/yi_ by width-1 and height-1.
								game.MapChip tmpmc = map.mapchips_[mc.yi_ - (hNum - 1) + hli][mc.xi_ - (wNum - 1) + wli];
								drawX = tmpmc.GetDrawX();
								drawY = tmpmc.GetDrawY();
								// Progress frame 0..2: elapsed * 3 / max, clamped to 2. For
								// example, max 60 and buildWait_ 30 give 90 / 60 = 1.
								int frame = main.AppData.ClampMax(wait * 3 / building.buildMaxWait_, 2);
								int[] clip = this.apdat_.GetBRectSeb(this.apdat_.resChip_[0].seb[buildseb], drawX, drawY, frame);
								int zlist = this.GetZListBitsFront(frontClips, clip);
								if (zlist != 0)
								{
									this.DrawLayout(tmpmc, this.apdat_.resChip_[0], zlist, drawX, drawY, buildseb, frame, flag, 0, alpha);
								}
								frame = building.buildMaxWait_ - building.buildWait_;
								int ox = 42;
								int oy = 21;
								int depth2 = tmpmc.GetDepth(oy);
								// The worker animation loops frames 0..5 at half speed until the
								// last 20 ticks. It then shows frame 6 for 6 ticks and frame 7
								// after that. For example, with max 100, elapsed 50 gives 25 % 6 =
								// 1, elapsed 83 gives 6, and elapsed 90 gives 7.
								if (frame < building.buildMaxWait_ - 20)
								{
									frame = frame / 2 % 6;
								}
								else
								{
									frame -= building.buildMaxWait_ - 20;
									if (frame < 6)
									{
										frame = 6;
									}
									else
									{
										frame = 7;
									}
								}
								clip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[50], drawX + ox, drawY + oy, frame);
								zlist = this.GetZListBitsFront(frontClips, clip);
								if (zlist != 0)
								{
									this.InsertGameObject(zlist, 3, -1, depth2, 50, frame, drawX + ox, drawY + oy, 0, alpha);
								}
							}
						}
						continue;
					}
					if (mc.IsEmptyChip())
					{
						continue;
					}
					int drawFrame = mc.GetFrame();
					// Type 8 sprites are shifted 4 px left on even rows and 4 px right on odd
					// rows.
					if (model.type_ == 8)
					{
						if (mc.yi_ % 2 == 0)
						{
							drawX -= 4;
						}
						else
						{
							drawX += 4;
						}
					}
					// While this chip is the casket being opened, casketMode_ selects which frame
					// the chip shows and what icon or effect is drawn over it. Icon frame 300 is
					// used when the model has no execItem_.
					if (this.state_ == form.GameForm.STATE_CASKET && casket_ == mc)
					{
						data.ChipModel casketModel = this.casket_.GetModel();
						data.ItemData itemData = null;
						int iconNo = 300;
						if (casketModel.execItem_ != -1)
						{
							itemData = this.apdat_.itemData_[casketModel.execItem_];
							iconNo = itemData.icon_;
						}
						int cx = drawX + 30 - 1;
						int cy = drawY + 15;
						int eno = 0;
						// Mode 0 shows the opened frame and eases the item icon up 30 px, starting
						// at frame_ 1.
						if (this.casketMode_ == 0)
						{
							drawFrame = 1;
							if (this.frame_ >= 1)
							{
								int tox = cx - 6;
								int toy = cy - 6 - kairo.unity.graph.Graph.Easing(form.GameForm.STATE_CASKET, 30, 5, this.frame_ - 1, 80);
								int[] clip = this.apdat_.GetBRectSeb(this.apdat_.resCom_.seb[20], tox, toy, iconNo);
								int zlist = this.GetZListBitsFront(frontClips, clip);
								if (zlist != 0)
								{
									this.InsertGameObject(zlist, 4, -1, mc.GetDepth() + 1, 20, iconNo, tox, toy);
								}
							}
						}
						else
						{
							// Mode 1 holds the icon at its full 30 px height.
							if (this.casketMode_ == 1)
							{
								drawFrame = 1;
								int tox = cx - 6;
								int toy = cy - 6 - 30;
								int[] clip = this.apdat_.GetBRectSeb(this.apdat_.resCom_.seb[20], tox, toy, iconNo);
								int zlist = this.GetZListBitsFront(frontClips, clip);
								if (zlist != 0)
								{
									this.InsertGameObject(zlist, 4, -1, mc.GetDepth() + 1, 20, iconNo, tox, toy);
								}
							}
							else
							{
								// Mode 2 plays seb 5 at half speed once frame_ reaches
								// STATE_WORLD_ANIMAL and stops queuing once the frame index passes
								// the last frame.
								if (this.casketMode_ == 2)
								{
									if (this.frame_ >= form.GameForm.STATE_WORLD_ANIMAL)
									{
										eno = (this.frame_ - form.GameForm.STATE_WORLD_ANIMAL) / 2;
										if (eno < this.apdat_.resCom_.seb[5].GetMaxFrame())
										{
											int px = cx;
											int py = cy;
											int[] clip = this.apdat_.GetBRectSeb(this.apdat_.resCom_.seb[5], px, py, eno);
											int zlist = this.GetZListBitsFront(frontClips, clip);
											if (zlist != 0)
											{
												this.InsertGameObject(zlist, 4, -1, mc.GetDepth() + 2, 5, eno, px, py);
											}
										}
									}
									// From that point the chip and everything after it in this
									// iteration are skipped.
									drawFrame = 0;
									if (this.frame_ >= form.GameForm.STATE_WORLD_ANIMAL)
									{
										continue;
									}
								}
							}
						}
					}
					// The chip's main sprite, after any construction, casket or type 8 adjustments
					// above.
					this.InsertGameObjectMapChip(drawX, drawY, depth, flag, mc, dataId, drawFrame, frontClips, alpha);
					// On a visible sloped tile, a corner overlay is drawn only when both
					// neighbours on that slope's side are territories that are not visible. The
					// slope index selects which two neighbours are checked and which corner frame
					// 0..3 is used.
					if (this.apdat_.save_.ints[2] == 1 && angle != -1 && territoryData.CheckVisible())
					{
						drawFrame = -1;
						if (angle == 5 || angle == form.GameForm.STATE_CAPTURE)
						{
							data.TerritoryData td1 = map.GetTerritory(mc.xi_, mc.yi_ - 1);
							data.TerritoryData td2 = map.GetTerritory(mc.xi_ - 1, mc.yi_);
							if (td1 != null && !td1.CheckVisible() && td2 != null && !td2.CheckVisible())
							{
								drawFrame = 0;
							}
						}
						else
						{
							if (angle == 7 || angle == 8)
							{
								data.TerritoryData td1 = map.GetTerritory(mc.xi_, mc.yi_ - 1);
								data.TerritoryData td2 = map.GetTerritory(mc.xi_ + 1, mc.yi_);
								if (td1 != null && !td1.CheckVisible() && td2 != null && !td2.CheckVisible())
								{
									drawFrame = 1;
								}
							}
							else
							{
								if (angle == form.GameForm.STATE_WORLD_ANIMAL || angle == 4)
								{
									data.TerritoryData td1 = map.GetTerritory(mc.xi_ + 1, mc.yi_);
									data.TerritoryData td2 = map.GetTerritory(mc.xi_, mc.yi_ + 1);
									if (td1 != null && !td1.CheckVisible() && td2 != null && !td2.CheckVisible())
									{
										drawFrame = 2;
									}
								}
								else
								{
									if (angle == 6 || angle == 9)
									{
										data.TerritoryData td1 = map.GetTerritory(mc.xi_ - 1, mc.yi_);
										data.TerritoryData td2 = map.GetTerritory(mc.xi_, mc.yi_ + 1);
										if (td1 != null && !td1.CheckVisible() && td2 != null && !td2.CheckVisible())
										{
											drawFrame = 3;
										}
									}
								}
							}
						}
						if (drawFrame != -1)
						{
							int cy = drawY;
							// These slope indices raise the overlay by 15 px.
							if (angle == 5 || angle == 7 || angle == form.GameForm.STATE_WORLD_ANIMAL || angle == 6)
							{
								cy -= 15;
							}
							kairo.unity.ui.Seb seb = model.GetSeb();
							// Corner overlays are the last four frames of the model's sprite set,
							// so drawFrame values 0..3 pick one of them.
							drawFrame = seb.GetMaxFrame() - 4 + drawFrame;
							int[] clip = this.apdat_.GetBRectSeb(seb, drawX, cy, drawFrame);
							int zlist = this.GetZListBitsFront(frontClips, clip);
							if (zlist != 0)
							{
								// The id packs the model id, row and column, and the overlay is
								// drawn at fixed alpha 96.
								this.InsertGameObject(zlist, 5, dataId * 10000 + mc.yi_ * DLGID_TESTLIMIT + mc.xi_, mc.GetDepth() + 1, model.seb_, drawFrame, drawX, cy, 0, 96);
							}
						}
					}
					// effectX/effectY start at the chip's draw position. The production block may
					// move them, and later effects add their offsets to whatever value is left.
					game.Building chipBuilding = mc.GetBuilding();
					int effectZlist = 0;
					int[] effectClip = null;
					int effectX = drawX;
					int effectY = drawY;
					drawFrame = 0;
					if (chipBuilding != null)
					{
						this.InsertStockObject(mc, drawX, drawY, chipBuilding.GetStockTotal(), frontClips, alpha);
					}
					// A production gauge shows only while the chip lacks flag 131072 and the
					// building has a product item, time remaining, and a worker in state 2.
					if (!mc.Check(131072) && chipBuilding != null && chipBuilding.GetProductItem() != -1 && chipBuilding.productTime_ > 0 && chipBuilding.human_ != null && chipBuilding.human_.state_ == 2)
					{
						int[] rect = this.apdat_.resGame_.seb[32].GetSprite(0, 0);
						effectX = drawX + 30 - rect[4] / 2;
						effectY = drawY - form.GameForm.STATE_WORLD_ANIMAL;
						// ratio scales productTime_ to 0..DLGID_TESTLIMIT and is passed as the
						// gauge's frame.
						int ratio = chipBuilding.productTime_ * DLGID_TESTLIMIT / chipBuilding.GetProductTimeMax();
						effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[32], effectX, effectY, 0);
						effectZlist = this.GetZListBitsFront(frontClips, effectClip);
						if (effectZlist != 0)
						{
							this.InsertGameObject(effectZlist, 6, -1, depth + 10000, 32, ratio, effectX, effectY);
						}
						// Type 6 also slides the product icon along the gauge by the same ratio, 3
						// px in from each end.
						if (chipBuilding.model_.type_ == 6)
						{
							effectX = kairo.unity.graph.Graph.Easing(effectX + 3, effectX + rect[4] - 3, DLGID_TESTLIMIT, ratio, 0) - 7;
							effectY = effectY + 5 - 8;
							data.ItemData itemData = this.apdat_.itemData_[chipBuilding.GetProductItem()];
							effectClip = this.apdat_.GetBRectSeb(this.apdat_.resCom_.seb[20], effectX, effectY, itemData.icon_);
							effectZlist = this.GetZListBitsFront(frontClips, effectClip);
							if (effectZlist != 0)
							{
								this.InsertGameObjectLayer(effectZlist, 4, -1, depth + 10100, 20, itemData.icon_, effectX, effectY, 1);
							}
						}
					}
					// Models 111 and 112 draw an extra sprite 80 px right for frame 0, or 20 px
					// left otherwise, unless the worker has flag 16 (111) or 32 (112) set.
					if (dataId == 111)
					{
						if (chipBuilding.human_ == null || !chipBuilding.human_.Check(16))
						{
							drawFrame = mc.GetFrame();
							if (drawFrame == 0)
							{
								effectX += 80;
							}
							else
							{
								effectX += -20;
							}
							effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[5], effectX, effectY, drawFrame);
							effectZlist = this.GetZListBitsFront(frontClips, effectClip);
							if (effectZlist != 0)
							{
								this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(drawY - effectY), 5, drawFrame, effectX, effectY);
							}
						}
					}
					if (dataId == 112)
					{
						if (chipBuilding.human_ == null || !chipBuilding.human_.Check(32))
						{
							drawFrame = mc.GetFrame();
							if (drawFrame == 0)
							{
								effectX += 80;
							}
							else
							{
								effectX += -20;
							}
							effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[6], effectX, effectY, drawFrame);
							effectZlist = this.GetZListBitsFront(frontClips, effectClip);
							if (effectZlist != 0)
							{
								this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(drawY - effectY), 6, drawFrame, effectX, effectY);
							}
						}
					}
					// Type 8 raises its stock sprite over STATE_JOIN steps. param_[2] is the step
					// counter, advanced once per call up to its cap; type 9 does the same with a
					// cap of 6.
					if (type == 8)
					{
						int stockNum = chipBuilding.param_[1];
						if (stockNum > 0)
						{
							effectY = main.AppData.Easing2(drawY, drawY - form.GameForm.STATE_WORLD_ANIMAL, form.GameForm.STATE_JOIN, chipBuilding.param_[2] + 3, 80);
							if (chipBuilding.param_[2] < form.GameForm.STATE_JOIN)
							{
								chipBuilding.param_[2] += 1;
							}
							this.InsertStockObject(mc, drawX, effectY, stockNum, frontClips, alpha);
						}
					}
					if (type == 9)
					{
						int stockNum = chipBuilding.param_[1];
						if (stockNum > 0)
						{
							effectY = main.AppData.Easing2(drawY, drawY - 3, 6, chipBuilding.param_[2] + 2, 80);
							effectX = drawX;
							effectX = kairo.unity.graph.Graph.Easing(effectX, effectX - form.GameForm.STATE_WORLD_ANIMAL, 6, chipBuilding.param_[2], 80);
							effectY = kairo.unity.graph.Graph.Easing(effectY, effectY + 5, 6, chipBuilding.param_[2], 80);
							if (chipBuilding.param_[2] < 6)
							{
								chipBuilding.param_[2] += 1;
							}
							this.InsertStockObject(mc, effectX, effectY, stockNum, frontClips, alpha);
						}
					}
					// Model 127 runs a 98-tick cycle from param_[0]: ticks 0..2 show frame 2, 3..6
					// show frame 3, up to STATE_WORLD_ANIMAL show frame 4, and after that frames 0
					// and 1 alternate every 4 ticks.
					if (dataId == 127)
					{
						int offy = 15;
						effectX += 40;
						effectY += 18;
						int t = chipBuilding.param_[0] % 98;
						if (t <= 2)
						{
							drawFrame = 2;
						}
						else
						{
							if (t <= 6)
							{
								drawFrame = 3;
							}
							else
							{
								if (t <= form.GameForm.STATE_WORLD_ANIMAL)
								{
									drawFrame = 4;
								}
								else
								{
									t -= form.GameForm.STATE_WORLD_ANIMAL;
									drawFrame = t / 4 % 2;
								}
							}
						}
						effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[38], effectX, effectY - offy, drawFrame);
						effectZlist = this.GetZListBitsFront(frontClips, effectClip);
						if (effectZlist != 0)
						{
							this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(effectY - drawY), 38, drawFrame, effectX, effectY - offy);
						}
					}
					// Model 128 shows frame 0 when param_[2] is 0. When it is 1, it plays a
					// timeline on c = param_[0], with each phase subtracting its length from c.
					// Any other param_[2] leaves frame 0.
					if (dataId == 128)
					{
						effectX += 50;
						effectY += 15;
						if (chipBuilding.param_[2] == 0)
						{
							drawFrame = 0;
						}
						else
						{
							if (chipBuilding.param_[2] == 1)
							{
								// Ticks 0..19 hold the item sprite (frame param_[1]) 4 px left of
								// the anchor.
								int c = chipBuilding.param_[0];
								if (0 <= c && c < 20)
								{
									int x2 = effectX - 4;
									int y2 = effectY;
									int offy = 8;
									effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[41], x2, y2 - offy, chipBuilding.param_[1]);
									effectZlist = this.GetZListBitsFront(frontClips, effectClip);
									if (effectZlist != 0)
									{
										this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(effectY - drawY) + 1, 41, chipBuilding.param_[1], x2, y2 - offy);
									}
								}
								// Ticks 20..34 arc the item up and back down while moving it
								// toward the chip centre.
								c -= 20;
								if (0 <= c && c < 15)
								{
									drawFrame = 1;
									if (c >= form.GameForm.STATE_WORLD_ANIMAL)
									{
										drawFrame = 2;
									}
									int x2 = effectX - 5;
									int y2 = effectY;
									int offy = 24;
									if (c < 6)
									{
										offy = kairo.unity.graph.Graph.Easing(offy, offy + form.GameForm.STATE_JOIN, 6, c, 80);
									}
									else
									{
										offy = kairo.unity.graph.Graph.Easing(offy + form.GameForm.STATE_JOIN, offy - form.GameForm.STATE_JOIN, 9, c - 6, -80);
									}
									x2 = kairo.unity.graph.Graph.Easing(x2, drawX + 30 + 1, form.GameForm.STATE_JOIN, c, 0);
									effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[41], x2, y2 - offy, chipBuilding.param_[1]);
									effectZlist = this.GetZListBitsFront(frontClips, effectClip);
									if (effectZlist != 0)
									{
										this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(effectY - drawY) + 1, 41, chipBuilding.param_[1], x2, y2 - offy);
									}
								}
								// Ticks 35..38 show frame 2 with no extra sprite.
								c -= 15;
								if (0 <= c && c < 4)
								{
									drawFrame = 2;
								}
								// From tick 39, seb 40 plays at half speed. From tick 64 the base
								// switches to frame 3, and ticks 64..74 lift seb 39 when param_[1]
								// is 1.
								c -= 4;
								if (0 <= c)
								{
									drawFrame = 2;
									if (c / 2 < this.apdat_.resGame_.seb[40].GetMaxFrame())
									{
										int x2 = drawX + 30;
										int y2 = drawY + 15;
										int offy = 20;
										effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[40], x2, y2 - offy, c / 2);
										effectZlist = this.GetZListBitsFront(frontClips, effectClip);
										if (effectZlist != 0)
										{
											this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(effectY - drawY + 2), 40, c / 2, x2, y2 - offy);
										}
									}
									if (25 <= c)
									{
										drawFrame = 3;
									}
									if (25 <= c && c <= 35)
									{
										if (chipBuilding.param_[1] == 1)
										{
											c -= 25;
											int y2 = effectY - kairo.unity.graph.Graph.Easing(20, 24, 3, c, 80);
											effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[39], effectX, y2, 0);
											effectZlist = this.GetZListBitsFront(frontClips, effectClip);
											if (effectZlist != 0)
											{
												this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(effectY - drawY) + 1, 39, 0, effectX, y2);
											}
										}
									}
								}
							}
						}
						// The base sprite for model 128 is always queued with the frame the
						// timeline chose.
						effectClip = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[42], effectX, effectY, drawFrame);
						effectZlist = this.GetZListBitsFront(frontClips, effectClip);
						if (effectZlist != 0)
						{
							this.InsertGameObject(effectZlist, 3, -1, mc.GetDepth(effectY - drawY), 42, drawFrame, effectX, effectY);
						}
					}
				}
			}
			// The second pass draws the side walls of raised terrain tile by tile over the mcView
			// range.
			game.MapChip[][] mapchips = map.mapchips_;
			for (int y = map.mcViewTop_; y <= map.mcViewBottom_; ++y)
			{
				for (int x = map.mcViewLeft_; x <= map.mcViewRight_; ++x)
				{
					game.MapChip mc = mapchips[y][x];
					if (mc.IsEmptyChip())
					{
						continue;
					}
					int rx = x + 1;
					int by = y + 1;
					int angle = mapchips[y][x].GetSlopeIndex();
					// A side is exposed when the neighbour below (for the left face) or to the
					// right (for the right face) is empty or beyond the view edge. The edge test
					// comes first, so no row or column past the view is read.
					bool leftClear = by == map.mcViewBottom_ + 1 || mapchips[by][x].IsEmptyChip();
					bool rightClear = rx == map.mcViewRight_ + 1 || mapchips[y][rx].IsEmptyChip();
					if (rightClear || leftClear)
					{
						int sideX = mc.drawX_;
						int sideY = mc.drawY_ + 15;
						kairo.unity.ui.Seb sidesSeb = this.apdat_.resGame_.seb[3];
						// One wall piece is drawn per altitude level, each 15 px higher. For
						// example, altitude 2 draws pieces at offsets -30, -15 and 0.
						for (int alti = mc.altitude_; alti >= 0; --alti)
						{
							int pieceX = sideX;
							int pieceY = sideY - alti * 15;
							int procNo = 1;
							int[] clip;
							int zlist;
							if (rightClear || leftClear)
							{
								// Frame 0 is for the left face only, 1 for the right only, and 2
								// for both.
								if (leftClear)
								{
									if (rightClear)
									{
										procNo = 2;
									}
									else
									{
										procNo = 0;
									}
								}
								clip = this.apdat_.GetBRectSeb(sidesSeb, pieceX, pieceY, procNo);
								zlist = this.GetZListBitsFront(frontClips, clip);
								if (zlist != 0)
								{
									this.InsertGameObject(zlist, 3, -1, mc.GetDepth(0) + alti, 3, procNo, pieceX, pieceY);
								}
							}
							// The top level of a sloped tile also gets slope edge frame angle + 3,
							// drawn 15 px up. The layer is -1 for both faces (whole sprite), 0 for
							// right only and 1 for left only.
							if (alti == mc.altitude_ && angle != -1)
							{
								procNo = angle + 3;
								int layer = -99;
								if (rightClear && leftClear)
								{
									layer = -1;
								}
								else
								{
									if (rightClear)
									{
										layer = 0;
									}
									else
									{
										if (leftClear)
										{
											layer = 1;
										}
									}
								}
								if (layer != -99)
								{
									bool draw = true;
									// A single-face layer is skipped when the sprite has no entry
									// for that layer (its second value is -1).
									if (layer != -1 && this.apdat_.resGame_.seb[3].GetSprite(procNo, layer)[1] == -1)
									{
										draw = false;
									}
									if (draw)
									{
										clip = this.apdat_.GetBRectSeb(sidesSeb, pieceX, pieceY - 15, procNo);
										zlist = this.GetZListBitsFront(frontClips, clip);
										if (zlist != 0)
										{
											if (layer == -1)
											{
												this.InsertGameObject(zlist, 3, -1, mc.GetDepth(0) + alti + form.GameForm.STATE_WORLD_ANIMAL, 3, procNo, pieceX, pieceY - 15);
											}
											else
											{
												this.InsertGameObjectLayer(zlist, 3, -1, mc.GetDepth(0) + alti + form.GameForm.STATE_WORLD_ANIMAL, 3, procNo, pieceX, pieceY - 15, layer);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Scene mode skips the speech bubbles.
			if (this.sceneMode_)
			{
				return;
			}
			for (int i = 0; i < map.buildings_.Size(); ++i)
			{
				game.Building tmpbuilding = (game.Building)map.buildings_.ElementAt(i);
				game.MapChip mc = tmpbuilding.mapchip_;
				// Only buildings with a one-shot or a persistent bubble are processed.
				if (tmpbuilding.drawFukidashiNo_ == -1 && tmpbuilding.fukidashiNo_ == -1)
				{
					continue;
				}
				data.ChipModel model = tmpbuilding.model_;
				int w = model.GetWidthNum(tmpbuilding.frame_);
				int h = model.GetHeightNum(tmpbuilding.frame_);
				// The bubble is centred on the footprint. For example, w = 2 and h = 1 give x =
				// drawX + 30 - 15 = drawX + 15 and y = drawY + 15 - 7 = drawY + 8.
				int bubbleX = mc.GetDrawX() + 30 - (w - 1) * 30 / 2 + (h - 1) * 30 / 2;
				int bubbleY = mc.GetDrawY() + 15 - (w - 1) * 15 / 2 - (h - 1) * 15 / 2;
				// Depth is taken before the height offset, so raising the bubble does not change
				// its ordering.
				int depth = bubbleY * DLGID_TESTLIMIT + 20000;
				int offz = -30 - tmpbuilding.GetHeight();
				// Floor models (flag 2) and this model type sit only 15 px up instead of above the
				// building's height.
				if (model.Check(2) || tmpbuilding.model_.type_ == form.GameForm.STATE_WORLD_ANIMAL)
				{
					offz = -15;
				}
				bubbleY += offz;
				// Bubbles go straight to z-list 0 with no clip test. A one-shot bubble advances
				// its timer on each call and clears itself at drawFukidashiTimeMax_.
				if (tmpbuilding.drawFukidashiNo_ != -1)
				{
					this.apdat_.InsertGameObject(0, 0, -1, depth, form.GameForm.STATE_TERRITORY_ENABLE, tmpbuilding.drawFukidashiNo_, bubbleX, bubbleY, 0, tmpbuilding.drawFukidashiTime_);
					if ((tmpbuilding.drawFukidashiTime_ += 1) >= tmpbuilding.drawFukidashiTimeMax_)
					{
						tmpbuilding.drawFukidashiNo_ = -1;
					}
				}
				else
				{
					// The persistent bubble shows only when no one-shot bubble is active and the
					// form is in STATE_MAIN.
					if (tmpbuilding.fukidashiNo_ != -1 && this.state_ == form.GameForm.STATE_MAIN)
					{
						this.apdat_.InsertGameObject(0, 0, -1, depth, form.GameForm.STATE_TERRITORY_ENABLE, tmpbuilding.fukidashiNo_, bubbleX, bubbleY, 0, tmpbuilding.fukidashiTime_);
					}
				}
			}
		}
		/// <summary>
		/// Same as the full overload with alpha 255.
		/// </summary>
		public void InsertGameObjectMapChip(int x, int y, int depth, int flag, game.MapChip mc, int modelId, int frame, int[] frontClips)
		{
			this.InsertGameObjectMapChip(x, y, depth, flag, mc, modelId, frame, frontClips, 255);
		}
		/// <summary>
		/// Same as the full overload with offscreen set to true.
		/// </summary>
		public void InsertGameObjectMapChip(int x, int y, int depth, int flag, game.MapChip mc, int modelId, int frame, int[] frontClips, int alpha)
		{
			this.InsertGameObjectMapChip(x, y, depth, flag, mc, modelId, frame, frontClips, alpha, true);
		}
		/// <summary>
		/// Queues every depth layer of a chip model's frame, then the territory tile overlays for
		/// models with flag 16, depending on save_.ints[2].
		/// </summary>
		public void InsertGameObjectMapChip(int x, int y, int depth, int flag, game.MapChip mc, int modelId, int frame, int[] frontClips, int alpha, bool offscreen)
		{
			// Model -1 means no sprite, and model 51 is only drawn, 200 depth units further back,
			// when save_.ints[2] is 1.
			if (modelId == -1)
			{
				return;
			}
			if (modelId == 51 && this.apdat_.save_.ints[2] == 0)
			{
				return;
			}
			if (modelId == 51)
			{
				depth += 200;
			}
			data.ChipModel model = this.apdat_.chipModels_[modelId];
			int zlist = 0;
			bool floor = model.Check(2);
			kairo.unity.ui.Seb seb = model.GetSeb();
			int[] clip = this.apdat_.GetBRectSeb(seb, x, y, frame);
			// With a non-null frontClips, one overlap test covers all layers; with null, every
			// layer is queued to list 0.
			zlist = this.GetZListBitsFront(frontClips, clip);
			for (int li = 0; li < model.depthLayers_[frame].Length; ++li)
			{
				int attr = model.depthLayers_[frame][li][1];
				if (floor)
				{
					if (null == frontClips)
					{
						zlist = 1;
					}
				}
				else
				{
					// Non-floor layer offsets at or below -99900 are shifted by 91500. For
					// example, -100000 becomes -8500 before the chip depth is added.
					if (attr <= -99900)
					{
						if (null == frontClips)
						{
							zlist = 1;
						}
						attr += 101500;
						attr -= 10000;
					}
					else
					{
						if (null == frontClips)
						{
							zlist = 1;
						}
					}
				}
				if (zlist == 0)
				{
					continue;
				}
				attr += depth;
				// Each layer's depth is its offset plus the chip depth, and its second value
				// selects the sprite layer.
				this.InsertGameObjectLayer(zlist, 2, model.id_ * 10000 + mc.yi_ * DLGID_TESTLIMIT + mc.xi_, attr, model.seb_, frame, x, y, flag, model.depthLayers_[frame][li][0], alpha);
				if (li != 0)
				{
					continue;
				}
			}
			if (model.Check(16) && this.apdat_.save_.ints[2] == 1)
			{
				data.TerritoryData territoryData = mc.GetTerritoryData();
				int sid = mc.GetSlopeIndex();
				if (sid != -1)
				{
					// save_.ints[23] toggles between two frame pairs every 6 counts. For example,
					// 7 / 6 = 1, 1 % 2 = 1, so the frame is 2 + sid.
					int no = this.apdat_.save_.ints[23] / 6 % 2 * 2 + sid;
					seb = this.apdat_.resGame_.seb[33];
					clip = this.apdat_.GetBRectSeb(seb, x, y, no);
					// Visible territory draws the slope overlay at full alpha; otherwise the
					// caller's alpha applies.
					if (territoryData.CheckVisible())
					{
						zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							this.InsertGameObject(zlist, 3, -1, depth + 500, 33, no, x, y);
						}
					}
					else
					{
						zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							this.InsertGameObject(zlist, 3, -1, depth + 500, 33, no, x, y, 0, alpha);
						}
					}
					// Slope indices 0 and 1 also get frames 1 and 2 drawn 10000 depth units behind
					// the chip.
					no = -1;
					if (sid == 0)
					{
						no = 1;
					}
					if (sid == 1)
					{
						no = 2;
					}
					if (no != -1)
					{
						seb = this.apdat_.resGame_.seb[22];
						clip = this.apdat_.GetBRectSeb(seb, x, y, no);
						zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							this.InsertGameObject(zlist, 3, -1, depth - 10000, 26, no, x, y, 0, alpha);
						}
					}
				}
				else
				{
					// Flat tiles in visible territory draw the seb 31 frame matching the chip
					// frame (z type 7) plus frame 0 behind them. Tiles in territory that is not
					// visible draw the seb 26 frame 0 at the caller's alpha.
					if (territoryData.CheckVisible())
					{
						seb = this.apdat_.resGame_.seb[31];
						clip = this.apdat_.GetBRectSeb(seb, x, y, frame);
						zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							this.InsertGameObject(zlist, 7, -1, depth, 31, frame, x, y);
						}
						if (sid == -1)
						{
							seb = this.apdat_.resGame_.seb[22];
							clip = this.apdat_.GetBRectSeb(seb, x, y, 0);
							zlist = this.GetZListBitsFront(frontClips, clip);
							if (zlist != 0)
							{
								this.InsertGameObject(zlist, 3, -1, depth - 10000, 26, 0, x, y);
							}
						}
					}
					else
					{
						seb = this.apdat_.resGame_.seb[26];
						clip = this.apdat_.GetBRectSeb(seb, x, y, 0);
						zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							this.InsertGameObject(zlist, 3, -1, depth - 10000, 26, 0, x, y, 0, alpha);
						}
					}
				}
			}
			// With save_.ints[2] at 0, the overlays are drawn regardless of territory visibility.
			if (model.Check(16) && this.apdat_.save_.ints[2] == 0)
			{
				data.TerritoryData territoryData = mc.GetTerritoryData();
				int sid = mc.GetSlopeIndex();
				if (sid != -1)
				{
					int no = this.apdat_.save_.ints[23] / 6 % 2 * 2 + sid;
					seb = this.apdat_.resGame_.seb[33];
					clip = this.apdat_.GetBRectSeb(seb, x, y, no);
					zlist = this.GetZListBitsFront(frontClips, clip);
					if (zlist != 0)
					{
						this.InsertGameObject(zlist, 3, -1, depth - 10000, 33, no, x, y);
					}
					no = -1;
					if (sid == 0)
					{
						no = 1;
					}
					if (sid == 1)
					{
						no = 2;
					}
					if (no != -1)
					{
						seb = this.apdat_.resGame_.seb[26];
						clip = this.apdat_.GetBRectSeb(seb, x, y, no);
						zlist = this.GetZListBitsFront(frontClips, clip);
						if (zlist != 0)
						{
							// This uses a fixed depth of -10000 rather than one relative to the
							// chip depth.
							this.InsertGameObject(zlist, 3, -1, -10000, 26, no, x, y);
						}
					}
				}
				else
				{
					seb = this.apdat_.resGame_.seb[26];
					clip = this.apdat_.GetBRectSeb(seb, x, y, 0);
					zlist = this.GetZListBitsFront(frontClips, clip);
					if (zlist != 0)
					{
						this.InsertGameObject(zlist, 3, -1, -10000, 26, 0, x, y, 0, alpha);
					}
				}
			}
		}
		/// <summary>
		/// Returns bit 0 when rect overlaps frontClips and 0 otherwise, so callers only ever reach
		/// z-list 0. Null frontClips gives 0, which suppresses every sprite gated on this test.
		/// </summary>
		public int GetZListBitsFront(int[] frontClips, int[] rect)
		{
			if (null == frontClips)
			{
				return 0;
			}
			int zlist = 0;
			// Both rectangles are read as x, y, width, height. Edges are inclusive, so rectangles
			// that only touch count as overlapping.
			if (frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1])
			{
				zlist = 1;
			}
			return zlist;
		}
		/// <summary>
		/// Defaults flag to 0 and alpha to 255.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer)
		{
			this.InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, 255);
		}
		/// <summary>
		/// Defaults alpha to 255.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer)
		{
			this.InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, layer, 255);
		}
		/// <summary>
		/// Forwards the sprite once for each set bit among the low four bits, with bit n going to
		/// z-list n; a zero mask queues nothing.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha)
		{
			if (zlistBits == 0)
			{
				return;
			}
			for (int zi = 0; zi < 4; ++zi)
			{
				if (kairo.unity.util.BitUtil.Check(zlistBits, 1 << zi))
				{
					this.apdat_.InsertGameObject(zi, type, id, depth, seb, frame, x, y, flag, layer, alpha);
				}
			}
		}
		/// <summary>
		/// Defaults flag to 0 and alpha to 255.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			this.InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, 255);
		}
		/// <summary>
		/// Defaults alpha to 255.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
		{
			this.InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, flag, 255);
		}
	}
}
