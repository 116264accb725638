using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Tilt state for the view, one field per axis; no method here reads or writes it.
	/// </summary>
	public class KATAMUKI_KEY
	{//キーパッドを傾ける
		public KATAMUKI _katamuki_key_pos = new KATAMUKI();//キー傾き現座標
		public KATAMUKI _katamuki_key_pos_old = new KATAMUKI();
		public KATAMUKI _katamuki_key_move_spd = new KATAMUKI();//キー傾き移動速度

		public Int64 _katamuki_key = 0;//押しているキー 上下左右 遊び防止＋＆－
		public Int32 _key_asobix = 0;//遊び ＋改行＋＆下改行方向キーのみ遊びを入れているが＋＆－＋改行＋＆下上下左右全てに遊びを追加したので、使用していない
		public Int32 _key_asobiy = 0;//遊び ＋改行＋＆下改行方向キーのみ遊びを入れているが＋＆－＋改行＋＆下上下左右全てに遊びを追加したので、使用していない

		//カメラなどの通常方法	改行	Global数値との受け渡し方方
		public Int16 base_degx = 0;//タテ４５
		public Int16 base_degy = 0;//ヨコ直前単位
		public Int16 base_degz = 0;//ヨコ直前単位

		/// <summary>
		/// These groups are Int16, so any sum placed in them must stay within -32768 to 32767 or it
		/// wraps.
		/// </summary>
		public Int16 nor_degx = 0;//タテ＝基本＋現在値
		public Int16 nor_degy = 0;//ヨコd＝現在値のみ？ z==d
		public Int16 nor_degz = 0;//ヨコd＝現在値のみ？ z==d

		public Int16 now_degx = 0;//タテ＝基本＋現在値
		public Int16 now_degy = 0;//ヨコd＝現在値のみ？ z==d
		public Int16 now_degz = 0;//ヨコd＝現在値のみ？ z==d

		public Int16 mv_degx = 0;//タテ＝基本＋現在値
		public Int16 mv_degy = 0;//ヨコd＝現在値のみ？ z==d
		public Int16 mv_degz = 0;//ヨコd＝現在値のみ？ z==d

		public Int16 spd_degx = 0;//タテ＝基本＋現在値
		public Int16 spd_degy = 0;//ヨコd＝現在値のみ？ z==d
		public Int16 spd_degz = 0;//ヨコd＝現在値のみ？ z==d


		public Int16 _katamuki_power_right_left = 0;//量 方向左右
		public Int16 _katamuki_power_up_down = 0;//量 方向左右

	}

}
