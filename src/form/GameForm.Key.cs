/*
 * Reads player input once per frame and dispatches it by state_ (normal browsing, building, road
 * laying, destruction, replacing, world map and two reward-opening sequences), then also draws the
 * top status bar and the background tiles around the map. Key reads the cursor and confirm pulses,
 * updates shared fields such as focus_, buildFrame_, buildRoadStartX_/Y_ and buildEffectWait_, and
 * either edits the map through apdat_.map_ or pushes a SubForm. Map edits are bracketed by
 * BuildBefore and BuildAfter, with ClearAroundBuildingsCache called after the change.
 * RotateBuildModel is shared by the build, road and replace states, and DrawTopBar stores what it
 * drew in the off* fields.
 */
using data;
using game;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.sound;
using kairo.unity.ui;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Returns true after refreshing the soft labels; an early return instead gives false or
		/// the Push result and skips SetStateSoftLabel at the end.
		/// </summary>
		public bool Key()
		{
			long currentTime = JSystem.CurrentTimeMillis();
			// Time since the previous call, kept between 0 and 1000 ms: a 1500 ms gap gives 1000,
			// and a clock that went backwards gives 0.
			this.diffKeyTime_ = main.AppData.Clamp(currentTime - this.lastKeyTime_, 0L, 1000L);
			this.lastKeyTime_ = currentTime;
			if (this.state_ == 0)
			{
				// Counts down on every call in state 0; the hover code sets it back to 6, so focus
				// survives about six calls after the cursor leaves a human.
				this.focusWait_--;
				Human human = null;
				int cursorX = this.apdat_.save_.ints[main.AppData.SAVEI_CURSOR_X];
				int cursorY = this.apdat_.save_.ints[main.AppData.SAVEI_CURSOR_Y];
				// Hover is only rechecked when the cursor moved, or in the idle branch below.
				bool cursorMoved = this.MoveCursor();
				if (cursorMoved)
				{
					// Takes the first drawn human of type 0 or 1 whose hit box holds the cursor,
					// in allHumans_ order.
					int i = 0;
					int elementCount = this.apdat_.allHumans_.elementCount;
					while (i < elementCount)
					{
						Human candidate = (Human)this.apdat_.allHumans_.elementData[i];
						if (candidate.draw_ && (candidate.type_ == 0 || candidate.type_ == 1))
						{
							int[] paintInfo = candidate.paintInfo_[0];
							// Hit box is 15 wide and 25 high, up-left of the paint anchor: with
							// paintInfo[5] = 100 and zero offset, hitLeft is 93 and only cursorX
							// 94 to 107 hits, as the bounds are strict.
							int hitLeft = paintInfo[5] - candidate.paintCalcOffsetX_ - 7;
							int hitTop = paintInfo[6] - candidate.paintCalcOffsetY_ - 25;
							bool hit = hitLeft < cursorX && cursorX < hitLeft + 15 && hitTop < cursorY && cursorY < hitTop + 25;
							if (hit && candidate.Visible())
							{
								human = candidate;
								break;
							}
						}
						i++;
					}
					// With the cursor off every human, focus is dropped at once over a selectable
					// chip, otherwise only after focusWait_ has run out.
					if (human == null && this.focus_ != null)
					{
						MapChip cursorChip = this.GetCursorChip();
						if (cursorChip != null && cursorChip.CheckSelect())
						{
							this.focus_ = null;
						}
						if (this.focusWait_ <= 0)
						{
							this.focus_ = null;
						}
					}
					else if (human != null)
					{
						this.focus_ = human;
						this.focusWait_ = 6;
					}
					// Any cursor move by the player cancels tracking, so the cursor is no longer
					// pulled to the focused human.
					this.trackingFocus_ = false;
				}
				else if (!this.trackingFocus_ && this.cursorHideWait_ > 0)
				{
					int j = 0;
					int elementCount2 = this.apdat_.allHumans_.elementCount;
					while (j < elementCount2)
					{
						Human candidate = (Human)this.apdat_.allHumans_.elementData[j];
						if (candidate.draw_ && candidate.Visible() && (candidate.type_ == 0 || candidate.type_ == 1))
						{
							int[] paintInfo = candidate.paintInfo_[0];
							if (KairoMath.CheckHitPointRect(cursorX, cursorY, paintInfo[5] - candidate.paintCalcOffsetX_ - 7, paintInfo[6] - candidate.paintCalcOffsetY_ - 25, 15, 25))
							{
								human = candidate;
								break;
							}
						}
						j++;
					}
					if (human != null)
					{
						this.focus_ = human;
						this.focusWait_ = 6;
					}
				}
				// Tracking keeps the cursor 10 pixels above the focused human's head; a null
				// focus_ ends tracking instead.
				if (this.trackingFocus_)
				{
					if (this.focus_ != null)
					{
						this.SetCursor(this.focus_.drawX_, this.focus_.drawY_ - this.focus_.GetHeight() - 10);
					}
					else
					{
						this.trackingFocus_ = false;
					}
				}
				// A focused human takes the confirm pulse first: type 1 opens SubForm 48, any
				// other type SubForm 21, and Key returns false.
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (this.focus_ != null)
					{
						if (this.focus_.type_ == 1)
						{
							SubForm subForm = new SubForm(48);
							subForm.human_ = this.focus_;
							base.Push(subForm);
						}
						else
						{
							SubForm subForm2 = new SubForm(21);
							subForm2.human_ = this.focus_;
							base.Push(subForm2);
						}
						return false;
					}
					MapChip cursorChip2 = this.GetCursorChip();
					// territory_ of -1 means the chip belongs to no territory; otherwise the
					// territory's state_ picks what confirm does.
					if (cursorChip2 != null && cursorChip2.territory_ != -1)
					{
						TerritoryData territoryData = this.apdat_.territoryData_[cursorChip2.territory_];
						if (territoryData.state_ == 2 && cursorChip2.CheckSelect())
						{
							// Model type 10 starts the state 13 sequence with casketMode_ 0 on
							// this chip and no SubForm is pushed; other selectable chips open
							// SubForm 18.
							if (cursorChip2.GetModelType() == 10)
							{
								this.casket_ = cursorChip2;
								this.casketMode_ = 0;
								this.ChangeState(13);
								this.sceneMode_ = true;
							}
							else
							{
								SubForm subForm3 = new SubForm(18);
								subForm3.mapchip_ = cursorChip2;
								return base.Push(subForm3);
							}
						}
						else if (territoryData.state_ == 1)
						{
							SubForm subForm4 = new SubForm(20);
							subForm4.territoryData_ = territoryData;
							return base.Push(subForm4);
						}
					}
				}
			}
			else if (this.state_ == 1)
			{
				this.MoveCursor();
				this.AutoRotateBuild();
				MapChip cursorChip = this.GetCursorChip();
				// The build effect shown on the last placed cell stops once the cursor leaves that
				// cell or points at no chip.
				if (cursorChip == null || (this.buildEffectWait_ > 0 && (cursorChip.xi_ != this.buildEffectX_ || cursorChip.yi_ != this.buildEffectY_)))
				{
					this.buildEffectWait_ = 0;
				}
				if (this.canvas_.CheckKeyPulse(1048576) && cursorChip != null)
				{
					ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
					// buildPermissions_ is indexed [y][x]; cells not allowed open a dialog built
					// from buildPerInfo_ for the same cell.
					if (this.buildPermissions_[cursorChip.yi_][cursorChip.xi_])
					{
						// Price is compared to save_.lngs[0], the balance that SubMoney draws from
						// below; a shortfall pushes a dialog and nothing is built.
						if ((long)chipModel.price_ > this.apdat_.save_.lngs[0])
						{
							return base.Push(SubForm.MakeDialog("資金が足りません"));
						}
						Human resident = null;
						// A type 1 model placed on a chip whose model is also type 1 takes over
						// that building's resident, who is reattached to the new building after
						// Build.
						if (chipModel.type_ == 1 && cursorChip.GetModelType() == 1)
						{
							Building building = cursorChip.GetBuilding();
							if (building != null)
							{
								resident = building.human_;
							}
						}
						this.apdat_.RemovePopupMessages(100);
						this.apdat_.SubMoney((long)chipModel.price_, 2);
						this.apdat_.PlaySe(5);
						this.BuildBefore();
						// The footprint runs up and left from the cursor: width 2 and height 2 at
						// (10,8) covers (10,8), (9,8), (10,7) and (9,7).
						int widthNum = chipModel.GetWidthNum(this.buildFrame_);
						int heightNum = chipModel.GetHeightNum(this.buildFrame_);
						int i = 0;
						while (i < heightNum)
						{
							for (int j = 0; j < widthNum; j++)
							{
								int chipX = cursorChip.xi_ - j;
								int chipY = cursorChip.yi_ - i;
								MapChip mapChip = this.apdat_.map_.mapchips_[chipY][chipX];
								// Each footprint cell passing Check(4) with a non-type-0 model has
								// its current model id and frame put in its under-stack before
								// Build, unless the stack already holds that id.
								if (mapChip.Check(4) && mapChip.GetModelType() != 0 && !mapChip.CheckEqualUnderStack(mapChip.GetModelId()))
								{
									mapChip.InsertUnderStack(mapChip.GetModelId(), mapChip.GetFrame(), 0);
								}
							}
							i++;
						}
						// Models with Check(128) have a limited haveNum_, lowered by one here and
						// clamped at 0.
						if (chipModel.Check(128))
						{
							this.apdat_.chipModels_[this.buildNo_].haveNum_ = main.AppData.ClampMin(this.apdat_.chipModels_[this.buildNo_].haveNum_ - 1, 0);
						}
						MapChip builtChip = this.apdat_.map_.Build(this.buildNo_, cursorChip.xi_, cursorChip.yi_, false, this.buildFrame_);
						if (resident != null)
						{
							Building newBuilding = builtChip.GetBuilding();
							newBuilding.human_ = resident;
							resident.house_ = newBuilding;
						}
						// Once a limited model runs out the game returns to state 0; otherwise
						// BuildMode is re-entered with the same model and frame for the next
						// placement.
						if (this.apdat_.chipModels_[this.buildNo_].Check(128) && this.apdat_.chipModels_[this.buildNo_].haveNum_ <= 0)
						{
							this.apdat_.RemovePopupMessages(100);
							this.ChangeState(0);
						}
						else
						{
							this.BuildMode(this.buildNo_, false, null, this.buildFrame_);
						}
						this.buildEffectX_ = cursorChip.xi_;
						this.buildEffectY_ = cursorChip.yi_;
						// Starts the 40-call build effect on the placed cell, which the check near
						// the top of this state ends early.
						this.buildEffectWait_ = 40;
						this.BuildAfter();
						if (this.buildNo_ == 31)
						{
							this.apdat_.map_.UpdateFindTerritory();
						}
						this.apdat_.map_.ClearAroundBuildingsCache();
					}
					else
					{
						return base.Push(SubForm.MakeDialog(this.GetBuildImpossibleExplain(this.buildPerInfo_[cursorChip.yi_][cursorChip.xi_])));
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					this.apdat_.RemovePopupMessages(100);
					this.ChangeState(0);
				}
				else if (this.apdat_.IsPushSoftLabel(10))
				{
					this.buildRotate_ = true;
					this.RotateBuildModel();
				}
			}
			else if (this.state_ == 3)
			{
				this.MoveCursor();
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					bool shortOfFunds = false;
					// buildRoadStartX_ other than -1 means a road span start is already set, so
					// this confirm removes the whole span.
					if (this.buildRoadStartX_ != -1)
					{
						int destructRoadPrice = this.GetDestructRoadPrice(this.destructRoadModel_);
						// A price of 0 or less skips the funds check; otherwise the span costs
						// GetDestructRoadPrice for destructRoadModel_.
						if (destructRoadPrice > 0 && (long)destructRoadPrice > this.apdat_.save_.lngs[0])
						{
							shortOfFunds = true;
						}
						else
						{
							this.apdat_.PlaySe(6);
							this.apdat_.SubMoney((long)destructRoadPrice, 2);
							this.BuildBefore();
							Vector buildRoadList = this.GetBuildRoadList();
							int i = 0;
							while (i < buildRoadList.Size())
							{
								int[] cell = (int[])buildRoadList.ElementAt(i);
								MapChip roadChip = this.apdat_.map_.mapchips_[cell[1]][cell[0]];
								ChipModel model = roadChip.GetModel();
								// Only cells whose model id matches the span's starting road model
								// are destroyed; other cells on the path stay.
								if (model.id_ == this.destructRoadModel_)
								{
									this.apdat_.map_.Destruct(roadChip);
								}
								i++;
							}
							// After a span change the map chips and the offscreen buffer are
							// refreshed before DestructMode and BuildAfter.
							this.apdat_.map_.ChangeMapChip();
							this.ResetOffscreen();
							this.DestructMode();
							this.BuildAfter();
							this.apdat_.map_.ClearAroundBuildingsCache();
						}
					}
					else
					{
						MapChip cursorChip = this.GetCursorChip();
						if (cursorChip != null && this.buildPermissions_[cursorChip.yi_][cursorChip.xi_])
						{
							// Chips passing Check(512) do not get destroyed on this first confirm;
							// they become the start of a span, and the next confirm removes it.
							if (cursorChip.Check(512))
							{
								this.destructRoadModel_ = cursorChip.GetModelId();
								this.buildRoadStartX_ = cursorChip.xi_;
								this.buildRoadStartY_ = cursorChip.yi_;
							}
							else
							{
								ChipModel model = cursorChip.GetModel();
								// removal_ is the cost of clearing one chip; only a positive cost
								// is checked against the balance.
								if (model.removal_ > 0 && !this.apdat_.CheckMoney(model.removal_))
								{
									shortOfFunds = true;
								}
								if (!shortOfFunds)
								{
									this.apdat_.SubMoney(model.removal_, 2);
									// Removing a limited-stock model (Check(128)) returns one to
									// its haveNum_, the reverse of the placement in state 1.
									if (cursorChip.Check(128))
									{
										int modelId = cursorChip.GetModelId();
										this.apdat_.chipModels_[modelId].haveNum_++;
									}
									this.apdat_.PlaySe(6);
									this.apdat_.map_.Destruct(cursorChip, true);
									this.apdat_.map_.ClearAroundBuildingsCache();
									this.DestructMode();
								}
							}
						}
					}
					// One place turns a shortfall from either branch into the same dialog as in
					// state 1.
					if (shortOfFunds)
					{
						return base.Push(SubForm.MakeDialog("資金が足りません"));
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					this.ResetOffscreen();
					this.apdat_.RemovePopupMessages(100);
					this.ChangeState(0);
				}
			}
			else if (this.state_ == 2)
			{
				this.MoveCursor();
				MapChip cursorChip = this.GetCursorChip();
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					// Road laying takes two confirms on chips passing CheckLot: the first stores
					// the start cell, the second builds along the path from GetBuildRoadList.
					if (cursorChip != null && this.apdat_.map_.CheckLot(cursorChip))
					{
						if (this.buildRoadStartX_ == -1)
						{
							if (cursorChip != null)
							{
								this.buildRoadStartX_ = cursorChip.xi_;
								this.buildRoadStartY_ = cursorChip.yi_;
								this.SetStateSoftLabel();
							}
						}
						else
						{
							ChipModel chipModel2 = this.apdat_.chipModels_[this.buildNo_];
							int buildRoadPrice = this.GetBuildRoadPrice();
							// The whole path is priced at once; cells later skipped by
							// IsBuildPossible still count in the paid price.
							if ((long)buildRoadPrice > this.apdat_.save_.lngs[0])
							{
								return base.Push(SubForm.MakeDialog("資金が足りません"));
							}
							this.apdat_.PlaySe(5);
							this.apdat_.SubMoney((long)buildRoadPrice, 2);
							this.BuildBefore();
							Vector buildRoadList = this.GetBuildRoadList();
							int i = 0;
							while (i < buildRoadList.Size())
							{
								int[] cell = (int[])buildRoadList.ElementAt(i);
								MapChip roadChip = this.apdat_.map_.mapchips_[cell[1]][cell[0]];
								if (this.IsBuildPossible(this.apdat_.chipModels_[this.buildNo_].id_, roadChip.xi_, roadChip.yi_))
								{
									// A cell with a model other than -1 and type 0 first has its
									// model and frame put in its under-stack, as in state 1.
									if (roadChip.GetModelId() != -1 && roadChip.GetModelType() != 0)
									{
										roadChip.InsertUnderStack(roadChip.GetModelId(), roadChip.GetFrame(), 0);
									}
									roadChip = this.apdat_.map_.Build(this.buildNo_, cell[0], cell[1], false);
								}
								i++;
							}
							this.apdat_.map_.ChangeMapChip();
							this.ResetOffscreen();
							this.BuildMode(this.buildNo_, false, null, this.buildFrame_);
							this.BuildAfter();
							this.apdat_.map_.ClearAroundBuildingsCache();
						}
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					this.ResetOffscreen();
					this.apdat_.RemovePopupMessages(100);
					this.ChangeState(0);
				}
				else if (this.apdat_.IsPushSoftLabel(10))
				{
					this.RotateBuildModel();
				}
				else if (this.apdat_.IsPushSoftLabel(18))
				{
					this.apdat_.RemovePopupMessages(100);
					this.buildRoadStartX_ = -1;
					this.buildRoadStartY_ = -1;
				}
			}
			else if (this.state_ == 4)
			{
				this.MoveCursor();
				// buildNo_ of -1 means no source building is picked yet; confirm then picks one
				// through ReplaceMode(cursorChip) once 20 can be paid.
				if (this.buildNo_ != -1)
				{
					this.AutoRotateBuild();
				}
				MapChip cursorChip = this.GetCursorChip();
				if (this.canvas_.CheckKeyPulse(1048576) && cursorChip != null)
				{
					if (this.buildNo_ != -1)
					{
						if (this.buildPermissions_[cursorChip.yi_][cursorChip.xi_])
						{
							ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
							MapChip mapChip5 = this.apdat_.map_.mapchips_[this.replaceFromY_][this.replaceFromX_];
							Building building3 = mapChip5.GetBuilding();
							// Confirming on the source cell itself: the same frame cancels the
							// move, while a new frame rotates the building in place at no charge.
							if (cursorChip.xi_ == (short)this.replaceFromX_ && cursorChip.yi_ == (short)this.replaceFromY_)
							{
								if (cursorChip.GetFrame() == this.buildFrame_)
								{
									this.ReplaceMode(null);
								}
								else
								{
									Human human = null;
									int residentState = -1;
									int saleItem = -1;
									string buildingName = null;
									bool isNameChange = false;
									// Resident and resident state, sale item (type 3), name and
									// isNameChange_ are saved before Destruct and copied onto the
									// rebuilt building.
									if (building3 != null)
									{
										if (building3.model_.type_ == 1 && building3.human_ != null)
										{
											human = building3.human_;
											residentState = human.state_;
										}
										if (building3.model_.type_ == 3)
										{
											saleItem = building3.saleItem_;
										}
										buildingName = building3.name_;
										isNameChange = building3.isNameChange_;
									}
									// destructDust_ is off only around this in-place Destruct and
									// set back to true right after.
									this.apdat_.map_.destructDust_ = false;
									this.apdat_.map_.Destruct(cursorChip, true);
									this.apdat_.map_.destructDust_ = true;
									for (int i = 0; i < chipModel.sizeHeight_; i++)
									{
										for (int j = 0; j < chipModel.sizeHeight_; j++)
										{
											int chipX = cursorChip.xi_ - j;
											int chipY = cursorChip.yi_ - i;
											mapChip5 = this.apdat_.map_.mapchips_[chipY][chipX];
											if (mapChip5.Check(4) || mapChip5.GetModelType() == 0)
											{
												if (!mapChip5.CheckEqualUnderStack(mapChip5.GetModelId()))
												{
													mapChip5.InsertUnderStack(mapChip5.GetModelId(), mapChip5.GetFrame(), 0);
												}
											}
										}
									}
									mapChip5 = this.apdat_.map_.Build(chipModel.id_, cursorChip.xi_, cursorChip.yi_, true, this.buildFrame_);
									building3 = mapChip5.GetBuilding();
									ChipModel model = mapChip5.GetModel();
									// buildCount_ of the placed model is lowered by one after the
									// Build call.
									model.buildCount_ -= 1;
									if (model.type_ == 1 && human != null)
									{
										building3.human_ = human;
										human.house_ = building3;
										// A resident who was in state 5 before the move is put
										// back in state 5 after being rehoused.
										if (residentState == 5)
										{
											human.ChangeState(5);
										}
									}
									if (model.type_ == 3 && saleItem != -1)
									{
										building3.saleItem_ = saleItem;
									}
									if (building3 != null)
									{
										building3.name_ = buildingName;
										building3.isNameChange_ = isNameChange;
									}
									if (building3 != null)
									{
										// Both fukidashiNo_ and drawFukidashiNo_ are reset to -1
										// on the rebuilt building.
										building3.fukidashiNo_ = (building3.drawFukidashiNo_ = -1);
									}
									this.apdat_.map_.ClearAroundBuildingsCache();
									this.ReplaceMode(null);
								}
							}
							else
							{
								// Moving to another cell copies the same building data, destroys
								// the source, charges a fixed 20 and builds with the cursor chip
								// as anchor.
								Human human = null;
								int residentState = -1;
								int saleItem = -1;
								string buildingName = null;
								bool isNameChange = false;
								if (building3 != null)
								{
									if (building3.model_.type_ == 1 && building3.human_ != null)
									{
										human = building3.human_;
										residentState = human.state_;
									}
									if (building3.model_.type_ == 3)
									{
										saleItem = building3.saleItem_;
									}
									buildingName = building3.name_;
									isNameChange = building3.isNameChange_;
								}
								this.apdat_.map_.Destruct(mapChip5, true);
								this.apdat_.PlaySe(5);
								this.apdat_.SubMoney(20L, 2);
								this.BuildBefore();
								for (int k = 0; k < chipModel.sizeHeight_; k++)
								{
									for (int l = 0; l < chipModel.sizeHeight_; l++)
									{
										int chipX = cursorChip.xi_ - l;
										int chipY = cursorChip.yi_ - k;
										mapChip5 = this.apdat_.map_.mapchips_[chipY][chipX];
										if (mapChip5.Check(4) || mapChip5.GetModelType() == 0)
										{
											if (!mapChip5.CheckEqualUnderStack(mapChip5.GetModelId()))
											{
												mapChip5.InsertUnderStack(mapChip5.GetModelId(), mapChip5.GetFrame(), 0);
											}
										}
									}
								}
								mapChip5 = this.apdat_.map_.Build(chipModel.id_, cursorChip.xi_, cursorChip.yi_, false, this.buildFrame_);
								building3 = mapChip5.GetBuilding();
								ChipModel model = mapChip5.GetModel();
								model.buildCount_ -= 1;
								if (model.type_ == 1 && human != null)
								{
									building3.human_ = human;
									human.house_ = building3;
									if (residentState == 5)
									{
										human.ChangeState(5);
									}
								}
								if (model.type_ == 3 && saleItem != -1)
								{
									building3.saleItem_ = saleItem;
								}
								if (building3 != null)
								{
									building3.name_ = buildingName;
									building3.isNameChange_ = isNameChange;
								}
								this.ReplaceMode(null);
								this.buildEffectWait_ = 40;
								this.BuildAfter();
								this.apdat_.map_.ClearAroundBuildingsCache();
							}
						}
					}
					else if (this.buildPermissions_[cursorChip.yi_][cursorChip.xi_])
					{
						// The 20 compared here is the fixed cost SubMoney takes when the move is
						// made.
						if (20L > this.apdat_.save_.lngs[0])
						{
							return base.Push(SubForm.MakeDialog("資金が足りません"));
						}
						this.ReplaceMode(cursorChip);
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					this.apdat_.RemovePopupMessages(100);
					this.ChangeState(0);
				}
				else if (this.apdat_.IsPushSoftLabel(10))
				{
					this.buildRotate_ = true;
					this.RotateBuildModel();
				}
			}
			else if (this.state_ == 7)
			{
				int prevCursorX = this.worldCursorX_;
				int prevCursorY = this.worldCursorY_;
				bool cursorMoved = this.MoveCursor();
				if (cursorMoved)
				{
					// Nearest lord search runs only when the world cursor really changed position,
					// not on every move pulse.
					if (prevCursorX != this.worldCursorX_ || prevCursorY != this.worldCursorY_)
					{
						this.worldMarkLord_ = -1;
						this.worldMarkLordSelect_ = false;
						int nearestLord = -1;
						int nearestDistance = int.MaxValue;
						for (int m = 0; m < this.apdat_.lordData_.Length; m++)
						{
							LordData lordData = this.apdat_.lordData_[m];
							// A lord counts only if it has a position, the worldMapLord_ cell
							// there holds its id and its state_ is 1 or 2.
							if (lordData.position_.Length != 0 && this.apdat_.worldMapLord_[lordData.position_[1]][lordData.position_[0]] == lordData.id_)
							{
								if (lordData.state_ == 1 || lordData.state_ == 2)
								{
									// Gets the lord's isometric screen point, shifted by 10 and 5
									// and lifted by the WORLDCHIPINFO value of its world tile.
									int[] isometric = this.apdat_.GetIsometric(lordData.position_[0], lordData.position_[1], 10, 5);
									isometric[0] += 10;
									isometric[1] += 5 - main.AppData.WORLDCHIPINFO[this.apdat_.worldMap_[lordData.position_[1]][lordData.position_[0]][0]][0] - 4;
									int dx = isometric[0] - this.worldCursorX_;
									// Vertical offset is doubled before squaring; a distance under
									// 625 (25 squared) gives focus, so a lord 20 across and 7 down
									// scores 400 + 196 = 596 and is chosen.
									int dy = (isometric[1] - this.worldCursorY_) * 2;
									int distance = dx * dx + dy * dy;
									if (distance < nearestDistance)
									{
										nearestDistance = distance;
										nearestLord = m;
									}
								}
							}
						}
						int prevFocusId = this.worldFocusId_;
						if (nearestDistance < 625)
						{
							this.worldFocusId_ = nearestLord;
						}
						else
						{
							this.worldFocusId_ = -1;
						}
						// A change of focus restarts worldFocusFrame_ and rebuilds the soldier
						// view and world offscreen.
						if (prevFocusId != this.worldFocusId_)
						{
							this.worldFocusFrame_ = 0;
							this.MakeLordSoldierView();
							this.ResetOffscreenWorld();
						}
					}
				}
				if (this.canvas_.CheckKeyPulse(1048576) && this.worldFocusId_ != -1)
				{
					LordData lordData = this.apdat_.lordData_[this.worldFocusId_];
					// Lords in state 2 open SubForm 27 only when they are lordGeneral_.
					if (lordData.state_ != 2 || lordData == this.apdat_.lordGeneral_)
					{
						SubForm subForm = new SubForm(27);
						Vector vector = new Vector();
						// The list holds every non-null lord with state_ not 0, type_ not 0 and
						// the same state 2 rule; page_ is the focused lord's place, so indices 1,
						// 4, 6 with focus 4 give page_ 1.
						for (int n = 0; n < this.apdat_.lordData_.Length; n++)
						{
							lordData = this.apdat_.lordData_[n];
							if (!(lordData == null))
							{
								if (lordData.state_ != 0)
								{
									if (lordData.type_ != 0)
									{
										if (lordData.state_ != 2 || lordData == this.apdat_.lordGeneral_)
										{
											vector.AddElement(new JInteger(n));
											if (n == this.worldFocusId_)
											{
												subForm.page_ = vector.Size() - 1;
											}
										}
									}
								}
							}
						}
						subForm.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
						return base.Push(subForm);
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					this.ChangeState(0);
				}
			}
			else if (this.state_ == 8)
			{
				if (this.worldOpenMode_ == 3)
				{
					// Confirm before frame 20 jumps the opening to frame 20 and grants the reward;
					// frame_ is then 20, so a second press cannot grant it again.
					if (this.canvas_.CheckKeyPulse(1048576) && this.frame_ < 20)
					{
						this.frame_ = 20;
						// An item index of -1 in entry [0] means money, with the amount in entry
						// [3]; any other value indexes itemData_.
						if (this.worldOpenCasket_[this.worldOpenCasketIndex_][0] == -1)
						{
							this.apdat_.AddMoney((long)this.worldOpenCasket_[this.worldOpenCasketIndex_][3], 1);
						}
						else
						{
							ItemData itemData = this.apdat_.itemData_[this.worldOpenCasket_[this.worldOpenCasketIndex_][0]];
							itemData.Find(true);
							// stock_ rises only if the item's state_ is 3 after Find(true).
							if (itemData.state_ == 3)
							{
								itemData.stock_++;
							}
						}
					}
				}
			}
			else if (this.state_ == 13)
			{
				if (this.casketMode_ == 1)
				{
					if (this.canvas_.CheckKeyPulse(1048576) && this.frame_ < 20)
					{
						this.frame_ = 20;
						ChipModel model = this.casket_.GetModel();
						// execItem_ of -1 pays execItemNum_ as money; otherwise that item is
						// found, stocked as above, and execScript_ then runs in both cases.
						if (model.execItem_ == -1)
						{
							this.apdat_.AddMoney(model.execItemNum_, 2);
						}
						else
						{
							ItemData itemData = this.apdat_.itemData_[model.execItem_];
							itemData.Find(true);
							if (itemData.state_ == 3)
							{
								itemData.stock_++;
							}
						}
						this.apdat_.ExecuteScript(model.execScript_, true, null, null, 0);
					}
				}
				// In casketMode_ 2 the sound plays when frame_ is exactly 10 during this call.
				if (this.casketMode_ == 2)
				{
					if (this.frame_ == 10)
					{
						this.apdat_.PlaySe(17);
					}
				}
			}
			this.SetStateSoftLabel();
			return true;
		}

		/// <summary>
		/// Moves buildFrame_ to the next entry of rotate_ by column [1], wrapping: frames 0, 2, 4,
		/// 6 with buildFrame_ 6 found at i = 3 give (3 + 1) % 4 = 0, so frame 0. A frame not listed
		/// stays as it is. Permissions are then rebuilt, and in state 4 with a source picked they
		/// are built against the source chip, before the build blink timer is reset.
		/// </summary>
		private void RotateBuildModel()
		{
			ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
			int i = 0;
			int rotateCount = chipModel.rotate_.Length;
			while (i < rotateCount)
			{
				if (chipModel.rotate_[i][1] == this.buildFrame_)
				{
					this.buildFrame_ = chipModel.rotate_[(i + 1) % chipModel.rotate_.Length][1];
					break;
				}
				i++;
			}
			this.AutoRotateBuild();
			if (this.state_ == 4 && this.buildNo_ != -1)
			{
				MapChip mapChip = this.apdat_.map_.mapchips_[this.replaceFromY_][this.replaceFromX_];
				this.UpdateBuildPermissions(mapChip);
			}
			else
			{
				this.UpdateBuildPermissions();
			}
			this.constructBlinkWait_ = 0;
		}

		public void DrawTopBar(Graphics g)
		{
			// VIEW_Y of 0 means there is no bar area, so nothing is drawn.
			if (GameForm.VIEW_Y == 0)
			{
				return;
			}
			int[] ints = this.apdat_.save_.ints;
			long[] lngs = this.apdat_.save_.lngs;
			int season = this.apdat_.GetSeason(ints[6]);
			Font font = g.GetFont(null);
			this.apdat_.resGame_.DrawSeb(g, 0f, 0f, 30, 0);
			this.apdat_.resGame_.DrawSeb(g, 24f, 0f, 30, 1);
			int barLeft = 145;
			int barWidth = this.view_.GetGameWidth() - barLeft;
			this.apdat_.DrawSebScale(g, barLeft, 0, this.apdat_.resGame_.seb[30], 2, barWidth, -1);
			int yearShift = 0;
			// For other languages a three-digit year (ints[5] + 1 of 100 or more) pushes the later
			// fields 10 pixels right; the week number moves only 5.
			if (!MyFormBase.Jp() && 100 <= this.apdat_.save_.ints[5] + 1)
			{
				yearShift = 10;
			}
			if (MyFormBase.Jp())
			{
				this.apdat_.resGame_.DrawSeb(g, 47f, 6f, 1, 0);
				// Year, month and week are stored counting from 0 in ints[5] to ints[7] and drawn
				// plus one.
				this.apdat_.DrawNumImage(g, 40, "", (long)(this.apdat_.save_.ints[5] + 1), "", 45, 6, 0, 4);
			}
			else
			{
				this.apdat_.resGame_.DrawSeb(g, 28f, 6f, 1, 0);
				this.apdat_.DrawNumImage(g, 40, JString.ValueOf(this.apdat_.save_.ints[5] + 1), yearShift + 60, 7, 0, 4);
			}
			// Each off* field records the value just drawn.
			this.offYear_ = this.apdat_.save_.ints[5];
			if (MyFormBase.Jp())
			{
				this.apdat_.resGame_.DrawSeb(g, 83f, 6f, 1, 1);
				this.apdat_.DrawNumImage(g, 40, "", (long)(this.apdat_.save_.ints[6] + 1), "", 81, 6, 0, 4);
			}
			else
			{
				this.apdat_.resGame_.DrawSeb(g, yearShift + 66, 6f, 1, 1);
				this.apdat_.DrawNumImage(g, 40, "", (long)(this.apdat_.save_.ints[6] + 1), "", yearShift + 98, 6, 0, 4);
			}
			this.offMonth_ = this.apdat_.save_.ints[6];
			if (MyFormBase.Jp())
			{
				this.apdat_.resGame_.DrawSeb(g, 114f, 6f, 1, 2);
				this.apdat_.DrawNumImage(g, 40, "", (long)(this.apdat_.save_.ints[7] + 1), "", 112, 6, 0, 4);
			}
			else
			{
				this.apdat_.resGame_.DrawSeb(g, yearShift + 100, 6f, 1, 2);
				this.apdat_.DrawNumImage(g, 40, "", (long)(this.apdat_.save_.ints[7] + 1), "", yearShift / 2 + 130, 6, 0, 4);
			}
			this.offWeek_ = this.apdat_.save_.ints[7];
			// seasonFrame_ at int.MaxValue means no season change is running, so the season image
			// is drawn plainly.
			if (this.seasonFrame_ == int.MaxValue)
			{
				int currentSeason = this.apdat_.GetSeason(this.apdat_.save_.ints[6]);
				this.apdat_.resGame_.DrawSeb(g, 0f, 0f, 25, currentSeason);
				this.offSeason_ = season;
			}
			else
			{
				// Two images 24 pixels apart slide inside a clip of 24 by 21, with the offset from
				// Graph.Easing; after frame 15 seasonFrame_ goes back to int.MaxValue.
				int[] seasons = this.updateOffscreenTopBar_tmp;
				seasons[0] = this.apdat_.GetSeason(this.apdat_.save_.ints[6]);
				seasons[1] = 4;
				g.SetClip(1f, 1f, 24f, 21f);
				this.seasonFrame_++;
				int slideY = Graph.Easing(0, 24, 15, this.seasonFrame_, 50);
				this.apdat_.resGame_.DrawSeb(g, 0f, slideY - 24, 25, seasons[0]);
				this.apdat_.resGame_.DrawSeb(g, 0f, slideY, 25, seasons[1]);
				if (this.seasonFrame_ >= 15)
				{
					this.seasonFrame_ = int.MaxValue;
				}
				g.ClearClip();
				// offSeason_ is -1 while the slide is running instead of the season value.
				this.offSeason_ = -1;
			}
			// Money is drawn yellow when the balance is zero or more and red when negative,
			// right-aligned 9 pixels from the bar's right edge.
			if (this.apdat_.save_.lngs[0] >= 0L)
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
			}
			g.DrawStringBold(MyFormBase.YEN(this.apdat_.save_.lngs[0]), (float)(this.view_.GetGameWidth() - 9), 6f, Graphics.GetColorOfRGB(34, 16, 9), 4);
			this.offMoney_ = this.apdat_.save_.lngs[0];
		}

		/// <summary>
		/// Draws seb 14 tile 0 at every grid cell from 15 rows and 17 columns before the map to 15
		/// rows and 16 columns after it, skipping cells inside the map's current view bounds.
		/// </summary>
		public void Bg(Graphics g)
		{
			MapChip[][] array = this.apdat_.map_.mapchips_;
			Map map = this.apdat_.map_;
			this.apdat_.resGame_.DrawSeb(g, 100f, 100f, 14, 0);
			for (int i = -15; i < array.Length + 15; i++)
			{
				for (int j = -17; j < array[0].Length + 16; j++)
				{
					if (map.mcViewTop_ > i || i > map.mcViewBottom_ || map.mcViewLeft_ > j || j > map.mcViewRight_)
					{
						// Isometric placement: row i = 1, column j = 2 gives x = 60 - 30 = 30 and
						// y = 15 + 30 = 45.
						int tileX = j * 30 - i * 30;
						int tileY = i * 15 + j * 15;
						// bg_rect receives the tile's bounding rectangle moved to this tile's
						// position.
						short[] boundingRect = this.apdat_.resGame_.seb[14].GetBoundingRect(0);
						this.bg_rect[0] = boundingRect[0] + tileX;
						this.bg_rect[1] = boundingRect[1] + tileY;
						this.bg_rect[2] = (int)boundingRect[2];
						this.bg_rect[3] = (int)boundingRect[3];
						this.apdat_.resGame_.DrawSeb(g, tileX, tileY, 14, 0);
					}
				}
			}
		}
	}
}
