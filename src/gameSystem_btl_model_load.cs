/*
 * Loads and resets the 3D battle models for party members, companions and monsters, and runs
 * battle-time animation and BP bookkeeping. Party slots are read from scr_hensu[1050 + area], and
 * the value there does two jobs. Below 6 it is a player character; otherwise it is a companion
 * whose model number comes from scr_hensu[248 + value - 6]. It is also the GSYS.cobj_data_obj slot
 * the model lives in, while monsters use slots from 8 upward. On a fresh battle, models are read
 * from FBX files and given animator controllers; when btl_retry_flg or btl_mayose_next_btl_flg is
 * set, the loaded objects are kept and only their controllers are reset. Further helpers loop
 * monster idle animations, raise attack-hit flags at animation thresholds, and add BP to a member
 * and its partner, clamped to 0–100.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Per-character attack thresholds, indexed by the cha value. Column 0 is checked for
    /// atk_hit_draw_flg and column 1 for atk_hit_draw_flg2, and a -1 in column 1 turns that second
    /// check off. btl_atk_snd_flg_set halves both thresholds when auto battle is on.
    /// </summary>
    private float[, ] btl_atk_snd_req_tbl = {
        { 0.5f, -1f }, { 0.5f, -1f }, { 0.5f, -1f }, { 0.5f, -1f },
        { 0.5f, -1f }, { 0.5f, -1f }, { 0.5f, -1f }, { 0.5f, -1f } };
    /// <summary>
    /// Accessory ids checked when a player model loads. An entry's position j picks the object slot
    /// KEY_DIR_7 + cha * KEY_DIR_2 + j, and the entry minus 230 indexes ace_fbx_name.
    /// </summary>
    private short[] ace_fbx_chg_tbl = new short[0];
    /// <summary>
    /// Loads or refreshes the models of the six party areas. The object slot idx is the value in
    /// scr_hensu[1050 + i], while the position, area, colour and alpha arrays are indexed by the
    /// area i. mode 0 does the full setup; any other mode only reapplies the stored colour and
    /// alpha.
    /// </summary>
    private void btl_chr_fbx_road(GameLib app, int mode)
    {
        int i;
        string res_nm;
        Animator ani;

        if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
        {
        }
        // An area holding -1 has nobody in it and is skipped entirely.
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[1050 + i] != -1)
            {
                short tidx, ctype, chr_type, idx;
                idx = tidx = ctype = chr_type = app.scr_hensu[1050 + i];
                // Both flags clear means a fresh battle, so models are read from disk. Otherwise
                // the objects from the previous fight are still loaded and only their animators
                // are reset.
                if ((app.btl_retry_flg == 0) && (app.btl_mayose_next_btl_flg == 0))
                {
                    if (mode == 0)
                    {
                        if (ctype < 6)
                        {
                            GSYS.fbx_data_read(idx, "cha/cha0" + ctype, "fbx");
                        }
                        else
                        {
                            // Companion models are named by a two-digit number from scr_hensu[248
                            // + ctype - 6]; for example, ctype 7 with scr_hensu[249] = 3 reads
                            // "otomo/otomon03".
                            GSYS.fbx_data_read(idx, "otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]), "fbx");
                        }
                        // The Animator is fetched right after fbx_data_read, which is expected to
                        // have filled cobj_data_obj[idx].
                        ani = GSYS.cobj_data_obj[idx].GetComponent<Animator>();
                        if (ctype < 6)
                        {
                            // Player controllers are named by the slot idx, which equals ctype on
                            // this path.
                            ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("cha/player0" + idx);
                        }
                        else
                        {
                            ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]) + "a");
                        }
                        ani.speed = 1.5f;
                    }
                }
                else
                {
                    ani = GSYS.cobj_data_obj[idx].GetComponent<Animator>();

                    // Clearing the controller before assigning it again makes the Animator start
                    // from its default state instead of keeping the previous battle's state.
                    ani.runtimeAnimatorController = null;

                    if (ctype < 6)
                    {
                        ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("cha/player0" + idx);
                    }
                    else
                    {
                        ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]) + "a");
                    }
                    ani.speed = 1.5f;
                    if (GSYS.cobj_data_obj[idx] != null)
                    {
                        GSYS.cobj_data_obj[idx].transform.rotation = new Quaternion(0, 0, 0, 0);
                    }
                }
                if (mode == 0)
                {
                    if (i < 6)
                    {
                        // The fourth argument is the stored area position scaled by 0.6; for
                        // example, btl_chr_pos[i] = 2 gives 1.2.
                        btl_chr_pos_reset(app, i, 0, app.btl_chr_pos[i] * 0.6f, -1.2f, 1.2f, 1.0f);
                    }
                    else
                    {
                        btl_chr_pos_reset(app, i, 0, 0.0f, -1.2f, 1.2f, 1.0f);
                    }
                }
                if (mode == 0)
                {
                    // Mode 0 resets the area colour to opaque white using colour type 6.
                    g3d_col_set_chr(app, app.btl_chr_area[i], 1.0f, 1.0f, 1.0f, 1.0f, 6);
                    if (GSYS.cobj_data_obj[idx] != null)
                    {
                    }
                    if (i >= 6)
                    {
                        if (GSYS.cobj_data_obj[idx] != null)
                        {
                            g3d_del_req(GSYS.cobj_data_obj[idx]);
                            GSYS.cobj_data_obj[idx].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        }
                    }
                    else
                    {
                        // Alpha restarts at full opacity, so later fades begin from 1.
                        app.btl_chr_alpha_now[i] = 1.0f;

                        // On a reused model, any animation left running from the previous battle
                        // is stopped.
                        if (app.btl_retry_flg != 0 || app.btl_mayose_next_btl_flg != 0)
                        {
                            chr_btl_animation_all_stop(app, idx, -1);
                        }
                        if (GSYS.cobj_data_obj[idx] != null)
                        {
                            // AlwaysAnimate keeps the Animator updating while the model is off
                            // screen.
                            GSYS.cobj_data_obj[idx].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        }
                    }
                }
                else
                {
                    // With a non-zero mode the model is left as loaded, and only the stored RGB
                    // and current alpha are applied, with colour type 2.
                    g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 2);
                }
            }
        }
    }
    /// <summary>
    /// Single-area version of the loader that also sets textures, accessories and the shadow model.
    /// idx is the area, cha = scr_hensu[1050 + idx] is the object slot, and tidx from btl_tidx_get
    /// indexes the position, alpha and colour arrays. read_mode 1 skips the FBX read but still
    /// resets the controller on a fresh battle. read_mode 0 stops after loading and skips the
    /// positioning, colour and renderer setup.
    /// </summary>
    private void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode)
    {
        int i, j, tidx, cha, last_num;
        int num_sd, num;
        string path_name;
        bool aic_flg;
        short ctype, chr_type;
        string res_nm;
        Animator ani;

        num_sd = 0;
        if (app.btl_retry_flg == 0 && idx == 0 && app.btl_mayose_next_btl_flg == 0)
        {
        }
        i = idx;
        {
            ctype = chr_type = app.scr_hensu[1050 + i];
            cha = ctype;
            if (cha != -1)
            {
                // tidx, not the area i, is what the position, alpha and colour arrays use further
                // down.
                tidx = btl_tidx_get(app, cha);
                if ((app.btl_retry_flg == 0) && (app.btl_mayose_next_btl_flg == 0))
                {
                    if (read_mode != 1)
                    {
                        if (mode == 0)
                        {
                            if (ctype < 6)
                            {
                                GSYS.fbx_data_read(cha, "cha/cha0" + ctype, "fbx");
                            }
                            else
                            {
                                GSYS.fbx_data_read(cha, "otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]), "fbx");
                            }
                            ani = GSYS.cobj_data_obj[cha].GetComponent<Animator>();
                            if (ctype < 6)
                            {
                                ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("cha/player0" + cha);
                            }
                            else
                            {
                                ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]) + "a");
                            }
                            ani.speed = 1.5f;
                        }
                    }
                    else
                    { // read_mode == 1

                        ani = GSYS.cobj_data_obj[cha].GetComponent<Animator>();

                        ani.runtimeAnimatorController = null;
                        if (ctype < 6)
                        {
                            ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("cha/player0" + cha);
                        }
                        else
                        {
                            ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]) + "a");
                        }
                        ani.speed = 1.5f;
                    }
                    if (ctype < 6)
                    {
                        // scr_hensu[522 + cha] picks the texture variant. A value of 180 or more
                        // indexes amr_tex_chg_tbl at value - 180, so 183 uses entry 3; lower
                        // values use variant p0. The texture in slot 100 + cha and the one in 122
                        // + cha always get the same variant.
                        if (app.scr_hensu[522 + cha] >= 180)
                        {
                            makeTexture_png(100 + cha, "cha/cha0" + ctype + "p" + amr_tex_chg_tbl[app.scr_hensu[522 + cha] - 180], 1);
                            makeTexture_png(122 + cha, "cha/a0" + ctype + "p" + amr_tex_chg_tbl[app.scr_hensu[522 + cha] - 180], 1);
                        }
                        else
                        {
                            makeTexture_png(100 + cha, "cha/cha0" + ctype + "p0", 1);
                            makeTexture_png(122 + cha, "cha/a0" + ctype + "p0", 1);
                        }
                        // Weapon texture for slot 114 + cha. A value other than -1 in
                        // scr_hensu[514 + cha] indexes wep_tex_chg_tbl at value - 100; -1 falls
                        // back to num_sd, which is 0 here.
                        if (app.scr_hensu[514 + cha] != -1)
                        {
                            makeTexture_png(114 + cha, "weapon/w0" + ctype + "p" + wep_tex_chg_tbl[app.scr_hensu[514 + cha] - 100], 1);
                        }
                        else
                        {
                            makeTexture_png(114 + cha, "weapon/w0" + ctype + "p" + num_sd, 1);
                        }

                        // battle_flg is saved and set false so that ace_soubi_chk sees a
                        // non-battle state during the accessory checks, then it is restored.
                        var backup_flg = app.battle_flg;
                        app.battle_flg = false;

                        var len1 = ace_fbx_chg_tbl.Length;
                        for (j = 0; j < len1; j++)
                        {
                            if (ace_soubi_chk(app, i, ace_fbx_chg_tbl[j]) != 0)
                            {
                                // Each accessory that ace_soubi_chk reports as equipped is read
                                // into its own slot and parented under the character as "option".
                                GSYS.fbx_data_read(KEY_DIR_7 + cha * KEY_DIR_2 + j, "option/" + ace_fbx_name[ace_fbx_chg_tbl[j] - 230], "fbx");
                                GSYS.obj_parent_set(cha, KEY_DIR_7 + cha * KEY_DIR_2 + j, "option");
                            }
                        }

                        app.battle_flg = backup_flg;

                        GSYS.set_material(cha, -2, 0, 1, mode);
                    }

                    // When shadow_use_flg is false, a separate model "cha/S" is loaded into slot
                    // 118 + cha and parented under the character as "shadow". This also runs for
                    // companions, not only for players.
                    if (!app.shadow_use_flg)
                    {
                        GSYS.fbx_data_read(118 + cha, "cha/S", "fbx");
                        GSYS.obj_parent_set(cha, 118 + cha, "shadow");
                    }
                }
                else
                {
                    ani = GSYS.cobj_data_obj[cha].GetComponent<Animator>();

                    ani.runtimeAnimatorController = null;
                    if (ctype < 6)
                    {
                        ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("cha/player0" + cha);
                    }
                    else
                    {
                        ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[248 + (ctype - 6)]) + "a");
                    }
                    ani.speed = 1.5f;

                    if (GSYS.cobj_data_obj[cha] != null)
                    {
                        GSYS.cobj_data_obj[cha].transform.rotation = new Quaternion(0, 0, 0, 0);
                    }
                }
                // With read_mode 0 the method ends here, apart from the unload flag set at the
                // end.
                if (read_mode != 0)
                {
                    if (mode == 0)
                    {
                        if (i < 6)
                        {
                            // Unlike btl_chr_fbx_road, the position is indexed by tidx, while the
                            // branch choice still uses the area i.
                            btl_chr_pos_reset(app, tidx, 0, app.btl_chr_pos[tidx] * 0.6f, -1.2f, 1.2f, 1.0f);
                        }
                        else
                        {
                            btl_chr_pos_reset(app, tidx, 0, 0.0f, -1.2f, 1.2f, 1.0f);
                        }
                        g3d_col_set_chr(app, app.btl_chr_area[i], 1.0f, 1.0f, 1.0f, 1.0f, 6);
                        if (GSYS.cobj_data_obj[cha] != null)
                        {
                        }
                        // Areas 6 and up hand the model to g3d_del_req and set its culling,
                        // instead of resetting alpha and renderers.
                        if (i >= 6)
                        {
                            if (GSYS.cobj_data_obj[cha] != null)
                            {
                                g3d_del_req(GSYS.cobj_data_obj[cha]);
                                GSYS.cobj_data_obj[cha].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                            }
                        }
                        else
                        {
                            app.btl_chr_alpha_now[tidx] = 1.0f;
                            // On a retry or follow-on battle, leftover animations are stopped only
                            // if the object exists.
                            if (app.btl_retry_flg != 0 || app.btl_mayose_next_btl_flg != 0)
                            {
                                if (GSYS.cobj_data_obj[cha] != null)
                                {
                                    chr_btl_animation_all_stop(app, cha, -1);
                                }
                            }
                            if (GSYS.cobj_data_obj[cha] != null)
                            {
                                GSYS.cobj_data_obj[cha].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;

                                // 影をここで止めます///////////////////////////////////
                                var renderers = GSYS.cobj_data_obj[cha].GetComponentsInChildren<Renderer>();
                                int index, len1;
                                // Every child renderer also has light probes and reflection probes
                                // turned off, along with shadow casting and receiving.
                                for (index = 0, len1 = renderers.Length; index < len1; index++)
                                {
                                    renderers[index].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;//影ON 普通はOn
                                    renderers[index].receiveShadows = false;//影のレシーブ　これはオフでいい
                                    renderers[index].lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;//Light Probeを使用する 普通はOff
                                    renderers[index].reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off; //映り込みプローブ 普通はOff  
                                }
                            }
                        }
                    }
                    else
                    {
                        g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[tidx, 0], app.btl_chr_col[tidx, 1], app.btl_chr_col[tidx, 2], app.btl_chr_alpha_now[tidx], 2);
                    }
                }
            }
        }
        // Set on every call, including when the area holds -1 and nothing was loaded.
        GSYS.res_unload_req_flg = 1;
    }
    /// <summary>
    /// Loads model number img_no into object slot 8 + no and, when pos is 0 or more, places it.
    /// Below KEY_DIR_14 it is a regular monster with texture variant col. From KEY_DIR_14 to 99 it
    /// is a boss numbered from img_no - KEY_DIR_14, with no texture call. From 100 up it is
    /// companion img_no - 100.
    /// </summary>
    private void btl_mon_fbx_road(GameLib app, int img_no, int col, int no, int pos)
    {
        int a, num, len1, index;
        string wrk_name;
        int n = 0;

        // n is passed as the last argument of makeTexture_png_sub. It is 1 when pos is -1 or
        // btl_release_tex_flg2 is set, and 0 otherwise.
        if ((pos == -1) || (GSYS.btl_release_tex_flg2 == true))
        {
            n = 1;
        }
        if (img_no < KEY_DIR_14)
        {
            // With pos -1, monster and boss FBX files are not read, but the regular monster
            // texture below is still made.
            if (pos != -1)
            {
                // Read the fbx
                GSYS.fbx_data_read(8 + no, "mon/mon" + string.Format("{0:D2}", img_no), "fbx");
            }
            // The texture goes from object 8 + no into texture slot 108 + no; for example, img_no
            // 5 with col 2 uses "mon/mon05p2".
            makeTexture_png_sub(8 + no, 108 + no, "mon/mon" + string.Format("{0:D2}", img_no) + "p" + col, 0, 1, n);
        }
        else if (img_no < 100)
        {
            if (pos != -1)
            {
                GSYS.fbx_data_read(8 + no, "mon/boss" + string.Format("{0:D2}", img_no - KEY_DIR_14), "fbx");
            }
        }
        else
        {
            // Companions are read whatever pos is.
            GSYS.fbx_data_read(8 + no, "otomo/otomon" + string.Format("{0:D2}", img_no - 100), "fbx");
            // Only pos -2 gives the companion an animator controller, at the same 1.5 speed the
            // party uses.
            if (pos == -2)
            {
                var ani = GSYS.cobj_data_obj[8 + no].GetComponent<Animator>();
                ani.runtimeAnimatorController = GSYS.loadResourceRuntimeAnimatorController("otomo/otomon" + string.Format("{0:D2}", img_no - 100) + "a");
                ani.speed = 1.5f;
            }
        }
        if (pos >= 0)
        {
            // The animation starts at an offset of srnd(app) % 60, which is 0 to 59.
            M_animate2_sub(8 + no, srnd(app) % 60, true);
            cobj_ani_type[8 + no] = 0;
            // Enemies sit after the players in the battler index, at no + btl_ply_max. emy_pos_get
            // components 0–2 feed the translation and 3–5 the rotation, and the scale comes from
            // btl_chr_scale at the same index.
            M_postTranslate2(8 + no, emy_pos_get(app, no + app.btl_ply_max, pos, 0), emy_pos_get(app, no + app.btl_ply_max, pos, 1), emy_pos_get(app, no + app.btl_ply_max, pos, 2));
            M_postRotate2(8 + no, emy_pos_get(app, no + app.btl_ply_max, pos, 3), emy_pos_get(app, no + app.btl_ply_max, pos, 4), emy_pos_get(app, no + app.btl_ply_max, pos, 5));
            M_postScale(8 + no, app.btl_chr_scale[no + app.btl_ply_max, 0], app.btl_chr_scale[no + app.btl_ply_max, 1], app.btl_chr_scale[no + app.btl_ply_max, 2]);
            if (GSYS.cobj_data_obj[8 + no] != null)
            {
                // Monsters use the legacy Animation component rather than Animator, so culling is
                // set through cullingType here.
                GSYS.cobj_data_obj[8 + no].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;

                // 影をここで止めます///////////////////////////////////
                var renderers = GSYS.cobj_data_obj[8 + no].GetComponentsInChildren<Renderer>();
                for (index = 0, len1 = renderers.Length; index < len1; index++)
                {
                    renderers[index].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;//影ON 普通はOn
                    renderers[index].receiveShadows = false;//影のレシーブ　これはオフでいい
                    renderers[index].lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;//Light Probeを使用する 普通はOff
                    renderers[index].reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off; //映り込みプローブ 普通はOff  
                }
            }
        }
    }
    private void obj_size_set(GameLib app)
    {
    }
    /// <summary>
    /// Returns eani_idx unchanged and never reads eidx, so the indices 0–3 that btl_emy_ani_ctrl
    /// passes go straight into emy_anime_name_tbl.
    /// </summary>
    private int btl_emy_ani_idx_chk(GameLib app, int eidx, int eani_idx)
    {
        int ret;

        ret = eani_idx;
        return ret;
    }
    /// <summary>
    /// Loops a monster's idle animation and sometimes starts a second one. Bits 14 and 8 of
    /// monster_dat_tbl[emy_idx][KEY_DIR_7] (mask 0x4100) choose the pair: with both clear it uses
    /// animations 0 and 1, and with either set it uses 2 and 3. For example, a value of 256 has bit
    /// 8 set, so it takes the 2/3 pair.
    /// </summary>
    private void btl_emy_ani_ctrl(GameLib app, int emy_idx, int type)
    {
        AnimationState anim;

        if (GSYS.cobj_data_obj[8 + emy_idx] != null)
        {
            anim = GSYS.cobj_data_obj[8 + emy_idx].GetComponent<Animation>()[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0)]];
            // The idle is rewound only when it is the current animation type and its time has
            // reached its length.
            if ((cobj_ani_type[8 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0)) && (anim.time >= anim.length) && ((app.monster_dat_tbl[emy_idx][KEY_DIR_7] & ((1 << 14) | (1 << 8))) == 0))
            {
                // When scr_hensu[317] holds 166, 999 or 150, a finished idle is left as it is.
                if (app.scr_hensu[317] != 166 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 150)
                {
                    anim.time = 0;

                    // srnd % 100 gives 0–99, so KEY_DIR_1 acts as a percent chance. This only
                    // happens when animation 1 is not already playing.
                    if (!GSYS.cobj_data_obj[8 + emy_idx].GetComponent<Animation>().IsPlaying(emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 1)])
                        && ((srnd(app) % 100) < KEY_DIR_1))
                    {
                        btl_emy_animation_req(emy_idx, btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 1), 0.1f, 1);
                    }
                }
            }
            else if ((app.monster_dat_tbl[emy_idx][KEY_DIR_7] & ((1 << 14) | (1 << 8))) != 0)
            {
                // Flagged monsters follow the same rewind and chance rule with animations 2 and 3,
                // without the scr_hensu[317] exception.
                anim = GSYS.cobj_data_obj[8 + emy_idx].GetComponent<Animation>()[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2)]];
                if ((cobj_ani_type[8 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2) && anim.time >= anim.length))
                {
                    anim.time = 0;
                    if (!GSYS.cobj_data_obj[8 + emy_idx].GetComponent<Animation>().IsPlaying(emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3)]) && ((srnd(app) % 100) < KEY_DIR_1))
                    {
                        btl_emy_animation_req(emy_idx, btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3), 0.1f, 1);
                    }
                }
            }
        }
    }
    private void btl_chr_obj_layer_reset()
    {
        int i;

        // Each existing object in party slots 0–5 is passed to g3d_del_req.
        for (i = 0; i < 6; i++)
        {
            if (GSYS.cobj_data_obj[i] != null)
            {
                g3d_del_req(GSYS.cobj_data_obj[i]);
            }
        }
    }
    private void btl_chr_ani_ctrl(GameLib app, int cha, int mode)
    {
    }
    /// <summary>
    /// Raises the attack-hit flags when the current Animator state's length reaches the thresholds
    /// in btl_atk_snd_req_tbl. Once set, each _chk flag blocks its branch on later calls. For
    /// example, with auto on, column 0 = 0.5 becomes 0.25, and a state length of 0.3 sets both
    /// atk_hit_draw_flg_chk and atk_hit_draw_flg.
    /// </summary>
    private void btl_atk_snd_flg_set(GameLib app, int idx)
    {
        int cha, nowTime;
        float app_max_time;
        float script_speed = 1.0f;
        if (app.btl_auto_flg)
        {
            script_speed = 2.0f;
        }
        // cha is both the object slot and the table row, and the table has 8 rows.
        cha = app.scr_hensu[1050 + app.btl_chr_area[idx]];

        Animator animator = GSYS.cobj_data_obj[cha].GetComponent<Animator>();
        // Only Animator layer 0 is read.
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        app_max_time = stateInfo.length;

        if ((btl_atk_snd_req_tbl[cha, 1] != -1 && !app.atk_hit_draw_flg_chk2) && (app_max_time >= (btl_atk_snd_req_tbl[cha, 1] / script_speed)))
        {
            app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
        }
        if ((!app.atk_hit_draw_flg_chk) && (app_max_time >= (btl_atk_snd_req_tbl[cha, 0] / script_speed)))
        {
            app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
        }

    }
    private void bpw_gauge_add(GameLib app, int idx, int num)
    {
        bpw_gauge_add_sub(app, idx, num, 0);
    }
    /// <summary>
    /// Only party members (idx &lt; btl_ply_max) are changed. Gains, but not losses, are raised by
    /// equipment effect 58, plus effect 189 when in battle with HP below a fifth of max. The result
    /// is then clamped to 0–100.
    /// </summary>
    private void bpw_gauge_add_sub(GameLib app, int idx, int num, int mode)
    {
        if (idx < app.btl_ply_max)
        {
            int cha, kouka;
            cha = app.scr_hensu[1050 + app.btl_chr_area[idx]];
            if (num > 0)
            {
                kouka = soubi_kouka_chk(app, idx, 58);
                if (app.battle_flg && btl_chr_hp_get(app, idx) < btl_chr_hpmax_get(app, idx) / 5)
                {
                    kouka += soubi_kouka_chk(app, idx, 189);
                }
                if (kouka != 0)
                {
                    // Integer percent boost: num 10 with kouka 25 gives 10 + 250 / 100 = 12.
                    num += ((num * kouka) / 100);
                }
            }
            app.btl_chr_bp_write[idx] += num;
            if (app.btl_chr_bp_write[idx] > 100)
            {
                app.btl_chr_bp_write[idx] = 100;
            }
            else if (app.btl_chr_bp_write[idx] < 0)
            {
                app.btl_chr_bp_write[idx] = 0;
            }
            if (mode == 0)
            {
                // Mode 0 also feeds a front member's partner three areas along, scr_hensu[1050 +
                // area + 3]. A -1 there means that area is empty and it is skipped.
                cha = app.scr_hensu[1050 + app.btl_chr_area[idx] + 3];
                if (app.btl_chr_area[idx] < 3 && cha != -1)
                {
                    int i;

                    // i is the battler index of the partner, found from its area by
                    // btl_area_chr_get.
                    i = btl_area_chr_get(app, app.btl_chr_area[idx] + 3);
                    // The partner's boost applies to num after the first member's boost, so 10
                    // becomes 12 and then 15 if the partner also has 25.
                    if (num > 0)
                    {
                        kouka = soubi_kouka_chk(app, i, 58);
                        if (app.battle_flg && btl_chr_hp_get(app, i) < btl_chr_hpmax_get(app, i) / 5)
                        {
                            kouka += soubi_kouka_chk(app, i, 189);
                        }
                        if (kouka != 0)
                        {
                            num += ((num * kouka) / 100);
                        }
                    }
                    app.btl_chr_bp_write[i] += num;
                    if (app.btl_chr_bp_write[i] > 100)
                    {
                        app.btl_chr_bp_write[i] = 100;
                    }
                    else if (app.btl_chr_bp_write[i] < 0)
                    {
                        app.btl_chr_bp_write[i] = 0;
                    }
                }
            }
        }
    }
}
