using java.io;
using java.lang;
using java.util;
using kairo.unity.io;
using kairo.unity.util;
using data;
using main;

namespace game {
	/// <summary>
	/// The town: an isometric grid mapchips_[y][x]. Cell (x, y) is drawn at ((x - y) * 30,
	/// (x + y) * 15), raised 15 px per altitude step. Each cell belongs to the territory whose
	/// rect_ holds it.
	///
	/// The terrain comes from "map.txt" in the map pack (record RSRES_MAP of store 1): a first
	/// line "width\theight", then one line per row of tab-separated cells "ground[,altitude[,slope]]"
	/// (ground = chip model id, 0 the void; slope = index into SLOPE_ALTITUDE, -1 or left out for
	/// flat), then one line per object "model\tx\ty[\tframe]" with (x, y) the object's largest cell.
	/// </summary>
	public class Map {
		public const int ALTITUDE_HEIGHT = 15;
		// Extra height above a cell that a building's sprite may cover (for the draw lists).
		private const int SPRITE_HEIGHT = 90;
		private const int BSP_W = 60;
		private const int BSP_H = 45;

		// Corner heights {top, right, bottom, left} over the cell's altitude: 0-3 one side up
		// (toward -y, +x, +y, -x), 4 and 8, 9, 11 one corner up, 5, 6, 7, 10 three corners up.
		public static readonly int[][] SLOPE_ALTITUDE = new int[][] {
			new int[] { 1, 1, 0, 0 }, new int[] { 0, 1, 1, 0 }, new int[] { 0, 0, 1, 1 }, new int[] { 1, 0, 0, 1 },
			new int[] { 0, 0, 1, 0 }, new int[] { 1, 1, 0, 1 }, new int[] { 1, 0, 1, 1 }, new int[] { 1, 1, 1, 0 },
			new int[] { 0, 1, 0, 0 }, new int[] { 0, 0, 0, 1 }, new int[] { 0, 1, 1, 1 }, new int[] { 1, 0, 0, 0 },
		};
		// Corner lattice offsets {x, y} of top, right, bottom, left.
		private static readonly int[][] CORNERS = new int[][] { new int[] { 0, 0 }, new int[] { 1, 0 }, new int[] { 1, 1 }, new int[] { 0, 1 } };

		public MapChip[][] mapchips_ = new MapChip[0][];
		public bool destructDust_ = true;
		// Every building on the map (all of them are updated each frame); the model tables hold
		// only those counted on owned land.
		public Vector buildings_ = new Vector();
		public FastVector[] modelTable_ = new FastVector[0];
		public FastVector[] modelTypeTable_ = new FastVector[0];
		public Vector updateBuildings_ = new Vector();
		public Vector invalidBuildings_ = new Vector();
		// False while the form runs the buildings' Update.
		public bool update_ = true;
		public int[][] entrance_ = new int[0][];
		public int entrancePointTotal_;
		public int[] worldView_ = new int[4];
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;
		public int mcViewLeft_;
		public int mcViewTop_;
		public int mcViewRight_ = -1;
		public int mcViewBottom_ = -1;
		public Vector[][] bspList_ = new Vector[][] { new Vector[1] };
		private int maxAltitude_;

		public Map() {
		}

		/// <summary>
		/// Lays out the map of a new game: the terrain and the objects of the map pack.
		/// </summary>
		public void NewGame() {
			string[] lines = LoadTerrain();
			for (int i = 1 + GetHeightNum(); i < lines.Length; i++) {
				string[] obj = StringUtil.Split(lines[i], "\t");
				if (obj.Length >= 3) {
					int id = JInteger.ParseInt(obj[0]);
					int x = JInteger.ParseInt(obj[1]);
					int y = JInteger.ParseInt(obj[2]);
					MapChip mc = Put(id, x, y, obj.Length > 3 ? JInteger.ParseInt(obj[3]) : -1, true);
					if (CheckLot(x, y)) {
						Register(mc.building_);
					}
				}
			}
			Setup();
		}

		/// <summary>
		/// Reads the map pack: the size and the terrain of every cell, and which territory holds
		/// it. Returns the pack's lines.
		/// </summary>
		private string[] LoadTerrain() {
			AppData apdat = AppData.GetInstance();
			int maxType = 0;
			modelTable_ = new FastVector[apdat.chipModels_.Length];
			for (int i = 0; i < modelTable_.Length; i++) {
				modelTable_[i] = new FastVector();
				if (apdat.chipModels_[i] != null) {
					maxType = AppData.Max(maxType, apdat.chipModels_[i].type_);
				}
			}
			modelTypeTable_ = new FastVector[maxType + 1];
			for (int i = 0; i < modelTypeTable_.Length; i++) {
				modelTypeTable_[i] = new FastVector();
			}
			buildings_ = new Vector();
			updateBuildings_ = new Vector();
			invalidBuildings_ = new Vector();
			string[] lines;
			JarInflater inf = new JarInflater(RecordStore.ReadRecord(AppData.RS_RESOURCE, AppData.RSRES_MAP));
			try {
				lines = StringUtil.LoadStringArray(inf, "map.txt");
			} finally {
				inf.Close();
			}
			string[] size = StringUtil.Split(lines[0], "\t");
			int w = JInteger.ParseInt(size[0]);
			int h = JInteger.ParseInt(size[1]);
			maxAltitude_ = 0;
			mapchips_ = new MapChip[h][];
			for (int y = 0; y < h; y++) {
				mapchips_[y] = new MapChip[w];
				string[] cells = StringUtil.Split(lines[1 + y], "\t");
				for (int x = 0; x < w; x++) {
					int[] cell = AppData.GetIntArray(cells[x]);
					MapChip mc = new MapChip(x, y);
					mc.altitude_ = cell.Length > 1 ? cell[1] : 0;
					mc.slope_ = cell.Length > 2 ? cell[2] : -1;
					maxAltitude_ = AppData.Max(maxAltitude_, mc.altitude_ + (mc.slope_ == -1 ? 0 : 1));
					SetGround(mc, cell[0]);
					mapchips_[y][x] = mc;
				}
			}
			for (int i = 0; i < apdat.territoryData_.Length; i++) {
				TerritoryData t = apdat.territoryData_[i];
				if (t == null) {
					continue;
				}
				t.mapchips_ = new Vector();
				for (int y = AppData.ClampMin(t.rect_[1], 0); y <= t.rect_[3] && y < h; y++) {
					for (int x = AppData.ClampMin(t.rect_[0], 0); x <= t.rect_[2] && x < w; x++) {
						mapchips_[y][x].territory_ = i;
						t.mapchips_.AddElement(mapchips_[y][x]);
					}
				}
			}
			return lines;
		}

		private void Setup() {
			MakeBspList();
			UpdateNeighborRouteCost(0, 0, GetWidthNum() - 1, GetHeightNum() - 1);
			UpdateView();
			UpdateEntrance();
			UpdateAlpha();
			ClearAroundBuildingsCache();
		}

		/// <summary>
		/// Writes what can change: every cell's ground and under stack, then every building with
		/// its state (whether it is counted, its place, frame and contents).
		/// </summary>
		public void Serialize(OutputStream os) {
			for (int y = 0; y < GetHeightNum(); y++) {
				for (int x = 0; x < GetWidthNum(); x++) {
					MapChip mc = mapchips_[y][x];
					StreamUtil.WriteShort(os, (short)mc.groundModel_);
					StreamUtil.WriteShort(os, (short)mc.groundFrame_);
					StreamUtil.WriteShort(os, (short)mc.underStack_.elementCount);
					for (int i = 0; i < mc.underStack_.elementCount; i++) {
						int[] under = (int[])mc.underStack_.elementData[i];
						StreamUtil.WriteShort(os, (short)under[0]);
						StreamUtil.WriteShort(os, (short)under[1]);
					}
				}
			}
			StreamUtil.WriteInt(os, buildings_.Size());
			for (int i = 0; i < buildings_.Size(); i++) {
				Building b = (Building)buildings_.ElementAt(i);
				StreamUtil.WriteBoolean(os, modelTable_[b.model_.id_].IndexOf(b) != -1);
				int[] v = { b.model_.id_, b.mapchip_.xi_, b.mapchip_.yi_, b.frame_, b.buildWait_, b.buildMaxWait_, b.saleItem_,
					b.param_[0], b.param_[1], b.param_[2], b.productTime_, b.productIndex_, b.fukidashiNo_, b.fukidashiTime_, b.fukidashiTimeMax_ };
				for (int j = 0; j < v.Length; j++) {
					StreamUtil.WriteInt(os, v[j]);
				}
				StreamUtil.WriteBoolean(os, b.isNameChange_);
				StreamUtil.WriteShort(os, (short)b.name_.Length);
				for (int j = 0; j < b.name_.Length; j++) {
					StreamUtil.WriteShort(os, (short)b.name_[j]);
				}
				for (int j = 0; j < b.stock_.Length; j++) {
					StreamUtil.WriteShort(os, (short)b.stock_[j]);
				}
			}
		}

		/// <summary>
		/// Rebuilds a saved map: the terrain from the map pack, then what Serialize wrote.
		/// </summary>
		public void Deserialize(InputStream input) {
			LoadTerrain();
			ChipModel[] models = AppData.GetInstance().chipModels_;
			for (int y = 0; y < GetHeightNum(); y++) {
				for (int x = 0; x < GetWidthNum(); x++) {
					MapChip mc = mapchips_[y][x];
					mc.groundModel_ = StreamUtil.ReadShort(input);
					mc.groundFrame_ = StreamUtil.ReadShort(input);
					if (mc.groundModel_ != -1) {
						mc.model_ = models[mc.groundModel_];
						mc.frame_ = mc.groundFrame_;
					}
					for (int i = StreamUtil.ReadShort(input); i > 0; i--) {
						mc.underStack_.AddElement(new int[] { StreamUtil.ReadShort(input), StreamUtil.ReadShort(input) });
					}
				}
			}
			for (int i = StreamUtil.ReadInt(input); i > 0; i--) {
				bool registered = StreamUtil.ReadBoolean(input);
				int[] v = new int[15];
				for (int j = 0; j < v.Length; j++) {
					v[j] = StreamUtil.ReadInt(input);
				}
				Building b = Put(v[0], v[1], v[2], v[3], true).building_;
				b.buildWait_ = v[4];
				b.buildMaxWait_ = v[5];
				b.saleItem_ = v[6];
				b.param_[0] = v[7];
				b.param_[1] = v[8];
				b.param_[2] = v[9];
				b.productTime_ = v[10];
				b.productIndex_ = v[11];
				b.fukidashiNo_ = v[12];
				b.fukidashiTime_ = v[13];
				b.fukidashiTimeMax_ = v[14];
				b.isNameChange_ = StreamUtil.ReadBoolean(input);
				char[] name = new char[StreamUtil.ReadShort(input)];
				for (int j = 0; j < name.Length; j++) {
					name[j] = (char)StreamUtil.ReadShort(input);
				}
				b.name_ = new string(name);
				for (int j = 0; j < b.stock_.Length; j++) {
					b.stock_[j] = StreamUtil.ReadShort(input);
				}
				if (registered) {
					Register(b);
				}
			}
			Setup();
		}

		private void SetGround(MapChip mc, int ground) {
			ChipModel[] models = AppData.GetInstance().chipModels_;
			mc.model_ = models[ground];
			mc.frame_ = 0;
			mc.groundModel_ = -1;
			mc.groundFrame_ = 0;
			if (ground == AppData.CHIP_EMPTY) {
				return;
			}
			mc.groundModel_ = ground;
			mc.groundFrame_ = AppData.ClampMin(models[ground].GetSlopeFrame(mc.slope_), 0);
			mc.frame_ = mc.groundFrame_;
		}

		public int GetWidthNum() {
			return mapchips_.Length == 0 ? 0 : mapchips_[0].Length;
		}

		public int GetHeightNum() {
			return mapchips_.Length;
		}

		public bool CheckDataRange(int x, int y) {
			return 0 <= x && x < GetWidthNum() && 0 <= y && y < GetHeightNum();
		}

		/// <summary>
		/// A lot is a cell of owned land that is not the void.
		/// </summary>
		public bool CheckLot(int x, int y) {
			if (!CheckDataRange(x, y)) {
				return false;
			}
			MapChip mc = mapchips_[y][x];
			return mc != null && !mc.IsEmptyChip() && mc.territory_ != -1 && mc.GetTerritoryData().state_ == 2;
		}

		public bool CheckLot(MapChip mc) {
			return CheckLot(mc.xi_, mc.yi_);
		}

		/// <summary>
		/// The cell under a flat (altitude 0) map point; may lie outside the map.
		/// </summary>
		public int[] GetCellLocation(int px, int py) {
			int u = px - 30 + py * 2;
			int v = py * 2 - px + 30;
			return new int[] { FloorDiv(u, 60), FloorDiv(v, 60) };
		}

		private static int FloorDiv(int a, int b) {
			return (a >= 0) ? a / b : -((-a + b - 1) / b);
		}

		/// <summary>
		/// Turns a screen point into the flat point of the raised cell drawn there: the highest
		/// cell whose lifted diamond holds the point wins.
		/// </summary>
		public int GetPointY(int x, int y) {
			for (int a = maxAltitude_; a > 0; a--) {
				int[] loc = GetCellLocation(x, y + a * ALTITUDE_HEIGHT);
				if (CheckDataRange(loc[0], loc[1])) {
					MapChip mc = mapchips_[loc[1]][loc[0]];
					if (mc.altitude_ == a && !mc.IsEmptyChip()) {
						return y + a * ALTITUDE_HEIGHT;
					}
				}
			}
			return y;
		}

		public int GetCursorY() {
			AppData apdat = AppData.GetInstance();
			return GetPointY(apdat.save_.ints[AppData.SAVEI_CURSOR_X], apdat.save_.ints[AppData.SAVEI_CURSOR_Y]);
		}

		public TerritoryData GetTerritory(int xi, int yi) {
			if (!CheckDataRange(xi, yi)) {
				return null;
			}
			return mapchips_[yi][xi].GetTerritoryData();
		}

		public Building GetBuilding(int px, int py) {
			int[] loc = GetCellLocation(px, py);
			if (!CheckDataRange(loc[0], loc[1])) {
				return null;
			}
			return mapchips_[loc[1]][loc[0]].GetBuilding();
		}

		public MapChip Build(int id, int x, int y, bool complete) {
			return Build(id, x, y, complete, -1);
		}

		/// <summary>
		/// Builds model id with its largest cell at (x, y). complete skips the construction wait.
		/// A frame of -1 picks the model's frame for the cell's slope.
		/// </summary>
		public MapChip Build(int id, int x, int y, bool complete, int frame) {
			AppData.GetInstance().chipModels_[id].buildCount_++;
			MapChip mc = Put(id, x, y, frame, complete);
			Building b = mc.building_;
			if (b.model_.id_ == id && CheckLot(x, y)) {
				Register(b);
			}
			UpdateNeighborRouteCost(b.mapchips_[0][0].xi_, b.mapchips_[0][0].yi_, x, y);
			return mc;
		}

		private MapChip Put(int id, int x, int y, int frame, bool complete) {
			ChipModel model = AppData.GetInstance().chipModels_[id];
			MapChip anchor = mapchips_[y][x];
			if (frame == -1) {
				frame = AppData.ClampMin(model.GetSlopeFrame(anchor.slope_), 0);
			}
			// Ground put under a building that leaves room for it.
			if (model.type_ == 0 && anchor.building_ != null && anchor.CheckSpace()) {
				anchor.groundModel_ = id;
				anchor.groundFrame_ = frame;
				return anchor;
			}
			int w = model.GetWidthNum(frame);
			int h = model.GetHeightNum(frame);
			MapChip[][] cells = new MapChip[h][];
			Vector olds = new Vector();
			for (int j = 0; j < h; j++) {
				cells[j] = new MapChip[w];
				for (int i = 0; i < w; i++) {
					MapChip mc = mapchips_[y - (h - 1) + j][x - (w - 1) + i];
					if (mc.building_ != null) {
						olds.AddElement(mc.building_);
						RemoveBuilding(mc.building_, false);
					}
					cells[j][i] = mc;
				}
			}
			Building b = new Building(model, frame, anchor, cells);
			for (int j = 0; j < h; j++) {
				for (int i = 0; i < w; i++) {
					cells[j][i].model_ = model;
					cells[j][i].frame_ = frame;
					cells[j][i].building_ = b;
				}
			}
			// Cells of a replaced building outside the new footprint get back what lay under them.
			for (int k = 0; k < olds.Size(); k++) {
				MapChip[][] oldCells = ((Building)olds.ElementAt(k)).mapchips_;
				for (int j = 0; j < oldCells.Length; j++) {
					for (int i = 0; i < oldCells[j].Length; i++) {
						if (oldCells[j][i].building_ == null) {
							Uncover(oldCells[j][i]);
						}
					}
				}
			}
			if (!complete) {
				b.buildWait_ = b.buildMaxWait_ = model.buildWait_;
			}
			if (model.type_ == 3 && model.productItems_.Length > 0) {
				b.saleItem_ = model.productItems_[0];
			}
			buildings_.AddElement(b);
			updateBuildings_.AddElement(b);
			return anchor;
		}

		/// <summary>
		/// Puts a building into the tables of owned buildings.
		/// </summary>
		private void Register(Building b) {
			modelTable_[b.model_.id_].AddElement(b);
			modelTypeTable_[b.model_.type_].AddElement(b);
		}

		public void Destruct(MapChip mc) {
			Destruct(mc, false);
		}

		/// <summary>
		/// Removes the building on mc; its cells get back what lay under it. byHand evicts the
		/// people living or working there and raises dust (unless destructDust_ is off).
		/// </summary>
		public void Destruct(MapChip mc, bool byHand) {
			Building b = mc.GetParent().building_;
			if (b == null) {
				return;
			}
			RemoveBuilding(b, true);
			UpdateNeighborRouteCost(b.mapchips_[0][0].xi_, b.mapchips_[0][0].yi_, b.mapchip_.xi_, b.mapchip_.yi_);
			if (byHand) {
				Human human = b.human_;
				if (human != null) {
					if (human.house_ == b) {
						human.house_ = null;
					}
					if (human.workshop_ == b) {
						human.SetWorkshop(null);
					}
				}
				if (destructDust_) {
					AppData.GetInstance().AddEffectDestructRun(b.mapchip_.drawX_ + 30, b.mapchip_.drawY_ + 15, b.mapchip_.GetAltitudeHeight());
				}
			}
		}

		private void RemoveBuilding(Building b, bool restore) {
			for (int j = 0; j < b.mapchips_.Length; j++) {
				for (int i = 0; i < b.mapchips_[j].Length; i++) {
					MapChip mc = b.mapchips_[j][i];
					mc.building_ = null;
					if (restore) {
						Uncover(mc);
					}
				}
			}
			Remove(buildings_, b);
			Remove(updateBuildings_, b);
			Remove(invalidBuildings_, b);
			if (modelTable_.Length > b.model_.id_) {
				modelTable_[b.model_.id_].RemoveElement(b);
				modelTypeTable_[b.model_.type_].RemoveElement(b);
			}
		}

		private static void Remove(Vector list, object o) {
			for (int i = list.Size() - 1; i >= 0; i--) {
				if (list.ElementAt(i) == o) {
					list.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// Gives a cell the top model of its under stack, or its ground when the stack is empty.
		/// </summary>
		private void Uncover(MapChip mc) {
			if (mc.underStack_.elementCount == 0) {
				SetGround(mc, mc.groundModel_ == -1 ? AppData.CHIP_EMPTY : mc.groundModel_);
				return;
			}
			int[] under = (int[])mc.underStack_.elementData[0];
			mc.underStack_.RemoveElementAt(0);
			if (under[0] == mc.groundModel_) {
				mc.model_ = AppData.GetInstance().chipModels_[under[0]];
				mc.frame_ = under[1];
			} else {
				Put(under[0], mc.xi_, mc.yi_, under[1], true);
				if (CheckLot(mc.xi_, mc.yi_)) {
					Register(mc.building_);
				}
			}
		}

		/// <summary>
		/// Called once a run of road cells has been laid or removed.
		/// </summary>
		public void ChangeMapChip() {
			UpdateEntrance();
		}

		public Building[] GetMapChips(int flag) {
			Vector list = new Vector();
			for (int i = 0; i < buildings_.Size(); i++) {
				Building b = (Building)buildings_.ElementAt(i);
				if (b.model_.Check(flag)) {
					list.AddElement(b);
				}
			}
			return ToArray(list);
		}

		public Building[] GetTypeMapChips(int type) {
			Vector list = new Vector();
			for (int i = 0; i < buildings_.Size(); i++) {
				Building b = (Building)buildings_.ElementAt(i);
				if (b.model_.type_ == type) {
					list.AddElement(b);
				}
			}
			return ToArray(list);
		}

		private static Building[] ToArray(Vector list) {
			Building[] res = new Building[list.Size()];
			for (int i = 0; i < res.Length; i++) {
				res[i] = (Building)list.ElementAt(i);
			}
			return res;
		}

		/// <summary>
		/// Puts b into the buildings updated each frame (for its bubble timer) if it is not there.
		/// </summary>
		public void UpdateBuildingList(Building b) {
			for (int i = 0; i < updateBuildings_.Size(); i++) {
				if (updateBuildings_.ElementAt(i) == b) {
					return;
				}
			}
			updateBuildings_.AddElement(b);
		}

		public void ClearAroundBuildingsCache() {
			invalidBuildings_.RemoveAllElements();
			for (int i = 0; i < modelTable_.Length; i++) {
				for (int j = 0; j < modelTable_[i].elementCount; j++) {
					Building b = (Building)modelTable_[i].elementData[j];
					b.invalidAroundInfluence_ = true;
					invalidBuildings_.AddElement(b);
				}
			}
		}

		/// <summary>
		/// Hidden territories that owned land reaches on foot (or over a bridge) come up for sale,
		/// those with a flag only once the game's flag is on; the view then grows to cover them.
		/// </summary>
		public void UpdateFindTerritory() {
			AppData apdat = AppData.GetInstance();
			int[][] dirs = AppData.DIRECT1;
			for (int y = 0; y < GetHeightNum(); y++) {
				for (int x = 0; x < GetWidthNum(); x++) {
					MapChip mc = mapchips_[y][x];
					if (mc.territory_ == -1 || mc.GetTerritoryData().state_ != 2 || !CanStand(mc)) {
						continue;
					}
					for (int d = 0; d < dirs.Length; d++) {
						int nx = x + dirs[d][0];
						int ny = y + dirs[d][1];
						if (!CheckDataRange(nx, ny)) {
							continue;
						}
						MapChip next = mapchips_[ny][nx];
						TerritoryData t = next.GetTerritoryData();
						if (t != null && t.state_ == 0 && (t.flag_ == 0 || apdat.Check(t.flag_)) && CanStand(next) && CheckSameEdge(mc, next, d)) {
							t.ChangeState(1);
						}
					}
				}
			}
			UpdateView();
			UpdateNeighborRouteCost(0, 0, GetWidthNum() - 1, GetHeightNum() - 1);
		}

		/// <summary>
		/// mcView covers the territories that are not hidden; view is its pixel rect.
		/// </summary>
		private void UpdateView() {
			int l = int.MaxValue, t = int.MaxValue, r = -1, b = -1;
			for (int y = 0; y < GetHeightNum(); y++) {
				for (int x = 0; x < GetWidthNum(); x++) {
					TerritoryData td = mapchips_[y][x].GetTerritoryData();
					if (td != null && td.state_ != 0) {
						l = AppData.Min(l, x);
						t = AppData.Min(t, y);
						r = AppData.Max(r, x);
						b = AppData.Max(b, y);
					}
				}
			}
			if (r == -1) {
				l = t = 0;
				r = GetWidthNum() - 1;
				b = GetHeightNum() - 1;
			}
			mcViewLeft_ = l;
			mcViewTop_ = t;
			mcViewRight_ = r;
			mcViewBottom_ = b;
			viewX_ = (l - b) * 30;
			viewW_ = (r - t) * 30 + 60 - viewX_;
			viewY_ = (l + t) * 15 - maxAltitude_ * ALTITUDE_HEIGHT - 30;
			viewH_ = (r + b) * 15 + 30 + 15 - viewY_;
		}

		/// <summary>
		/// Sorts every cell into the 60x45 px buckets its drawing can touch.
		/// </summary>
		private void MakeBspList() {
			int w = GetWidthNum();
			int h = GetHeightNum();
			worldView_[0] = -(h - 1) * 30;
			worldView_[1] = -maxAltitude_ * ALTITUDE_HEIGHT - SPRITE_HEIGHT;
			worldView_[2] = (w - 1) * 30 + 60 - worldView_[0];
			worldView_[3] = (w + h - 2) * 15 + 30 + ALTITUDE_HEIGHT - worldView_[1];
			int cols = worldView_[2] / BSP_W + 1;
			int rows = worldView_[3] / BSP_H + 1;
			bspList_ = new Vector[rows][];
			for (int i = 0; i < rows; i++) {
				bspList_[i] = new Vector[cols];
			}
			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) {
					MapChip mc = mapchips_[y][x];
					int left = (mc.drawX_ - worldView_[0]) / BSP_W;
					int right = (mc.drawX_ + 59 - worldView_[0]) / BSP_W;
					int top = (mc.GetDrawY() - SPRITE_HEIGHT - worldView_[1]) / BSP_H;
					int bottom = (mc.drawY_ + 30 + ALTITUDE_HEIGHT - 1 - worldView_[1]) / BSP_H;
					for (int by = AppData.ClampMin(top, 0); by <= bottom && by < rows; by++) {
						for (int bx = left; bx <= right && bx < cols; bx++) {
							if (bspList_[by][bx] == null) {
								bspList_[by][bx] = new Vector();
							}
							bspList_[by][bx].AddElement(mc);
						}
					}
				}
			}
		}

		/// <summary>
		/// Recomputes the step costs of the cells in (x1, y1)-(x2, y2), inclusive, and of the
		/// cells around them.
		/// </summary>
		public void UpdateNeighborRouteCost(int x1, int y1, int x2, int y2) {
			int[][] dirs = AppData.DIRECT1;
			for (int y = AppData.ClampMin(y1 - 1, 0); y <= y2 + 1 && y < GetHeightNum(); y++) {
				for (int x = AppData.ClampMin(x1 - 1, 0); x <= x2 + 1 && x < GetWidthNum(); x++) {
					MapChip mc = mapchips_[y][x];
					for (int d = 0; d < dirs.Length; d++) {
						mc.neighborRouteCost_[0][d] = -1;
						mc.neighborRouteCost_[1][d] = -1;
						int nx = x + dirs[d][0];
						int ny = y + dirs[d][1];
						if (!CheckDataRange(nx, ny)) {
							continue;
						}
						MapChip next = mapchips_[ny][nx];
						if (!CheckSameEdge(mc, next, d) || !CheckOpen(mc) || !CheckOpen(next)) {
							continue;
						}
						bool fromWalk = CheckWalk(mc);
						bool toWalk = CheckWalk(next);
						if (fromWalk || toWalk) {
							mc.neighborRouteCost_[1][d] = (toWalk && !CheckRoad(next)) ? 3 : 1;
						}
						if ((CheckRoad(mc) && next.building_ != null) || (mc.building_ != null && CheckRoad(next))) {
							mc.neighborRouteCost_[0][d] = 1;
						}
					}
				}
			}
		}

		// The cell is land (not the void or water) outside a hidden territory.
		private bool CheckOpen(MapChip mc) {
			TerritoryData t = mc.GetTerritoryData();
			return CanStand(mc) && t != null && t.state_ != 0;
		}

		private bool CanStand(MapChip mc) {
			if (mc.IsEmptyChip()) {
				return false;
			}
			if (CheckRoad(mc)) {
				return true;
			}
			return !AppData.GetInstance().chipModels_[mc.groundModel_ == -1 ? mc.GetModelId() : mc.groundModel_].Check(16);
		}

		// People walk over bare ground, roads, bridges and gates; other buildings are only entered.
		public bool CheckWalk(MapChip mc) {
			return mc.building_ == null || CheckRoad(mc) || mc.GetModelType() == 4;
		}

		public bool CheckRoad(MapChip mc) {
			return mc.Check(0x4000) || mc.GetModelId() == AppData.CHIP_BRIDGE;
		}

		// The edge shared with the neighbour in direction d has the same height on both sides.
		private bool CheckSameEdge(MapChip mc, MapChip next, int d) {
			int dx = AppData.DIRECT1[d][0];
			int dy = AppData.DIRECT1[d][1];
			for (int c = 0; c < 4; c++) {
				int cx = CORNERS[c][0] - dx;
				int cy = CORNERS[c][1] - dy;
				for (int c2 = 0; c2 < 4; c2++) {
					if (CORNERS[c2][0] == cx && CORNERS[c2][1] == cy && mc.GetCornerAltitude(c) != next.GetCornerAltitude(c2)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Cells from the start (excluded) to the goal along the cheapest way of the given kind
		/// (0 roads, 1 walking), or null. Buildings other than the goal are not passed through.
		/// </summary>
		public FastVector SearchRoute(MapChip from, MapChip to, int type) {
			int w = GetWidthNum();
			int h = GetHeightNum();
			RouteNode[][] nodes = new RouteNode[h][];
			for (int y = 0; y < h; y++) {
				nodes[y] = new RouteNode[w];
			}
			FastVector open = new FastVector();
			RouteNode start = new RouteNode(from.xi_, from.yi_);
			nodes[from.yi_][from.xi_] = start;
			open.AddElement(start);
			int[][] dirs = AppData.DIRECT1;
			while (open.elementCount > 0) {
				int best = 0;
				for (int i = 1; i < open.elementCount; i++) {
					if (((RouteNode)open.elementData[i]).score_ < ((RouteNode)open.elementData[best]).score_) {
						best = i;
					}
				}
				RouteNode node = (RouteNode)open.elementData[best];
				open.RemoveElementAt(best);
				if (node.closed_) {
					continue;
				}
				node.closed_ = true;
				MapChip mc = mapchips_[node.yi_][node.xi_];
				if (mc == to) {
					FastVector route = new FastVector();
					for (RouteNode n = node; n.parent_ != null; n = n.parent_) {
						route.InsertElementAt(mapchips_[n.yi_][n.xi_], 0);
					}
					return route;
				}
				if (node != start && !CheckWalk(mc)) {
					continue;
				}
				for (int d = 0; d < dirs.Length; d++) {
					int cost = mc.neighborRouteCost_[type][d];
					if (cost < 0) {
						continue;
					}
					int nx = node.xi_ + dirs[d][0];
					int ny = node.yi_ + dirs[d][1];
					RouteNode next = nodes[ny][nx];
					if (next == null) {
						next = nodes[ny][nx] = new RouteNode(nx, ny);
					} else if (next.closed_ || next.cost_ <= node.cost_ + cost) {
						continue;
					}
					next.cost_ = node.cost_ + cost;
					next.score_ = next.cost_ + JMath.Abs(to.xi_ - nx) + JMath.Abs(to.yi_ - ny);
					next.parent_ = node;
					open.AddElement(next);
				}
			}
			return null;
		}

		/// <summary>
		/// The owned road cells nearest each gate's column, row by row, reached from that column
		/// over open ground; travellers enter the town there.
		/// </summary>
		public void UpdateEntrance() {
			Building[] gates = GetTypeMapChips(4);
			Vector list = new Vector();
			int center = (mcViewLeft_ + mcViewRight_) / 2;
			for (int g = 0; g < gates.Length; g++) {
				int gx = gates[g].mapchip_.xi_;
				int step = (gx < center) ? 1 : -1;
				for (int y = 0; y < GetHeightNum(); y++) {
					for (int x = gx + step; CheckDataRange(x, y); x += step) {
						MapChip mc = mapchips_[y][x];
						if (CheckRoad(mc) && CheckLot(x, y)) {
							if (!Contains(list, x, y)) {
								list.AddElement(new int[] { x, y, 1 });
							}
							break;
						}
						if (!CheckWalk(mc) || !CheckOpen(mc)) {
							break;
						}
					}
				}
			}
			entrance_ = new int[list.Size()][];
			entrancePointTotal_ = 0;
			for (int i = 0; i < entrance_.Length; i++) {
				entrance_[i] = (int[])list.ElementAt(i);
				entrancePointTotal_ += entrance_[i][2];
			}
		}

		private static bool Contains(Vector list, int x, int y) {
			for (int i = 0; i < list.Size(); i++) {
				int[] e = (int[])list.ElementAt(i);
				if (e[0] == x && e[1] == y) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Shades the cells for the time of day: full light by day, dimmer at dusk and night.
		/// </summary>
		public void UpdateAlpha() {
			int zone = AppData.GetInstance().GetTimezone();
			int alpha = zone == AppData.TIMEZONE_MORNING ? 255 : (zone == AppData.TIMEZONE_EVENING ? 200 : 150);
			for (int y = 0; y < GetHeightNum(); y++) {
				for (int x = 0; x < GetWidthNum(); x++) {
					mapchips_[y][x].alpha_ = alpha;
				}
			}
		}
	}
}
