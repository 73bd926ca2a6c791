/*
 * Draws the game screen each frame for the town states and the world states. Draw keeps the view
 * size and scale in range, then runs _draw inside a try block that logs errLine_ if drawing
 * throws, and finally lays a black fade over everything. _draw registers touch areas and picks a
 * branch from state_. The town branch draws the top bar and the offscreen map. The world branch
 * also draws the focused lord's soldiers, a pulsing marker on the marked lord, the window corners
 * and the chest reward popup. Both branches end in _draw2, and errLine_ and errFunc_ record how
 * far drawing got.
 */
using System;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using form;

namespace form
{
	/// <summary>
	/// ゲーム.
	/// </summary>
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// ゲームオブジェクト入れる.
		/// </summary>
		public void InsertGameObject(int zlistBits , int type , int id , int depth , int seb , int frame , int x , int y , int flag , int alpha )
		{
			// A zero mask matches no bit, so nothing would be inserted; the method returns before
			// the loop.
			if(zlistBits == 0)
			{
				return;
			}
			// Only the low four bits are read, and bit i selects list i. For example, mask 5
			// (binary 101) inserts the object into lists 0 and 2.
			for(int i = 0;i < 4;i ++)
			{
				if(BitUtil.Check(zlistBits , 1 << i))
				{
					apdat_.InsertGameObject(i, type , id , depth , seb , frame , x , y , flag , -1 , alpha );
				}
			}
		}

		/// <summary>
		/// 描画.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			if(apdat_.save_.ints[2] == 1)
			{
				g.SetClip(VIEW_X,VIEW_Y,VIEW_W,VIEW_H);
				g.ClearClip();
			}

			// VIEW_X and VIEW_Y are not changed here, so the view width and height are rebuilt on
			// every frame from the current game size before anything is drawn.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;

			// errFunc_ goes back to -1 only when Draw finishes, because the rethrow below skips
			// that reset.
			errFunc_ = 2;
			errLine_ = 0;

			// The scale is kept between the minimum and 40 above the maximum. For example, with
			// min 50 and max 200, a scale of 260 becomes 240. SetScale runs only when clamping
			// changed the value.
			int s = main.AppData.Clamp(GetScale() , GetScaleMin() , GetScaleMax() + 40);
			if(s != GetScale())
			{
				SetScale(s);
			}

			try
			{
				_draw(g);
				if(count != 0)
				{
					g.DrawString("更新",view_.GetGameWidth() / 2 , view_.GetGameHeight() / 2 );
				}

				g.SetColor(255,255,0);
			}
			catch(Exception e1)
			{
				if(kairo.common.cfg.Config.PRINT)
				{
					kairo.unity.util.Log.Info("errLine=" + errLine_);
				}
				throw e1;
			}

			//フェード
			if(fadeType_ != FADE_NONE)
			{
				int b = 0;
				// The fade strength b eases over 20 steps of fadeFrame_: from 0 to 255 when fading
				// out and from 255 to 0 when fading in. Render mode 1 blends the black rectangle
				// with weight b, and at b 0 the rectangle is skipped.
				if(fadeType_ == FADE_OUT)
				{
					b = kairo.unity.graph.Graph.Easing(0,255,20,fadeFrame_ , 0);
				}
				else
				{
					b = kairo.unity.graph.Graph.Easing(255,0,20,fadeFrame_ , 0);
				}
				if(b != 0)
				{
					g.SetRenderMode(1,b,255 - b);
					g.SetColor(0,0,0);
					g.FillRect(0,0,view_.GetGameWidth() , view_.GetGameHeight());
					g.SetRenderMode();
				}
			}
			errFunc_ = -1;
		}

		/// <summary>
		/// 描画.
		/// </summary>
		public void _draw(Graphics g)
		{
			bool isScreenMode = apdat_.save_.ints[2] == 1;

			int camx = VIEW_X - camX_;
			int camy = VIEW_Y - camY_;

			bool updateClickCheck = !sceneMode_;

			if(fadeType_ != FADE_NONE)
			{
				updateClickCheck = false;
			}

			errLine_ = 3;

			if(state_ == STATE_TERRITORY)
			{
				updateClickCheck = false;
			}
		
			if(state_ == STATE_MAIN ||
				state_ == STATE_BUILD ||
				state_ == STATE_DESTRUCT ||
				state_ == STATE_BUILD_ROAD ||
				state_ == STATE_CATCH ||
				state_ == STATE_CAPTURE ||
				state_ == STATE_TERRITORY_ENABLE ||
				state_ == STATE_JOIN ||
				state_ == STATE_CASKET ||
				state_ == STATE_TERRITORY ||
				state_ == STATE_REPLACE )
			{
				// Touch 18 is the drag area. While CheckFirstTouch(18) holds, it covers a 2000
				// square starting at -1000, so a drag can go past the view. Otherwise it covers
				// only the view.
				if(CheckTouchEnable())
				{
					if(view_.CheckFirstTouch(18))
					{
						surface.GameView.AddTouch(g,18,
						-1000,-1000,2000,2000,0,TouchOption.Drag(1,1).Flag(32|8));
					}
					else
					{
						surface.GameView.AddTouch(g,18,
						VIEW_X,VIEW_Y,VIEW_W,VIEW_H,0,TouchOption.Drag(1,1));
					}
				}
				else
				if(state_ == STATE_CASKET)
				{
					surface.GameView.AddTouch(2);
				}

				if(state_ == STATE_MAIN)
				{
					// Touch area 4 runs the width of the view from 200 pixels above the screen top
					// down to 10 pixels below VIEW_Y.
					surface.GameView.AddTouch(g,4,VIEW_X,-200,VIEW_W,200 + VIEW_Y + 10,22,
					TouchOption.Create(32));
				}

				game.MapChip chip = GetCursorChip();
				data.TerritoryData teri = null;
				if(chip != null)
				{
					if(chip.territory_ != -1)
					{
						teri = apdat_.territoryData_[chip.territory_];
					}
				}

				errLine_ = 4;

				DrawTopBar(g);

				//オフスクリーンを表示
				if(apdat_.offGameScreen_ != null)
				{
					// The offscreen map image is drawn only when it exists; while it is null, no
					// map appears this frame.
					g.DrawScaledImage(apdat_.offGameScreen_.Image , VIEW_X , VIEW_Y , VIEW_W , VIEW_H , VIEW_X , VIEW_Y , GetGameWidth() , GetGameHeight() );
				}

				errLine_ = 5;
				int OFS_V = VIEW_H;

				errLine_ = 6;

				errLine_ = 7;
			}
			else
			if(CheckWorldMode())
			{
				//マウスイベント
				if(CheckTouchEnable())
				{
					if(view_.CheckFirstTouch(18))
					{
						surface.GameView.AddTouch(g,18,
						-1000,-1000,2000,2000,0,TouchOption.Drag(1,1).Flag(32|8));
					}
					else
					{
						surface.GameView.AddTouch(g,18,
						VIEW_X,VIEW_Y,VIEW_W,VIEW_H,0,TouchOption.Drag(1,1));
					}
				}

				if(state_ == STATE_WORLD)
				{
					surface.GameView.AddTouch(g,4,VIEW_X,-200,VIEW_W,200 + VIEW_Y + 10,22,
					TouchOption.Create(32));
				}

				DrawTopBar(g);

				//オフスクリーンを表示
				if(apdat_.offGameScreen_ != null)
				{
					// The world image leaves the bottom 94 pixels free, the same height used for
					// the lower window corners below.
					g.DrawScaledImage(apdat_.offGameScreen_.Image , VIEW_X , VIEW_Y , VIEW_W , VIEW_H - 94, VIEW_X , VIEW_Y , GetGameWidth() , GetGameHeight() );
				}

				//派遣情報更新
				UpdateWorldInfoImage(g);

				if(worldFocusId_ != -1)
				{
					data.LordData lord = apdat_.lordData_[worldFocusId_];
					bool updateSoldiers = false;
					
					// The soldier view is rebuilt when any of the four soldier maxima differs from
					// the values cached in worldUpdateSoldiers_.
					for(int i = 0;i < 4;i ++)
					{
						if(lord.GetSoldierPowerMax(i) != worldUpdateSoldiers_[i])
						{
							updateSoldiers = true;
						}
					}

					if(updateSoldiers)
					{
						MakeLordSoldierView();
					}
				}

				try
				{
					if(state_ == STATE_WORLD_OPEN)
					{
						surface.GameView.AddTouch(2);
					}
				}
				finally
				{
				}

				//情報背景
				g.SetColor(0, 0, 0);
				g.FillRect(0,VIEW_Y-0.25f,view_.GetGameWidth() , 0.5f);

			if( worldFocusId_ != -1)
				{
					if( state_ == STATE_WORLD || state_ == STATE_WORLD_APPEAR)
					{
						data.LordData lord = apdat_.lordData_[worldFocusId_];
						// Only lords of type 2 or 4 show soldiers. The character is the first one
						// of the first series that is not -1.
						if(lord.type_ == 2 || lord.type_ == 4)
						{
							//セリフ背景
							int y = main.AppData.WORLDVIEW_Y + main.AppData.WORLDVIEW_H;

							int LORD_MARK_OFS_Y = y;
							int lordMarkH = 24;
							LORD_MARK_OFS_Y += lordMarkH;
							int lordMarkBarH = 33;

							data.Character chara = null;
							for(int i = 0;i < lord.soldiersChara_.Length;i ++)
							{
								if(lord.soldiersChara_[i] == -1)
								{
									continue;
								}
								chara = data.Character.seriesTable_[lord.soldiersChara_[i]][0];
								break;
							}
							// A lord with no soldier series (every slot -1) shows no soldiers.
							if(chara != null)
							{
								int head = apdat_.GetEquipSeb(chara , 27);
								int body = apdat_.GetBodyFrame(chara , 3 , loopCounter_ , true , 0 );

								// The same character is drawn three times, 20 pixels apart and
								// stepping down 3 pixels each time, which makes a diagonal row.
								apdat_.DrawHuman(g , view_.GetGameWidth() - 80 - 20 , LORD_MARK_OFS_Y + lordMarkBarH - 4 - 3 , head , body , chara.id_);
								apdat_.DrawHuman(g , view_.GetGameWidth() - 80 , LORD_MARK_OFS_Y + lordMarkBarH - 4 , head , body , chara.id_);
								apdat_.DrawHuman(g , view_.GetGameWidth() - 80 + 20 , LORD_MARK_OFS_Y + lordMarkBarH - 4 + 3 , head , body , chara.id_);
							}
						}
					}
				}

				//ポインタ移動
				if(worldMarkLord_ != -1 && !view_.CheckTouch(18))
				{
					float scale = GetScale() / 100.0f;
					float scx = main.AppData.WORLDVIEW_X - worldCamX_ * scale;
					float scy = main.AppData.WORLDVIEW_Y - worldCamY_ * scale;

					data.LordData lord = apdat_.lordData_[worldMarkLord_];
					int cellX = lord.position_[0];
					int cellY = lord.position_[1];
					int[] pos = apdat_.GetIsometric(cellX,cellY,STATE_WORLD_ANIMAL,5);
					float w = pos[0];
					float h = pos[1] - 5;
					float rw = 20;
					float rh = 10;

					// These lengths are divided by the scale and multiplied back when drawn, so
					// they stay the same size on screen. For example, GetScale 200 gives a border
					// of 1 unit, which is 2 pixels.
					h -= 5.0f / scale;
					rh += 5.0f / scale;

					float border = 2.0f / scale;

					w -= border;
					rw += border * 2;
					h -= border;
					rh += border * 2;

					//光る演出
					int num = 6;
					int rate = 2;
					int ofs = 2;
					int bold = 3;
					// The glow repeats every 12 frames: 6 steps, each held for 2 frames, with
					// alpha dropping by 32 from 255 to 96. For example, worldMarkFrame_ 5 gives
					// index 2 and alpha 192.
					int renderIndex = worldMarkFrame_ / rate % num;
					int alpha;
					if(renderIndex == 0)
					{
						alpha = 255;
					}
					else
					if(renderIndex == 1)
					{
						alpha = 224;
					}
					else
					if(renderIndex == 2)
					{
						alpha = 192;
					}
					else
					if(renderIndex == 3)
					{
						alpha = 160;
					}
					else
					if(renderIndex == 4)
					{
						alpha = 128;
					}
					else
					{
						alpha = 96;
					}

					float offx = (w + ofs) * scale;
					float offy = (h - bold) * scale;
					float ww = (rw - ofs * 2) * scale;
					float wh = (rh + bold * 2) * scale;
					g.SetRenderMode(1 , alpha , 255 - alpha );
					// The marker is a left cap 5 pixels wide, a stretched middle and a right cap 5
					// pixels wide.
					view_.DrawScaledImage(g , scx + offx - 5 , scy + offy , 5 , wh,8);
					view_.DrawScaledImage(g , scx + offx , scy + offy , ww , wh,9);
					view_.DrawScaledImage(g , scx + offx + ww , scy + offy , 5 , wh,10);
					// From index 1 on, a second copy grows outward by renderIndex pixels on every
					// side, so the glow spreads as it fades.
					if(renderIndex > 0)
					{
						view_.DrawScaledImage(g , scx + offx - 5 - renderIndex , scy + offy - renderIndex , 5 , wh + renderIndex * 2,8);
						view_.DrawScaledImage(g , scx + offx - renderIndex , scy + offy - renderIndex , ww + renderIndex * 2 , wh + renderIndex * 2,9);
						view_.DrawScaledImage(g , scx + offx + ww + renderIndex , scy + offy - renderIndex , 5 , wh + renderIndex * 2,10);
					}
					g.SetRenderMode(0 , 255 , 0);

					// The frame advances only while the marker is drawn, which means while touch
					// 18 is not held.
					worldMarkFrame_ ++;
				}

				//まど
				apdat_.resWorld_.DrawSeb(g , main.AppData.WORLDVIEW_X , main.AppData.WORLDVIEW_Y , 3 , 0);
				apdat_.resWorld_.DrawSeb(g , view_.GetGameWidth() , main.AppData.WORLDVIEW_Y , 3 , 1);
				apdat_.resWorld_.DrawSeb(g , main.AppData.WORLDVIEW_X , view_.GetGameHeight() - 94 , 3 , 2);
				apdat_.resWorld_.DrawSeb(g , view_.GetGameWidth() , view_.GetGameHeight() - 94 , 3 , 3);

				//宝箱アイテム取得ポップアップ
				if(state_ == STATE_WORLD_OPEN && worldOpenMode_ == WORLDOPENMODE_CASKET_GET)
				{
					data.ItemData item = null;
					// An item index of -1 means the reward is money, and the amount from slot 3 is
					// shown instead of a name.
					if(worldOpenCasket_[worldOpenCasketIndex_][0] != -1)
					{
						item = apdat_.itemData_[worldOpenCasket_[worldOpenCasketIndex_][0]];
					}

					int w = view_.GetGameWidth() / 2;
					int h2 = view_.GetGameHeight() / 2;
					h2 -= 6;

					// The popup fades in over 2 frames. After frame_ 20 it fades out over 2
					// frames.
					int alpha = kairo.unity.graph.Graph.Easing(0,255,2,frame_ , 0);
					if(frame_ > 20)
					{
						alpha = kairo.unity.graph.Graph.Easing(255,0,2,frame_ - 20 , 0);
					}
					g.SetRenderMode(1,alpha , 255 - alpha );
					apdat_.resWorld_.DrawSeb(g , w,h2,9,1);
					h2 -= 14;

					if(frame_ >= 3)
					{
						int localFrame = frame_ - 3;
						string valuestr = string.Empty;
						if(item != null)
						{
							valuestr = item.name_;
						}
						else
						{
							valuestr = MyFormBase.YEN(worldOpenCasket_[worldOpenCasketIndex_][3]);
						}
						g.SetColor(255,255,255);
						// The text appears at frame 3. It starts 2 pixels low and rises 1 pixel
						// per frame until it is in place at frame 5.
						g.DrawStringBold(MyFormBase.LT("",valuestr),w , h2 + 8 + main.AppData.ClampMin(2 - localFrame , 0) , Graphics.GetColorOfRGB(0,0,0) , 2);
					}

					if(frame_ >= 5)
					{
						// The icon's animation is advanced on each frame it is drawn, starting at
						// frame 5.
						apdat_.resCom_.seb[48].Frame();
						apdat_.resCom_.DrawSeb(g,w + 85,h2 + 20,48);
					}

					g.SetRenderMode();
				}
			}
		
			//状態ポップアップ
			_draw2(g);
		}
	}
}
