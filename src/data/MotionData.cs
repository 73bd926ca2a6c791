/*
 * Parses one motion into postures separated by "/". Each posture holds a speed followed by its
 * frame numbers, and its length is the number of frames times the speed.
 */
using java.lang;
using kairo.unity.util;

namespace data {
	// 動作（姿勢は「/」、姿勢ごとに「速さ,フレーム,…」）
	public class MotionData {
		public int[] motionSpeed_;
		public int[] motionMaxFrame_;
		public int[][] motionFrames_;

		public MotionData(string src) {
			string[] postures = StringUtil.Split(src, "/");
			motionSpeed_ = new int[postures.Length];
			motionMaxFrame_ = new int[postures.Length];
			motionFrames_ = new int[postures.Length][];
			for (int i = 0; i < postures.Length; i++) {
				string[] v = StringUtil.Split(postures[i], ",");
				motionSpeed_[i] = JInteger.ParseInt(v[0]);
				motionFrames_[i] = new int[v.Length - 1];
				for (int j = 1; j < v.Length; j++) {
					motionFrames_[i][j - 1] = JInteger.ParseInt(v[j]);
				}
				// For example, "3,10,11,12" gives speed 3, frames {10,11,12}, and a length of 9.
				motionMaxFrame_[i] = motionFrames_[i].Length * motionSpeed_[i];
			}
		}
	}
}
