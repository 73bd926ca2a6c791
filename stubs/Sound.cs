// Stand-in for the engine's sound device (kairo.unity.sound.SoundBase, kairo.unity.util.SoundPlayer):
// nothing is heard; SoundPlayer records what plays, on which channel and at what volume, and each
// sound runs for the number of frames its pack gives it.
using System.Collections.Generic;
using kairo.unity.sound;

namespace kairo.unity.sound {
	// State 0 stopped, 2 playing, 3 played to its end. Sound type 0 (music) plays on channel 0,
	// 1 (effects) on channel 1. Loop -1 repeats for ever.
	public class SoundBase {
		public readonly int Index;
		private readonly int length_;
		private int type_ = 1, loop_, state_, left_;

		public SoundBase(int index, int lengthFrames) {
			Index = index;
			length_ = lengthFrames;
		}

		public int GetState() {
			return state_;
		}

		public int GetSoundType() {
			return type_;
		}

		public void SetSoundType(int type) {
			type_ = type;
		}

		public void SetLoop(int loop) {
			loop_ = loop;
		}

		public void Start() {
			state_ = 2;
			left_ = length_;
		}

		public void Stop() {
			state_ = 0;
		}

		// One frame of play; false once it has ended.
		public bool Tick() {
			if (state_ != 2) {
				return false;
			}
			if (--left_ <= 0) {
				if (loop_ == -1) {
					left_ = length_;
				} else {
					state_ = 3;
					return false;
				}
			}
			return true;
		}
	}
}

namespace kairo.unity.util {
	public class SoundPlayer {
		private static SoundPlayer instance_;
		public readonly int[] Volume = { 255, 255 };
		public readonly bool[] Mute = new bool[2];
		// Every Play: the sound's number in its pack, its channel and the volume it got (0 muted).
		public readonly List<(int sound, int channel, int volume)> Played = new List<(int sound, int channel, int volume)>();
		private readonly List<SoundBase> playing_ = new List<SoundBase>();

		public static SoundPlayer GetInstance() {
			if (instance_ == null) {
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void Play(SoundBase sound) {
			int ch = sound.GetSoundType() == 0 ? 0 : 1;
			sound.Start();
			Played.Add((sound.Index, ch, Mute[ch] ? 0 : Volume[ch]));
			if (!playing_.Contains(sound)) {
				playing_.Add(sound);
			}
		}

		public void SetVolume(int channel, int volume) {
			Volume[channel] = volume;
		}

		public void SetMute(int channel, bool mute) {
			Mute[channel] = mute;
		}

		// What channel 0 plays now: the music, or null.
		public SoundBase Music() {
			return playing_.Find(s => s.GetSoundType() == 0 && s.GetState() == 2);
		}

		// Called once a frame by the engine.
		public void Update() {
			playing_.RemoveAll(s => !s.Tick());
		}
	}
}
