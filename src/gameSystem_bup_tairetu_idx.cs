/*
 * Manages the standing character pictures shown in up to three screen positions, together with a
 * few lookups over battle party slots held in the script variable array. bup_set loads a pattern
 * image into slot 4+pos only when the table entry changes, places it, and sets a draw flag;
 * bup_clr and bup_init undo that state, and bup_clr clears the flag once no position holds a
 * picture. The party helpers read six slots from scr_hensu starting at 1050 and return -1 when a
 * character is not found.
 */
using UnityEngine;

public partial class gameSystem
{
    //■変数
    private short[] bup00_ptn;
    private short[] bup01_ptn;
    private short[] bup02_ptn;
    private short[] bup03_ptn;
    private short[] bup04_ptn;
    private short[] bup05_ptn;
    private short[] bup06_ptn;
    private short[] bup07_ptn;
    private short[] bup08_ptn;
    private short[] bup09_ptn;
    private short[] bup10_ptn;
    private short[] bup11_ptn;
    private int[] bup_pos_tbl;
    private short[][] bup_num_tbl;
    
    //■画像関連
    //コントロールの画像を開放
    private void ctl_img_free(GameLib app){
        // Resets the picture state before the message part images in slots 4 to 6 and the message
        // background in slot 3 are deleted.
        bup_init(app);

        //メッセージ部品
        for( int i=0; i < 3 ;i++){
            image_delete(app,4+i);
        }

        //メッセージ背景
        image_delete(app,3);
    }

    //立ち絵制御・ｺﾝﾄﾛｰﾙ初期化
    private void bup_init(GameLib app){
        int i;

        //立絵全制御初期化
        for( i=0; i < 3 ;i++){
            app.bupNum[i]=0;
            // bupImg and bupOldNum are both reset to 0, so the next bup_set with a nonzero number
            // always reloads the image.
            app.bupOldNum[i]=(sbyte)(app.bupImg[i]=0);
            app.bupChr[i]=(int)KEY_DIR_16;
            app.face_type[i]=0;
            app.mouth_type[i]=0;
            app.tere_type[i]=0;
            app.face_sub_type[i]=0;
            app.mouth_sub_type[i]=0;
        }
        // 99 and -1 mark that no position is active.
        app.bup_active_num=99;
        app.bup_active_pos=-1;
    }

    //立ち絵をｺﾝﾄﾛｰﾙ数字から割り出して登録
    private void bup_set(GameLib app,int num,int pos){
        int j,i;

        // Set to the previous table entry before the new one is stored, so the image is reloaded
        // only when the entry really changes.
        int ptn_index=255;
        int top_ofx=0;
        int top_ofy=0;

        app.map_rewrite_flg=1;

        // A nonzero num selects table row num-1; zero clears instead.
        if(num != 0){
            j=num-1;
            ptn_index=app.bupNum[pos];
            if(num < KEY_DIR_SC_DN){
                app.bupNum[pos]=bup_num_tbl[j][0];
                app.bupChr[pos]=bup_num_tbl[j][2];

                top_ofx=bup_num_tbl[j][3];
                top_ofy=bup_num_tbl[j][4];
                app.bup_active_pos=(short)pos;
            }
            else{
                // Numbers at or above KEY_DIR_SC_DN all take the KEY_DIR_SC_UP row and leave no
                // active position.
                app.bupNum[pos]=bup_num_tbl[(int)KEY_DIR_SC_UP][0];
                app.bupChr[pos]=bup_num_tbl[(int)KEY_DIR_SC_UP][2];

                top_ofx=bup_num_tbl[(int)KEY_DIR_SC_UP][3];
                top_ofy=bup_num_tbl[(int)KEY_DIR_SC_UP][4];
                app.bup_active_pos=-1;
            }
            if(app.bupImg[pos] != (sbyte)num){
                if(num <= KEY_DIR_SC_UP){
                    if(ptn_index != app.bupNum[pos]){
                        image_delete(app,4+pos);
                        // Each number from 1 to 12 loads its own pattern array into slot 4+pos;
                        // the fifth and sixth arguments differ for each number.
                        if(num<=1) image_ptn_set_name_png(app,"set1",4+pos,bup00_ptn, 805,0,KEY_ALL_WORK_IDX);
                        else if(num<=2) image_ptn_set_name_png(app,"set1",4+pos,bup01_ptn, 858,1,KEY_ALL_WORK_IDX);
                        else if(num<=3) image_ptn_set_name_png(app,"set1",4+pos,bup02_ptn, 911,2,KEY_ALL_WORK_IDX);
                        else if(num<=4) image_ptn_set_name_png(app,"set1",4+pos,bup03_ptn, 966,3,KEY_ALL_WORK_IDX);
                        else if(num<=5) image_ptn_set_name_png(app,"set1",4+pos,bup04_ptn,1019,4,KEY_ALL_WORK_IDX);
                        else if(num<=6) image_ptn_set_name_png(app,"set1",4+pos,bup05_ptn,1072,5,KEY_ALL_WORK_IDX);
                        else if(num<=7) image_ptn_set_name_png(app,"set1",4+pos,bup06_ptn,1125,6,KEY_ALL_WORK_IDX);
                        else if(num<=8) image_ptn_set_name_png(app,"set1",4+pos,bup07_ptn,1178,7,KEY_ALL_WORK_IDX);
                        else if(num<=9) image_ptn_set_name_png(app,"set1",4+pos,bup08_ptn,1231,8,KEY_ALL_WORK_IDX);
                        else if(num<=10) image_ptn_set_name_png(app,"set1",4+pos,bup09_ptn,1284,9,KEY_ALL_WORK_IDX);
                        else if(num<=11) image_ptn_set_name_png(app,"set1",4+pos,bup10_ptn,1337,10,KEY_ALL_WORK_IDX);
                        else if(num<=12) image_ptn_set_name_png(app,"set1",4+pos,bup11_ptn,1390,11,KEY_ALL_WORK_IDX);
                    }
                }
                else{
                    if(num >= KEY_DIR_SC_DN){
                        // These numbers always load into slot 4, with the pattern index offset by
                        // how far num is above KEY_DIR_SC_DN.
                        image_ptn_set_name_png(app,"set1",4,null,-1,KEY_DIR_14+num-KEY_DIR_SC_DN,KEY_ALL_WORK_IDX);
                    }
                }
                app.bupImg[pos]=(sbyte)num;
                app.bupCnt[pos]=0;
            }
            app.bupOldNum[pos]=(sbyte)num;
            if(num < KEY_DIR_SC_DN){
                if(num <= KEY_DIR_SC_UP){
                    // Centers the picture on the position table value and aligns its bottom edge
                    // to 640+screen_ofy. The division happens before the 0xffff mask. Example:
                    // table value 240 and pattern entry 200 give x = 240-100+top_ofx.
                    app.bupPosX[pos]=(short)((int)this.bup_pos_tbl[pos]-(app.all_ptn[app.bupNum[pos]*4+2]/2&0xffff)+top_ofx);
                    app.bupPosY[pos]=(short)(640+this.screen_ofy-(app.all_ptn[app.bupNum[pos]*4+3]&0xffff)+top_ofy);
                }
                else{
                    // Numbers between KEY_DIR_SC_UP and KEY_DIR_SC_DN only move Y, leaving X as it
                    // was.
                    app.bupPosY[pos]=(short)((int)USER_KEY_BUTTON_MAX);
                }
            }
            else{
                // Centers the image in slot 4 around x 480 at the top of the screen.
                app.bupPosX[pos]=(short)(480-Iget_image_width(4)/2);
                app.bupPosY[pos]=0;
            }
            // This flag stays set while any position is in use; bup_clr removes it.
            app.cptDrw|=(int)SYS_KEY_BUTTON_OFF;
            return;
        }

        // pos 3 is not a real position; it clears all three.
        if(pos == 3){  /* 3であれば３人全て初期にする */ 
            for(i=0; i < 3 ;i++){
                this.bup_clr(app,i);
            }
        }
        else
        {  /* でなければposのみ初期にする */ 
            this.bup_clr(app,pos);
        }
    }
    
    //指定ポス立ち絵クリア
    private void bup_clr(GameLib app,int pos){
        int i;

        app.bupNum[pos]=0;
        app.bupChr[pos]=(int)KEY_DIR_16;
        app.bupOldNum[pos]=0;
        app.bupImg[pos]=0;
        if(app.bup_active_pos == pos){
            app.bup_active_pos=-1;
        }

        for( i=0; i < 3 ;i++){
            if(app.bupNum[i] != 0)break;
        }
        // i reaches 3 only when every position is empty.
        if(i == 3){
            app.cptDrw&=~((int)SYS_KEY_BUTTON_OFF);
        }
    }
    
    //立絵の表示がウインドウで消えてしまうかの判定
    private int bup_disp_chk(GameLib app){
        int i;
        int sts=0;//0:表示しない 1:表示する

        // Returns 1 only while the script is locked or a message is waiting and at least one
        // position holds a picture.
        if(this.Scr_lock_chk(app) || app.scr_msg_wait != 0){
            for(i=0; i < 3 ;i++){
                if(app.bupNum[i] != 0){
                    sts=1;
                    break;
                }
            }
        }
        return sts;
    }
    
    //戦闘パーティの敵センシのスクリプト上の配列番号をキャラの維持番号から得る
    private int tairetu_idx_get(GameLib app,int chr){
        int i;
        int point=-1;
        for( i=0; i < 6 ;i++){
            if((int)app.scr_hensu[1050+i] == chr){
                point=i;
                break;
            }
        }
        return point;
    }

    //戦闘対象パーティの生存者のＴＡＧエネルギーをリセットする
    private void tag_energy_reset(GameLib app){
        for( int i=0; i < 3 ;i++){
            if(app.scr_hensu[1050+i] != -1){
                // Only the first three party slots are refreshed, and only those not set to -1.
                app.scr_hensu[4051+i]=(short)this.tag_energy_get(app,i);
            }
        }
    }
    
    //戦闘対象パーティの生存者変数をデ−タ上整列させる
    private void hen_player_reset(GameLib app){
        int i;
        int j;
        for( i=0; i < 6 ;i++){
            app.scr_hensu[269+i]=-1;
        }
        i=0;
        j=0;
        while(i < 6){
            // Entries of 6 or more are skipped along with -1.
            if(app.scr_hensu[1050+i] != -1 && app.scr_hensu[1050+i] < 6){
                if(i < 3 && app.scr_hensu[1050+i+3] != -1){
                    // When the back slot i+3 is filled, the value stored at 538 plus the front
                    // member's number is copied to 538 plus the back member's number.
                    app.scr_hensu[538+app.scr_hensu[1050+i+3]]=app.scr_hensu[538+app.scr_hensu[1050+i]];
                }
                // Packs the accepted entries into 269 onward in order. Example: slots
                // {2,-1,7,4,-1,-1} give {2,4,-1,-1,-1,-1}.
                app.scr_hensu[269+j]=app.scr_hensu[1050+i];
                j++;
            }
            i++;
        }
        i=0;
        while(i < 6){
            if(app.scr_hensu[269+i] == app.scr_hensu[1058]){
                break;
            }
            i++;
        }
        if(i == 6){
            // If the value in 1058 is no longer among the packed entries, it falls back to the
            // first one, which is -1 when none remain.
            app.scr_hensu[1058]=app.scr_hensu[269];
        }
    }

    //戦闘パーティ配列から指定キャラがどの配列に居るかを返す
    private int sav_tairetu_idx_get(GameLib app,int chr,int idx){
        int i;
        int point=-1;
        for( i=0; i < 6 ;i++){
            // Same search as tairetu_idx_get, but over six entries starting at 113 in saved data
            // row idx.
            if(app.sav_tmp_dat[idx][113+i] == chr){
                point=i;
                break;
            }
        }
        return point;
    }
}
