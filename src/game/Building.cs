using data;
using main;

namespace game {
	/// <summary>
	/// Anything standing on the map over one or more cells: houses, shops, roads, trees, gates.
	/// mapchip_ is the anchor (largest x, y) cell and mapchips_[row][col] the footprint from its
	/// smallest cell.
	/// </summary>
	public class Building {
		public MapChip mapchip_;
		public MapChip[][] mapchips_;
		public ChipModel model_;
		public int frame_;
		// The resident of a house, or the worker of a shop or workplace.
		public Human human_;
		public int saleItem_ = -1;
		public string name_;
		public bool isNameChange_;
		// [0] work progress or animation time, [1] the cut or mined pile, [2] the pile's animation
		public int[] param_ = new int[3];
		public int[] stock_;
		public int buildWait_;
		public int buildMaxWait_;
		public int productTime_;
		public int productIndex_;
		public int fukidashiNo_ = -1;
		public int fukidashiTime_;
		public int fukidashiTimeMax_;
		public int drawFukidashiNo_ = -1;
		public int drawFukidashiTime_;
		public int drawFukidashiTimeMax_;
		public bool invalidAroundInfluence_;
		// Sum of the attraction power reaching this building.
		public int aroundInfluence_;

		// How long a cut or mined pile waits before it goes into the item stock.
		public const int PILE_WAIT = 60;

		public Building() {
		}

		public Building(ChipModel model, int frame, MapChip anchor, MapChip[][] cells) {
			model_ = model;
			frame_ = frame;
			mapchip_ = anchor;
			mapchips_ = cells;
			name_ = model.name_;
			stock_ = new int[AppData.GetInstance().itemData_.Length];
		}

		public bool IsConstructing() {
			return buildWait_ > 0;
		}

		public int GetHeight() {
			return IsConstructing() ? 0 : model_.height_;
		}

		public void SetFukidashi(int no, int frames) {
			drawFukidashiNo_ = no;
			drawFukidashiTime_ = 0;
			drawFukidashiTimeMax_ = frames;
		}

		public int GetProductItem() {
			if (model_.type_ == 3) {
				return saleItem_;
			}
			if (model_.productItems_.Length > 0) {
				return model_.productItems_[productIndex_ % model_.productItems_.Length];
			}
			return model_.data_.Length > 0 ? model_.data_[0] : -1;
		}

		/// <summary>
		/// Frames one product takes: the model's time (data_ {item, time}), otherwise a tenth of
		/// the item's price, at least 30 frames.
		/// </summary>
		public int GetProductTimeMax() {
			if (model_.data_.Length > 1) {
				return model_.data_[1];
			}
			int item = GetProductItem();
			if (item == -1) {
				return 1;
			}
			return AppData.ClampMin(AppData.GetInstance().itemData_[item].price_ / 10, 30);
		}

		public int GetStockTotal() {
			return AppData.Sum(stock_);
		}

		public int GetStockMax() {
			return model_.capacity_;
		}

		/// <summary>
		/// Advances construction, production and the bubble timer; true when the building changed
		/// in a way its neighbours see (construction finished).
		/// </summary>
		public bool Update() {
			AppData apdat = AppData.GetInstance();
			if (fukidashiNo_ != -1 && fukidashiTimeMax_ > 0) {
				if (++fukidashiTime_ >= fukidashiTimeMax_) {
					fukidashiNo_ = -1;
				}
			}
			if (model_.id_ == AppData.CHIP_TAIKO || model_.id_ == AppData.CHIP_FIREWORKS) {
				param_[0]++;
			}
			if (IsConstructing()) {
				if (--buildWait_ <= 0) {
					buildWait_ = 0;
					SetFukidashi(AppData.FUKIDASHI_KANSEI, 40);
					apdat.AddEffectConstructSmoke(mapchip_.drawX_ + 30, mapchip_.drawY_ + 15, mapchip_.GetAltitudeHeight());
					return true;
				}
				return false;
			}
			int type = model_.type_;
			if (type == 8 || type == 9) {
				if (param_[1] > 0) {
					if (++param_[0] >= PILE_WAIT) {
						apdat.itemData_[model_.data_[0]].stock_ += param_[1];
						param_[0] = 0;
						param_[1] = 0;
					}
				} else if (human_ != null && human_.state_ == (type == 8 ? 7 : 8)) {
					if (++param_[0] >= GetProductTimeMax()) {
						param_[0] = 0;
						param_[1] = 1;
						param_[2] = 0;
					}
				}
				return false;
			}
			int item = GetProductItem();
			if (item == -1 || human_ == null || human_.state_ != 2) {
				return false;
			}
			if (type != 6 && GetStockTotal() >= GetStockMax()) {
				return false;
			}
			if (++productTime_ >= GetProductTimeMax()) {
				productTime_ = 0;
				if (type == 6) {
					apdat.itemData_[item].stock_++;
				} else {
					stock_[item]++;
				}
				productIndex_++;
			}
			return false;
		}

		/// <summary>
		/// Sums the power of every attraction whose surroundings reach this building.
		/// </summary>
		public void UpdateAroundInfluence(bool force) {
			if (!force && !invalidAroundInfluence_) {
				return;
			}
			invalidAroundInfluence_ = false;
			aroundInfluence_ = 0;
			Map map = AppData.GetInstance().map_;
			if (map.modelTypeTable_.Length <= 7) {
				return;
			}
			kairo.unity.util.FastVector attractions = map.modelTypeTable_[7];
			for (int i = 0; i < attractions.elementCount; i++) {
				Building a = (Building)attractions.elementData[i];
				if (a == this || a.IsConstructing()) {
					continue;
				}
				int[] rect = GetAroundRect(a.model_, a.mapchip_.xi_, a.mapchip_.yi_, a.frame_, 2);
				int xo = mapchip_.xi_ - rect[0];
				int yo = mapchip_.yi_ - rect[1];
				if (0 <= xo && xo < rect[2] && 0 <= yo && yo < rect[3]) {
					aroundInfluence_ += GetAttractionEffectPower(xo, yo, rect[2], rect[3]);
				}
			}
		}

		/// <summary>
		/// {left, top, width, height} of the cells within range of a model's footprint whose
		/// anchor is (x, y).
		/// </summary>
		public static int[] GetAroundRect(ChipModel model, int x, int y, int frame, int range) {
			int w = model.GetWidthNum(frame);
			int h = model.GetHeightNum(frame);
			return new int[] { x - (w - 1) - range, y - (h - 1) - range, w + range * 2, h + range * 2 };
		}

		/// <summary>
		/// Power at (xo, yo) of a w x h rect: 1 on the outer ring, one more for each ring inward.
		/// </summary>
		public static int GetAttractionEffectPower(int xo, int yo, int w, int h) {
			int ring = AppData.Min(AppData.Min(xo, w - 1 - xo), AppData.Min(yo, h - 1 - yo));
			return ring + 1;
		}
	}
}
