using kairo.unity.util;
using data;
using main;

namespace game {
	/// <summary>
	/// One cell of the town grid. drawX_/drawY_ are the flat (altitude 0) top-left of the 60x30
	/// diamond; GetDrawY() lifts it by the altitude. A building's cells all point at one Building,
	/// whose mapchip_ (the largest x, y cell of the footprint) is the parent.
	/// </summary>
	public class MapChip {
		public short xi_;
		public short yi_;
		public int drawX_;
		public int drawY_;
		public int altitude_;
		public int slope_ = -1;
		public int alpha_ = 255;
		public int territory_ = -1;
		public bool inserted_;
		public ChipModel model_;
		public int frame_;
		public int groundModel_ = -1;
		public int groundFrame_;
		public Building building_;
		// [0] the road network, [1] walking; one cost per DIRECT1 direction, -1 = no way.
		public int[][] neighborRouteCost_ = new int[][] { new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 } };
		// Models (with their frames) buried under the current one, index 0 = the top.
		public FastVector underStack_ = new FastVector();

		public MapChip() {
		}

		public MapChip(int xi, int yi) {
			xi_ = (short)xi;
			yi_ = (short)yi;
			drawX_ = (xi - yi) * 30;
			drawY_ = (xi + yi) * 15;
		}

		public int GetDrawX() {
			return drawX_;
		}

		public int GetDrawY() {
			return drawY_ - GetAltitudeHeight();
		}

		public int GetDepth() {
			return GetDepth(0);
		}

		public int GetDepth(int ofs) {
			return (drawY_ + 15 + ofs) * AppData.ZSCALE;
		}

		public int GetAltitudeHeight() {
			return altitude_ * Map.ALTITUDE_HEIGHT;
		}

		public int GetHeight() {
			if (building_ != null) {
				return building_.GetHeight();
			}
			return model_.height_;
		}

		public ChipModel GetModel() {
			return model_;
		}

		public int GetModelId() {
			return model_.id_;
		}

		public int GetModelType() {
			return model_.type_;
		}

		public int GetFrame() {
			return frame_;
		}

		public MapChip GetParent() {
			return building_ != null ? building_.mapchip_ : this;
		}

		public Building GetBuilding() {
			return building_;
		}

		public TerritoryData GetTerritoryData() {
			return territory_ == -1 ? null : AppData.GetInstance().territoryData_[territory_];
		}

		public int GetSlopeIndex() {
			return slope_;
		}

		public int GetRotateDirect() {
			return model_.GetRotateDirect(frame_);
		}

		public int[] GetCenter() {
			return new int[] { drawX_ + 30, drawY_ + 15 };
		}

		public int GetDestructCost() {
			return model_.removal_;
		}

		public bool Check(int flag) {
			return model_.Check(flag);
		}

		/// <summary>
		/// Cells holding something other than a road can be picked; bare ground cannot.
		/// </summary>
		public bool CheckSelect() {
			return building_ != null && !Check(0x4000);
		}

		/// <summary>
		/// True when the model leaves room for the ground, which is then drawn beneath it.
		/// </summary>
		public bool CheckSpace() {
			bool[] space = model_.spaceTable_;
			return groundModel_ != -1 && space != null && 0 <= frame_ && frame_ < space.Length && space[frame_];
		}

		public bool IsConstructing() {
			return building_ != null && building_.IsConstructing();
		}

		public bool IsEmptyChip() {
			return model_ == null || model_.id_ == AppData.CHIP_EMPTY;
		}

		public bool CheckEqualUnderStack(int modelId) {
			for (int i = 0; i < underStack_.elementCount; i++) {
				if (((int[])underStack_.elementData[i])[0] == modelId) {
					return true;
				}
			}
			return false;
		}

		public void InsertUnderStack(int modelId, int frame, int index) {
			underStack_.InsertElementAt(new int[] { modelId, frame }, index);
		}

		/// <summary>
		/// Standing places inside a building (3x3 per cell, 0 = blocked); no model defines one, so
		/// every cell is free to stand on.
		/// </summary>
		public int[][] GetEvadeMap() {
			return null;
		}

		/// <summary>
		/// This cell's place inside its building's footprint, counted from the footprint's first
		/// cell.
		/// </summary>
		public int[] GetRelationalOffset() {
			if (building_ == null) {
				return new int[] { 0, 0 };
			}
			MapChip first = building_.mapchips_[0][0];
			return new int[] { xi_ - first.xi_, yi_ - first.yi_ };
		}

		/// <summary>
		/// Height of the corner (0 top, 1 right, 2 bottom, 3 left) in altitude steps.
		/// </summary>
		public int GetCornerAltitude(int corner) {
			if (slope_ == -1) {
				return altitude_;
			}
			return altitude_ + Map.SLOPE_ALTITUDE[slope_][corner];
		}
	}
}
