/*
 * Builds the drawable entries for the game view: map chips, people with speech bubbles and work
 * progress bars, fair prizes and fireworks. Each entry is queued with a depth value through
 * InsertGameObject or InsertGameObjectMapChip. MakeZObjects handles the moving objects and
 * finishes by drawing 3D effects over the camera rectangle. MakeZMapChips_ and
 * MakeStaticsZMapChips walk only the visible chip range and apply the same filters: parent chip,
 * territory state, building anchor, construction and empty chips. Many objects are queued only
 * when GetZListBitsFront gives a nonzero mask for their bounding rectangle against frontClips.
 */
namespace form
{
using kairo.unity.util;
using kairo.unity.graph;
using kairo.unity.math;
using data;
using game;
using main;
public partial class GameForm : MyFormBase
{

	/***********************************************************/
	/* Zスポートオブジェクトのセット                           */
	/***********************************************************/

	public void MakeZObjects(int[] frontClips)
	{
		// When time effects are off, people are drawn at full alpha 255 whatever the chip under
		// them holds.
		bool timeEnable = apdat_.IsTimeEffectEnable();
		
		/* マップチップ */
		MakeZMapChips(frontClips);

		errLine_ = 13;
		/* 人物 */
		for(int humanNo = 0; humanNo <apdat_.allHumans_.elementCount; humanNo++)
		{
			Human human	= (Human) apdat_.allHumans_.elementData[humanNo];

			/* 人物の明るさを読み込み */
			int[] xy 		= apdat_.map_.GetCellLocation((int)human.x_, (int)human.y_);
			// The person's position is turned into a cell, so the ground chip beneath them
			// supplies the alpha.
			MapChip ground	= apdat_.map_.mapchips_[xy[1]][xy[0]];

			int humanLight = 0;
			int lightPower = 0;
			int alpha = 255;
			if(timeEnable && ground != null)
			{
				alpha = ground.alpha_;
			}
		
			/*人物本体*/
			if(human.draw_)
			{
				for(int i = 0; i < human.paintNum_; i++)
				{
					int[] paintInfo = human.paintInfo_[i];
					// A -1 in slot 1 is replaced with the person's index in allHumans_. The write
					// goes into the stored paintInfo_ array, so later frames see the index and not
					// -1.
					if(paintInfo[1] == -1)
					{
						paintInfo[1] = humanNo;
					}

					// Slots 5 and 6 are positions shifted by offX and offY; light and light power
					// stay 0 for every part.
					apdat_.InsertGameObject(humanLight, paintInfo[0], paintInfo[1],
											paintInfo[2], paintInfo[3],
											paintInfo[4], paintInfo[5] - offX, paintInfo[6] - offY, 
											lightPower, paintInfo[8], alpha);
				}
				
				//フキダシ
				if(!sceneMode_ && human.fukidashiNo_ != -1 && state_ == 0)
				{
					int fukiX = human.headCenterX_;
					int fukiY = human.headTopY_ - 6;
					// The bubble's depth is one more than the first paint part's depth, and it
					// sits 6 pixels above the head top.
					apdat_.InsertGameObject(0, 0,-1, human.paintInfo_[0][2]+1, 14, 
								human.fukidashiNo_, fukiX, fukiY, 0, 
								human.fukidashiTime_);
				}
			}

			
			// In scene mode only bodies are queued; progress bars, prizes, fireworks and the
			// effect pass are all skipped.
			if(sceneMode_)
			{
				continue;
			}
			
			Building building = human.GetBuilding();
			/* 木こり・採掘の進捗バー */
				if(ground != null)
				{
					// A bar is shown for state 7 on a type 8 chip or state 8 on a type 9 chip, and
					// only while building.param_[1] is 0.
					if( (human.state_==7 && ground.GetModelType()==8 && building.param_[1] == 0) 
					 	|| (human.state_==8 && ground.GetModelType()==9 && building.param_[1] == 0) )
					 				//木こり場と採掘場で動いている人が対象
					{
					int[] spr = apdat_.resGame_.seb[32].GetSprite(0, 0);
					// sebX centers the sprite at chip X + 30 by subtracting half of spr[4]; sebY
					// is 20 above the chip.
					int sebX = ground.GetDrawX() + 30 - spr[4] / 2, sebY = ground.GetDrawY() - 20;
					int ratio = 0;
					if(human.state_==7)
					{
						// ratio is a percentage of the model's logging time: param_[0] of 30 with
						// a time of 60 gives 50.
						ratio = building.param_[0] * 100 / ground.GetModel().GetLoggingTime();
					}
					else if(human.state_==8)
					{
						ratio = building.param_[0] * 100 / ground.GetModel().GetMiningTime();
					}
					int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[32], sebX, sebY, 0);
					int maskBit = GetZListBitsFront(frontClips, brect);
					if(maskBit != 0)
					{
			// The bar's depth is 10000 above the ground chip's depth.
			InsertGameObject(maskBit , 6, -1, ground.GetDepth(0)+10000, 32, ratio, sebX, sebY);
						
					}
					}
				}
			}

		if(sceneMode_)
		{
			return;
		}

		/* 縁日の景品 */
		for(int i = 0; i < apdat_.humans_[1].elementCount; i++)
		{
			Human human = (Human)apdat_.humans_[1].elementData[i];
			// Only people in state 6 who bought at least one item are considered.
			if(human.state_!=6 || human.buyItem_ == -1 || human.buyNum_ == 0)
			{
				continue;
			}
			MapChip mapchip = human.visit_.mapchip_;

			/* タイプが違う */
			if(mapchip.GetModelType() != 3)
			{
				continue;
			}
			// Prizes start ten frames into the person's frame count; a prizeFrame above 14 is no
			// longer drawn.
			int prizeFrame = human.frame_ - 10;

			/* 描画時間切れ */
			if(prizeFrame > 14)
			{
				continue;
			}
			/* 書くアイテムの位置の計算 */
			int basePosX = -7 + mapchip.drawX_ + 30;
			// The base point is the chip's draw position offset by 23 and 8, lifted by the chip's
			// altitude height.
			int basePosY = -7 + mapchip.drawY_ + 15 - mapchip.GetAltitudeHeight();
			int direct = mapchip.GetRotateDirect();
			// Rotated stalls move the base point 14 pixels left or right and 1 pixel up.
			if(direct == 1)
			{
				basePosX += 14;
				basePosY += -1;
			}
			else if(direct == 2)
			{
				basePosX += -14;
				basePosY += -1;
			}
			
			for(int j = 0; j < human.buyNum_; j++)
			{
				// Items fan out 10 pixels apart around the base. With buyNum_ 3 the targets are
				// base-10, base and base+10; with 2 they are base-5 and base+5.
				int xx = Graph.Easing(basePosX, basePosX - (human.buyNum_ - 1) * 10/2 + j * 10, 14, prizeFrame+2, 80);
				int yy = Graph.Easing(basePosY - 10, basePosY - 30, 8, prizeFrame, 80);
				if(prizeFrame > 8)
				{
				 // The icon rises 20 pixels over prizeFrame 0 to 8, then falls back over the next
				 // frames.
				 yy = Graph.Easing(basePosY - 30, basePosY - 10, 8, prizeFrame-8, -80);
				}
				int iconNo = apdat_.itemData_[human.buyItem_].icon_;
				// An icon is queued only when its 20x20 box, anchored at its bottom centre,
				// touches the frontClips rectangle.
				if(KairoMath.CheckHitRect(frontClips[0], frontClips[1], frontClips[2], frontClips[3], xx - 10, yy - 20, 20, 20))
				{
				apdat_.InsertGameObject(0, 4, -1, mapchip.GetDepth(20), 
				20, iconNo, xx, yy, 0, 1);
				}
			}
		}

		/* 花火 */
		for(int i = 0; i < apdat_.fireworks_.elementCount; i++)
		{
			// Slot 0 is the kind, 1 the current frame, 2 the duration, 4 to 6 the start values and
			// 7 to 9 the end values.
			int[] firework = (int[])apdat_.fireworks_.elementData[i];

			if(firework[0] == 0)
		    {
				int cx = Graph.Easing(firework[4], firework[7], firework[2], firework[1], 0);
				int cy = Graph.Easing(firework[5], firework[8], firework[2], firework[1], 0);
				int cy2 = Graph.Easing(firework[6], firework[9], firework[2], firework[1], 60);
				// Depth is taken from the ground Y before the height cy2 is subtracted, so the
				// shell keeps the depth of its launch line while it climbs.
				int zz = cy * 100 + 1;
				cy -= cy2;



				// The rising sprite alternates between frames 0 and 1 on each tick.
				int frame = firework[1]%2;
				// The shell is drawn until 6 frames before the end. Nothing is drawn in those 6
				// frames, and the burst starts once firework[1] reaches firework[2].
				if(firework[1] < firework[2]-6)
				{
					int alpha = 255;
					if(firework[1] >= firework[2]-8)
					{
						// In the last two visible frames, the alpha eases from 255 toward 0 plus
						// 1000.
						alpha = 1000 + Graph.Easing(255, 0, 2, firework[1] - (firework[2]-8), 0);
					}
					int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[44], cx, cy, frame);
					int maskBit = GetZListBitsFront(frontClips, brect);
					if(maskBit != 0)
					{
					InsertGameObject(maskBit, 3, -1, zz, 44, frame, cx, cy, 0, alpha);
					}
				}
				else if(firework[1] >= firework[2])
				{
					int burstFrame = firework[1] - firework[2];
					// Each burst sprite frame is held for two ticks: tick 5 after the burst shows
					// frame 2.
					frame = burstFrame / 2;
					int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[43], cx, cy, frame);
					int maskBit = GetZListBitsFront(frontClips, brect);
					if(maskBit != 0)
					{
					InsertGameObject(maskBit, 3, -1, zz, 43, frame, cx, cy);
					}
				}
			}
			else if(firework[0] == 1)
			{
				int cx = Graph.Easing(firework[4], firework[7], firework[2], firework[1], 0);
				int cy = Graph.Easing(firework[5], firework[8], firework[2], firework[1], 0);
				int size = AppData.Easing2(firework[6], firework[9], firework[2], firework[1], 80);
				int zz = cy * 100 + 1;
				// The eased size from Easing2 lifts the sprite above its depth line.
				cy -= size;
				int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[41], cx, cy, 1);
				int maskBit = GetZListBitsFront(frontClips, brect);
				if(maskBit != 0)
				{
				InsertGameObject(maskBit, 3, -1, zz, 41, 1, cx, cy);
				}
			}
		}

		// The effect pass gets the view rectangle in camera space, offset by VIEW_X and VIEW_Y.
		i4_[0] = camX_ - GameForm.VIEW_X;	
		i4_[1] = camY_ - GameForm.VIEW_Y;
		i4_[2] = VIEW_W;
		i4_[3] = VIEW_H;

		apdat_.DrawEffect3D(0, 0, i4_);
	}

	/************************************/
	/*マップチップにセットする関数      */
	/************************************/
	
	public void MakeZMapChips_()
	{
		bool timeEnable = apdat_.IsTimeEffectEnable();
		
		// Both bounds are inclusive, so the visible window's edge rows and columns are drawn.
		for(int y = apdat_.map_.mcViewTop_; y <= apdat_.map_.mcViewBottom_; y++)
		{
			for(int x = apdat_.map_.mcViewLeft_; x <= apdat_.map_.mcViewRight_; x++)
			{
				MapChip mapchip = apdat_.map_.mapchips_[y][x];
				if(mapchip == null)
				{
					continue;
				}

				/* データがおかしい 本来起こりえない*/
				if(mapchip.GetParent() != mapchip)
				{
					continue;
				}
				
				Building building = mapchip.building_;
				// A chip that holds a building uses the building's model and frame in place of its
				// own.
				ChipModel model = (mapchip.building_ != null)? mapchip.building_.model_ : mapchip.model_;
				int        frame = (mapchip.building_ != null)? mapchip.building_.frame_ : mapchip.frame_;
				if(model == null)
				{
					continue;
				}

				/* 書く位置の計算 */
				int drawX = mapchip.GetDrawX();
				int drawY = mapchip.GetDrawY();
				int depth = mapchip.GetDepth(0);
				int ambience = 0;
				int alpha = 255;
				if(timeEnable)
				{
					alpha = mapchip.alpha_;
				}
				
				int modelId = model.id_;
				int modelType = model.type_;

				
				int slopeIndex = mapchip.GetSlopeIndex();
				TerritoryData territory = apdat_.territoryData_[mapchip.territory_];


				/* チェック：いない */
				if(territory.state_== 0)
				{
					continue;
				}


				/* チェック：地形区分情報最適化を反映 */
				if(territory.state_==1 && apdat_.save_.ints[2]==1)
				{
					// Chips in a territory of state 1 are dimmed to alpha 96 when save flag
					// ints[2] is 1, even when time effects are off.
					alpha = 96;
				}


				/* チェック：建物の親チップでなければスキップ */
				if(building != null && building.mapchip_ != mapchip)
				{
					// Only a building's anchor chip queues it, so a building covering several
					// chips is drawn once.
					continue;
				}

				/* データがおかしい 本来起こりえない*/
				if(mapchip.GetParent() != mapchip)
				{
					continue;
				}
				// Chips under construction are drawn only for model type 8.
				if(mapchip.IsConstructing() && modelType != 8)
				{
					continue;
				}
				if(mapchip.IsEmptyChip())
				{
					continue;
				}
				
				/* すでに地面は描いてしまっているのでとばす*/
				if(modelType == 0)
				{
					// Type 0 ground is not queued in this pass.
					continue;
				}
				/* 斜面の真上のチップは描かない */
				if(slopeIndex != -1 && model.type_ != 9)
				{
					continue;
				}

				/* 埋まりあり*/
				if(mapchip.groundModel_ == -1)
				{
					// Chips with no ground model are pushed 10000 deeper.
					depth -= 10000;
				}
				else if(slopeIndex != -1 && model.type_ == 9)
				{
					// Sloped chips that reach here are type 9, because the other sloped chips were
					// skipped above; they are queued at their own depth and nothing else is done.
					InsertGameObjectMapChip(drawX, drawY, depth, ambience, mapchip, modelId, frame, null, alpha, true);
					continue;
				}

				if(modelType == 7)
				{
					// Type 7 is queued 500 deeper than its chip.
					InsertGameObjectMapChip(drawX, drawY, depth + 500, ambience, mapchip, modelId, frame, null, alpha, true);
				}
				else if(modelType == 10)
				{
					MapChip cursorChip = GetCursorChip();
					// A type 10 chip shows frame 1 only under the cursor in casket state with
					// casketMode_ not 2, and frame 0 otherwise.
					if(state_ == STATE_CASKET && casketMode_ != 2 && cursorChip == mapchip)
					{
						InsertGameObjectMapChip(drawX, drawY, depth, ambience, mapchip, modelId, 1, null, alpha, true);
					}
					else
					{
						InsertGameObjectMapChip(drawX, drawY, depth, ambience, mapchip, modelId, 0, null, alpha, true);
					}
				}
				else
				{
					InsertGameObjectMapChip(drawX, drawY, depth, ambience, mapchip, modelId, frame, null, alpha, true);
				}
			}
		}
	}
	/* マップチップ */
	public void MakeStaticsZMapChips()
	{
		bool timeEnable = apdat_.IsTimeEffectEnable();
		for(int y = apdat_.map_.mcViewTop_; y <= apdat_.map_.mcViewBottom_; y++)
		{
			for(int x = apdat_.map_.mcViewLeft_; x <= apdat_.map_.mcViewRight_; x++)
			{
				MapChip mapchip = apdat_.map_.mapchips_[y][x];
				if(mapchip == null)
				{
					continue;
				}

				/* データがおかしい 本来起こりえない*/
				if(mapchip.GetParent() != mapchip)
				{
					continue;
				}
				
				Building building = mapchip.building_;
				ChipModel model = (mapchip.building_ != null)? mapchip.building_.model_ : mapchip.model_;
				int        frame = (mapchip.building_ != null)? mapchip.building_.frame_ : mapchip.frame_;
				if(model == null)
				{
					continue;
				}

				int modelId = model.id_;
				int modelType = model.type_;

				/* 書く位置の計算 */
				int drawX = mapchip.GetDrawX();
				int drawY = mapchip.GetDrawY();
				// Static chips use a depth offset of -12, unlike the 0 used in MakeZMapChips_.
				int depth = mapchip.GetDepth(-12);

				int ambience = 0;
				int alpha = 255;
				if(timeEnable)
				{
					alpha = mapchip.alpha_;
				}

				int slopeIndex = mapchip.GetSlopeIndex();
				TerritoryData territory = apdat_.territoryData_[mapchip.territory_];

				/* チェック：いない */
				if(territory.state_ == 0)
				{
					continue;
				}

				/* チェック：地形区分情報最適化を反映 */
				if(territory.state_ == 1 && apdat_.save_.ints[2] == 1)
				{
					alpha = 96;
				}
			
				/*マップとは別途地面を描く*/
				if(model.spaceTable_ != null && 0 <= frame && frame < model.spaceTable_.Length
					 && model.spaceTable_[frame])
				{
					// Frames flagged in spaceTable_ get the chip's ground model drawn 10000 deeper
					// beneath them. This runs before the anchor check, so every chip of a building
					// receives its ground.
					InsertGameObjectMapChip(drawX, drawY, depth - 10000, ambience, mapchip, mapchip.groundModel_, mapchip.groundFrame_, null, alpha, true);
				}

				/* チェック：建物の親チップでなければスキップ */
				if(building != null && building.mapchip_ != mapchip)
				{
					continue;
				}

				/* データがおかしい 本来起こりえない*/
				if(mapchip.GetParent() != mapchip)
				{
					continue;
				}

				if(mapchip.IsConstructing() && modelType != 8)
				{
					continue;
				}
				if(mapchip.IsEmptyChip())
				{
					continue;
				}

				/* 地面を斜めに置く */
				if(slopeIndex != -1 && model.type_ != 9)
				{
					// Sloped chips other than type 9 are laid down 10000 deeper, at ground level.
					InsertGameObjectMapChip(drawX, drawY, depth - 10000, ambience, mapchip, modelId, frame, null, alpha, true);
				}

				if(model.id_ == 31)
				{
					// Model id 31 is queued 2000 deeper than its chip, and the type switch is
					// skipped for it.
					InsertGameObjectMapChip(drawX, drawY, depth + 2000, ambience, mapchip, modelId, frame, null, alpha, true);
				}
				else
				{
					switch(modelType)
					{
					// Only types 0 and 4 are queued at the chip's own depth here; a sloped type 0
					// or 4 chip is queued again after its ground-level entry.
					case 0:
					case 4:
					{
						InsertGameObjectMapChip(drawX, drawY, depth, ambience, mapchip, modelId, frame, null, alpha, true);
						break;
					}
					}
				}	
			}
		}
	}


}
}
