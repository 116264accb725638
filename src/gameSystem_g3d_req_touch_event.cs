/*
 * Part of the game system class that connects the game to Unity for 3D drawing and pointer input.
 * The 3D helpers move, rotate, scale, colour and animate scene objects that are looked up by index
 * in GSYS.cobj_data_obj, and they place the camera and its letterbox. drawLine appends one
 * coloured quad to the shared req_* draw queue. The 3D helpers use g3d_req_cnt as each object's
 * render queue and then raise it, so objects requested later draw after earlier ones. onTouchEvent
 * reads the back key and the mouse each frame, turns them into press, move and release events
 * through onTouchEventSub, and stores them in the static touch ring buffer for the game to read.
 */
using UnityEngine;
//
public partial class gameSystem{
//draw_object_wait用単純描画キュー
//同じ画像を2回読みに来た場合の対策
public string[] keep_read_tex_name = new string[200];
/// <summary>
/// Per scene object animation state, indexed by object number and counted in frames: M_animate2
/// plays frame st + tim, holds at ed when stop is nonzero, and loops when the loop flag is set.
/// </summary>
public short[] cobj_ani_tim;
public short[] cobj_ani_st;
public short[] cobj_ani_ed;
public short[] cobj_ani_stop;
public bool[] cobj_ani_loop_flg;
//
public int calac_key_x;
public int calac_key_y;
/// <summary>
/// Clamped pointer positions per pointer id (current, last released, first pressed); touch_pos_clr
/// sets slots 0 to 2 to -1, meaning no data.
/// </summary>
int[] touch_pos_x;
int[] touch_pos_y;
int[] last_touch_pos_x;
int[] last_touch_pos_y;
int[] first_touch_pos_x;
int[] first_touch_pos_y;
// Per battle background (keep_btl_field), the light on the fighters: r, g, b, a.
float[][] btl_chr_amb_light_col_tbl = { new float[] { 1f, 1f, 1f, 1f } };

//ここから下はAndroid版のみで本来は不必要な変数定義
public static int SYS_TOUCH_MAX = 128;	//1フレームの処理で最大処理できるタッチパネルeventの数
/// <summary>
/// Indexed as [bank, slot, field]: bank is sys_touch_swap, field 0 is the event type (0 press, 1
/// move, 2 release), and fields 1 and 2 are the canvas x and y.
/// </summary>
public static int[ , , ] sys_touch_on_buff = new int[ 3 , SYS_TOUCH_MAX , 3 ];	//画面タッチイベント
/// <summary>
/// Next slot to write in each bank; it wraps modulo SYS_TOUCH_MAX, so event 129 in one bank
/// overwrites slot 0.
/// </summary>
public static int[ ] sys_touch_on_cnt = new int[ 3 ];
/// <summary>
/// Pointer positions for this frame in virtual screen coordinates, after the view offset and scale
/// are taken out.
/// </summary>
public static int[ ] key_newx = new int[ 4 ];
public static int[ ] key_newy = new int[ 4 ];
public static int[ ] key_newidx = new int[ 4 ];	//finger_id
/// <summary>
/// One flag per pointer id, used while a press or release is being resolved to mark which ids take
/// part.
/// </summary>
public static int[ ] key_flgp = new int[ 3 ];
/// <summary>
/// Count of pointers treated as held; press events raise it, and a release sets it to the number
/// still held.
/// </summary>
public static long sys_key_old_cnt = 0;

//
void drawLine( Vector3 ver0 , Vector3 ver1 , Color col0 , Color col1 , float h ){
	// The world endpoints become viewport points here; below they become pixel coordinates with y
	// flipped so that 0 is the top of the screen.
	ver0 = gcam.GetComponent<Camera>().WorldToViewportPoint( ver0 );
	ver1 = gcam.GetComponent<Camera>().WorldToViewportPoint( ver1 );
	float x0 = ( float )( ver0.x * screen_width   ) ;
	float y0 = ( float )( ( 1f - ver0.y ) * screen_height ) ;
	float x1 = ( float )( ver1.x * screen_width   ) ;
	float y1 = ( float )( ( 1f - ver1.y ) * screen_height ) ;
	// Shifting by half a pixel and by half the height centres the quad's thickness on the line.
	x0 -= 0.5f ;
	x1 -= 0.5f ;
	y0 -= h/2f ;
	y1 -= h/2f ;


	// Length of the segment plus one pixel. For example, endpoints (100,100) and (103,104) give
	// sqrt(9+16)+1 = 6, so the quad is built along +x from x0 to x0+6.
	float w = ( float )System.Math.Sqrt( ( x1 - x0 )*( x1 - x0 ) + ( y1 - y0 )*( y1 - y0 ) )+1 ;
	float x1pt = x0 + w ;

	float y1pt = y0 + h ;
	// Angle of the segment in degrees, with y measured upward (y0-y1), used to turn the flat quad
	// onto the line.
	float r = ( float )( System.Math.Atan2( ( double )( y0-y1 ), ( double )( x1-x0 ) ) / (System.Math.PI/180.0f) );
	set_vert( req_vert[req_cnt] ,	x0 ,y0
					,x1pt	,y0
					,x1pt	,y1pt
					,x0	,y1pt	);
	if(r!=0){
		// The pivot is the start point before the half pixel and half height shifts, so the quad
		// turns about the line's start.
		roll_vert(	req_vert[req_cnt] ,r 	,	x0 +0.5f	 ,y0+(h/2.0f)	);
	}
	// Each rotated corner goes back to world space; corners 0 and 3 keep the start point's depth
	// and corners 1 and 2 keep the end point's depth.
	req_vert [ req_cnt ][0] = gcam.GetComponent<Camera>().ViewportToWorldPoint( new Vector3( req_vert[req_cnt][0].x/screen_width,1.0f -(req_vert[req_cnt][0].y/screen_height),ver0.z) );
	req_vert [ req_cnt ][1] = gcam.GetComponent<Camera>().ViewportToWorldPoint( new Vector3( req_vert[req_cnt][1].x/screen_width,1.0f -(req_vert[req_cnt][1].y/screen_height),ver1.z) );
	req_vert [ req_cnt ][2] = gcam.GetComponent<Camera>().ViewportToWorldPoint( new Vector3( req_vert[req_cnt][2].x/screen_width,1.0f -(req_vert[req_cnt][2].y/screen_height),ver1.z) );
	req_vert [ req_cnt ][3] = gcam.GetComponent<Camera>().ViewportToWorldPoint( new Vector3( req_vert[req_cnt][3].x/screen_width,1.0f -(req_vert[req_cnt][3].y/screen_height),ver0.z) );
	// The start corners take col0 and the end corners take col1, so the colour blends along the
	// line.
	req_col [ req_cnt ][0] = req_col [ req_cnt ][3] = col0	;
	req_col [ req_cnt ][1] = req_col [ req_cnt ][2] = col1	;
	req_vcnt[ req_cnt ] = 4;
	req_flg[ req_cnt ] = 0;
	// Appends the quad as a 4-vertex entry in the shared draw queue.
	req_cnt++;
}
//3D用

void g3d_req( GameObject gobj ){
	if( gobj != null ){
		// Moves the object and every descendant onto the camera's layer; GetComponentsInChildren
		// also returns the root itself.
		gobj.layer = cam_layer;
		int i , j, h;
		Transform[] children = gobj.GetComponentsInChildren<Transform>() ;
		h = children.Length;
		for (i = 0 ; i < h ; i++) {
			children[ i ].gameObject.layer= cam_layer;
		}
	  	Renderer[] rens = gobj.GetComponentsInChildren<Renderer>();
	  	h = rens.Length;
	  	for(i=0;i<h;i++){
			for(j=0;j<rens[i].materials.Length;j++){
				// Every material of every renderer takes the current request count as its render
				// queue, so an object requested later is drawn after this one. Reading materials
				// gives per-renderer material instances.
				rens[i].materials[j].renderQueue = ( int )g3d_req_cnt;
			}
		}
		g3d_req_cnt++;
	}
}
void g3d_del_req( GameObject gobj ){
	if( gobj != null ){
		// Undoes g3d_req: layer 20 and render queue 200 for the object, its descendants and all
		// their materials. The counter is not changed.
		gobj.layer = 20;
		int i , j, h;
		Transform[] children = gobj.GetComponentsInChildren<Transform>() ;
		h = children.Length;
		for (i = 0 ; i < h ; i++) {
			children[ i ].gameObject.layer= 20;
		}
	  	Renderer[] rens = gobj.GetComponentsInChildren<Renderer>();
	  	h = rens.Length;
	  	for(i=0;i<h;i++){
			for(j=0;j<rens[i].materials.Length;j++){
				rens[i].materials[j].renderQueue = 200;
			}
		}
	}
}
void g3d_col_set_chr( GameLib app , int chr_idx , float r , float g , float b , float a , int max_ofs ){
	// Tints the whole character. The -1 and empty name select the path that colours every
	// renderer.
	g3d_col_set_chr_sub( app , chr_idx , r , g ,b ,a , max_ofs , -1 , string.Empty );
}
void g3d_col_set_chr_sub( GameLib app , int chr_idx , float r , float g , float b , float a , int max_ofs , int hako_idx , string ren_name ){
	int sdw_obj_idx;
	int actnum;
        // Keeps the alpha as passed in, so btl_chr_alpha_now stores it without the light table's
        // scaling.
        float scr_alp = a;
	actnum = btl_area_chr_get( app, chr_idx );

	// Characters from index 6 + max_ofs up are enemies; their object number comes from their
	// battle slot. For example, actnum 5 with 3 players gives object 10. Allies use the object
	// number stored in scr_hensu.
	if( chr_idx >= 6 + max_ofs ){
		sdw_obj_idx = 8 + actnum - app.btl_ply_max;	//敵
	}else{
		sdw_obj_idx = app.scr_hensu[ 1050 + chr_idx ];	//	味方
	}
	//キャラクターの色を変更する
	if( ren_name == string.Empty ){
        	// Each channel is scaled by the light row for the current battle field. The table has
        	// one row, so keep_btl_field must be 0 here.
        	g3d_col_set( sdw_obj_idx ,new Color( btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 0 ] * r , btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 1 ] * g
                                                                                   , btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 2 ] * b , btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 3 ] * a	) );
	}else{
		g3d_col_set2( sdw_obj_idx , new Color( btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 0 ] * r , btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 1 ] * g
                                                                                   , btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 2 ] * b , btl_chr_amb_light_col_tbl[ ( int )app.keep_btl_field ][ 3 ] * a	) , ren_name );
	}
	//影の色を変更する
	if( max_ofs == 0 && app.shadow_use_flg == false ){
		if( chr_idx >= 6 + max_ofs ){
			sdw_obj_idx = 126 + actnum - app.btl_ply_max;	//敵
		}else{
			sdw_obj_idx = 118 + app.scr_hensu[ 1050 + chr_idx ];	//	味方
		}
		g3d_col_set( sdw_obj_idx , new Color( 1f , 1f , 1f , a*0.7f ) );
	}
	if( max_ofs == 0 ){
		app.btl_chr_alpha_now[ actnum ] = scr_alp;
	}
}
void g3d_col_set( int gobj_idx , Color col ){	//0721
	// Looks up the object by index; a null entry is skipped in g3d_col_set_sub.
	GameObject obj = GSYS.cobj_data_obj[ gobj_idx ];
	g3d_col_set_sub( obj, col);
}
void g3d_col_set_sub( GameObject obj , Color col ){
	if( obj != null ){
		int i , j , h;
		Renderer[] rend = obj.GetComponentsInChildren<Renderer>() ;
		h = rend.Length;
		for (i = 0 ; i < h ; i++) {
			int k =rend[ i ].materials.Length;
			for(j=0;j<k;j++){
				// Sets the colour on every material of every renderer under the object, including
				// the root.
				rend[ i ].materials[ j ].color = col;
			}
		}
	}
}
void g3d_col_set2( int gobj_idx , Color col , string ren_name ){	//0721
	GameObject obj = GSYS.cobj_data_obj[ gobj_idx ];
	g3d_col_set_sub2( obj, col , ren_name);
}
void g3d_col_set_sub2( GameObject obj , Color col , string ren_name ){
	if( obj != null ){
		int i , j , h;
		Renderer[] rend = obj.GetComponentsInChildren<Renderer>() ;
		h = rend.Length;
		for (i = 0 ; i < h ; i++) {
			// Only renderers whose name exactly matches ren_name are recoloured; the others keep
			// their colour.
			if( ren_name==rend[ i ].name ) {
				int k =rend[ i ].materials.Length;
				for(j=0;j<k;j++){
					rend[ i ].materials[ j ].color = col;
				}
			}
		}
	}
}
void g3d_animation( GameObject gobj , float time , bool loop ){	//0730 add
	if( gobj != null ){
		if( loop ){
			// Works on the state of the Animation's default clip. When looping, the time wraps by
			// the clip length; for example, 5 s on a 2 s clip becomes 1 s. Without looping, the
			// time is set as given.
			time%=gobj.GetComponent<Animation>()[ gobj.GetComponent<Animation>().clip.name ].length;
		}
		gobj.GetComponent<Animation>()[ gobj.GetComponent<Animation>().clip.name ].time = time;
	}
}
void M_animate2( int  cobj_num ){//0814
	// Frame to show is the start frame plus elapsed frames; with stop set it is held at the end
	// frame once reached.
	int time = cobj_ani_tim[ cobj_num ] + cobj_ani_st[ cobj_num ];
	if( ( cobj_ani_st[ cobj_num ] + cobj_ani_tim[ cobj_num ] >= cobj_ani_ed[ cobj_num ] ) && ( cobj_ani_stop[ cobj_num ] != 0 ) ) time = cobj_ani_ed[ cobj_num ];
	M_animate2_sub( cobj_num , time , cobj_ani_loop_flg[ cobj_num ] );
}
void M_animate2_sub( int cobj_num , int time , bool loop ){
	// Frames become seconds at 60 per second, so frame 90 is 1.5 s.
	float temp_time = ( float ) time/60.0f;
	g3d_animation( GSYS.cobj_data_obj[ cobj_num ], temp_time, loop );
}
void draw3d_start_sub(int x ,int y ,int w ,int h ,float c_near ,float c_far ){	//0722
	//前面の2D系の描画達をすでに発行している場合、これまでの2D描画は先にやりたい
	req_flush( 1 );	//Unityのバグ対応

	//2D系の描画から3D系の描画になる場合カメラの初期化やインデックスの初期化を呼ぶ必要がある
	g3d_req_init( x ,y ,w ,h ,c_near ,c_far );
}
void draw3d_start(int x ,int y ,int w ,int h ){
	// Default clip planes for 3D drawing: near -50, far 1000.
	draw3d_start_sub(x ,y ,w ,h ,-50.0f ,1000.0f );
}
void draw3d_end(){//0627add
	//前面の3D系の描画達をすでに発行している場合、3Dの描画は先にやりたい
	req_flush( 1 );	//Unityのバグ対応
	//3D系の描画から2D系の描画になる場合カメラの初期化やインデックスの初期化を呼ぶ必要がある
	g2d_req_init(1.0f);
}
Vector3 draw3d_camera_pos_get(){
	// Reads the live camera transform, so the result includes any shake added by draw3d_camera2.
	return gcam.GetComponent<Camera>().transform.position;
}
Quaternion draw3d_camera_rot_get(){
	return gcam.GetComponent<Camera>().transform.rotation;
}
Vector3 shake_cam_chk( Vector3 cam_vec ){
	if( cam_shake_flg == true ){
		// Frames are grouped in pairs, giving 4 phases over 8 calls: phase 0 raises y by 0.1,
		// phase 2 moves x by +0.2 and y by -0.1, and the other phases leave the position as it is.
		int shake_time = cam_shake_time/2 & 3;
		if(shake_time == 0 ){
			cam_vec.y+=0.1f;
		}else{
			if(shake_time == 2 ){
				cam_vec.x+=0.2f;
				cam_vec.y-=0.1f;
			}
		}
		cam_shake_time++;
	}else if( cam_shake_time2 != 0 ){
		// Second, weaker shake that counts cam_shake_time2 down to 0: when bit 1 of the counter is
		// clear, x and y each move by +0.01.
		int shake_time = cam_shake_time2 & 2;
		if(shake_time == 0 ){
			cam_vec.y+=0.01f;
			cam_vec.x+=0.01f;
		}else if( shake_time == 1 ){
			cam_vec.x-=0.01f;
			cam_vec.y-=0.01f;
		}
		cam_shake_time2--;
	}
	return cam_vec;
}
void cam_aspect_chk(){
	float view_aspect,cam_aspect;
	view_aspect  = (float)screen_height/(float)screen_width;
	// Resets the rect to full screen first, so pixelWidth and pixelHeight below give the whole
	// output size and not a previous letterbox.
	gcam.GetComponent<Camera>().rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
	cam_aspect = ( float )gcam.GetComponent<Camera>().pixelHeight/(float)gcam.GetComponent<Camera>().pixelWidth;

	// Ratios are height over width. For example, a 640x960 game (1.5) on a 1080x1920 output (about
	// 1.78) takes the else branch: the viewport height is about 0.844 and it is offset by about
	// 0.078, giving bars at the top and bottom.
	if( view_aspect > cam_aspect ){//カメラの左右に黒いバーを出す処理
		float viewport_width = cam_aspect/view_aspect ;
		gcam.GetComponent<Camera>().rect = new Rect ((1f - viewport_width) * 0.5f, 0.0f, viewport_width, 1);
	}else{//カメラの上下に黒いバーを出す処理
		float viewport_height = view_aspect/cam_aspect ;
		gcam.GetComponent<Camera>().rect = new Rect (0.0f, (1f - viewport_height) * 0.5f, 1.0f,viewport_height);
	}
}
void draw3d_camera2( Vector3 cam , Quaternion rot , Vector3 up , float fov ){
        gcam.GetComponent<Camera>().transform.position = shake_cam_chk( cam );
        gcam.GetComponent<Camera>().transform.up       = up;
        // Rotation is assigned after up, so it sets the final orientation.
        gcam.GetComponent<Camera>().transform.rotation = rot;
        gcam.GetComponent<Camera>().fieldOfView        = fov;
        cam_aspect_chk();
}
void draw3d_camera( Vector3 cam ,Vector3 look ,Vector3 up ){
	gcam.GetComponent<Camera>().transform.position = cam;
	gcam.GetComponent<Camera>().transform.up = up;
	gcam.GetComponent<Camera>().transform.LookAt( look );
}
void draw3d_camera( Matrix4x4 mat ){
	// Once set, this matrix stays in use for the camera's view until it is reset through Unity's
	// ResetWorldToCameraMatrix.
	gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
}
//移動
void M_postTranslate2( int cobj_num ,float x ,float y ,float z ){//0721
	if( GSYS.cobj_data_obj[ cobj_num ] != null ){
		// Sets an absolute world position; it does not add to the current one.
		GSYS.cobj_data_obj[ cobj_num ].transform.position = new Vector3( x , y , z );
	}
}
//回転
void M_postRotate2( int cobj_num ,float x ,float y ,float z ){
	Vector3 vec = new Vector3( x , y , z );
	if( GSYS.cobj_data_obj[ cobj_num ] != null ){
		// Adds this Euler rotation to the current one; M_postRotate below replaces the rotation
		// instead.
		GSYS.cobj_data_obj[ cobj_num ].transform.Rotate( vec );
	}
}
void M_postRotate( int cobj_num ,float x ,float y ,float z ){
	Vector3 vec = new Vector3( x , y , z );
	if( GSYS.cobj_data_obj[ cobj_num ] != null ){
		GSYS.cobj_data_obj[ cobj_num ].transform.rotation = Quaternion.Euler( vec );
	}
}
//拡大
void M_postScale( int cobj_num ,float x ,float y ,float z ){//0721
	Vector3 vec = new Vector3( x , y , z );
	if( GSYS.cobj_data_obj[ cobj_num ] != null ){
		// Sets the local scale directly; it does not multiply the current scale.
		GSYS.cobj_data_obj[ cobj_num ].transform.localScale = vec;
	}
}
void keep_read_tex_name_reset(){
	int i;
	// Clears all 200 remembered texture names, the full size of keep_read_tex_name.
	for( i = 0 ; i < 200 ; i++ ){
		keep_read_tex_name[ i ] = string.Empty;
	}
}
int hard_shadow_chk( int mode ){
	int ret = 0;
	return ret;
}
public void onTouchEvent() {
	int i , j , k;
	int old_int = 0;
	// Positions from the last frame are cleared first, so they hold only what this frame sets.
	touch_pos_clr();
	flick_end_flg = 0;
	int width = 0;
	int height = 0;
	icade_key_event_chk();
	bool keyAccept = false;
	int btl_auto_rtn_memu = 0;
	// With the back key during an auto battle, onKeyEventBack gets 1 as its menu return flag;
	// otherwise it gets 0.
	if (CSteamBridge.IsBackKey()) {
		keyAccept = true;
		if (gameLibWork.battle_flg == true && gameLibWork.btl_auto_flg == true) {
				btl_auto_rtn_memu = 1;
		}
	}
	if (keyAccept) {
		onKeyEventBack(btl_auto_rtn_memu);
	}

	int touch_event_touch_screen = 1;
	int x = 0 ,y = 0 ;
	if( touch_event_touch_screen == 0 ){
		int pc = Input.touchCount;
		// ここに入ってくる時点で、
		// ある指を離したか、押したか、移動中か、を取得している。
		// i はその指の番号です
		//Began は押した、 Moved は移動中、 Stationaryは止まっている（0.02sくらい）、 Ended は離した、 Canceled はタッチ数が多すぎるとき
		if ( pc > 3 ) {
			pc = 3;
		}
		for (i = 0 ; i < Input.touchCount ; i++) {
			if( i >= 3 )break;	//４つ以上は要らないので無視。
			Touch t1 = Input.GetTouch( i );
			j = i;
			x = ( int )t1.position.x;
			y = ( int )t1.position.y;
			//Unityはwindow変換系が逆なのでここで合わせる
			y = camera.pixelHeight - y;
			if(screen_rotate !=0){
				x = camera.pixelWidth -x;
				y = camera.pixelHeight -y;
			}
			key_newx[i]=(int)((x-view_x) / view_scale );
			key_newy[i]=(int)((y-view_y) / view_scale );

			width = 0;
			height = 80;
			if( t1.phase != TouchPhase.Moved ){
				width = KEY_DIR_12;
				height = KEY_DIR_12;
			}
			if( gameLibWork.sys_save[ KEY_DIR_4 ]==0 ){
				key_newidx[ i ] = t1.fingerId;
				if( key_newidx[ i ] >= 3 ){
					int nest = 1;
					for( key_newidx[ i ] = -1 ; ( key_newidx[ i ] == -1 )&& (nest<3) ; nest++ ){
						key_newidx[ i ] = getPointerId( key_newx[ i ] ,key_newy[ i ] ,width*nest ,height*nest);	//dummy
					}
				}
				if( key_newidx[ i ]==-1 ) key_newidx[ i ] = 2;
			}else{
				key_newidx[ i ] = getPointerId( key_newx[ i ] ,key_newy[ i ] ,width ,height);	//dummy
			}
		}
		for (i = 0 ; i < pc ; i++) {
			j = i;
			Touch t0 = Input.GetTouch( i );
			switch(t0.phase){
				case TouchPhase.Began:
				case TouchPhase.Stationary:
				for( k = 0 ; k < 3 ; k++) key_flgp[ k ] = 0;
				for(k=0; k < pc ;k++){	x = key_newx[k];	y = key_newy[k];
					old_int = key_newidx[ k ];
					if( old_int !=-1 ){
						key_flgp[ k ] = 1	;
					}
				}
				if( sys_key_old_cnt<0 )sys_key_old_cnt = 0;
				for( k = 0 ; k < 3 ; k++) {
					if( key_flgp[ k ] !=0 && old_mv_x[key_newidx[k]] == -1) {
						onTouchEventSub( key_newidx[ k ] , key_newx[ k ],key_newy[ k ], 0);
						sys_key_old_cnt++;
					}
				}
				if( i < 2 ){//0612add
					if( gameLibWork.sys_save[KEY_DIR_MENU] != 0 ){
						Glb.Wk.touch_particle.make_particle( x ,y );
					}
					set_touch_pos( key_newidx[ i ] ,key_newx[ i ] ,key_newy[ i ] );
					if( t0.phase == TouchPhase.Began){
						set_first_touch_pos( key_newidx[ i ] ,key_newx[ i ] ,key_newy[ i ] );
					}
				}
				break;
			case TouchPhase.Ended:		case TouchPhase.Canceled:
				//keyが余った場合は他のキーをリリースしちゃう
				//残った最終フレームの指をこの後リリースするので、１指残す
				int tempkey_cnt = pc ;
				if( sys_key_old_cnt >= pc ){
					for( k = 0 ; k < 3 ; k++) key_flgp[ k ] = 1;
					for(k=0; k < pc ;k++){	x = key_newx[k];	y = key_newy[k];
						old_int = key_newidx[ k ];
						if( old_int !=-1 ){
							key_flgp[ k ] = 0	;
						}
					}
					if( key_newidx[ j ]!=-1 ) key_flgp[ key_newidx[ j ] ] = 1;
					for( k = 0 ; k < 3 ; k++) {
						if( key_flgp[ k ] !=0 && key_newidx[ k ] != -1 && old_mv_x[key_newidx[k]] != -1 ) {
							onTouchEventSub( key_newidx[ k ] , old_mv_x[ k ],old_mv_y[ k ], 1);
							pc--;
						}
					}
				}else{
					old_int = key_newidx[ j ];
					if( old_int !=-1 ){
						if( old_mv_x[ old_int ] != -1){
							onTouchEventSub( old_int ,old_mv_x[ j ] ,old_mv_y[ j ] , 1);
						}
					}
				}
				set_last_touch_pos( key_newidx[ i ] ,key_newx[ i ] ,key_newy[ i ] );
				sys_key_old_cnt=  pc;
				pc = tempkey_cnt;
				break;
			}
			if( t0.phase == TouchPhase.Moved ) j = -1;
			for(k=0; k < pc ;k++){
				if( key_newidx[ k ] != -1 ){
					x = key_newx[k];	y = key_newy[k];
					old_int = key_newidx[ k ];
				if( k!=j&& old_mv_x[old_int]!=-1){		//0614
						if( ( old_mv_x[ old_int ] != x || old_mv_y[ old_int ] != y )|| ( t0.phase == TouchPhase.Moved ) ){	//0613 add
							onTouchEventSub( old_int ,x ,y , 2);
							if( k < 2 ){//0612add
								if( gameLibWork.sys_save[KEY_DIR_MENU] != 0 ){
									Glb.Wk.touch_particle.make_particle( x ,y );
								}
								set_touch_pos( key_newidx[ k ] ,key_newx[ k ] ,key_newy[ k ] );
							}
						}
					}
				}
			}
		}
		if( UnityEngine.Input.touchCount >= 2 ){
			Touch touchA = UnityEngine.Input.GetTouch( 0 );
			Touch touchB = UnityEngine.Input.GetTouch( 1 );
			pinch_dist = Vector2.Distance( touchA.position , touchB.position );
			if( pinch_old_dist != 9999.0f ){
				float dist = pinch_dist - pinch_old_dist;
				if( pinch_flg == 0 ){
					if( dist < 0 ) dist *= -1;
					if( dist > 50.0f ){
						pinch_flg = 1;
						touch_pos_clr();
					}
				}else{
					if( dist > 3.0f ){
						pinch_flg = 3;
					}else if( dist < -3.0f ){
						pinch_flg = 2;
					}else{
						pinch_flg = 1;
					}
				}
			}
			if( pinch_flg != 0 || pinch_old_dist == 9999.0f )pinch_old_dist = pinch_dist;
		}else{
			if( pinch_flg != 0 ) touch_pos_clr();
			pinch_flg = 0;
			pinch_old_dist = 9999.0f;
		}
	} else if (UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonUp(0) || UnityEngine.Input.GetMouseButton(0)) {
		i = j = 0;
		int w = 1;
		width = 0;
		height = 80;
		// The hit box passed to getPointerId is 0 by 80 while the button is held, and KEY_DIR_12
		// square on a press or release frame.
		if (!UnityEngine.Input.GetMouseButton(0)) {
			width = KEY_DIR_12;
			height = KEY_DIR_12;
		}
		Vector3 pt = UnityEngine.Input.mousePosition;
		x = ( int )pt.x;
		y = ( int )UnityEngine.Input.mousePosition.y;
		// Unity's mouse y starts at the bottom, so it is flipped; a rotated screen also mirrors x.
		y = camera.pixelHeight - y;
		if(screen_rotate !=0){
			x = camera.pixelWidth -x;
			y = camera.pixelHeight -y;
		}
			
		// Takes out the view offset and scale; for example, view_x 40, view_scale 2 and x 440 give
		// 200.
		key_newx[ i ]=(int)((x-view_x) / view_scale );
		key_newy[ i ]=(int)((y-view_y) / view_scale );
		if( gameLibWork.sys_save[ KEY_DIR_4 ]==0 ){
			// With KEY_DIR_4 off, the mouse is always pointer 0; otherwise getPointerId chooses
			// the id from the position and hit box.
			key_newidx[ i  ] =0;

			if( key_newidx[ i ] >= 3 ){
				key_newidx[ i ] = getPointerId( key_newx[ i ] ,key_newy[ i ] ,width ,height);	//dummy
			}
		}else{
			key_newidx[ i ] = getPointerId( key_newx[ i ] ,key_newy[ i ] ,width ,height);	//dummy
		}
		if ( UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButton(0) ) {
			for( i = 0 ; i < 3 ; i++) key_flgp[ i ] = 0;
			for(i=0; i < w ;i++){	x = key_newx[i];	y = key_newy[i];
				old_int = key_newidx[ i ];
				if( old_int !=-1 ){
					key_flgp[ old_int ] = 1	;
				}
			}
			if( sys_key_old_cnt<0 )sys_key_old_cnt = 0;
			// A press event is sent only for ids whose old_mv_x is still -1 (not yet down), so
			// holding the button sends one press, not one per frame.
			for( i = 0 ; i < 3 ; i++) {
				if( key_flgp[ i ] !=0 && old_mv_x[i] == -1) {
					onTouchEventSub( i , key_newx[ i ],key_newy[ i ], 0);
					sys_key_old_cnt++;
				}
			}
			if( gameLibWork.sys_save[KEY_DIR_MENU] != 0 ){
				Glb.Wk.touch_particle.make_particle( x ,y );
			}
			//流用している関数の名前は取っておいてIdで変更させる
			set_touch_pos( key_newidx[ 0 ] ,key_newx[ 0 ] ,key_newy[ 0 ] );
			if( UnityEngine.Input.GetMouseButtonDown(0) )set_first_touch_pos( key_newidx[ 0 ] ,key_newx[ 0 ] ,key_newy[ 0 ] );
		} else if (UnityEngine.Input.GetMouseButtonUp(0)) {
			//keyが余った場合は他のキーをリリースしちゃう
			//残った最終フレームの指をこの後リリースするので、１指残す
			int tempkey_cnt = w ;

			// When as many pointers are counted as held as are present, every held id that is not
			// present is released, plus the current one, each at its last known position; w counts
			// them down.
			if( sys_key_old_cnt >= w ){
				for( i = 0 ; i < 3 ; i++) key_flgp[ i ] = 1;
				for(i=0; i < w ;i++){	x = key_newx[i];	y = key_newy[i];
					old_int = key_newidx[ i ];
					if( old_int !=-1 ){
						key_flgp[ old_int ] = 0	;
					}
				}
				if( key_newidx[ j ]!=-1 ) key_flgp[ key_newidx[ j ] ] = 1;
				for( i = 0 ; i < 3 ; i++) {
					if( key_flgp[ i ] !=0 && old_mv_x[ i ] != -1 ) {
						onTouchEventSub( i , old_mv_x[ i ],old_mv_y[ i ], 1);
						w--;
					}
				}
			}else{
				old_int = key_newidx[ j ];
				if( old_int != -1 && old_mv_x[ old_int ] != -1){
					onTouchEventSub( old_int ,old_mv_x[ old_int ] ,old_mv_y[ old_int ] , 1);
				}
			}
			set_last_touch_pos( key_newidx[ 0 ] ,key_newx[ 0 ] ,key_newy[ 0 ] );
			// The held count becomes the pointers left after the releases; w is then restored for
			// the move loop.
			sys_key_old_cnt=  w;
			w = tempkey_cnt;
		}
		// On a held frame j is -1, so pointer 0 can also produce a move; on a release frame it is
		// already released (old_mv_x -1) and is skipped.
		if(UnityEngine.Input.GetMouseButton(0)) j = -1;
		for(i=0; i < w ;i++){
			if( key_newidx[ i ] != -1 ){
				x = key_newx[i];	y = key_newy[i];
				old_int = key_newidx[ i ];
				if( i!=j&& old_mv_x[old_int]!=-1){		//0614
					// A move event is sent only when the position changed; onTouchEventSub drops
					// it again if the change is under 3 on both axes.
					if( old_mv_x[old_int] != x || old_mv_y[old_int] != y ) {	//0613 add
						onTouchEventSub( old_int ,x ,y , 2);
					}
				}
				if( i == 0 ){
					if( gameLibWork.sys_save[KEY_DIR_MENU] != 0 ){
						Glb.Wk.touch_particle.make_particle( x ,y );
					}
					set_touch_pos( key_newidx[ i ] ,key_newx[ i ] ,key_newy[ i ] );
				}
			}
		}
	}
}
public void onTouchEventSub(int idx, int x ,int y , int ev) {	//タッチパネルイベント用
	int sa_x,sa_y;
	// Small moves are ignored: from (100,100), a move to (102,98) returns here, but (103,100) is
	// queued.
	if( ev == 2 ){
		sa_x = old_mv_x[ idx ] - x;
		sa_y = old_mv_y[ idx ] - y;
		if( sa_x < 0 )sa_x*=-1;
		if( sa_y < 0 )sa_y*=-1;
		if( sa_x < 3&&sa_y < 3)return;
	}
	// old_mv_x/y keep the raw position, and -1 marks the pointer as up; onTouchEvent reads them to
	// decide between press, move and release.
	old_mv_x[ idx ] = x;	//0408
	old_mv_y[ idx ] = y;	//0408
	if (canvas_rotate == 180) {
		// The offset is computed once, on the first event after calac_key_x is set to -9999, and
		// reused after that.
		if (calac_key_x == -9999) {
			calac_key_x = sys_width - ((int)this.touch_offwidth + (int)this.touch_screen_width);
			calac_key_y = sys_height - ((int)this.touch_offheight + (int)this.touch_screen_height);
		}
		x -= calac_key_x;
		y -= calac_key_y;
		// With a 180-degree canvas the point is mirrored inside the touch screen area.
		x = touch_screen_width - x;
		y = touch_screen_height - y;
	} else {
		x -= touch_offwidth;
		y -= touch_offheight;
	}
	// Converts to canvas units; old_mv_x2/y2 keep this scaled value.
	x = (int)(x / canvas_scale);
	y = (int)(y / canvas_scale);
	old_mv_x2[ idx ] = x;	//0408
	old_mv_y2[ idx ] = y;	//0408

	int n = sys_touch_on_cnt[sys_touch_swap];
	// Takes a slot in the current bank and advances the counter, wrapping at SYS_TOUCH_MAX.
	sys_touch_on_cnt[sys_touch_swap] = ( ( sys_touch_on_cnt[sys_touch_swap] + 1 ) % SYS_TOUCH_MAX );

	// The event codes are remapped for the buffer: a press stays 0, a release (ev 1) is stored as
	// 2, and a move (ev 2) is stored as 1.
	switch (ev) {
	case 0:
		shared_data.touch_sensor_flg = 1;
		sys_touch_on_buff[sys_touch_swap, n, 0] = 0;
		sys_touch_on_buff[sys_touch_swap, n, 1] = x;
		sys_touch_on_buff[sys_touch_swap, n, 2] = y;
		break;
	case 1:
		sys_touch_on_buff[sys_touch_swap, n, 0] = 2;
		sys_touch_on_buff[sys_touch_swap, n, 1] = x;
		sys_touch_on_buff[sys_touch_swap, n, 2] = y;
		// A release marks the pointer as up in both the raw and the scaled arrays, so the next
		// contact counts as a new press.
		old_mv_x[ idx ] = -1;	//リリース
		old_mv_y[ idx ] = -1;
		old_mv_x2[ idx ] = -1;	//リリース
		old_mv_y2[ idx ] = -1;
		break;
	case 2:
		sys_touch_on_buff[sys_touch_swap, n, 0] = 1;
		sys_touch_on_buff[sys_touch_swap, n, 1] = x;
		sys_touch_on_buff[sys_touch_swap, n, 2] = y;
		break;
	}
}
public void set_touch_pos( int idx , int x , int y ){
	touch_pos_x[idx] = x;
	touch_pos_y[idx] = y;
	// Clamps to 0 through disp_width and disp_height; for example, x -5 becomes 0.
	if( touch_pos_x[idx] < 0 ){
		touch_pos_x[idx] = 0;
	}else if( touch_pos_x[idx] > disp_width ){
		touch_pos_x[idx] = disp_width;
	}
	if( touch_pos_y[idx] < 0 ){
		touch_pos_y[idx] = 0;
	}else if( touch_pos_y[idx] > disp_height ){
		touch_pos_y[idx] = disp_height;
	}
}
public void set_last_touch_pos( int idx , int x , int y ){
	// Same clamping as set_touch_pos, for the position where the pointer was released.
	last_touch_pos_x[idx] = x;
	last_touch_pos_y[idx] = y;
	if( last_touch_pos_x[idx] < 0 ){
		last_touch_pos_x[idx] = 0;
	}else if( last_touch_pos_x[idx] > disp_width ){
		last_touch_pos_x[idx] = disp_width;
	}
	if( last_touch_pos_y[idx] < 0 ){
		last_touch_pos_y[idx] = 0;
	}else if( last_touch_pos_y[idx] > disp_height ){
		last_touch_pos_y[idx] = disp_height;
	}
}
public void set_first_touch_pos( int idx , int x , int y ){
	// Same clamping, for the position where the pointer first went down.
	first_touch_pos_x[idx] = x;
	first_touch_pos_y[idx] = y;
	if( first_touch_pos_x[idx] < 0 ){
		first_touch_pos_x[idx] = 0;
	}else if( first_touch_pos_x[idx] > disp_width ){
		first_touch_pos_x[idx] = disp_width;
	}
	if( first_touch_pos_y[idx] < 0 ){
		first_touch_pos_y[idx] = 0;
	}else if( first_touch_pos_y[idx] > disp_height ){
		first_touch_pos_y[idx] = disp_height;
	}
}
public void touch_pos_clr(){
	for( int i = 0 ; i < 3 ; i++ ){
		// -1 in every slot means no current, last or first position for pointers 0 to 2.
		touch_pos_x[i] = touch_pos_y[i] = last_touch_pos_x[i] = last_touch_pos_y[i] = first_touch_pos_x[i] = first_touch_pos_y[i] = -1;
	}
}
}
