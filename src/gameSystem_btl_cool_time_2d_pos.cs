/*
 * Works out a skill's cooldown in battle and places battle characters at 2D screen coordinates.
 * get_cool_time starts from the skill table's base value. It then adjusts that value through
 * soubi_kouka_chk results, battle flags and random rolls, with mode 0 enabling the rolls and their
 * messages. btl_chr_2d_pos_set projects a character's object through the camera, or falls back to
 * cpos_tbl viewport pairs, then fills its shared down and center arrays.
 */
using UnityEngine;

public partial class gameSystem{
  float[] cpos_tbl;

  int get_cool_time( GameLib app, int use_idx, int skl_idx, int mode ){
    // Column 1 holds the base cooldown; halving uses integer division, so 7 becomes 3.
    int cool = skill_data_tbl[ skl_idx ][ 1 ];
    int kouka = soubi_kouka_chk( app, use_idx, 200 );
    if ( kouka != 0 ){
      cool /= 2;
    }
    if ( btl_com_dat_get( app, skl_idx ) == 2 ){
      kouka = soubi_kouka_chk( app, use_idx, 179 );
      if ( kouka != 0 ){
        // Integer division by kouka+1, so kouka 2 turns a cooldown of 9 into 3.
        cool /= ( kouka + 1 );
      }
      kouka = soubi_kouka_chk( app, use_idx, 219 );
      if ( kouka != 0 ){
        cool += kouka;
      }
      if ( mode == 0 ){
        kouka = soubi_kouka_chk( app, use_idx, 212 );
        // When the roll modulo 100 is below kouka, the cooldown becomes 0 and a message is set;
        // kouka 0 gives no chance.
        if ( srnd( app ) % 100 < kouka ){
          item_kouka_msg_set( app, app.kouka_hatudou_soubi, 1 );
          cool = 0;
        }
      }
    } else if ( btl_com_dat_get( app, skl_idx ) == 9 ){
      kouka = soubi_kouka_chk( app, use_idx, 201 );
      if ( kouka != 0 ){
        cool /= 2;
      }
      if ( mode == 0 ){
        kouka = soubi_kouka_chk( app, use_idx, 211 );
        if ( srnd( app ) % 100 < kouka ){
          item_kouka_msg_set( app, app.kouka_hatudou_soubi, 1 );
          cool = 0;
        }
      }
    }
    if ( skill_data_tbl[ skl_idx ][ 3 ] == 10 || skill_data_tbl[ skl_idx ][ 9 ] == 75 || skill_data_tbl[ skl_idx ][ 9 ] == KEY_DIR_8 || skill_data_tbl[ skl_idx ][ 9 ] == KEY_DIR_16 ){
      if ( btl_tag_energy_chk( app, use_idx, 0 ) == 22 ){
        cool = 0;
      }
    }
    // These subtractions may take the cooldown below zero; the clamp below handles that.
    if ( mode == 0 && skill_data_tbl[ skl_idx ][ 3 ] >= 9 ){
      if ( app.ouen_flg ){
        cool -= 1;
      }
      if ( app.ouen_flg2 ){
        cool -= 1;
      }
      if ( app.ouen_flg3 ){
        cool -= 1;
      }
    }
    kouka = soubi_kouka_chk( app, use_idx, 193 );
    if ( kouka != 0 ){
      cool -= kouka;
    }
    if ( skill_data_tbl[ skl_idx ][ 2 ] == 4 ){
      kouka = soubi_kouka_chk( app, use_idx, 176 );
      if ( kouka != 0 ){
        cool -= kouka;
      }
    } else if ( skill_data_tbl[ skl_idx ][ 2 ] == 2 && mode == 0 ){
      kouka = soubi_kouka_chk( app, use_idx, 178 );
      if ( srnd( app ) % 100 < kouka ){
        item_kouka_msg_set( app, app.kouka_hatudou_soubi, 1 );
        cool = 0;
      }
    }
    if ( btl_tag_energy_chk( app, use_idx, 0 ) == 14 && app.btl_chr_area[ use_idx ] >= 3 ){
      cool = 0;
    }
    // Clamp, e.g. a cooldown of 2 minus three flags gives -1, returned as 0.
    if ( cool < 0 ){
        cool = 0;
    }
    return( cool );
  }

  void btl_chr_2d_pos_set( GameLib app, int idx, int obj_idx ){ // 3Dを2D位置に置き換える
    Vector3 view_pos = new Vector3( 0.0f, 0.0f, 0.0f );
    if ( GSYS.cobj_data_obj[ obj_idx ] != null ){
      view_pos = gcam.GetComponent<Camera>().WorldToViewportPoint( GSYS.cobj_data_obj[ obj_idx ].transform.position );
    } else if ( idx < app.btl_ply_max ){
      view_pos.x = cpos_tbl[ idx * 2 ];
      view_pos.y = cpos_tbl[ idx * 2 + 1 ];
    } else {
      // Characters at or past btl_ply_max index cpos_tbl by area minus 6, so area 6 reads entries
      // 0 and 1.
      view_pos.x = cpos_tbl[ ( app.btl_chr_area[ idx ] - 6 ) * 2 ];
      view_pos.y = cpos_tbl[ ( app.btl_chr_area[ idx ] - 6 ) * 2 + 1 ];
    }
    app.btl_chr_down_x[ idx ] = (short)( view_pos.x * screen_width );
    // Viewport y grows upward while screen y grows downward: y 0.25 with height 640 gives 480.
    app.btl_chr_down_y[ idx ] = (short)( ( 1.0f - view_pos.y ) * screen_height );
    app.btl_chr_cen_x[ idx ] = app.btl_chr_down_x[ idx ];
    // The center sits half the character height above its base: 480 with height 100 gives 430.
    app.btl_chr_cen_y[ idx ] = (short)( app.btl_chr_down_y[ idx ] - ( app.btl_chr_height[ idx ] >> 1 ) );
    if ( app.btl_pha == 1 ){
      app.btl_chr_cen_xd[ idx ] = app.btl_chr_cen_x[ idx ];
    }
  }
}
