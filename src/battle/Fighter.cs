using kairo.unity.util;
using main;

namespace battle {
	/// <summary>
	/// A figure of the side-view battle scene (the title's walkers are fighters too): a position x_ (across) and z_ (depth
	/// row), a queue of commands run by Update, and the paint rows (type 11 of AppData's z-sorted objects) it draws with.
	/// </summary>
	public class Fighter {
		public const int STATE_NORMAL = 0;
		public const int STATE_HIDE = 2;
		/// <summary>flag_: speeds up by one a frame to maxSpeed_ while moving, and runs.</summary>
		public const int FLAG_DASH = 8;
		const int CMD_WAIT = 0;
		const int CMD_STATE = 1;
		const int CMD_APPEAR = 2;
		const int CMD_MOVE = 3;
		const int CMD_MOTION = 4;
		const int APPEAR_FRAMES = 8;
		const int APPEAR_HEIGHT = 6;

		public int charaId_;
		public float x_;
		public float z_;
		public float h_;
		public int speed_ = 2;
		public int maxSpeed_ = 2;
		public int flag_;
		public int state_;
		public int direct_;
		public int motion_;
		public int frame_;
		public int paintNum_;
		public int[][] paintInfo_ = { new int[9] };
		/// <summary>In battle (ActionForm): life, attack, the share of damage guarded (percent), reach in pixels.</summary>
		public int hp_;
		public int offense_;
		public int guard_;
		public int reach_;
		FastVector commands_ = new FastVector();

		/// <param name="side">0 the own side (faces right), 1 the enemy side (faces left)</param>
		public Fighter(int side, int charaId) {
			charaId_ = charaId;
			direct_ = side;
		}

		public data.Character GetCharacter() {
			return AppData.GetInstance().characters_[charaId_];
		}

		public void ChangeState(int state) {
			state_ = state;
		}

		public void AddCommandWait(int frames) {
			commands_.AddElement(new int[] { CMD_WAIT, frames });
		}

		public void AddCommandState(int state) {
			commands_.AddElement(new int[] { CMD_STATE, state });
		}

		/// <summary>Drops in from above onto its place.</summary>
		public void AddCommandAppear() {
			commands_.AddElement(new int[] { CMD_APPEAR, APPEAR_FRAMES });
		}

		public void AddCommandMove(int x, int z) {
			commands_.AddElement(new int[] { CMD_MOVE, x, z });
		}

		/// <summary>Plays the motion (AppData.MOTION_*) for the frames.</summary>
		public void AddCommandMotion(int motion, int frames) {
			commands_.AddElement(new int[] { CMD_MOTION, motion, frames });
		}

		public bool IsBusy() {
			return commands_.Size() > 0;
		}

		/// <summary>Drops what it was doing, plays the death and hides.</summary>
		public void Fall() {
			commands_.RemoveAllElements();
			AddCommandMotion(AppData.MOTION_DEATH, 20);
			AddCommandState(STATE_HIDE);
		}

		/// <summary>Runs the commands at the head of the queue: waits count down, states change, the appearing drop falls, motions play.</summary>
		public bool Update() {
			int motion = AppData.MOTION_IDLE;
			while (commands_.Size() > 0) {
				int[] cmd = (int[])commands_.FirstElement();
				if (cmd[0] == CMD_WAIT) {
					if (--cmd[1] > 0) {
						break;
					}
				} else if (cmd[0] == CMD_STATE) {
					ChangeState(cmd[1]);
				} else if (cmd[0] == CMD_APPEAR) {
					h_ = --cmd[1] * APPEAR_HEIGHT;
					if (cmd[1] > 0) {
						motion = AppData.MOTION_JUMP_DOWN;
						break;
					}
				} else if (cmd[0] == CMD_MOVE) {
					if ((int)x_ != cmd[1] || (int)z_ != cmd[2]) {
						motion = (flag_ & FLAG_DASH) != 0 ? AppData.MOTION_RUN : AppData.MOTION_WALK;
						break;
					}
				} else if (cmd[0] == CMD_MOTION) {
					if (--cmd[2] > 0) {
						motion = cmd[1];
						break;
					}
				}
				commands_.RemoveElementAt(0);
			}
			if (motion != motion_) {
				motion_ = motion;
				frame_ = 0;
			} else {
				frame_ = (frame_ + 1) % int.MaxValue;
			}
			return true;
		}

		/// <summary>Steps toward the target of a move command at the head of the queue.</summary>
		public void Move() {
			if (commands_.Size() == 0 || ((int[])commands_.FirstElement())[0] != CMD_MOVE) {
				return;
			}
			int[] cmd = (int[])commands_.FirstElement();
			if ((flag_ & FLAG_DASH) != 0 && speed_ < maxSpeed_) {
				speed_++;
			}
			float dx = cmd[1] - x_;
			float dz = cmd[2] - z_;
			float d = System.MathF.Sqrt(dx * dx + dz * dz);
			if (d <= speed_) {
				x_ = cmd[1];
				z_ = cmd[2];
			} else {
				x_ += dx * speed_ / d;
				z_ += dz * speed_ / d;
			}
			if (dx != 0) {
				direct_ = dx < 0 ? 1 : 0;
			}
		}

		/// <summary>Fills the paint row for a view whose origin is at (offX, offY): none while hidden.</summary>
		public void UpdatePaintInfo(int offX, int offY) {
			paintNum_ = 0;
			if (state_ == STATE_HIDE) {
				return;
			}
			AppData apdat = AppData.GetInstance();
			data.Character chara = GetCharacter();
			int[] pi = paintInfo_[0];
			pi[0] = AppData.GOBJTYPE_FIGHTER;
			pi[1] = -1;
			pi[2] = (int)z_;
			pi[3] = apdat.GetEquipSeb(chara, direct_ == 0 ? AppData.RESBODY_B_SWORD_R : AppData.RESBODY_B_SWORD_L);
			pi[4] = apdat.GetBodyFrame(chara, motion_, frame_, false, 0);
			pi[5] = (int)x_ + offX;
			pi[6] = (int)(z_ - h_) + offY;
			pi[7] = 0;
			pi[8] = -1;
			paintNum_ = 1;
		}

		public void Dispose() {
			commands_.RemoveAllElements();
			paintNum_ = 0;
		}
	}
}
