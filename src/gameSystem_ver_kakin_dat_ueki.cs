/*
 * Keeps several game subsystems in one part of gameSystem: download writes and MD5 checks, parsing
 * a label=value reply into ver_data, ticket and charge counters, staged map image loading and
 * freeing, the iCade settings screen, planting timers on game time, and map tile drawing. The
 * ticket count and the charge count are each held in several mirrored arrays, and only one copy of
 * each is read back. The download fields are shared state: file_down_init clears them,
 * file_down_set queues one file and sets coroutine_make_flg to 5, and ver_file_write sets
 * data_download_end_flg to 1 or 3. file_down_get_state then polls that flag to count successes and
 * retries. Planting timers store their start time in scr_hensu, and ueki_time_get measures elapsed
 * time against getGameDateTime.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

    /// <summary>
    /// ゲーム関係主処理.
    /// </summary>
    public partial class gameSystem {

        // データファイル書込み処理
        // path:ファイルパス
        // data:書き込むデータ
        private void ver_file_write(string path, byte[] data){
            // The write is skipped only when every byte of the existing file equals data at the
            // same position, both have the same length and the file is shorter than KEY_DIR_2
            // bytes; any mismatch or reaching KEY_DIR_2 sets the 9999 marker and forces a rewrite.
            byte[] buf = null;
		    // If the file cannot be read, buf stays null and the catch below creates the file
		    // instead of reporting a failure.
		    try{
                buf = File.ReadAllBytes( path );

                int i;
                // If data is shorter than the existing file and the earlier bytes match, data[i]
                // throws before KEY_DIR_2 is reached; buf is already set, so the catch reports 3
                // and nothing is written.
                for( i=0; i<buf.Length; i++ ){
                    if( i >= KEY_DIR_2 || buf[i] != data[i] ){
                        i = 9999;
                        break;
                    }
                }
                if( buf.Length != data.Length ){
                    i = 9999;
                }
                // The end flag is set to 1 before the optional write, so if WriteAllBytes throws,
                // the catch sees a non-null buf and replaces the 1 with 3; file_down_get_state
                // treats 1 as success and any other non-zero value as a failure to retry.
                data_download_end_flg = 1;
                if( i == 9999 ){
                    File.WriteAllBytes( path, data );
                }
            }catch( Exception ){
                // A failed read is handled as a missing file: the data is written fresh, giving 1
                // on success or 3 when that write also fails.
                if( buf == null ){
                    try {
                        File.WriteAllBytes( path, data );
                        data_download_end_flg = 1;
                    }
                    catch( Exception ) {
                        data_download_end_flg = 3;
                    }
                }else{
    			    data_download_end_flg = 3;
			    }
            }
        }

        // データファイルチェックサム確認処理
        // fname:ファイル名
        // fname_hs:ファイル名MD5データ
        private bool chk_md5( string fname, string fname_hs ) {
            // Returns false when either file is missing, when reading fails, or when the digests
            // differ.
            bool ret_flg = false;

            if( File.Exists( fname ) && File.Exists( fname_hs ) ){
                // When data_download_hash_chk_flg is non-zero, no hash is computed and the two
                // files only have to exist; file_down_init resets the flag to 0.
                if( data_download_hash_chk_flg == 0 ){
                    try{
                        int i;
                        byte[] data = File.ReadAllBytes( fname );
                        byte[] hs_data = File.ReadAllBytes( fname_hs );
                        //　MD5計算
                        MD5CryptoServiceProvider chk_md5 = new MD5CryptoServiceProvider();
                        // An MD5 digest is 16 bytes, so only the first 16 bytes of the hash file
                        // are compared and any bytes after them are ignored; a hash file shorter
                        // than 16 bytes throws in the loop and yields false.
                        byte[] hf_dat = chk_md5.ComputeHash( data );
                        ret_flg = true;
                        for( i=0; i<hf_dat.Length; i++ ) {
                            if( hs_data[i] != hf_dat[i] ){
                                ret_flg = false;
                                break;
                            }
                        }
                    }catch( Exception ){
                        ret_flg = false;
                    }
                }else{
                    ret_flg = true;
                }
            }
            return ret_flg;
        }

        // ダウンロード最大数取得
        // ret:ダウンロード最大数
        private int get_all_data_download_max() {
            // data_download_max is 0 after file_down_init and 1 after file_down_set.
            int ret = data_download_max;
            return ret;
        }

        // ダウンロード現在数取得
        // mode:未使用
        // ret:ダウンロード現在数（０から数える）
        private int get_all_data_download_idx( int mode ) {
            // mode is ignored; the index moves forward only in file_down_get_state, after each
            // successful file.
            int idx = data_download_idx;
            return idx;
        }

        // API用パラメータ
        //      項目1=数値1,数値2,・・・,数値9
        //      項目2=数値1,数値2,・・・,数値9
        // text:API返答テキスト
        private void ver_text_chk( string text ) {
		    string b_str, work_str;
		    // Each line can keep at most USER_KEY_BUTTON_MAX numbers; values past that count are
		    // read but not stored.
		    int[] work_tbl = new int[USER_KEY_BUTTON_MAX];
		    int i, w, j;
		    char c;
            StringBuilder work_buf = new StringBuilder();
		    // Text that lacks either marker is ignored, and ver_data keeps its previous contents.
		    if( text.IndexOf("[START]") >= 0 && text.IndexOf("[END]") >= 0){
			    StringReader strR = new StringReader(text);
			    try {
                    // j is the ver_data slot for the next labelled line, so ver_data must have a
                    // slot for every line that contains '='.
                    j = 0;
				    while( strR.Peek() > -1 ) {
						    b_str = strR.ReadLine();
                            if( b_str == "[START]" || b_str == "[END]" ){
                            }else{
						        work_str = string.Empty;
						        w = 0;
						        work_buf.Length = 0;
						        for( i=0; i<b_str.Length; i++ ){
                                    c = b_str[i];
                                    // Full-width digits are shifted by their offset from '０' onto
                                    // a base of KEY_DIR_SHARP; full-width letters, comma and
                                    // equals sign map to their ASCII forms.
                                    if( ( c >= '\uFF10' && c <= '\uFF19' ) ){
                                        c = (char)(c - '\uFF10' + KEY_DIR_SHARP);
                                    }else if( ( c >= '\uFF21' && c <= '\uFF3A' ) ){ 	// Ａ～Ｚ
									    c = (char)(c - '\uFF21' + 'A');
                                    }else if( ( c >= '\uFF41' && c <= '\uFF5a' ) ){ 	// ａ～ｚ
                                        c = (char)(c - '\uFF41' + 'a');
						            }else if( c == '\uFF0C' ){ 	// ，
                                        c = ',';
                                    }else if( c == '\uFF1D' ){	// ＝
                                        c = '=';
                                    }
									    // Only ASCII letters, digits, ',' and '=' pass; every
									    // other character is dropped, including spaces and '-', so
									    // a negative number loses its sign.
									    if( ( ( c >= '0' && c <= '9') || ( c >= 'A' && c <= 'Z') || 
											     ( c >= 'a' && c <= 'z') || 
											     ( c == ',' || c == '=') ) ){
										    // Characters before the first '=' build the label;
										    // that '=' moves the label into work_str, and the
										    // characters after it build values.
										    if( work_str == string.Empty ){
											    if( c != '=' && c != ' ' ){
												    work_buf.Append( c );
											    }else if( c == '=' ){
												    work_str = work_buf.ToString();
                                                    work_buf.Length = 0;
											    }
										    }else{
											    if( c != ' ' && c != ',' && c != '\t' && c != '\r' && c != '\n' && c != 0 ){
												    work_buf.Append( c );
											    }
											    // Since '\n' and 0 never pass the filter above, only
											    // a comma closes a value here; the last value on the
											    // line is flushed after the loop.
											    if( c == ',' || c == 0 || c == '\n' ){
												    if( w < work_tbl.Length ){
													    try {
                                                            // A field that does not parse as an int, such as an
                                                            // empty field from ',,' or one holding letters, is
                                                            // stored as 0 but still uses a slot.
                                                            work_tbl[w] = int.Parse(work_buf.ToString());
                                                        }catch( Exception ){
                                                            work_tbl[w] = 0;
                                                        }
													    w++;
                                                        work_buf.Length = 0;
												    }
											    }
										    }
									    }
							    }
							    // A line with no '=' leaves work_str empty and uses no ver_data
							    // slot. Example: "HP=10,20" gives label "HP", value_cnt 2, and
							    // values 10 and 20.
							    if( work_str != string.Empty ){
								    // A trailing comma leaves the buffer empty, so it adds no
								    // extra 0 at the end of the line.
								    if( work_buf.Length > 0 ){
									    if( w < work_tbl.Length ){
                                            try {
                                                work_tbl[w] = int.Parse(work_buf.ToString());
                                            }catch( Exception ){
                                                work_tbl[w] = 0;
                                            }
                                            w++;
									    }
								    }
								    ver_data[j].label = work_str;
								    ver_data[j].value_cnt = w;
								    for( i=0; i<w; i++ ){
									    ver_data[j].value[i] = work_tbl[i];
								    }
								    j++;
							    }
						    }
				    }
			    }finally{
				    if( strR != null ){
					    strR.Close();
					    strR.Dispose();
				    }
			    }
                }
            }

        // チケットの初期化
        private void InitTicket( GameLib app ) {
            // The saved slot is cleared first; after that every array is zeroed, so AddTicket
            // below reads a count of 0.
            app.sys_save[142] = 0;

            for( int i=0; i<app.ticket_hensu.Length; i++ ){ 
                app.ticket_hensu[i] = 0;
            }
            for( int i=0; i<app.ticket_hensuD1.Length; i++ ){
                app.ticket_hensuD1[i] = 0;
            }
            for( int i=0; i<app.ticket_hensuD2.Length; i++ ){
                app.ticket_hensuD2[i] = 0;
            }
            // Adding 0 stores a count of 0 in sys_save[142], in its offset form, and saves
            // sys_save; SetTicket then refills the arrays from that slot.
            AddTicket( app, 0 );
            SetTicket( app );
        }

        // チケット枚数の取得
        public int GetTicket( GameLib app ) {
            // Only ticket_hensu[KEY_DIR_3] is read; AddTicket and SetTicket keep the other copies
            // in step with it.
            return app.ticket_hensu[KEY_DIR_3];
        }

        // チケットの枚数の加算
        private void AddTicket( GameLib app, int value ) {
            // The result is capped at 99 at the top only; a negative value lowers the count with
            // no floor. Example: 95 plus 10 gives 105, which is stored as 99.
            int w_tcc = GetTicket( app ) + value;
            sbyte ww_tcc = (w_tcc <= 99) ? (sbyte)w_tcc : (sbyte)99;

            for( int ii=0; ii<app.ticket_hensu.Length; ii++ ){
                app.ticket_hensu[ii] = ww_tcc;
            }
            for( int ii=0; ii<app.ticket_hensuD1.Length; ii++ ){
                app.ticket_hensuD1[ii] = ww_tcc;
            }
            // ticket_hensuD2 is not set to the count but shifted by value, so it keeps the random
            // offset that SetTicket gave it.
            for( int ii=0; ii<app.ticket_hensuD2.Length; ii++ ){
                app.ticket_hensuD2[ii] += (sbyte)value;
            }
            // sys_save[142] holds the capped count plus KEY_DIR_9, and SetTicket subtracts the
            // same constant. sys_save is then saved through data_idx_save.
            app.sys_save[142] = (sbyte)(ww_tcc + KEY_DIR_9);
            data_idx_save( app, app.sys_save, 0, 0, 320 );
        }

        // チケットの枚数の設定
        private void SetTicket( GameLib app ) {
            // Rebuilds the in-memory copies from the saved slot, so it must run after sys_save has
            // been loaded.
            sbyte ww_tcc = (sbyte)(app.sys_save[142] - KEY_DIR_9);

            for( int ii=0; ii<app.ticket_hensu.Length; ii++ ){
                app.ticket_hensu[ii] = ww_tcc;
            }
            for( int ii=0; ii<app.ticket_hensuD1.Length; ii++ ){
                app.ticket_hensuD1[ii] = ww_tcc;
            }
            for( int ii=0; ii<app.ticket_hensuD2.Length; ii++ ){
                // D2 gets fresh srnd(app) % 99 values instead of the count.
                app.ticket_hensuD2[ii] = (sbyte)(srnd( app ) % 99);
            }
            app.ticket_hensu[KEY_DIR_3] = ww_tcc;
        }


        // 課金数データ初期化
        private void kakin_dat_init( GameLib app ) {
            // Zeroes the four charge arrays in memory only; nothing is saved.
            int i;
            for( i=0; i<app.kakin_hensu.Length; i++ ){
                app.kakin_hensu[i] = 0;
            }

            for( i=0; i<app.kakin_hensuD.Length; i++ ){
                app.kakin_hensuD[i] = 0;
            }
            for( i=0; i<app.kakin_hensuD2.Length; i++ ){
                app.kakin_hensuD2[i] = 0;
            }
            for( i=0; i<app.kakin_hensuD3.Length; i++ ){
                app.kakin_hensuD3[i] = 0;
            }
        }

        // 課金数データ読み込み
        public void kakin_dat_read( GameLib app ){
            // Loads kakin_hensu from data slot 5. The count sits at index 0 XOR 273, and every
            // reader here undoes it with the same XOR; for example, a count of 5 is held as 276.
            data_idx_load_short( app, app.kakin_hensu, 5, app.kakin_hensu.Length * 2 );    // 課金数
            int err_val = sint_get( app, app.kakin_hensu, 0 ) ^ 273;

            int i;
            // kakin_hensuD gets the plain count at every second index. D2 and D3 start from
            // srnd(app) % 10000, and later calls only add changes to them.
            for( i=0; i<app.kakin_hensuD.Length / 2; i++ ){
                sint_set( app, app.kakin_hensuD, i * 2, err_val );
            }
            for( i=0; i<app.kakin_hensuD2.Length / 2; i++ ){
                sint_set( app, app.kakin_hensuD2, i * 2, srnd( app ) % 10000 );
            }
            for( i=0; i<app.kakin_hensuD3.Length / 2; i++ ){
                sint_set( app, app.kakin_hensuD3, i * 2, srnd( app ) % 10000 );
            }
        }

        // 課金数データ取得
        private int kakin_dat_get( GameLib app ) {
            return sint_get( app, app.kakin_hensu, 0 ) ^ 273;
        }

        // 課金数データ加算
        // num:加算数
        // save_flg:0=セーブしない 1=セーブする
        private void kakin_dat_add( GameLib app, int num, int save_flg ) {
            // The result is capped at 99999; for example, 99990 plus 20 gives 100010, which is
            // stored as 99999. There is no lower cap for negative num.
            int old_val = sint_get( app, app.kakin_hensu, 0 ) ^ 273;
            int new_val = old_val + num;
            if( new_val > 99999 ){
                new_val = 99999;
            }
            sint_set( app, app.kakin_hensu, 0, new_val ^ 273 );
            if( save_flg != 0 ){
                data_idx_save_short( app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length );  // 課金数
            }

            int i;
            // The mirrors are updated even when save_flg is 0, so they follow the count in memory
            // rather than the saved one.
            for( i=0; i<app.kakin_hensuD.Length / 2; i++ ){
                sint_set( app, app.kakin_hensuD, i * 2, new_val );
            }
            for( i=0; i<app.kakin_hensuD2.Length / 2; i++ ){
                sint_add( app, app.kakin_hensuD2, i * 2, num );
            }
            for( i=0; i<app.kakin_hensuD3.Length / 2; i++ ){
                sint_add( app, app.kakin_hensuD3, i * 2, num );
            }
        }

        // 課金数データ設定
        // num:設定値
        // save_flg:0=セーブしない 1=セーブする
        public void kakin_dat_set( GameLib app, int num, int save_flg ) {
            // old_val is read before the overwrite so that D2 and D3 can be shifted by the change;
            // for example, going from 300 to 120 adds -180. Unlike kakin_dat_add, num is not
            // capped.
            int old_val = sint_get( app, app.kakin_hensu, 0 ) ^ 273;
            int new_val = num;
            sint_set( app, app.kakin_hensu, 0, new_val ^ 273 );
            if( save_flg != 0 ){
                data_idx_save_short( app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length );  // 課金数
            }

            int i;
            for( i=0; i<app.kakin_hensuD.Length / 2; i++ ){
                sint_set( app, app.kakin_hensuD, i * 2, new_val );
            }
            for( i=0; i<app.kakin_hensuD2.Length / 2; i++ ){
                sint_add( app, app.kakin_hensuD2, i * 2, new_val - old_val );
            }
            for( i=0; i<app.kakin_hensuD3.Length / 2; i++ ){
                sint_add( app, app.kakin_hensuD3, i * 2, new_val - old_val );
            }
        }

        // 課金データチェック
        // chk:差し引く値
        private int kakin_dat_cmp( GameLib app, int chk ) {
            // Returns the plain count minus chk, so a result of 0 or more means the count reaches
            // chk; for example, count 50 with chk 80 gives -30.
            int kk = sint_get( app, app.kakin_hensu, 0 ) ^ 273;
            kk -= chk;
            return kk;
        }

        // マップ画像読込み解放
        public void map_img_free( GameLib app ) {
            image_delete( app, KEY_DIR_25 );	    // map1
            image_delete( app, KEY_DIR_17 );	    // sys00
            image_delete( app, KEY_DIR_19 );	    // sys08
            image_delete( app, KEY_DIR_30 );	    // sys01
            image_delete( app, 58 );	            // sys04
            image_delete( app, 59 );	            // sys05
            image_delete( app, 60 );	            // sys06
            image_delete( app, 61 );               // レーダーマップ
            image_delete( app, KEY_DIR_ANA_ALL3 );	// ana_all3
            // app_image_delate runs only in the KEY_DIR_SC_DN phase, the same phase in which
            // map_img_set calls app_image_load.
            if( app.gamPha == KEY_DIR_SC_DN ) {
                app_image_delate( app );
            }
            image_delete( app, KEY_DIR_21 );	    // sys02
            image_delete( app, KEY_DIR_22 );	    // sys03
            image_delete( app, KEY_DIR_MENU );	    // sys07
            image_delete( app, KEY_DIR_ASTER );	    // sys09
            // The same phase test gates the character map step in map_img_set; the extra images in
            // the inner block are freed only for KEY_DIR_27.
            if( app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27 ) {	// 一覧マップ読込み時と神殿マップ読込み時
                image_delete( app, 0 );           // charmap0
                image_delete( app, KEY_DIR_SC_UP );        // charmap1
                image_delete( app, 11 );           // charmap2
                image_delete( app, KEY_DIR_MOVE );        // charmap3
                image_delete( app, KEY_DIR_ANA_ALL2 );        // ana_all2
                image_delete( app, KEY_DIR_ANA_ALL );        // ana_all1
                image_delete( app, 57 );           // mapset
                if( app.gamPha == KEY_DIR_27 ) {	// 神殿マップ読込み時
                    image_delete( app, 1 );	   // map3
                    image_delete( app, 2 );	   // map4
                    image_delete( app, KEY_DIR_14 );	   // map5
                    image_delete( app, KEY_DIR_29 );	   // mapset1
                    image_delete( app, KEY_DIR_13 );	   // data3
                }
            }
            // The loop covers one font; its texture was placed in tex_tbl[199] by map_img_set, so
            // that entry is cleared together with the asset.
            for( int ii=0; ii<1; ii++ ){
                Resources.UnloadAsset( tex_font_res[ii] );
                tex_font_res[ii] = null;
                tex_tbl[199 + ii] = null;
            }
            // Collecting twice around WaitForPendingFinalizers also frees objects that finalizers
            // release; UnloadUnusedAssets then drops Unity assets that nothing references.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        // png画像とフォントの読込み
        // ret:　0=読込み中 1=読込み完了
        public int map_img_set( GameLib app ) {
            // Each call does only the step chosen by map_img_set_cnt and returns 1;
            // map_img_set_cnt is not changed here.
            int i, ret = 0;

            if( map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT ) {
                for( i=0; i<1; i++ ){
                    string str = "font/ume-tgc5_" + i + "_hi";
                    tex_font_res[i] = Resources.Load( str ) as Font;
                    // The font material's main texture is stored at tex_tbl[199], the entry that
                    // map_img_free clears.
                    tex_tbl[199 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
                }
                ret = 1;
            }else if( map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU ) {
                image_ptn_set_name_png( app, "set", KEY_DIR_17, sys00_ptn, 0, 5, KEY_ALL_WORK_IDX );						// sys00.png
                image_ptn_set_name_png( app, "set", KEY_DIR_19, sys08_ptn, 515, KEY_DIR_11, KEY_ALL_WORK_IDX );	        // sys08.png
                image_ptn_set_name_png( app, "set", KEY_DIR_30, sys01_ptn, 400, 6, KEY_ALL_WORK_IDX );					    // sys01.png
                image_ptn_set_name_png( app, "set", 58, sys04_ptn, 495, KEY_DIR_6, KEY_ALL_WORK_IDX );	                // sys04.png
                image_ptn_set_name_png( app, "set", 59, sys05_ptn, 498, KEY_DIR_7, KEY_ALL_WORK_IDX );	                // sys05.png
                image_ptn_set_name_png( app, "set", 60, sys06_ptn, 511, KEY_DIR_8, KEY_ALL_WORK_IDX );	                // sys06.png
                image_ptn_set_name_png( app, "set", 61, null, -1, KEY_DIR_9, KEY_ALL_WORK_IDX );					        // レーダーマップ
                image_ptn_set_name_png( app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX );     		    // map1
                if( app.gamPha == KEY_DIR_SC_DN ) {
                    app_image_load();
                }
                menu_bup_img_set( app );  // ポーズメニュー
                ret = 1;
            }else if( map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU ) {
                if( app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27 ) {	// 一覧マップ読込み時と神殿マップ読込み時
                    // scr_hensu[299] selects the character map set and also the char font:
                    // KEY_DIR_18 when it is 0 or less, USER_KEY_BUTTON_MAX otherwise.
                    map_chr_img_set( app, app.scr_hensu[299] );
                    if( app.scr_hensu[299] <= 0 ) {
                        char_font_set( app, KEY_DIR_18 );
                    } else {
                        char_font_set( app, USER_KEY_BUTTON_MAX );
                    }
                    gctrl_map_png_set( app, app.scr_hensu[299], app.scr_hensu[300] );
                    if( app.gamPha == KEY_DIR_27 ) {
                        // The temple map image is picked from world_map_img_tbl by the current
                        // world index.
                        image_ptn_set_name_png( app, "set", 1, null, -1, world_map_img_tbl[get_now_world(app)], KEY_ALL_WORK_IDX );	// map3、神殿マップ画像セット
                    }
                }
                ret = 1;
            }
            GC.Collect();           // 開放されていないオブジェクトがあったら解放を行なう
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets(); // 未使用のオブジェクトがあった場合の解放

            // ret stays 0 only when map_img_set_cnt matches none of the three steps. After ten
            // such calls in a row it returns 1 anyway, so an unknown step cannot stall loading,
            // and any successful step clears reset_cnt.
            if( ret == 0 ) {     // リセット処理
                app.reset_cnt++;
                if( app.reset_cnt >= 10 ) {
                    app.reset_cnt = 0;
                    ret = 1;
                }
            }else{
                app.reset_cnt = 0;
            }
            return ret;
        }

        // iCade機能設定初期化
        private void icade_config_init( GameLib app ) {
            // Setting _selNum to -1 makes the next icade_config_ctrl call take its first-frame
            // path, which places the cursor from selOption.
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.selOption = 0;
            shared_data._selNum = -1;
            icade_active = true;
        }

        // iCade機能設定
        private void icade_config_ctrl( GameLib app ) {
            shared_data.key_spr_not_draw = 0;

            int i, j;
            int x, y, szx, szy;
            int txt_cx;
            int txt_dis_x = 300;
            int cmd_pos_x;
            int cmd_pos_y;
            int col;
            int bak_col;

            __setColor( app, 0xffffff );
            if(japan){
                drawString_sub( app, "iCade 設定", screen_width / 2, KEY_DIR_10, 1 );
            }else{
                drawString_sub( app, "iCade Setting", screen_width / 2, KEY_DIR_10, 1 );
            }

            // The window position and size are multiples of 8: 176,80 with a size of 608 by 240.
            x = 22 * 8;
            y = 10 * 8;
            szx = 76 * 8;
            szy = 30 * 8;
            window_draw3( app, x, y, szx, szy, 8 );
            if( shared_data.menu_select_flg != 0 ) {
                shared_data.menu_select_flg = 0;
            }

            // id_chk_flg is 0 for no change, 1 for the first frame after init, and 2 when the
            // cursor has moved.
            int id_chk_flg = 0;

            //　ボタン数選択
            if( shared_data._selNum == -1 ) {
                shared_data._selNum = app.selOption;
                id_chk_flg = 1;

                check_dem_key_csr_pos_set( shared_data._selNum, -1 );
            }
            if( id_chk_flg == 0 ) {
                // On later frames icade_opt_chk can move _selNum; a value different from selOption
                // counts as a cursor move, which plays a sound and leads to a save below.
                icade_opt_chk( icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl );
                if( app.selOption != shared_data._selNum ) {
                    id_chk_flg = 2;
                    snd_req_sub( app, KEY_DIR_9, 1 );
                }
            }
            app.selOption = shared_data._selNum;

            // The option values live in sys_save from index 101, and selOpt is an offset from this
            // base.
            int syssave_idx_base = 101;

            // The flat selOption is split into its row (selOptIdx), its sys_save offset (selOpt)
            // and the choice within the row (selOptNum).
            selOpt_selOptNum_set( app, app.selOption, syssave_idx_base, icade_opt_idx_cnt, icade_opt_syssave_idx );

            if( id_chk_flg != 0 ) {
                int eiei = icade_opt_typ_tbl[app.selOptIdx];
                // On the first frame, an on/off row adds its stored value so the cursor starts on
                // the saved choice; for example, selOption 0 with a stored 1 becomes 1, the ON
                // choice of a two-choice first row.
                if( id_chk_flg == 1 ) {
                    switch( eiei ) {
                    case 0:
                        app.selOption += app.sys_save[syssave_idx_base + app.selOpt];
                        break;
                    case 1:
                        break;
                    }
                    shared_data._selNum = app.selOption;
    
                    selOpt_selOptNum_set( app, app.selOption, syssave_idx_base, icade_opt_idx_cnt, icade_opt_syssave_idx );
                }else{
                    // After a move, the choice index of an on/off row is written to sys_save and
                    // saved; type-1 rows are not written here.
                    switch( eiei ) {
                    case 0:
                        app.sys_save[syssave_idx_base + app.selOpt] = (sbyte)app.selOptNum;
                        break;
                    case 1:
                        break;
                    }
                    data_idx_save( app, app.sys_save, 0, 0, 320 );
                }

                check_dem_key_csr_pos_set( shared_data._selNum, -1 );
            }

            cmd_pos_y = 0;
            int spr_idx = 0;
            int txt_cy;

            txt_cx = 26 * 8;
            txt_cy = 14 * 8;

            int dis_y = 60;
            int setNum;
            // Three rows are drawn. Each choice is registered through sys_key_req with id 14 +
            // spr_idx in drawing order, so that order must match the order of selOption.
            for( i=0; i<3; i++ ){
                setNum = app.sys_save[icade_opt_syssave_idx[i]];
                __setColor( app, 0xfcff00 );
                if(japan){
                    drawString( icade_opt_str[i], txt_cx, txt_cy, -1, 1 );
                }else{
                    drawString( eng_icade_opt_str[i], txt_cx, txt_cy, -1, 1 );
                }

                for( j=0; j<icade_opt_idx_cnt[i]; j++ ){
                    col = 100;
                    switch( icade_opt_typ_tbl[i] ) {
                    case 0:
                        szx = 100;
                        szy = 60;
                        // Type-0 choices are 100 by 60 boxes placed 128 pixels apart. The choice
                        // not in effect is drawn grey: OFF when setNum is non-zero, ON when it is
                        // zero.
                        x = txt_cx + txt_dis_x + 128 * j;
                        y = txt_cy - KEY_DIR_2;
                        cmd_pos_x = x + szx / 2;
                        cmd_pos_y = 11;
                        __setColor( app, 0xffffff );
                        if( check_dim_key_csr_x == j && check_dim_key_csr_y == i ) {
                            col = icade_col_par_get( 0 );
                            __setColor( app, icade_fnt_col_get( 0 ) );                  // 選択されている
                        }
                        bak_col = 0;
                        if( j == 0 ) {
                            if( setNum != 0 ) {
                                bak_col = 1;
                                __setColor( app, 0x808080 );
                            }
                            if(japan){
                                drawString_sub( app, "OFF", cmd_pos_x, txt_cy, 1 );
                            }else{
                                drawString_sub( app, "Off", cmd_pos_x, txt_cy, 1 );
                            }
                        }else{
                            if( setNum == 0 ) {
                                bak_col = 1;
                                __setColor( app, 0x808080 );
                            }
                            if(japan){
                                drawString_sub( app, "ON", cmd_pos_x, txt_cy, 1 );
                            }else{
                                drawString_sub( app, "On", cmd_pos_x, txt_cy, 1 );
                            }
                        }
                        break;
                    case 1:
                        szx = 228;
                        szy = 60;
                        x = txt_cx + txt_dis_x;
                        y = txt_cy - KEY_DIR_2;
                        cmd_pos_x = x + szx / 2;
                        cmd_pos_y = KEY_DIR_SC_UP;
                        __setColor( app, 0xffffff );
                        if( check_dim_key_csr_x == j && check_dim_key_csr_y == i ) {
                            __setColor( app, icade_fnt_col_get( 0 ) );                  // 選択されている
                        }
                        // Type-1 rows read button names from index setNum-4, so only stored values
                        // 4 to 11 show text; other values draw no text but still register a box.
                        if( setNum >= 4 && setNum <= 11 ) {
                            if(japan){
                                drawString_sub( app, icade_opt_btn_str[setNum-4], cmd_pos_x, txt_cy, 1 );
                            }else{
                                drawString_sub( app, eng_icade_opt_btn_str[setNum-4], cmd_pos_x, txt_cy, 1 );
                            }
                        }
                        break;
                    }

                    sys_key_req_num_tag( spr_idx, cmd_pos_y );
                    sys_key_req( 14 + spr_idx, x, y, szx, szy, 1, 1 );
                    spr_idx++;
                }
                txt_cy += dis_y;
            }

            menu_ckpt_item_draw( app, 0, 8, KEY_DIR_4, 2, 0, 8 );
            // Soft key 1 leaves the screen: the cursor is cleared, the phase becomes KEY_DIR_3,
            // and icade_active follows the first option stored at sys_save[101].
            if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                snd_req_sub( app, KEY_DIR_10, 1 );
                app.selOption = app.selOpt = 0;
                app.gamPha = KEY_DIR_3;

                if( app.sys_save[101] != 0 ){
                    icade_active = true;
                }else{
                    icade_active = false;
                }
            }
        }

        // iCade機能設定 selOption変数からselOpt、selOptNum変数を作る
        // selOption:判定対象値
        // bseidx:syssaveインデクス計算用底値
        // idx_cnt_tbl:本関数内、内部取得用
        // syssave_idx_tbl:本関数内、内部取得用
        private void selOpt_selOptNum_set( GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl ) {
            // Walks the per-row choice counts until selOption falls inside a row; for example,
            // counts 2,1,1 with selOption 2 stop at row 1 with isum 2, giving selOptIdx 1 and
            // selOptNum 0. selOption must be below the total of the counts, or the walk runs past
            // the table.
            int idx = 0;
            int isum, idxv;
            isum = idxv = 0;
            while( true ) {
                idxv = idx_cnt_tbl[idx];
                if( selOption < isum + idxv ) {
                    break;
                }
                isum += idxv;
                idx++;
            }
            int syssave_idx = syssave_idx_tbl[idx];
            app.selOptIdx = idx;
            app.selOpt = syssave_idx - bseidx;
            app.selOptNum = selOption - isum;
        }

    #region 経過時間カウント

        // 現在の時間の取得
        // ゲームの時間を使う場合
        private System.DateTime getGameDateTime() {
            // Turns the game clock into a DateTime at a fixed base plus the elapsed time; the
            // value is divided by 1000, so only whole seconds are kept. Example: 3,723,000 becomes
            // 1 h 2 m 3 s after the base.
            GameLib app = gameLibWork;

            DateTime current;
            TimeSpan timeElapsed;
            long nowtime;
            // 現在ゲーム時間取得
            nowtime = now_get_game_time( app );
            nowtime /= 1000;
            int h = (int)(nowtime / 3600);
            nowtime %= 3600;
            int m = (int)(nowtime / 60);
            int s = (int)(nowtime % 60);
            current = new DateTime(2017, 4, 1, 0, 0, 0);
            // 時間の加算
            timeElapsed = new TimeSpan( h, m, s );
            current += timeElapsed;
            return current;
        }

        // 植樹時間取得
        // 指定インデックス
        // mode:0(時間),1(分),2(秒)
        private int getUekiSyuukakuTimeIdx( int idx, int mode ){
            // The table entries are in minutes, as getUekiSyuukakuTime expects.
            int mintes = ueki_syuukaku_time[idx];
            return getUekiSyuukakuTime( mintes, mode );
        }
        // 植樹時間取得
        // 全指定インデックス
        // mode:0(時間),1(分),2(秒)
        private int getUekiSyuukakuTime( int time, int mode ){
            // The input is in minutes. Mode 0 divides by 60 and truncates, mode 2 multiplies by
            // 60, and mode 1 or any other mode returns the value unchanged; for example, 90 gives
            // 1, 90 and 5400.
            switch( mode ){
            case 0: // 時間
                time /= 60;
                break;
            case 2: // 秒
                time *= 60;
                break;
            }
            return time;
        }

        // 植樹時間設定
        private void set_ueki_time( GameLib app, int ueki_idx ){
            System.DateTime dt = getGameDateTime();
            // Each of the six planting slots keeps its start time in six scr_hensu blocks spaced 6
            // apart: year at 3554+idx, then month, day, hour, minute and second. ueki_idx must be
            // 0 to 5 to stay inside its block.
            app.scr_hensu[3554+ueki_idx] = (short)(dt.Year);
            app.scr_hensu[3560+ueki_idx] = (short)(dt.Month);
            app.scr_hensu[3566+ueki_idx] = (short)(dt.Day);
            app.scr_hensu[3572+ueki_idx] = (short)(dt.Hour);
            app.scr_hensu[3578+ueki_idx] = (short)(dt.Minute);
            app.scr_hensu[3584+ueki_idx] = (short)(dt.Second);
        }
        // 成長剤の使用
        private void use_seichouzai( GameLib app, int ueki_idx ){
            // The slot must already hold a valid time from set_ueki_time, or the DateTime
            // constructor throws.
            System.DateTime dt = new DateTime( (int)app.scr_hensu[3554+ueki_idx], (int)app.scr_hensu[3560+ueki_idx], (int)app.scr_hensu[3566+ueki_idx], (int)app.scr_hensu[3572+ueki_idx], (int)app.scr_hensu[3578+ueki_idx], (int)app.scr_hensu[3584+ueki_idx] );
            // Moving the start back one day makes a full day appear elapsed, and ueki_time_get
            // then reports 0 remaining.
            dt = dt.AddDays(-1);
            app.scr_hensu[3554+ueki_idx] = (short)(dt.Year);
            app.scr_hensu[3560+ueki_idx] = (short)(dt.Month);
            app.scr_hensu[3566+ueki_idx] = (short)(dt.Day);
            app.scr_hensu[3572+ueki_idx] = (short)(dt.Hour);
            app.scr_hensu[3578+ueki_idx] = (short)(dt.Minute);
            app.scr_hensu[3584+ueki_idx] = (short)(dt.Second);
        }
        // ゲーム内の時刻を取得して、調査中の植樹の経過時間をチェック
        // 植樹した日時が現在より後の場合、現在の日時に設定し直す
        public void ueki_time_reset_chk( GameLib app ) {
            int i;
            TimeSpan ts;
            System.DateTime newDate = getGameDateTime();
            // Only slots with scr_hensu[3530+i] equal to 1 and scr_hensu[3536+i] at least
            // KEY_DIR_10 are checked.
            for( i=0; i<6; i++ ){
                if( app.scr_hensu[3530 + i] == 1 && app.scr_hensu[3536 + i] >= KEY_DIR_10 ) {
                    DateTime oldDate = new DateTime( (int)app.scr_hensu[3554+i], (int)app.scr_hensu[3560+i], (int)app.scr_hensu[3566+i], (int)app.scr_hensu[3572+i], (int)app.scr_hensu[3578+i], (int)app.scr_hensu[3584+i] );
                    // 経過時間
                    ts = newDate - oldDate;
                    // A start time later than the game clock, such as after the clock went back,
                    // is reset to now, which restarts that timer.
                    if( ts.TotalSeconds < 0 ) {
                        set_ueki_time( app, i );
                    }	
                }
            }
        }

        // ゲーム内の時間で、どれだけ植樹した時間から経過しているかの時間を取得
        // 1日以上経過していたら、0を返す
        private int ueki_time_get( GameLib app, int ueki_idx, int mode ) {	// 植樹の経過時間の取得（ゲーム時間使用）
            // Returns the time remaining, not the time elapsed: the period minus the elapsed time,
            // as whole hours, minute of the hour or second of the minute, with negatives clamped
            // to 0. Example: a 90-minute period with 30 min 20 s elapsed gives 0, 59 and 40.
            int work = 0;
            TimeSpan ts;
            System.DateTime oldDate = new DateTime( (int)app.scr_hensu[3554+ueki_idx], (int)app.scr_hensu[3560+ueki_idx], (int)app.scr_hensu[3566+ueki_idx], (int)app.scr_hensu[3572+ueki_idx], (int)app.scr_hensu[3578+ueki_idx], (int)app.scr_hensu[3584+ueki_idx] );
            System.DateTime newDate = getGameDateTime();
            ts = newDate - oldDate;
            // Once a day or more has passed, every mode returns 0, even for a period longer than a
            // day.
            if( ts.TotalDays >= 1 ) {
                work = 0;
            }else if( mode == 0 ) {           // 時間　切り捨て
                // When scr_hensu[3530+idx] is 3, the fixed TENSOU_KIKAN_TIME period is used;
                // otherwise the period is the table entry at scr_hensu[3536+idx] minus KEY_DIR_10.
                if( app.scr_hensu[3530+ueki_idx] == 3 ) {
                    work = (int)( ( getUekiSyuukakuTime(TENSOU_KIKAN_TIME,1) - ts.TotalMinutes ) / 60 );
                }else{
                    work = (int)( ( getUekiSyuukakuTimeIdx( app.scr_hensu[3536+ueki_idx]-KEY_DIR_10, 1 ) - ts.TotalMinutes ) / 60 );
                }
                if( work < 0 ){
                    work = 0;
                }
            }else if( mode == 1 ) {     // 分
                if( app.scr_hensu[3530+ueki_idx] == 3 ) {
                    work = ( (int)( getUekiSyuukakuTime(TENSOU_KIKAN_TIME,mode) - ts.TotalMinutes ) ) % 60;		// 移送機を使った場合
                }else{
                    work = ( (int)( getUekiSyuukakuTimeIdx( app.scr_hensu[3536+ueki_idx]-KEY_DIR_10, mode) - ts.TotalMinutes ) ) % 60;		// 植樹状態が調査中（種以上）の場合
                }
                if( work < 0 ){
                    work = 0;
                }
            }else if( mode == 2 ) {     // 秒
                if( app.scr_hensu[3530+ueki_idx] == 3 ) {                    // 移送機を使った場合
                    work = ( (int)( getUekiSyuukakuTime(TENSOU_KIKAN_TIME,mode) - ts.TotalSeconds ) ) % 60;
                }else{
                    work = ( (int)( getUekiSyuukakuTimeIdx(app.scr_hensu[3536+ueki_idx]-KEY_DIR_10, mode) - ts.TotalSeconds ) ) % 60;
                }
                if( work < 0) {
                    work = 0;
                }
            }
            return work;
        }

        // 現在のゲーム日時を保持する
        private void syuukaku_time_keep( GameLib app ) {
            DateTime dt = getGameDateTime();
            // Stores the year, month, day, hour and minute of game time as 2-byte fields at
            // sys_save 90 to 98 and saves them; seconds are not kept.
            bdat_set( app, app.sys_save, 90, (short)(dt.Year & 0xffff), 2 );
            bdat_set( app, app.sys_save, 92, (short)(dt.Month & 0xffff), 2 );
            bdat_set( app, app.sys_save, 94, (short)(dt.Day & 0xffff), 2 );
            bdat_set( app, app.sys_save, 96, (short)(dt.Hour & 0xffff), 2 );
            bdat_set( app, app.sys_save, 98, (short)(dt.Minute & 0xffff), 2 );
            data_idx_save( app, app.sys_save, 0, 0, 320 );
        }
        // ゲーム日時のエラーチェック（前回と比較して、マイナス１時間は巻き戻さない）
        private void syuukaku_time_err_chk( GameLib app ) {
            // A stored year of 0 means nothing has been kept yet, and the check is skipped.
            if( bdat_get( app, app.sys_save, 90, 2 ) != 0 ) {
                DateTime dt = new DateTime( bdat_get( app, app.sys_save, 90, 2 ), bdat_get( app, app.sys_save, 92, 2 ), bdat_get( app, app.sys_save, 94, 2 ), bdat_get( app, app.sys_save, 96, 2 ), bdat_get( app, app.sys_save, 98, 2 ), 0 );
                System.DateTime nowDate = getGameDateTime();
                // The stored time is reset to now only when game time is more than an hour behind
                // it; forward jumps and smaller gaps leave it unchanged.
                if( ( nowDate - dt).TotalHours < -1 ) {
                    syuukaku_time_keep( app );
                }	
            }
        }

        // ２の対数
        // ２の累乗数は対応、２の累乗数以外は切り捨てで戻す
        private int math_log(int dat) {
            // Gives the floor of log2: 8 gives 3 and 10 gives 3, while 1, 0 and negative values
            // give 0.
            int ret = 0;
            while( dat > 1 ){
                dat /= 2;
                ret++;
            }
            return ret;
        }

    #endregion

    #region ファイル取得シーケンス

        // ファイル取得シーケンス初期化
        private void file_down_init( GameLib app ) {
            // Call before file_down_set. Clearing the hash flag here makes chk_md5 compute digests
            // again.
            data_download_idx = 0;		        // ダウンロード中
            data_download_max = 0;		        // ダウンロードなし
            data_download_retry_cnt = 0;        // リトライカウント初期化
            data_download_progress = 0;         // プログレス初期化
            data_download_progress_add = 0;     // プログレス加算値初期化
            data_download_progress_time_out = 0;     // プログレス加算値初期化
            data_download_progress_keep = 0.0f;     // プログレス加算値初期化
            data_download_hash_chk_flg = 0;
            final_gage_len = 0;
        }
        // ファイル取得シーケンスセット
        private void file_down_set( GameLib app, string file_name ) {
            // Queues exactly one file; data_download_end_flg 0 means the transfer is still
            // running, and download_text is cleared for the new reply.
            data_download_max = 1;
		    coroutine_make_flg = 5;	// ダウンロードファイル名記録済みフラグ
            data_download_end_flg = 0;
            data_download_progress_add = 0;     // プログレスチェック用加算値リセット
            data_download_progress_time_out = 0; // プログレスチェック用加算値リセット
            data_download_progress_keep = 0.0f; // プログレスチェック用加算値リセット
            app.download_file_name = file_name;
            app.download_text = null;
        }
        // ファイル取得シーケンス　DL状態チェック
        // ret 0:ダウンロードなし 1:ファイル取得シーケンス中 2:ファイル取得シーケンス終了（成功） -1:リトライ上限でシーケンス終了（失敗）
        private int file_down_get_state( GameLib app ) {
            int ret_val = 0;
            // Without a queued file it returns 0. A queued file returns 1 until the end flag
            // changes, where 1 means success and any other non-zero value means failure.
            if( data_download_max > 0 ){
                ret_val = 1;
                if( data_download_end_flg != 0) {
                    data_download_progress_add = 0;     // プログレスチェック用加算値リセット
                    data_download_progress_time_out = 0; // プログレスチェック用加算値リセット
                    data_download_progress_keep = 0.0f; // プログレスチェック用加算値リセット
                    if( data_download_end_flg == 1 ){
                        data_download_retry_cnt = 0;
					    // Progress grows by 100 for each completed file.
					    data_download_progress += 100;  // プログレス
                        data_download_idx ++;
                        if( data_download_idx >= data_download_max ) {
                            ret_val = 2;                // データＤＬ完了
                        }else{
                            coroutine_make_flg = 5;     // 次のデータダウンロード
                        }
                        data_download_end_flg = 0;
                    }else{
                        // After a failure it calls GSYS.Sleep(1000) and re-arms the same file.
                        // Three retries are allowed, so the fourth failure in a row returns -1;
                        // later calls keep returning -1 while the flag stays set.
                        GSYS.Sleep( 1000 );
                        data_download_retry_cnt ++;
                        if( data_download_retry_cnt > 3 ){  // リトライ上限
                            ret_val = -1;
                        }else{
                            coroutine_make_flg = 5;			// ダウンロードファイル名記録済みフラグ
                            data_download_end_flg = 0;
                        }
                    }
                }
            }
            return ret_val;
        }

        // 対策ポイント：クラックされた端末かチェック
        // ret　true:クラックされている false:クラックされていない
        private bool isCracked() {
            return false;
        }

    #endregion

        // ゲームシステム　マップデータ描画(大)
        // idx:マップ番号
        // x,y:描画表示位置
        // ofsx,ofsy:マップの切り出し表示位置
        // szx,szy:マップの切り出し幅、高さ
        private void drawImageMap( GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy ) {
            int psx, psy, w;
            int drawStartX, drawStartY, drawEndY;

            // The visible range starts at the negated screen offset.
            drawStartX = -screen_ofx;
            drawStartY = -screen_ofy;
            drawEndY = app.scr_put_dot_size_y;

            // When zoomed, the range is widened by half a screen to the left, top and bottom so
            // that tiles near those edges still draw.
            if( layer_zoom[1] != 1f || zoom_normal_flg != 0 ){    // 神殿拡大表示
                drawStartX = -screen_ofx - screen_width / 2;
                drawStartY = -screen_ofy - screen_height / 2;
                drawEndY = drawEndY + screen_height / 2;
            }
            // A negative idx, or a tile wholly outside the range, returns without drawing.
            if( idx < 0 || x + szx < drawStartX || y + szy < drawStartY || y >= drawEndY ) {
                return;
            }

            psx = psy = 0;

            w = app.map_haba;
            int di = idx;
            int z = KEY_DIR_ANA_ALL;
            // Nothing is drawn until the all_img entry at KEY_DIR_ANA_ALL is set (not -1). Its low
            // 15 bits are kept as map_write_texture, and 0x8000 is added for spr_req_font_set.
            if( shared_data.all_img[z] != -1 ){
                shared_data.map_write_texture = shared_data.all_img[z] & 0x7fff;
                spr_req_font_set( shared_data.map_write_texture | 0x8000 );	// フォントをセットするための情報セット
			    // Tiles are 60-pixel cells with map_haba cells per row; for example, idx 7 with
			    // map_haba 5 reads from 120,60, plus ofsx and ofsy.
			    drawAtPointMapBuff_Write( shared_data.map_write_texture, x, y, psx + di % w * 60 + ofsx, psy + di / w * 60 + ofsy, szx, szy, 1 );
            }
	    }

        // ゲームシステム　マップデータ描画(小)
        // idx:マップ番号
        // x,y:描画表示位置
        // ofsx,ofsy:マップの切り出し表示位置
        // szx,szy:マップの切り出し幅、高さ
        private void drawImageMapSml( GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy ) {
            int psx, psy, w;
            // Uses only the unzoomed visible range, with no half-screen margin.
            if( idx < 0 || x + szx < -screen_ofx || y + szy < -screen_ofy || y >= app.scr_put_dot_size_y) {
                return;
            }
            int di = idx;
            psx = psy = 0;

            w = app.map_haba;

            int z = KEY_DIR_ANA_ALL;
            shared_data.map_write_texture = shared_data.all_img[z] & 0x7fff;
            spr_req_font_set( shared_data.map_write_texture | 0x8000 );	// フォントをセットするための情報セット
			// Uses the same 60-pixel source cell as drawImageMap, drawn at szx and szy divided by
			// mini_map_zoom; for example, 60 with a zoom of 4 draws 15 pixels, and the division
			// truncates.
			drawAtPointMapBuff_WriteScale( shared_data.map_write_texture, x, y, psx + di % w * 60 + ofsx, psy + di / w * 60 + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1 );
	    }
    }
