/*
 * Builds and reads the world map's road network and march routes. WorldMapRoadUpdate clears
 * worldMapRoad_ and runs a breadth-first search from each qualifying lord through
 * WorldMapRoadUpdateBegin and WorldMapRoadUpdate(x, y, ...). It then traces back-pointers into
 * road cells, picks a tile number for each road cell from its neighbours, and ends with
 * UpdateWorldMarchRoute, which searches from lordGeneral_'s tile over those roads. The searches,
 * GetWorldMapLocation and GetAnimalList reuse lazily allocated scratch arrays. The rest computes
 * view bounds, screen-to-tile mapping, talker choice, the imperial bonus and repeated sprite
 * drawing.
 */
using main;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.io;
using java.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.sound;

namespace main {

	public partial class AppData {

		// 街道テーブル　自領土への街道を作成
		public void WorldMapRoadUpdate () {
			// -1 means no road; traced cells get 0, then the classification pass gives each non -1
			// cell a tile number from 12 up.
			ArrayInit(worldMapRoad_, -1);
			for (int idx = 0; idx < lordData_.Length; idx++) {
				data.LordData lord = lordData_[idx];
				// Only alive lords that stand on the map with autoConnect start a search, so the
				// trace-back always ends at a lord tile. Other lords can still be reached as targets.
				if ((lord.state_ == data.LordData.ST_ALIVE) && (lord.position_.Length != 0) && (worldMapLord_[lord.position_[1]][lord.position_[0]] != -1) && lord.autoConnect_) {
					WorldMapRoadUpdateBegin(lord.position_[0], lord.position_[1]);
				}
			}

			//点が存在するかどうかで道を検索
			for (int y = 0; y < worldMapRoad_.Length; y++) {
				for (int x = 0; x < worldMapRoad_[y].Length; x++) {
					if (worldMapRoad_[y][x] == -1) {
						continue;
					}
					// Each in-bounds neighbour holding a road or a lord sets one bit in its
					// direction's 4-bit nibble, direction 0 highest; with four directions,
					// neighbours 0 and 3 give 0x1000 | 0x1 = 0x1001.
					int bit = 0;
					for (int i = 0; i < DIRECT1.Length; i++) {
						int tx = x + DIRECT1[i][0];
						int ty = y + DIRECT1[i][1];
						if ((0 <= tx) && (tx < worldMap_[0].Length) &&
						    (0 <= ty) && (ty < worldMap_.Length)) {
							if ((worldMapRoad_[ty][tx] != -1) ||
							    (worldMapLord_[ty][tx] != -1)) {
								bit |= 1 << ((DIRECT1.Length - 1 - i) * 4);
							}
						}
					}
					// A mask found in no WORLDROAD_TABLE row keeps 12; the first row i holding it
					// gives 12 + i.
					worldMapRoad_[y][x] = 12;//default
					bool found = false;
					for (int i = 0; (i < WORLDROAD_TABLE.Length) && !found; i++) {
						for (int k = 0; k < WORLDROAD_TABLE[i].Length; k++) {
							if (WORLDROAD_TABLE[i][k] == bit) {
								worldMapRoad_[y][x] = 12 + i;
								found = true;
								break;
							}
						}
					}
				}
			}
			UpdateWorldMarchRoute();
		}

		// 指定座標を始点として街道を検索
		internal void WorldMapRoadUpdateBegin (int xi, int yi) {
			if (worldMapRoadUpdateBegin_tmp == null) {
				worldMapRoadUpdateBegin_tmp = java.util.JTool.MakeArray<int[][]>(
					new int[]{worldMapRoad_.Length , worldMapRoad_[0].Length});
			}
			int[][] checkTable = worldMapRoadUpdateBegin_tmp;
			ArrayInit(checkTable, -1);
			Vector lordList = new Vector();
			// 0 marks the start visited so the search does not re-enter it.
			checkTable[yi][xi] = 0;
			WorldMapRoadUpdate(xi, yi, checkTable, lordList);
			for (int idx = 0; idx < lordList.Size(); idx++) {
				data.LordData side = (data.LordData)lordList.ElementAt(idx);
				if ((side.type_ != data.LordData.IV_SIDE) || (side.state_ != data.LordData.ST_HIDDEN_CONNECT)) {
					if ((side.position_.Length == 0) || !side.autoConnect_) {
						continue;
					}
				}
				int x = side.position_[0];
				int y = side.position_[1];
				// Follows back-pointers from the found lord, writing 0 into each cell passed,
				// until a lord tile is reached or a cell has no pointer.
				while (checkTable[y][x] != -1) {
					int[] xy = DIRECT1[checkTable[y][x]];
					x += xy[0];
					y += xy[1];
					if (worldMapLord_[y][x] != -1) {
						break;
					}
					// 武将街道とする
					worldMapRoad_[y][x] = 0;
				}
			}
		}

		// マップからの接続の状況を調べる。
		// #param checkTable	マップの移動できるかどうか
		internal void WorldMapRoadUpdate (int xi, int yi, int[][] checkTable, Vector lordList) {
			Vector list = new Vector();
			list.AddElement((new int[] {xi, yi}));
			while (list.Size() > 0) {
				int[] xy = (int[])list.FirstElement();
				list.RemoveElementAt(0); // 常に先頭を削除
				xi = xy[0];
				yi = xy[1];
				for (int i = 0; i < DIRECT1.Length; i++) {
					int x = xi + DIRECT1[i][0];
					int y = yi + DIRECT1[i][1];
					if ((x < 0) || (y < 0) || (worldMap_[0].Length <= x) || (worldMap_.Length <= y)) {
						continue;
					}
					// Road, unmovable and visited cells are not entered, so a later start's search
					// stops at roads already laid by earlier starts.
					if ((worldMapRoad_[y][x] != -1) || (!worldMapMove_[y][x]) || (checkTable[y][x] != -1)) {
						continue;
					}
					// 道を作る
					checkTable[y][x] = (i + 2) % DIRECT1.Length;
					// An autoConnect lord tile is recorded, and a hidden one switched to
					// hidden-connect, but it is not queued, so roads end there; lord tiles without
					// autoConnect are searched through like plain cells.
					if ((worldMapLord_[y][x] != -1) && (lordData_[worldMapLord_[y][x]].autoConnect_)) {
						data.LordData lord = lordData_[worldMapLord_[y][x]];
						if (lord.state_ == data.LordData.ST_HIDDEN) {
							lord.ChangeState(data.LordData.ST_HIDDEN_CONNECT);
						}
						lordList.AddElement(lord);
					} else {
						list.AddElement((new int[] {x, y}));
					}
				}
			}
		}

		public bool CheckWorldInside (int xi, int yi) {
			return (0 <= xi) && (xi < worldMap_[0].Length) && (0 <= yi) && (yi < worldMap_.Length);
		}

		public int GetBattleForceTalker () {
			return GetTalker(warBattleForce_);
		}
		/// <summary>
		/// Returns the id with the highest status 4 plus durability / 5, e.g. 30 + 50 / 5 = 40;
		/// ties keep the earlier entry, and an empty list or no score above 0 returns int.MinValue.
		/// </summary>
		public int GetTalker (int[] list) {
			int score = 0;
			int ret = int.MinValue;
			for (int i = 0; i < list.Length; i++) {
				data.Character ch = characters_[list[i]];
				int tmpScore = ch.GetStatus(4) + (ch.GetDurability() / 5);
				if (score < tmpScore) {
					score = tmpScore;
					ret = ch.id_;
				}
			}
			return ret;
		}

		/// <summary>
		/// Sets worldMapView_ to x, y, width, height: the isometric bounds of land or movable
		/// cells, each 20 by 10 from its projected point, plus margins, with size at least
		/// WORLDVIEW_W by WORLDVIEW_H.
		/// </summary>
		public void WorldMapViewUpdate () {
			int xmin = int.MaxValue;
			int xmax = int.MinValue;
			int ymin = int.MaxValue;
			int ymax = int.MinValue;

			for (int y = 0; y < worldMap_.Length; y++) {
				for (int x = 0; x < worldMap_[y].Length; x++) {
					// A cell is skipped only when it is not movable and has no chip, a -1 chip, or
					// a chip whose info has WORLDCHIPFLAG_SEA set.
					if (!worldMapMove_[y][x] && (worldMap_[y][x] == null || worldMap_[y][x][0] == -1 || BitUtil.Check(WORLDCHIPINFO[worldMap_[y][x][0]][1], WORLDCHIPFLAG_SEA))) {
						continue;
					}
					int[] tmp = GetIsometric(x, y, WORLDMAP_STEP_X, WORLDMAP_STEP_Y);
					if (tmp[0] < xmin) {
						xmin = tmp[0];
					}
					if (tmp[1] < ymin) {
						ymin = tmp[1];
					}
					if (xmax < tmp[0] + (2 * 10)) {
						xmax = tmp[0] + (2 * 10);
					}
					if (ymax < tmp[1] + 10) {
						ymax = tmp[1] + 10;
					}
				}
			}
			// Margins around the bounds: 120 left, 140 right, 80 above, 60 below.
			xmin -= 120;
			xmax += 140;
			ymin -= 80;
			ymax += 60;

			worldMapView_[0] = xmin;
			worldMapView_[1] = ymin;
			worldMapView_[2] = xmax - xmin;
			worldMapView_[3] = ymax - ymin;
			if (worldMapView_[2] < WORLDVIEW_W) {
				worldMapView_[2] = WORLDVIEW_W;
			}
			if (worldMapView_[3] < WORLDVIEW_H) {
				worldMapView_[3] = WORLDVIEW_H;
			}
		}

		/// <summary>
		/// Maps a pixel to tile coordinates with a 10 by 5 cell. The +1000 and +500 offsets become
		/// 100 after division and are then taken off, keeping numerators positive near the origin.
		/// Example: (0, 0) gives (990 / 10 - 100) / 2 = 0 and (505 / 5 - 100) / 2 = 0. The shared
		/// result array is overwritten by the next call.
		/// </summary>
		public int[] GetWorldMapLocation (int x, int y){
			const int cw = 10;
			const int ch = 5;
			int xr = (x + (y * cw / ch)) - cw + 1000;
			int yr = (y - (x * ch / cw)) + ch + 500;
			getWorldMapLocation_tmp[0] = ((xr / cw) - 100) / 2;
			getWorldMapLocation_tmp[1] = ((yr / ch) - 100) / 2;
			return getWorldMapLocation_tmp;
		}

		public string GetWarName () {
			return lordData_[warLord_].name_ + "征伐";
		}

		//領地への行軍ルートの作成
		public void UpdateWorldMarchRoute () {
			worldMapMarchRoute_ = new int[lordData_.Length][][];
			for (int i = 0; i < lordData_.Length; i++) {
				UpdateWorldMarchRoute(lordData_[i]);
			}
		}
		/// <summary>
		/// Stores the shortest grid route from lordGeneral_'s tile to the lord in
		/// worldMapMarchRoute_[lord.id_]; only side or lord entries in the hidden-connect state get
		/// one, others an empty array.
		/// </summary>
		internal void UpdateWorldMarchRoute (data.LordData lord) {
			worldMapMarchRoute_[lord.id_] = new int[0][];
			if ((lord.type_ != data.LordData.IV_SIDE) && (lord.type_ != data.LordData.IV_LORD)) {
				return;
			}
			if (lord.state_ != data.LordData.ST_HIDDEN_CONNECT) {
				return;
			}

			if (updateWorldMarchRoute_tmp == null) {
				updateWorldMarchRoute_tmp = java.util.JTool.MakeArray<int[][]>(
					new int[]{worldMap_.Length , worldMap_[0].Length});
			}
			ArrayInit(updateWorldMarchRoute_tmp, -1);
			int[][] checkTable = updateWorldMarchRoute_tmp;

			int xi = lordGeneral_.position_[0];
			int yi = lordGeneral_.position_[1];
			// -1 is unvisited, 0 to 3 are back-pointers, -99 is visited but never expanded.
			checkTable[yi][xi] = -99;
			Vector list = new Vector();
			list.AddElement((new int[] {xi, yi}));
			while (list.Size() > 0) {
				int[] xy = (int[])list.FirstElement();
				list.RemoveElementAt(0); // 常に先頭を削除
				for (int i = 0; i < DIRECT1.Length; i++) {
					int x = xy[0] + DIRECT1[i][0];
					int y = xy[1] + DIRECT1[i][1];
					if ((x < 0) || (y < 0) || (checkTable.Length <= y) || (checkTable[0].Length <= x)) {
						continue;
					}

					if (checkTable[y][x] != -1) {
						continue;
					}

					checkTable[y][x] = (i + 2) % 4;

					// 領地の検出
					if ((worldMapLord_[y][x] != -1) &&
					    (lordData_[worldMapLord_[y][x]] == lord)) {
						// Reaching the target empties the queue and leaves the loop, ending the
						// search with the target's pointer set.
						if (list.Size() > 0) {
							list.RemoveAllElements();
						}
						break;
					}
					// Off-road cells with no lord, or with an IV_LORD not in ST_ALIVE, become -99
					// dead ends; road cells and other lord tiles are expanded.
					if (worldMapRoad_[y][x] == -1) {
						int id = worldMapLord_[y][x];
						if ((id == -1) ||
						    ((lordData_[id].type_ == data.LordData.IV_LORD) && (lordData_[id].state_ != data.LordData.ST_ALIVE))
						) {
							checkTable[y][x] = -99;
						}
					}
					if (checkTable[y][x] != -99) {
						list.AddElement((new int[] {x, y}));
					}
				}
			}

			// ルート作成
			Vector route = new Vector();
			// Cells found walking back from the target are inserted at index 1, so path A, B, C, T
			// builds [A, T], [A, C, T], [A, B, C, T]; an unreached target leaves just the two
			// ends.
			route.AddElement((new int[] {lordGeneral_.position_[0], lordGeneral_.position_[1]}));
			route.AddElement((new int[] {lord.position_[0], lord.position_[1]}));
			xi = lord.position_[0];
			yi = lord.position_[1];
			if (checkTable[yi][xi] >= 0) {
				for (;;) {
					int i = checkTable[yi][xi];
					xi += DIRECT1[i][0];
					yi += DIRECT1[i][1];
					if ((xi == lordGeneral_.position_[0]) && (yi == lordGeneral_.position_[1])){
						break;
					}
					route.InsertElementAt((new int[] {xi, yi}), 1);
				}
			}

			worldMapMarchRoute_[lord.id_] = new int[route.Size()][];
			for (int i = 0; i < worldMapMarchRoute_[lord.id_].Length; i++) {
				worldMapMarchRoute_[lord.id_][i] = (int[])route.ElementAt(i);
			}

		}

		//制圧した大名領土数を取得
		public int GetConquestTotal () {
			int ret = 0;
			for (int i = 0; i < apdat_.lordData_.Length; i++) {
				if ((apdat_.lordData_[i].type_ == data.LordData.IV_LORD) && (apdat_.lordData_[i].state_ == data.LordData.ST_ALIVE)) {
					ret++;
				}
			}
			return ret;
		}

		public void UpdateLordSoldierRatio () {
			for (int i = 0; i < lordData_.Length; i++) {
				data.LordData lord = apdat_.lordData_[i];
				lord.UpdateSoldierRatio();
			}
		}

		public data.ImperialData SearchImperial () {
			// save_.ints[SAVEI_IMPERIAL_LEVEL] is the level that GetImperialBonus also reads.
			return SearchImperial(save_.ints[SAVEI_IMPERIAL_LEVEL]);
		}
		public data.ImperialData SearchImperial (int level) {
			for (int i = 0; i < imperialData_.Length; i++) {
				if (level == imperialData_[i].level_) {
					return imperialData_[i];
				}
			}
			return null;
		}

		public static bool CheckHitPointTriangle2D (
				float px, float py,
				float v1x, float v1y,
				float v2x, float v2y,
				float v3x, float v3y) {
		    // 各辺を結ぶベクトルの作成
		    float vec1x = v1x - px;
		    float vec1y = v1y - py;
		    float vec2x = v2x - px;
		    float vec2y = v2y - py;
		    float vec3x = v3x - px;
		    float vec3y = v3y - py;

		    // 外積
		    float cp1 = vec1x * vec2y - vec2x * vec1y;
		    float cp2 = vec2x * vec3y - vec3x * vec2y;
		    float cp3 = vec3x * vec1y - vec1x * vec3y;

		    return ((cp1 >= 0.0f && cp2 >= 0.0f && cp3 >= 0.0f) ||
		            (cp1 <= 0.0f && cp2 <= 0.0f && cp3 <= 0.0f));
		}

		/// <summary>
		/// Level 50: 100 + 49 * 20 = 1080, halved above 1000 to 1040, plus 5 * 50 + 2 * 200 gives
		/// 1690, already a multiple of 10.
		/// </summary>
		public int GetImperialBonus () {
			const int ST = 20;

			int il = save_.ints[SAVEI_IMPERIAL_LEVEL];
			int point = 100 + ((il - 1) * ST);
			if (point > 1000) {
				point = 1000 + ((point - 1000) / 2);
			}
			point += (il / 10 * 50) + (il / 20 * 200);
			point = (point / 10) * 10;
			return point;
		}

		public void DrawForceNum (Graphics g, long value, int x, int y) {
			DrawForceNum(g, value, x, y, 17);
		}
		public void DrawForceNum (Graphics g, long value, int x, int y, int anchor) {
			int sebNum = RESCOM_SEB_NUM22;
			// Values of 1000 or more use RESCOM_SEB_NUM26 digits instead of RESCOM_SEB_NUM22.
			if (value >= 1000) {
				sebNum = RESCOM_SEB_NUM26;
			}
			DrawNumImage(g, sebNum, "", value, "", x, y, 0, anchor);
		}

		//来訪動物リストを取得
		public int[] GetAnimalList () {
			if (getAnimalList_tmp == null) {
				getAnimalList_tmp = new bool[characters_.Length];
			}
			bool[] animal = getAnimalList_tmp;
			for (int i = 0; i < animal.Length; i++) {
				animal[i] = false;
			}

			for (int i = 0; i < characters_.Length; i++) {
				data.Character ch = characters_[i];
				if (ch == null) {
					continue;
				}

				// Listed are type 3 characters in the village, and type 0 ones in the village
				// whose slot 3 item has equipSpecial_ 1 then their own id; the flag array removes
				// duplicates, giving ascending indices.
				if ((ch.type_ == 3) && ch.CheckVillage()) {
					animal[i] = true;
				}
				if ((ch.type_ == 0) && ch.CheckVillage()) {
					data.ItemData item = ch.GetEquip(3);
					if ((item != null) && (item.equipSpecial_[0] == 1) && (item.equipSpecial_[1] == ch.id_)) {
						animal[i] = true;
					}
				}
			}
			for (int i = 0; i < itemData_.Length; i++) {
				data.ItemData item = itemData_[i];
				if (item == null) {
					continue;
				}
				//動物の購入ストックがある場合
				if ((item.category_ == 4) && (item.equipSpecial_[0] == 1)) {
					// A category 4 item with equipSpecial_[0] of 1 lists character
					// equipSpecial_[1] while stocked or in state 3.
					if ((item.stock_ > 0) || (item.state_ == 3)) {
						animal[item.equipSpecial_[1]] = true;
					}
				}
			}
			Vector anilist = new Vector();
			for (int i = 0; i < animal.Length; i++) {
				if (animal[i]) {
					anilist.AddElement(new java.lang.JInteger(i));
				}
			}
			return IntegerVectorToIntAry(anilist);
		}

		public string GetHttpErrorText () {
			string message = "通信を許可し電波状況\nを確認して下さい";
			if (Http.GetErrorText() != null) {
				message = Http.GetErrorText();
			}
			return message;
		}

		/// <summary>
		/// Tiles the frame over the area, cut by the clip at the right and bottom edges; -1 width
		/// or height means one frame's size. ClipRect and PopClip must stay paired.
		/// </summary>
		public void DrawSebRepeat (Graphics g, int x, int y, Seb seb, int frame, int width, int height) {
			short[] rect = seb.GetBoundingRect(frame);
			if (width == -1) {
				width = rect[2];
			}
			if (height == -1) {
				height = rect[3];
			}
			g.ClipRect(x, y, width, height, true);
			ResourceManager res = seb.GetManager();
			for (int i = x; i < x + width; i += rect[2]) {
				for (int j = y; j < y + height; j += rect[3]) {
					seb.DrawFrame(g, i, j, res.img, frame, -1);
				}
			}
			g.PopClip();
		}
	}
}
