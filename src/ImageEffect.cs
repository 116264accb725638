/*
 * Runs timed transitions of Unity standard-asset camera image effects: twirl, bloom, sepia,
 * vignette and vortex. Each wrapper's Init reads a mode, a target and a step count from an int
 * array. It turns its effect on or off from the mode and works out a per-step increment from the
 * effect's current value to the target. The static Draw calls Run once on every entry in the
 * shared _list, then drops the entries whose endFlag is set. A wrapper's effect property must be
 * assigned before Init, because Init reads and writes it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityStandardAssets.ImageEffects;
//ブルーム等を使った画像フィルター


public partial class gameSystem
{

	public class ImageEffect
	{
		/// <summary>
		/// A nonzero value enables the effect in Init and zero disables it.
		/// </summary>
		protected Int32 mode = 0;
		/// <summary>
		/// Counts the steps already run, and Run compares it against time.
		/// </summary>
		protected Int32 cnt = 0;
		/// <summary>
		/// Number of Run steps the transition takes; with 0 the float division in Init gives
		/// infinity or NaN instead of throwing, but Run never applies it, since cnt &gt;= 0 holds
		/// on the first call and the target is set directly.
		/// </summary>
		protected Int32 time = 0;
		/// <summary>
		/// The increment added on each Run step.
		/// </summary>
		protected Single value = 0;
		/// <summary>
		/// The target value, which some subclasses rescale after base.Init.
		/// </summary>
		protected Single param = 0;

		/// <summary>
		/// Shared by every instance, and Draw steps through it once per call.
		/// </summary>
		public static List<gameSystem.ImageEffect> _list = new List<gameSystem.ImageEffect>();

		public Boolean endFlag { get; set; }
		//---------------------------------
		//初期化
		//---------------------------------
		public virtual void Init (Int32[] num)
		{
			// The array is laid out as [mode, target, steps].
			mode = num[ 0];
			param = num[ 1];
			time = num[ 2];

			cnt = 0;
			//エンドフラグ
			//これが立つと削除
			endFlag = false;
		}

		//---------------------------------
		//走らせる
		//---------------------------------
		public virtual void Run ()
		{
		}

		//---------------------------------
		//実行
		//----------------------------------
		public static void Draw ()
		{
			//リストがなければ終了
			if (_list.Count == 0) {
				return;
			}

			//エンドフラグ
			Boolean endflag = false;

			//全て実行処理
			foreach (ImageEffect v in _list) {
				// Removal waits until after the loop, since changing a List while foreach
				// enumerates it throws InvalidOperationException.
				v.Run ();
				endflag |= v.endFlag;
			}

			//エンドフラグが立っていたら削除
			if (endflag) {
				Remove ();
			}
		}


		//---------------------------------
		//削除
		//---------------------------------
		public static void Remove ()
		{
			// Walking backwards keeps RemoveAt from shifting indices that have not been checked
			// yet.
			for (int i = _list.Count - 1; i >= 0; i--) {
				if (_list[ i].endFlag) {
					_list.RemoveAt (i);
				}
			}
		}


		//---------------------------------
		//ImageEffectのリストをリセット
		//---------------------------------
		public static void ResetImageEfeList ()
		{
			// Empties the list whatever the entries' endFlag values are.
			for (int i = _list.Count - 1; i >= 0; i--) {
				_list.RemoveAt (i);
			}
		}
	}

	public class Twirl : ImageEffect
	{
		//---------------------------------
		//エフェクトクラス
		//---------------------------------
		public UnityStandardAssets.ImageEffects.Twirl effect { get; set; }


		//---------------------------------
		//ツイスト
		//---------------------------------
		public override void Init (Int32[] num)
		{
			base.Init (num);
			effect.enabled = (mode != 0);
			// For example, angle 0, target 90 and time 30 give 3 per step: thirty Runs reach about
			// 90, and the 31st snaps to exactly 90 and sets endFlag.
			value = (param - effect.angle) / time;
		}

		//---------------------------------
		//走らせる
		//---------------------------------
		public override void Run ()
		{
			if (cnt >= time) {
				endFlag = true;
				effect.angle = param;
				// Reaching a target of zero also turns the effect off.
				if (param == 0) {
					effect.enabled = false;
				}
			}
			else {
				effect.angle += value;
				cnt++;
			}
		}
	}

	//---------------------------------
	//ブルームのクラス
	//---------------------------------
	public class Bloom : ImageEffect
	{
		//---------------------------------
		//エフェクトクラス
		//---------------------------------
		public UnityStandardAssets.ImageEffects.Bloom effect { get; set; }


		//---------------------------------
		//ブルーム
		//---------------------------------
		public override void Init (Int32[] num)
		{
			base.Init (num);
			// The integer target is read as hundredths, so 150 becomes an intensity of 1.5 before
			// the increment is computed.
			param /= 100.0f;
			effect.enabled = (mode != 0);
			value = (param - effect.bloomIntensity) / time;
		}

		//---------------------------------
		//走らせる
		//---------------------------------
		public override void Run ()
		{
			if (cnt >= time) {
				endFlag = true;
				effect.bloomIntensity = param;
				if (param == 0) {
					effect.enabled = false;
				}
			}
			else {
				effect.bloomIntensity += value;
				cnt++;
			}
		}
	}


	//---------------------------------
	//セピア
	//---------------------------------
	public class SepiaTone : ImageEffect
	{
		//---------------------------------
		//エフェクトクラス
		//---------------------------------
		public UnityStandardAssets.ImageEffects.SepiaTone effect { get; set; }


		//---------------------------------
		//セピア
		//---------------------------------
		public override void Init (Int32[] num)
		{
			// Skips base.Init, so cnt, time and param keep their earlier values; only the on/off
			// state is applied.
			this.mode = num[ 0];
			effect.enabled = (mode != 0);
			// Finishes at once, so the next Draw that finds it in _list removes it; Run adds
			// nothing here.
			this.endFlag = true;
		}
	}

	//-----------------------------------
	//ビネット
	//-----------------------------------
	public class Vignette : ImageEffect
	{
		//---------------------------------
		//エフェクトクラス
		//---------------------------------
		public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration effect { get; set; }


		//---------------------------------
		//ビネット
		//---------------------------------
		public override void Init (Int32[] num)
		{
			base.Init (num);
			// Scaled by 100 the same way as Bloom, so 40 becomes 0.4.
			param /= 100.0f;
			effect.enabled = (mode != 0);
			value = (param - effect.intensity) / time;
		}

		//---------------------------------
		//走らせる
		//---------------------------------
		public override void Run ()
		{
			if (cnt >= time) {
				endFlag = true;
				effect.intensity = param;
				if (param == 0) {
					effect.enabled = false;
				}
			}
			else {
				effect.intensity += value;
				cnt++;
			}
		}
	}

	//-----------------------------------
	//渦
	//-----------------------------------
	public class Vortex : ImageEffect
	{
		//---------------------------------
		//エフェクトクラス
		//---------------------------------
		public UnityStandardAssets.ImageEffects.Vortex effect { get; set; }


		//---------------------------------
		//渦
		//---------------------------------
		public override void Init (Int32[] num)
		{
			base.Init (num);
			effect.enabled = (mode != 0);
			// Same angle interpolation as Twirl, but with no rescaling of the target.
			value = (param - effect.angle) / time;
		}

		//---------------------------------
		//走らせる
		//---------------------------------
		public override void Run ()
		{
			if (cnt >= time) {
				endFlag = true;
				effect.angle = param;
				if (param == 0) {
					effect.enabled = false;
				}
			}
			else {
				effect.angle += value;
				cnt++;
			}
		}
	}

	private delegate void Delegate (GameLib app);
}
