/*
 * Decides where chip models may be placed on the map and drives the form's build, replace, catch,
 * capture and territory states. GetBuildPossible is the core check: IsBuildPossible,
 * GetBuildRoadPrice and the replace permission grids all rest on it, and it reads the shared
 * buildFrame_, so the build frame must be set before asking. Road placement builds a straight list
 * of cells from a drag start to the cursor and prices it. Traveller and villager spawning, stock
 * symbol drawing on buildings and the world-map soldier layout also live here. Fields such as
 * buildNo_, buildFrame_, replaceFromX_/Y_, focus_ and catchHuman_ carry state between these
 * methods.
 */
using game;
using kairo.unity.ui;
using main;
using data;
using java.util;

namespace form
{
	public partial class GameForm : MyFormBase
	{
	/// <summary>
	/// With a null argument, rebuilds the permission grids from the map and clears the replace
	/// origin and buildNo_ to -1. A cell is allowed only if its chip is non-null, has flag 0x800
	/// and a nonzero model type, and its territory state is 2. With a chip, the replace origin
	/// becomes that chip's parent, and BuildMode runs with the parent's model and frame. Both paths
	/// end in STATE_REPLACE with focus, catch and touch tracking reset, and the method always
	/// returns true.
	/// </summary>
	public bool ReplaceMode(MapChip from)
		{
			//変数比較をわずかなりともライトにする為にローカル化。
			//------------------------------------------------

			var map=apdat_.map_;
			var miw=map.GetWidthNum();
			var mih=map.GetHeightNum();

			// The grids are reallocated only when missing or sized differently from the map (rows
			// = height, columns = width); otherwise they are reused and their old contents stay
			// until overwritten.
			if(buildPermissions_==null || buildPermissions_.Length!=mih || buildPermissions_[0].Length!=miw)
			{
				buildPermissions_=JTool.MakeArray<bool[][]>(new int[]{mih,miw});
			}
			if(buildPerInfo_==null || buildPerInfo_.Length!=mih || buildPerInfo_[0].Length!=miw)
			{
				buildPerInfo_=JTool.MakeArray<int[][]>(new int[]{mih,miw});
			}

			//------------------------------------------------

			if(from==null)
			{
				for (int yi = 0; yi < buildPermissions_.Length; yi++)
				{
					for (int xi = 0; xi < buildPermissions_[yi].Length; xi++)
					{
						buildPermissions_[yi][xi] = false;
						MapChip group = map.mapchips_[yi][xi];
						if (group == null)
						{
							continue;
						}/* end if */
						if (group.Check(0x800) && group.GetModelType() != 0 && group.GetTerritoryData().state_ == 2)
						{
							buildPermissions_[yi][xi] = true;
						}/* end if */
					}
				}
				
				// buildAreaPermissions_ becomes a copy of the freshly computed buildPermissions_,
				// so both start out equal.
				if(buildAreaPermissions_==null || buildAreaPermissions_.Length!=mih || buildAreaPermissions_[0].Length!=miw)
				{
					buildAreaPermissions_=JTool.MakeArray<bool[][]>(new int[]{mih,miw});
				}

				for(int yi=0;yi<buildAreaPermissions_.Length;yi++)
				{
					for(int xi=0;xi<buildAreaPermissions_[yi].Length;xi++)
					{
						buildAreaPermissions_[yi][xi] = buildPermissions_[yi][xi];
					}
				}

				replaceFromX_=-1;
				replaceFromY_=-1;
				buildNo_=-1;
			}
			else
			{
				// The parent is taken before reading coordinates, so replaceFromX_/Y_ and buildNo_
				// describe the parent chip, not the one that was touched.
				from=from.GetParent();

				replaceFromX_=from.xi_;
				replaceFromY_=from.yi_;
				buildNo_=from.GetModelId();
				
				BuildMode(buildNo_,false,from,from.GetFrame());
				// Set after BuildMode returns, so this value wins over anything set during that
				// call.
				buildRotate_=false;
			}

			ChangeState(STATE_REPLACE);
			focus_=null;
			trackingFocus_=false;
			catchHuman_=null;
			buildTouchFrame_=0;
			isBuildTrack_=false;
			return true;
		}

		public bool IsBuildPossible(int id,int xi,int yi)
		{
			return IsBuildPossible(id,xi,yi,null);
		}
		
		public bool IsBuildPossible(int id,int xi,int yi,MapChip replace)
		{
			return GetBuildPossible(id,xi,yi,replace)==BUILDINFO_OK;
		}
		
		
		
		public int GetBuildPossible(int id, int xi,int yi, MapChip replace)
		{
			return GetBuildPossible(id,xi,yi,replace,false);
		}

		public int GetBuildPossible(int id,int xi,int yi)
		{
			return GetBuildPossible(id,xi,yi,null);
		}

		public int GetBuildPossible(int id,int xi,int yi,bool once)
		{
			return GetBuildPossible(id,xi,yi,null,once);
		}

		/// <summary>
		/// The footprint is the model's width and height for the current buildFrame_, extending
		/// left and up from the anchor (xi,yi). For example, w=2, h=2 at (5,5) tests (5,5), (4,5),
		/// (5,4) and (4,4). The first failing cell decides the returned code. For type 0 models, a
		/// matching ground can return BUILDINFO_OK at once, which ends the scan at that cell.
		/// </summary>
		public int GetBuildPossible(int id, int xi, int yi, MapChip replace,bool once)
		{
			var map=apdat_.map_;

			MapChip[][] mapchips=map.mapchips_;

			ChipModel cm0=apdat_.chipModels_[id];

			int w=cm0.GetWidthNum(buildFrame_);
			int h=cm0.GetHeightNum(buildFrame_);

			// once reduces the check to the anchor cell alone.
			if(once)
			{
				w=h=1;
			}/* end if */

			for(int yi1=0;yi1<h;yi1++)
			{
				for(int xi1=0;xi1<w;xi1++)
				{
					int _xi=xi-xi1;
					int _yi=yi-yi1;
					
					if(!map.CheckLot(_xi,_yi))
					{
						return BUILDINFO_NG;
					}

					if(replace!=null)
					{
						ChipModel rcm=replace.GetModel();

						int w1=rcm.GetWidthNum(replace.GetFrame());
						int h1=rcm.GetHeightNum(replace.GetFrame());

						// Cells inside the footprint of the chip being replaced are skipped, since
						// that chip will move away. A replace chip at (10,8) with w1=2 and h1=3
						// frees x 9..10 and y 6..8.
						if(replace.xi_-(w1-1)<=_xi && _xi<=replace.xi_ &&  replace.yi_-(h1-1)<=_yi && _yi<=replace.yi_)
						{
							continue;
						}/* end if */
					}/* end if */
					
					// The chip grid is indexed row first: [y][x].
					MapChip cur=mapchips[_yi][_xi];
					
					if(cur==null)
					{
						return BUILDINFO_NG;
					}/* end if */
					
					ChipModel cm1=cur.GetModel();
					
					int modelNo=cm1.id_;

					// A model with id 0 needs an empty chip in every cell it reaches.
					if (cm0.id_ == 0)
					{	//新規
						if(!cur.IsEmptyChip())
						{
							return BUILDINFO_NG;
						}/* end if */
					}/* end if */
					
					// Placing the same model over itself is reported as BUILDINFO_EXIST before any
					// other rule runs.
					if(modelNo==cm0.id_)
					{
						return BUILDINFO_EXIST;
					}/* end if */
					
					
					// Type 0 models on open space with a different ground succeed when there is no
					// ground list and the current ground is a type 0 model, or when the ground id
					// is in buildGrounds_. Otherwise the checks below still apply.
					if(cm0.type_==0)
					{					
						if(cur.CheckSpace() && cur.groundModel_!=cm0.id_)
						{
							if(cm0.buildGrounds_.Length==0)
							{//指定条件無し
								// The -1 check keeps the lookup from indexing chipModels_ with a
								// missing ground.
								if(cur.groundModel_!=-1 && apdat_.chipModels_[cur.groundModel_].type_==0)
								{//地面は配置できる
									return BUILDINFO_OK;
								}/* end if */
								
							}
							else
							{
								if(main.AppData.Search(cm0.buildGrounds_,cur.groundModel_)!=-1)
								{
									return BUILDINFO_OK;
								}/* end if */
								
							}/* end if */
							
						}/* end if */					
					}/* end if */

					// The occupying model must either have flag 4 or be destructible.
					if(!cm1.Check(4) && !cm1.CheckDestruction())
					{//建てられないし，壊すことも出来ない
						
						return BUILDINFO_NG;
					}/* end if */

					int slopeIndex=cur.GetSlopeIndex();

					// Type 9 models need the cell's slope index to match their own exactly, so a
					// flat cell (-1) fails unless the model's index is also -1. Other models on a
					// slope need a slope frame for it.
					if (cm0.type_ == 9 && cm0.GetSlopeIndex(buildFrame_) != slopeIndex)
					{
						return BUILDINFO_UNSLOPE;
					}
					else
					{
						if (slopeIndex != -1 && cm0.GetSlopeFrame(slopeIndex) == -1)
						{
							return BUILDINFO_SLOPE;
						}
						else if (id == 31)
						{
							bool exist = false;
							int direct = cm0.GetRotateDirect(buildFrame_);
							for (int i = 0; i < 2; i++)
							{
								int x1 = xi + AppData.DIRECT1[(direct + i * 2) % 4][0];
								int y1 = yi + AppData.DIRECT1[(direct + i * 2) % 4][1];
								if (apdat_.map_.CheckDataRange(x1, y1))
								{
									MapChip mapChip = apdat_.map_.mapchips_[y1][x1];
									if (mapChip.GetModelId() == 31)
									{
										if (mapChip.GetRotateDirect() != direct)
										{
											continue;
										}
									}
									else
									{
										if (mapChip.CheckSpace())
										{
											if (apdat_.chipModels_[mapChip.groundModel_].Check(16))
											{
												continue;
											}
										}
										else
										{
											if (mapChip.Check(16))
											{
												continue;
											}
										}
									}
									exist = true;
									break;
									
								}
							}
							if (!exist)
							{
								return BUILDINFO_BRIDGE_NO_LAND;
							}
						}
						
					}
					
					// Type 1 over type 1 skips the ground rules below for this cell.
					if (cm0.type_ == 1 && cm1.type_ == 1)
					{
						continue;
					}
					
					// Without a ground list, an occupant of nonzero type that lacks flag 0x4000
					// blocks the cell: with flag 0x0800 it is BUILDINFO_EXIST, otherwise
					// BUILDINFO_NG. With a list, the occupant's model id must appear in it.
					if(cm0.buildGrounds_.Length==0)
					{//指定条件無し

                           	if(apdat_.chipModels_[modelNo].type_!=0 && !cm1.Check(0x4000)) //下が歩道ではない
         					{
     							if(cm1.Check(0x0800))
     							{
     			                    return BUILDINFO_EXIST;
     							}
     			                else
     							{
                                     return BUILDINFO_NG;
     							}
     						} 

					}
					else
					{
						if(main.AppData.Search(cm0.buildGrounds_,modelNo)==-1) 
						{
							return BUILDINFO_NG;
						} 
					}
					
				}
			}
			
			return BUILDINFO_OK;
		}

		/// <summary>
		/// Returns the player-facing message for a build result code; BUILDINFO_OK and any unlisted
		/// code give an empty string.
		/// </summary>
		public string GetBuildImpossibleExplain(int info)
		{
			if(info==BUILDINFO_NG)
			{
				return "そこには建てられません";
			}/* end if */
			
			if(info==BUILDINFO_YET)
			{
				return "そこにはまだ建てられません";
			}/* end if */
			
			if(info==BUILDINFO_EXIST)
			{
				return "施設と重なっています";
			}/* end if */
			
			if(info==BUILDINFO_WALL)
			{
				return "壁と重なっています";
			}/* end if */

			if(info==BUILDINFO_EQUAL_PLACE)
			{
				return "同じ場所に配置替えは出来ません";
			}/* end if */

			if(info==BUILDINFO_NO_ROAD)
			{
				return "道路に面していません";
			}/* end if */

			if(info==BUILDINFO_BRIDGE_NO_LAND)
			{
				return "橋は陸に接続して下さい";
			}/* end if */

			if(info==BUILDINFO_SLOPE)
			{
				return "坂には建てられません";
			}/* end if */

			if (info == BUILDINFO_UNSLOPE)
			{
				return "坂以外には建てられません";
			}/* end if */
			
			return "";
		}

		/// <summary>
		/// Lists the cells of a straight road from the drag start to the cursor cell;
		/// buildRoadStartX_ of -1 gives an empty list. The longer axis wins and ties go vertical.
		/// The other coordinate stays at the start, not the cursor. Start (3,5) and cursor (8,7)
		/// give dx 5 &gt; dy 2, so the row is y=5, x 3..8, with direct 4. Each entry is {x, y,
		/// direct}.
		/// </summary>
		public Vector GetBuildRoadList()
		{
			var map=apdat_.map_;

			
			int[] curLocationXY=GetCurCellLocation();
			
			int curx=curLocationXY[0];
			int cury=curLocationXY[1];
			
			Vector buildRoads=new Vector();
			
			if(buildRoadStartX_ != -1)
			{
				int sx0=main.AppData.Min(buildRoadStartX_,curx);
				int sy0=main.AppData.Min(buildRoadStartY_,cury);

				int sx1=main.AppData.Max(buildRoadStartX_,curx);
				int sy1=main.AppData.Max(buildRoadStartY_,cury);
				
				int direct=0;

				if(sx1-sx0>sy1-sy0)
				{
					sy1=sy0=buildRoadStartY_;
					direct=4;	
				}
				else
				{
					sx1=sx0=buildRoadStartX_;
					direct=0;
				}				
				
				
				for(int yi=sy0;yi<=sy1;yi++)
				{
					for(int xi=sx0;xi<=sx1;xi++)
					{
						// The cursor cell can lie off the map, so each cell is bounds-checked
						// before lookup.
						bool isExist=(0<=xi && xi<map.GetWidthNum() && 0<=yi && yi<map.GetHeightNum()); 
						if(isExist)
						{
							MapChip group=map.mapchips_[yi][xi];
							TerritoryData territory=group.GetTerritoryData();
							if(territory.state_!=2)
							{
								//とりあえず所有地以外は無視。
								continue;
							}/* end if */
							ChipModel cm1=group.GetModel();
							if(cm1!=null)
							{
								buildRoads.AddElement(new int[]{group.xi_,group.yi_,direct});
							}/* end if */
						}/* end if */
					}
				}
			}/* end if */
			
			return buildRoads;
		}

		/// <summary>
		/// Adds the buildNo_ model's price_ for each listed cell where a full-footprint build
		/// passes with the current buildFrame_. buildNo_ must be a valid model index.
		/// </summary>
		public int GetBuildRoadPrice()
		{
			var map=apdat_.map_;
			Vector buildRoads=GetBuildRoadList();
			
			int buildRoadPrice=0;
			
			
			for(int i=0;i<buildRoads.Size();i++)
			{	
				int[] info=(int[])buildRoads.ElementAt(i);
				
				MapChip group=map.mapchips_[info[1]][info[0]];
									
				if(IsBuildPossible(apdat_.chipModels_[buildNo_].id_,group.xi_,group.yi_))
				{
					buildRoadPrice+=apdat_.chipModels_[buildNo_].price_;
				}/* end if */
			}

			return buildRoadPrice;
			
		}

		/// <summary>
		/// Adds the destruct cost of each listed cell whose chip model id equals modelNo; other
		/// cells add nothing.
		/// </summary>
		public int GetDestructRoadPrice(int modelNo)
		{
			var map=apdat_.map_;
			Vector buildRoads=GetBuildRoadList();
			int buildRoadPrice=0;
			
			for(int i=0;i<buildRoads.Size();i++)
			{
				int[] info=(int[])buildRoads.ElementAt(i);

				MapChip group=map.mapchips_[info[1]][info[0]];
				ChipModel cm1=group.GetModel();

				if(group!=null && group.GetModelId()==modelNo)
				{
					buildRoadPrice+=group.GetDestructCost();
				}/* end if */
			}

			return buildRoadPrice;
			
		}
		
		
		public void BuildBefore()
		{
		}
		
		/// <summary>
		/// LostwayCheck runs after every build, whatever the state.
		/// </summary>
		public void BuildAfter()
		{
			if(state_!=STATE_DESTRUCT)
			{
				// The new_ flag is cleared after a build in any state but STATE_DESTRUCT.
				if(buildNo_!=-1 && apdat_.chipModels_[buildNo_].new_)
				{//建物を建てた場合の効果    
					apdat_.chipModels_[buildNo_].new_=false;
				}/* end if */
			}/* end if */
			LostwayCheck();
		}
		
	/// <summary>
	/// Stores the saved cursor position as the catch origin and turns focus tracking on for the
	/// caught human.
	/// </summary>
	public void StartCatch(Human human)
		{
			focus_=human;
			catchHuman_=human;
			catchMapChip_=null;
			catchFrame_=0;
			catchStartCursorX_=apdat_.save_.ints[AppData.SAVEI_CURSOR_X];
			catchStartCursorY_=apdat_.save_.ints[AppData.SAVEI_CURSOR_Y];
			ChangeState(STATE_CATCH);
			trackingFocus_=true;
		}
		
		/// <summary>
		/// A null chip returns with no state change; otherwise the chip becomes the catch target
		/// and focus tracking is turned off.
		/// </summary>
		public void StartCatch(MapChip mc)
		{
			if(mc==null) //エラー回避（撲滅が安定しなかったので）
				return;
			focus_=null;
			catchHuman_=null;
			catchMapChip_=mc;
			catchFrame_=0;
			catchStartCursorX_=apdat_.save_.ints[AppData.SAVEI_CURSOR_X];
			catchStartCursorY_=apdat_.save_.ints[AppData.SAVEI_CURSOR_Y];
			ChangeState(STATE_CATCH);
			trackingFocus_=false;
		}
		//道に面していない建物が出来たことを住民に通知
		public void LostwayCheck()
		{
			Building[] buildings=apdat_.map_.GetMapChips(1024);
			for (int i = 0; i < buildings.Length; i++)
			{
				Building building=buildings[i];
				if (building.IsConstructing())
				{
					continue;
				}/* end if */
				bool facesRoad=false;
				for (int j = 0; j < building.mapchips_.Length && !facesRoad; j++)
				{
					for (int k = 0; k < building.mapchips_[j].Length && !facesRoad; k++)
					{
						// Skips interior chips only: a 3x3 building skips just [1][1], and one
						// with two rows or columns skips none.
						if (0 < j && j < building.mapchips_.Length - 1 && 0 < k && k < building.mapchips_[j].Length - 1)
						{
							continue;
						}/* end if */
						MapChip mapChip=building.mapchips_[j][k];
						if (mapChip == null)
						{
							continue;
						}/* end if */
						for (int l = 0; l < mapChip.neighborRouteCost_[0].Length; l++)
						{
							int cost=mapChip.neighborRouteCost_[0][l];
							if (cost >= 0)
							{
								facesRoad=true;
								break;
							}/* end if */
						}
					}
				}
				if (!facesRoad)
				{
					buildings[i].fukidashiNo_=4;
					buildings[i].fukidashiTimeMax_=40;
					buildings[i].fukidashiTime_=0;
					apdat_.map_.UpdateBuildingList(buildings[i]);
				}/* end if */
			}/* end if */
		}
		

		/// <summary>
		/// FLAG_TRAVELLER is set once the time count reaches 150, and firstTraveler is true only on
		/// that call. Each found traveller counts appearTime_ down. When a count drops from 1 to 0,
		/// the traveller appears and the timer restarts at appearBase_ plus a random share of
		/// appearRange_.
		/// </summary>
		void AppearTraveler()
		{
			bool firstTraveler=false;
			
			if(!apdat_.Check(AppData.FLAG_TRAVELLER) && apdat_.save_.ints[AppData.SAVEI_TIMECOUNT]>=150)
			{
				apdat_.save_.ints[AppData.SAVEI_FLAG]|=AppData.FLAG_TRAVELLER;
				firstTraveler=true;
			}/* end if */
			if(!apdat_.Check(AppData.FLAG_TRAVELLER))
			{
				return;
			}/* end if */
			
			for(int i=0;i<apdat_.characters_.Length;i++)
			{
				Character travel=apdat_.characters_[i];
				
				if(travel.type_!=Character.TYPE_TRAVELER || travel.state_!=Character.STATE_FINDED)
				{
					continue;
				}/* end if */
				
				if((--travel.appearTime_)>0)
				{
					continue;
				}/* end if */
				
				AppearTraveler(travel,firstTraveler);
				travel.appearTime_=travel.appearBase_;
				
				if(travel.appearRange_>0)
				{
					travel.appearTime_+=main.AppData.Random(travel.appearRange_);
				}/* end if */
				
				// Only travellers after index i are pushed back, by 5 when their timer is under 5,
				// so arrivals in the same call are spread out.
				for(int j=i+1;j<apdat_.characters_.Length;j++)
				{
					travel=apdat_.characters_[j];
					
					if(travel.type_==Character.TYPE_TRAVELER && travel.state_==Character.STATE_FINDED && travel.appearTime_<5)
					{
						travel.appearTime_+=5;
					}/* end if */
				}/* end if */
			}/* end if */
		}

		void AppearTraveler(Character chara)
		{
			AppearTraveler(chara,false);
		}

		/// <summary>
		/// Spawns the traveller at a random type 4 gate; with no gates nothing happens. The exit is
		/// the next gate in order, so with one gate it is the same gate. The traveller faces direct
		/// 2 at a gate in row 0, otherwise direct 0.
		/// </summary>
		void AppearTraveler(Character chara,bool firstTraveler)
		{
			Building[] gates=apdat_.map_.GetTypeMapChips(4);
			
			if(gates.Length==0)
			{
				return;
			}/* end if */

			int gate=main.AppData.Random(gates.Length);

			if(firstTraveler && gates.Length>1)
			{
				// The first traveller uses gate 1 when there are at least two gates.
				gate=1;
			}/* end if */

			Building group=gates[gate];
			
			int[] cell=apdat_.GetCellCenter(group.mapchip_.xi_,group.mapchip_.yi_);

			int direct=2;
			if (group.mapchip_.yi_ > 0)
			{
				direct=0;
			}

			Human human=apdat_.CreateHuman(1,chara.id_);
			human.SetPosition(cell[0],cell[1],direct);
			human.ChangeState(0);
			human.exitGate_=(gate+1)%gates.Length;

			group=gates[human.exitGate_];
			cell=apdat_.GetCellCenter(group.mapchip_.xi_,group.mapchip_.yi_);

			int[] entrance=null;

			// Weighted draw over map entrances: weights in entrance_[i][2] are summed until the
			// draw falls below the running total. With weights 3 and 5, a draw of 4 picks the
			// second entrance. If none is chosen, the traveller walks to the exit gate and is
			// removed.
			if(apdat_.map_.entrance_.Length>0)
			{
				int weightSum=0;
				int draw=main.AppData.Random(apdat_.map_.entrancePointTotal_);
				for(int i=0;i<apdat_.map_.entrance_.Length;i++)
				{
					weightSum+=apdat_.map_.entrance_[i][2];
					if(draw<weightSum)
					{
						entrance=apdat_.map_.entrance_[i];
						break;
					}/* end if */
				}/* end if */
			}/* end if */

			if(entrance==null)
			{
				human.AddCommandMove(cell[0],cell[1]);
				human.AddCommandRemove();
			}
			else
			{
				human.flag_|=8;

				// The warp chip is in the entrance's row and the exit gate's column. Its position
				// relative to the road chip sets the offset direction: same row gives 1 when the
				// warp is left and 3 otherwise, warp above gives 2, warp below keeps 0.
				MapChip warp=apdat_.map_.mapchips_[entrance[1]][group.mapchip_.xi_];
				MapChip road=apdat_.map_.mapchips_[entrance[1]][entrance[0]];

				cell=road.GetCenter();

				int mx=cell[0];
				int my=cell[1];
				
				direct=0;

				if(warp.yi_==road.yi_)
				{
					if(warp.xi_<road.xi_)
					{
						direct=1;
					}
					else
					{
						direct=3;
					}
				}
				else if(warp.yi_<road.yi_)
				{
					direct=2;
				}/* end if */
				
				ClearScript();

				human.AddCommandMove(warp.GetCenter());
				// The route target is the road center pushed along DIRECT4[direct] by 12 pixels in
				// x and 6 in y.
				human.AddCommandMoveRoute(mx+AppData.DIRECT4[direct][0]*6*2,my+AppData.DIRECT4[direct][1]*6);
				human.AddCommandComeEvent();
			}/* end if */
		}
		
		
		/// <summary>
		/// Sets the territory to state 2, the state ReplaceMode and GetBuildRoadList accept, then
		/// enters STATE_TERRITORY and resets the offscreen buffer.
		/// </summary>
		public void OpenTerritory(int territory)
		{
			TerritoryData data=apdat_.territoryData_[territory];
			
			data.ChangeState(2);
			ChangeState(STATE_TERRITORY);
			ResetOffscreen();
			
			territory_=data;
		}
		
		/// <summary>
		/// Stock 0, models 103 and 104 and type 6 models draw nothing. A model with stockShow_
		/// draws one layered sprite, with layer = 1 + stock*(layers-1)/capacity_, capped at
		/// layers-1. With 5 layers, capacity 10 and stock 4, that is 1+16/10 = 2.
		/// </summary>
		void InsertStockObject(MapChip mc,int x,int y,int stock,int[] clip,int alpha)
		{
			int camx=VIEW_X-camX_;
			
			ChipModel cm=mc.GetModel();
			
			if(stock==0)
			{
				return;
			}/* end if */
			
			switch(cm.id_)
			{
			case 103:
			case 104:
				return;
			}/* end if */
			

			
			switch(cm.type_)
			{
			case 6:
				return;
			}/* end if */
			
			if(cm.stockShow_!=-1)
			{
				Seb seb=apdat_.resGadget_.seb[cm.stockShow_];
				
				int frame=mc.GetFrame();
				int[] rect=seb.GetSprite(frame,0);
				int depth=25;
				// A sprite rect whose second value is -9 takes its depth from rect[7], raised to
				// at least 15.
				if(rect[1]==-9)
				{
					depth=AppData.ClampMin(rect[7],15);
				}/* end if */
				
				int layer=1+stock*(seb.GetLayersNum()-1)/cm.capacity_;
				layer=main.AppData.ClampMax(layer,seb.GetLayersNum()-1);
				
				int[] brect=apdat_.GetBRectSeb(seb,x,y,frame);
				
				int viewbits=GetZListBitsFront(clip,brect);
				if(viewbits!=0)
				{
					InsertGameObjectLayer(viewbits,8,-1,mc.GetDepth(depth)+1,cm.stockShow_,frame,x,y,0,layer<<16|1,alpha);						
				}/* end if */
				return;
			}
			
			int y0=y;
			
			int capa=cm.capacity_;
			
			int level=1;
			
			// Row length comes from capacity: above 10 gives 5, above 6 gives 4, above 3 gives 3,
			// above 1 gives 2, else 1.
			if(capa>10)
			{
				level=5;
			}
			else if(capa>6)
			{
				level=4;
			}
			else if(capa>3)
			{
				level=3;
			}
			else if(capa>1)
			{
				level=2;
			}/* end if */
			
			int direct=0;
			int mirror=1;
			
			if(cm.type_==5 || cm.type_==3)
			{
				direct=(mc.GetRotateDirect()+1)%2;
			}
			
			if(direct==1)
			{
				mirror=-1;
			}
			
			int line=4;
			
			int depthBias=0;
			int unit=2;
			
			int symbol=-1;
			
			x+=30;
			y+=15;
			
			switch(cm.id_)
			{
			case 4:
				symbol=17;
				x-=12*mirror;
				y-=6;
				depthBias=1200;
				break;
			case 10:
				symbol=18;
				unit=3;
				break;
			case 11:
				symbol=16;
				unit=3;
				break;
			case 111:
				symbol=17;
				break;
			case 112:
				symbol=18;
				unit=2;
				break;
			}/* end switch */
			
			if(symbol==-1)
			{
				return;
			}/* end if */
			
			// Fills one symbol slot per stock unit with the model's default symbol. Type 5 models
			// overwrite the slots in productItems_ order with each item's symbol, repeated by that
			// item's stock count.
			for(int i2=0;i2<stock;i2++)
			{
				insertStockObject_stock[i2]=symbol;
			}/* end for */
			
			if(cm.type_==5)
			{
				Building group=mc.GetBuilding();
				int stockIndex=0;
				
				for(int i2=0;i2<cm.productItems_.Length;i2++)
				{
					int itemNo=cm.productItems_[i2];
					symbol=apdat_.itemData_[itemNo].GetSymbolSeb();
					
					for(int i3 = 0; i3 < group.stock_[itemNo]; i3++)
					{
						insertStockObject_stock[stockIndex++]=symbol;
					}/* end for */
				}/* end for */
			}/* end if */
			
			if(symbol==-1)
			{
				return;
			}/* end if */
			
			int x1=0;
			int x2=VIEW_W;
			
			// Type 9 chips clip the pile horizontally at their draw x + 30, on the left or right
			// side depending on frame. The range is later packed as x1<<16|x2.
			if(cm.type_==9)
			{
				int dx=camx+mc.GetDrawX();
				
				if(mc.GetFrame()==0)
				{
					x2=dx+30;
				}
				else
				{
					x1=VIEW_W-(dx+30);
					x2=VIEW_W-x1;
				}/* end if */
			}/* end if */
			
			if(x2<=0)
			{
				return;
			}/* end if */
			
			int symbolIndex=0;
			
			int order=0;
			
			// Draws rows of shrinking length: the first row holds level symbols, the next level-1,
			// and each row rises by line pixels. Within a row, each symbol steps -2*unit*mirror in
			// x and +unit in y. Stock 5 at level 3 gives rows of 3 and 2.
			while(stock>0)
			{
				int sx=x+(unit*2)*level/2*mirror;
				int sy=y-unit*level/2-order*line;
				int lev=0;
				
				while(lev<level && stock>0)
				{
					int[] brect=apdat_.GetBRectSeb(apdat_.resGame_.seb[symbol],sx,sy,direct);
					int viewbits=GetZListBitsFront(clip,brect);
					if(viewbits!=0)
					{
					// Higher rows get a larger depth offset; depthBias adds a fixed bias for model 4.
					InsertGameObjectLayer(viewbits,16,-1,mc.GetDepth(sy-y0)+order*line*2*DLGID_TESTLIMIT+depthBias,
					                      insertStockObject_stock[symbolIndex++],direct,sx,sy,0,x1<<16|x2,alpha);
					}
					lev++;
					stock--;
					
					sx+=-unit*2*mirror;
					sy+=unit;
					
				}/* end for */
				
				order++;
				level--;
			}/* end while */
		}
		
		public void AppearNewVillager(Character chara)
		{
			AppearNewVillager(chara,false);
		}
		
		public void AppearNewVillager(Character chara, bool skip)
		{
			AppearNewVillager(chara,skip,true);
		}
			
		/// <summary>
		/// Starts at the map cell under the view center, clamped to the map. It searches square
		/// rings of side 1, 3, 5 and so on. A chosen cell lies on the lot, is not under
		/// construction, is flat, has flag 4 and lacks flag 0x10, and no houseless human stands on
		/// it. Once size passes 20, the center cell is used.
		/// </summary>
		public void AppearNewVillager(Character chara, bool skip, bool employ)
		{
			int[] center=GetCellLocation(camX_+VIEW_W/2,camY_+VIEW_H/2);
			
			int x=main.AppData.Clamp(center[0],0,apdat_.map_.GetWidthNum()-1);
			int y=main.AppData.Clamp(center[1],0,apdat_.map_.GetHeightNum()-1);

			MapChip area=null;
			MapChip first_area=null;
			MapChip end_area=null;

			int size=1;
			bool found=false;
			
			
			while(true)
			{
				int[][] rate=appearNewVillager_tmp;
				
				// Each row of the table is a ring corner offset and a unit step toward the next
				// corner. For size 5 the corners are (-2,-2), (2,-2), (2,2) and (-2,2), and each
				// edge stops when it reaches the next corner.
				rate[0][0]=-size/2;
				rate[0][1]=-size/2;
				rate[0][2]=1;
				rate[0][3]=0;
				
				rate[1][0]=size/2;
				rate[1][1]=-size/2;
				rate[1][2]=0;
				rate[1][3]=1;
				
				rate[2][0]=size/2;
				rate[2][1]=size/2;
				rate[2][2]=-1;
				rate[2][3]=0;
				
				rate[3][0]=-size/2;
				rate[3][1]=size/2;
				rate[3][2]=0;
				rate[3][3]=-1;
				
				for(int r=0;r<rate.Length && !found;r++)
				{
					int csi=x+rate[r][0];
					int osi=y+rate[r][1];
					
					int cei=x+rate[(r+1)%rate.Length][0];
					int oei=y+rate[(r+1)%rate.Length][1];
					
					while(!(csi==cei && osi==oei && size!=1))
					{
						if(apdat_.map_.CheckLot(csi,osi))
						{/* 湖に出る対策 */
							MapChip mc=apdat_.map_.mapchips_[osi][csi];
							
							if(end_area==null)
							{
								end_area=mc;
							}/* end if */
							
							if(!mc.IsConstructing() && mc.GetSlopeIndex()==-1 && mc.Check(0x0004) && !mc.Check(0x0010)) 
							{/* Checked the Building how about carry out it a preferential treatment */
								
								if(first_area==null)
								{
									first_area=mc;
								}/* end if */
								
								area=mc;
								
								for(int i=0;i<apdat_.humans_[0].elementCount;i++)
								{
									Human other=(Human)apdat_.humans_[0].elementData[i];
									
									if(other.house_==null && other.GetMapChip()==area)
									{
										area=null;
										break;
									}/* end if */
								}/* end for */
								if(area!=null)
								{
									found=true;
									break;
								}
							}
						}
						
						csi+=rate[r][2];
						osi+=rate[r][3];

						if(size==1)
						{
							break;
						}/* end if */
					}/* end while */
					
					if(size==1)
					{
						break;
					}/* end if */
				}/* end for */
				
				if(found)
				{
					break;
				}/* end if */
				
				size+=2;
				
				if(size>20)
				{/* detour */
					area=apdat_.map_.mapchips_[y][x];
					break;
				}/* end if */
			}
			
			// Fallbacks in order: the first suitable cell even if someone stands on it, then the
			// first on-lot cell the search visited.
			if(area==null)
			{
				area=first_area;
			}/* end if */
			
			if(area==null)
			{
				area=end_area;
			}/* end if */

			Human human=apdat_.CreateHuman(0,chara.id_);
			
			human.SetPosition(area.drawX_+30,area.drawY_+15,1);
			human.ChangeState(0);
			human.hideCount_=7;
			
			// With skip, the character joins the village at once and, if employ is set, is hired.
			// Otherwise the human plays an appear command.
			if(skip)
			{
				chara.ChangeState(Character.STATE_VILLAGE);
				
				if(employ)
				{
					Employ(chara);
				}
			}
			else
			{
				human.AddCommandAppear();
			}/* end if */
		}
		
		// The new villager's dialog and employ script (also at the end of a Human's appear command).
		public void Employ(Character chara)
		{
			SubForm subForm=new SubForm(24);
			subForm.chara_=chara;
			apdat_.Push(subForm);
			
			try
			{
				apdat_.save_.ints[AppData.SAVEI_TALK_CHARA]=chara.id_;
				apdat_.ExecuteScript(chara.employScript_,true,null,null,0);
			}
			catch(System.Exception)
			{}
		}
		

		//--------------------------------------------------

		public void MakeLordSoldierView()
		{
			if(worldFocusId_==-1)
			{
				return;
			}/* end if */
			
			int[] curSoldier=new int[4];
			int[] maxSoldier=new int[4];
			
			LordData origin=apdat_.lordData_[worldFocusId_];
			
			for(int i=0;i<worldUpdateSoldiers_.Length;i++)
			{
				worldUpdateSoldiers_[i]=origin.GetSoldierPowerMax(i);
			}
			
			for(int i=0;i<4;i++)
			{
				
				int power=origin.GetSoldierPowerMax(i);
				
				curSoldier[i]=(power+70-1)/70;
				maxSoldier[i]=(power+70-1)/70;
			}
			
			/* 兵団別に再分割 */
			
			Vector squads=new Vector();
			
			for(int i=0;i<4;i++)
			{
				while(curSoldier[i]>0)
				{
					int num=main.AppData.ClampMax(3,curSoldier[i]);
					
					int[][] soldier=JTool.MakeArray<int[][]>(new int[]{num,4});
					
					for(int soi=0;soi<num;soi++)
					{
						soldier[soi][0]=i;	//種別
						soldier[soi][1]=0;	//横位置
						soldier[soi][2]=0;	//縦位置

						soldier[soi][3] = 0;

						// Field 3 is 1 only in STATE_WORLD_ANIMAL and STATE_WORLD_OPEN.
						if (state_ == STATE_WORLD_ANIMAL || state_ == STATE_WORLD_OPEN)
						{
       						// Field 3 is 1 only in STATE_WORLD_ANIMAL and STATE_WORLD_OPEN.
       						soldier[soi][3] = 1;
						}/* end if */
						
						curSoldier[i]--;
					}
					
					squads.AddElement(soldier);
				}/* end while */
			}/* end for */
			
			
			Vector sorts=new Vector();
			
			for(int i=0;i<squads.Size();i++)
			{
				int[] rect=apdat_.GetEvenlyDivisionArea(20,220,0,i,squads.Size());
				
				int[][] squad=(int[][])squads.ElementAt(i);
				
				for(int j=0;j<squad.Length;j++)
				{
					// A squad of 3 gets offsets 3, 0 and -3 from its slice center, and the same
					// values for its y offset, so it forms a diagonal line.
					squad[j][1]=rect[0]+(rect[1]-rect[0])/2+(squad.Length-1)*3/2-j*3;
					//左寄せ-右寄せ
					
					squad[j][2]=(squad.Length-1)*3/2-j*3;
					//y位置
					
					sorts.AddElement(squad[j]);
				}/* end for */
			}/* end for */
			
			worldSoldier_=new int[sorts.Size()][];
			for(int i=0;i<worldSoldier_.Length;i++)
			{
				worldSoldier_[i]=(int[])sorts.ElementAt(i);
			}/* end for */
			
			// Bubble sort ascending by y offset (field 2); figures with equal offsets keep their
			// prior order.
			for(int i=0;i<worldSoldier_.Length-1;i++)
			{
				for(int j=worldSoldier_.Length-1;j>i;j--)
				{
					if(worldSoldier_[j-1][2]>worldSoldier_[j][2])
					{						
					  
						int[] save=worldSoldier_[j];
						worldSoldier_[j]=worldSoldier_[j-1];
						worldSoldier_[j-1]=save;
					}
				}
			}
		}
		



		/* 戦争中かチェックする　戦闘中はモーダル */
		//--------------------------------------------------

		public bool CheckWorldMode()
		{
			return CheckWorldMode(state_);
		}		
		
		bool CheckWorldMode(int state)
		{
			if(state==STATE_WORLD || state==STATE_WORLD_OPEN || state==STATE_WORLD_APPEAR || state==STATE_WORLD_ANIMAL)
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Like a catch without a target: it records the cursor origin, stores the territory,
		/// enters STATE_CAPTURE and turns scene mode on.
		/// </summary>
		public void StartCapture(TerritoryData territory)
		{
			focus_=null;
			trackingFocus_=false;
			catchFrame_=0;
			catchStartCursorX_=apdat_.save_.ints[AppData.SAVEI_CURSOR_X];
			catchStartCursorY_=apdat_.save_.ints[AppData.SAVEI_CURSOR_Y];
			captureTerritory_=territory;
			ChangeState(STATE_CAPTURE);
			sceneMode_=true;
		}

		/// <summary>
		/// For model 31, when exactly one rotation is valid and it differs from buildFrame_, that
		/// rotation is adopted. For model 10, the frame follows the cursor cell's slope, skipped
		/// when that slope has no frame. Either change refreshes the permissions, passing the
		/// replace origin chip when in STATE_REPLACE.
		/// </summary>
		public void AutoRotateBuild()
		{
			//建てられる方向が一つの時、自動で方向を合わせます。
			if (buildNo_ == 31)
			{
				int[] res = GetRotateBuildBridge();
				if (res.Length == 1 && buildFrame_ != res[0])
				{
					buildFrame_ = res[0];
					if (state_ == STATE_REPLACE && buildNo_ != -1)
					{
						UpdateBuildPermissions(apdat_.map_.mapchips_[replaceFromY_][replaceFromX_]);
					}
					else
					{
						UpdateBuildPermissions();
					}
				}
			}
			else if (buildNo_ == 10)
			{
				int[] res = GetCurCellLocation();
				int x = res[0];
				int y = res[1];
				if (!apdat_.map_.CheckDataRange(x, y))
				{
					return;
				}
				MapChip mc = apdat_.map_.mapchips_[y][x];
				int slopeIndex = mc.GetSlopeIndex();
				int frame = apdat_.chipModels_[buildNo_].GetSlopeFrame(slopeIndex);
				if (frame != -1)
				{
					buildFrame_ = frame;
					if (state_ == STATE_REPLACE && buildNo_ != -1)
					{
						UpdateBuildPermissions(apdat_.map_.mapchips_[replaceFromY_][replaceFromX_]);
					}
					else
					{
						UpdateBuildPermissions();
					}
				}
			}
		}
		
		/* getter */
		
		public int[] GetRotateBuildBridge()
		{
			if (buildNo_ != 31)
			{
				return getRotateBuildBridge_tmp0;
			}
			int[] res = GetCurCellLocation();
			int x = res[0];
			int y = res[1];
			ChipModel cm = apdat_.chipModels_[buildNo_];
			int[] validFrames = getRotateBuildBridge_tmp2;
			int frameCount = 0;
			for (int fi = 0; fi < 2; fi++)
			{
				int direct = cm.GetRotateDirect(fi);
				bool exist = false;
				for (int i = 0; i < 2; i++)
				{
					int x2 = x + AppData.DIRECT1[(direct + i * 2) % 4][0];
					int y2 = y + AppData.DIRECT1[(direct + i * 2) % 4][1];
					if (!apdat_.map_.CheckDataRange(x2, y2))
					{
						continue;
					}
					MapChip mapChip = apdat_.map_.mapchips_[y2][x2];
					if (mapChip.GetModelId() == 31)
					{
						if (mapChip.GetRotateDirect() != direct)
						{
							continue;
						}
					}
					else if (mapChip.CheckSpace())
					{
						if (apdat_.chipModels_[mapChip.groundModel_].Check(16))
						{
							continue;
						}
					}
					else
					{
						if (mapChip.Check(16))
						{
							continue;
						}
					}
					exist = true;
					break;
				}
				if (!exist)
				{
					continue;
				}
				validFrames[frameCount] = fi;
				frameCount++;
			}
			if (frameCount == 0)
			{
				return getRotateBuildBridge_tmp0;
			}
			if (frameCount == 2)
			{
				return getRotateBuildBridge_tmp2;
			}
			getRotateBuildBridge_tmp1[0] = getRotateBuildBridge_tmp2[0];
			return getRotateBuildBridge_tmp1;
		}
	}
}
