using UnityEngine;
using System;
using UnityEngine.Assertions;
using System.Runtime.CompilerServices;
public partial class gameSystem{
    /// <summary>
    /// Per-town jump positions indexed by town id; columns 0 and 1 are scaled by 60 before use as
    /// the warp X and Y.
    /// </summary>
    private short[][] map_jump_pos_tbl;
    private short[][] ship_jump_pos_tbl;
    private short[][] air_ship_jump_pos_tbl;
    private short[][] rikka_jump_pos_tbl;
    /// <summary>
    /// Per-town pair of bit numbers; a negative entry is skipped, otherwise that number plus one is
    /// tested in the flag bits read by sint_bit_get.
    /// </summary>
    private short[][] map_bit_tbl;
    private int[][] mini_map_town_point;
    /// <summary>
    /// Lists the current world's towns whose flag bit is set, then registers the warp menu's
    /// control and return handlers.
    /// </summary>
    private void menu_item_warp_init(gameSystem.GameLib app, gameSystem.Delegate func_draw){
              int a,
b,
c;
world_map_show_init(app);
// The control handler only decrements genCnt until it reaches zero, so input is ignored for the
// first three calls.
app.genCnt=3;
app.genFlg=0;
app.selOpt=0;
app.not_flip_cnt=1;
app.mnuMax=0;
c=get_now_world(app);
for(a=0; a<mini_map_town_point[c].Length; a=a+1){
for(b=0; b<2; b=b+1){
// The break means a town is listed once, even if both of its bits are set.
if(map_bit_tbl[mini_map_town_point[c][a]][b]>=0&&sint_bit_get(app,app.scr_hensu,312,3,map_bit_tbl[mini_map_town_point[c][a]][b]+1)!=0){
// shop_item_list holds town ids parallel to the labels in menu_one_page_data, and mnuMax counts
// entries, so selOpt later maps back to a town id.
app.shop_item_list[(int)app.mnuMax]=(short)mini_map_town_point[c][a];
if(japan){
app.menu_one_page_data[(int)(++app.mnuMax-1)]=mini_map_str[mini_map_town_point[c][a]];
}else{
app.menu_one_page_data[(int)(++app.mnuMax-1)]=e_mini_map_str[mini_map_town_point[c][a]];
}
break;
}
}
}
dram_roll_init(0,1,300,262,app.shop_item_list,app.menu_one_page_data,null,300,60,app.mnuMax,5,-2,2);
add_menu(new gameSystem.Delegate(menu_item_warp_ctrl),func_draw,new gameSystem.Delegate(menu_item_warp_ret));
}
    /// <summary>
    /// genFlg 0 browses the list; genFlg 1 is a two-way confirm in selAsk, where 0 returns through
    /// menu_item_warp_ret and nonzero starts effect 14; when the effect sets bit 128, the warp is
    /// carried out.
    /// </summary>
    private void menu_item_warp_ctrl(gameSystem.GameLib app){
              int a,
b;
b=0;
if(app.genCnt==0){
if(app.efe_draw_flg==0){
if(app.genFlg==0){
app.selOpt=dram_item_list_ctrl(app,0,app.joyCnt);
if((app.joyTrg&_KEY_DIR_SELECT)!=0){
snd_req_sub(app,KEY_DIR_10,1);
app.genFlg=1;
app.selAsk=0;
}
}else{
if((app.joyCnt&(1<<10|1<<7|1<<6|1<<3|1<<0))==0&&(app.joyTrg&((1<<14)|(1<<15)))!=0){
app.selAsk=get_sc_key_idx(app.joyTrg&((1<<14)|(1<<15)));
b=1;
}
if((app.joyTrg&_KEY_DIR_SELECT)!=0||b!=0){
snd_req_sub(app,KEY_DIR_10,1);
if(app.selAsk==0){
menu_item_warp_ret(app);
}else{
efe_set(app,14,10,0,0,0);
app.sftKeyChg=0;
}
}else if((app.joyCnt&(1<<7|1<<6))!=0){
// Addition binds tighter than the mask, so selAsk flips: 0 gives 1, 1 gives 0.
app.selAsk=app.selAsk + 1&1;
snd_req_sub(app,KEY_DIR_9,1);
}
}
}else{
disp_efe_ctrl(app);
if((app.efe_draw_flg&128)!=0){
app.efe_draw_flg=0;
// Mode 1 goes through item_chk; any other mode subtracts the skill's cost from the character's
// value at 410 plus the character index and grants skill experience.
if(app.item_use_mode==1){
item_chk(app,app.use_item_num,0);
}else{
a=ace_shouhi_sp_get(app,btl_tairetu_idx_get(app,app.use_item_chr),skill_data_tbl[(int)app.use_item_num][0],app.use_item_num);
Update_Counter(app,1101,1);
app.scr_hensu[410+app.use_item_chr]-=(short)a;
bskill_exp_add(app,btl_tairetu_idx_get(app,app.use_item_chr),app.use_item_num);
}
// The town id is read before kill_menu_ret_all runs.
a=app.shop_item_list[app.selOpt];
kill_menu_ret_all(app);
app.gamPha=11;
// Positions are table values times 60, e.g. a table value of 5 gives 300.
app.worpPosX=map_jump_pos_tbl[a][0]*60;
app.worpPosY=map_jump_pos_tbl[a][1]*60;
app.worpMuki=3;
app.scr_hensu[260]=(short)get_now_world(app);
// The world number is shifted left by two, e.g. world 2 gives 8.
app.worpMap=get_now_world(app)<<2;
app.worpFlg=2;
app.scr_hensu[6]=6;
app.map_warp_fade_in_req=1;
app.map_effect_mode=2;
// When this ride condition holds, the ride and the player are both moved to the ship table's
// position, and the ride position is stored.
if(world_flg_ride_map_get(app,1)!=0||app.scr_flg[KEY_DIR_23]==1){
app.scr_flg[KEY_DIR_25]=3;
app.scr_flg[KEY_SENSOR_INIT]=1;
app.scr_hensu[253]=app.gchr_x[1]=app.gchr_x[app.plyIdx]=(short)(ship_jump_pos_tbl[a][0]*60);
app.scr_hensu[254]=app.gchr_y[1]=app.gchr_y[app.plyIdx]=(short)(ship_jump_pos_tbl[a][1]*60);
world_flg_ride_map_set(app,1,1);
world_ride_pos_set(app,0,0,app.scr_hensu[253]);
world_ride_pos_set(app,0,1,app.scr_hensu[254]);
world_ride_pos_set(app,0,2,app.scr_flg[KEY_DIR_25]);
}
if(world_flg_ride_map_get(app,2)!=0||app.scr_flg[KEY_DIR_23]==2||app.scr_flg[KEY_DIR_23]==3||app.scr_flg[KEY_DIR_23]==4){
app.air_ship_addy=0;
app.air_ship_ofy=0;
app.scr_flg[KEY_DIR_26]=3;
app.scr_flg[58]=1;
app.scr_hensu[243]=app.gchr_x[2]=app.gchr_x[app.plyIdx]=(short)(air_ship_jump_pos_tbl[a][0]*60);
app.scr_hensu[244]=app.gchr_y[2]=app.gchr_y[app.plyIdx]=(short)(air_ship_jump_pos_tbl[a][1]*60);
world_flg_ride_map_set(app,2,1);
world_ride_pos_set(app,1,0,app.scr_hensu[243]);
world_ride_pos_set(app,1,1,app.scr_hensu[244]);
world_ride_pos_set(app,1,2,app.scr_flg[KEY_DIR_26]);
}
if(world_flg_ride_map_get(app,3)!=0||app.scr_flg[KEY_DIR_23]==5){
app.air_ship_addy=0;
app.air_ship_ofy=0;
app.scr_flg[KEY_DIR_17]=3;
app.scr_flg[65]=1;
app.scr_hensu[245]=app.gchr_x[3]=app.gchr_x[app.plyIdx]=(short)(rikka_jump_pos_tbl[a][0]*60);
app.scr_hensu[246]=app.gchr_y[3]=app.gchr_y[app.plyIdx]=(short)(rikka_jump_pos_tbl[a][1]*60);
world_flg_ride_map_set(app,3,1);
world_ride_pos_set(app,2,0,app.scr_hensu[245]);
world_ride_pos_set(app,2,1,app.scr_hensu[246]);
world_ride_pos_set(app,2,2,app.scr_flg[KEY_DIR_17]);
}
// Cleared only after all three ride checks, since each of them reads it.
app.scr_flg[KEY_DIR_23]=0;
shared_data.key_spr_not_draw=0;
}
}
}else{
--app.genCnt;
}
}
    /// <summary>
    /// During an effect, it only sets the cancel flag; from the confirm step it goes back to the
    /// list; otherwise it resets the use fields and closes the menu.
    /// </summary>
    private void menu_item_warp_ret(gameSystem.GameLib app){
if(app.efe_draw_flg==0){
if(app.genFlg==0){
image_delete(app,1);
app.mnuFlg=app.mnuFlg&~(1<<20);
app.use_item_num=-1;
app.item_use_mode=-1;
app.use_item_chr=-1;
kill_menu();
}else{
app.genFlg=0;
}
}else{
menu_ret_snd_cancel_flg=1;
}
}
    private void menu_custom_init(gameSystem.GameLib app){
app.sftKeyChg=3;
app.sftKeyChg2=0;
app.show_chr_sel=1;
app.show_chr=0;
app.selEqu=0;
app.selGrp=0;
app.selOptSta=1;
sel_ctrl_init(app,1,app.show_chr,app.player_max);
menu_flick_init(app);
page_window_touch_init(app);
app.sub_cock_draw_cancel_flg=1;
add_menu(new gameSystem.Delegate(menu_custom_ctrl),new gameSystem.Delegate(menu_custom_draw),new gameSystem.Delegate(menu_custom_ret));
// The starting value of 1 is kept only when isTapMenu is true.
if(!isTapMenu()){
app.selOptSta=0;
}
}
}
