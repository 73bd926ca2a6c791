/*
 * Describes how an equipment image is drawn: the resource and image it comes from, its drawing
 * depth, and whether it replaces images from the same resource.
 */
using java.lang;
using kairo.unity.util;

namespace data {
	// 装備の画像
	public class EquipImageData : BaseData {
		public int resource_;
		public int image_;
		// 描画順 Character.RENDER_*
		public int depthBase_;
		public int depthOffset_;
		// 同じリソースの画像を置き換える
		public bool replace_;

		public EquipImageData(int i, string line) {
			string[] param = StringUtil.Split(line, "\t");
			// The id is the row index passed in, not a column. The six columns are read by
			// position.
			id_ = i;
			resource_ = JInteger.ParseInt(param[0]);
			image_ = JInteger.ParseInt(param[1]);
			depthBase_ = JInteger.ParseInt(param[2]);
			depthOffset_ = JInteger.ParseInt(param[3]);
			replace_ = JInteger.ParseInt(param[4]) != 0;
			flag_ = JInteger.ParseInt(param[5]);
		}
	}
}
