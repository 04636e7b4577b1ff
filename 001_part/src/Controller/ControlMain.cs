/*
 * Runs the main dungeon-management screen as a state machine on the first sub-mode. Each update
 * goes to main play, the command menu, game over or events. In main play, mouse input is handled
 * first. Then the game clock is advanced GameSpeed times, and each tick sends adventurers toward
 * the dungeon, resolves the queued monster-versus-adventurer battles and calls Move. Combat uses
 * one shared Attack routine for both sides, and each side first gets a chance to heal or cure
 * instead. Initialize builds the fixed button lists, while the public InitController resets
 * sub-modes and display state.
 */
using System;
using System.Collections;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameCommon;
using GameCommon.Entity;

using MakeDungeon.Entity;
using MakeDungeon.Character;
using MakeDungeon.Const;

/// <summary>
///●メインコントローラークラスです。
/// </summary>
namespace MakeDungeon.Controller
{
  /// <summary>
  /// ●メイン処理を持つ、メインコントローラークラスです。
  /// </summary>
  public partial class ControlMain : ControlBase
  {
    private const byte E_SELECT_BUILD   =  3;
    private const byte E_SELECT_WALL    =  5;
    private const byte E_SELECT_MONSTER =  7;
    private const byte E_SET_MONSTER    =  9;
    private const byte E_PAST_TIME      = 12;
    private const byte E_LAST_FLOOR_1   = 37;
    private const byte E_LAST_FLOOR_2   = 38;
    private const byte E_LAST_FLOOR_3   = 39;

    // 冒険者のリストの表示数
    private const byte DISP_COUNT_VENTURER =  8;
    // モンスターのリストの表示数
    private const byte DISP_COUNT_MONSTER  =  8;
    // モンスターのリストの表示数(ボス)
    private const byte DISP_COUNT_BOSS     =  8;

    // グレー枠の描画レイヤー(DrawEffectで描画)
    private const byte COLOR_BOX__GLAY  = 0;
    // 白枠の描画レイヤー(DrawMessageで描画)
    private const byte COLOR_BOX__WHITE = 1;
    // メッセージの描画レイヤー(DrawMessageで描画)
    private const byte OPACITY_HALF     = 1;

    // モーダル
    private const byte S1_MAIN     = 1;  // メイン
    /// <summary>
    /// InitController sets the first sub-mode to 0, which matches none of these values, so UpdateEx
    /// falls into its default branch that starts the opening event.
    /// </summary>
    private const byte S1_COMMAND  = 2;  // コマンド
    private const byte S1_GAMEOVER = 3;  // ゲームオーバー
    private const byte S1_EVENT    = 4;  // イベント

    private const byte S2_CMD_BUILD   = 1;  // ダンジョン設定
    private const byte S2_CMD_MONSTER = 2;  // モンスター設定
    private const byte S2_CMD_INFO    = 3;  // 情報
    private const byte S2_CMD_OPTION  = 4;  // オプション

    private const byte S3_OPT_SAVE  = 1;  // セーブ
    private const byte S3_OPT_LOAD  = 2;  // ロード
    private const byte S3_OPT_TITLE = 3;  // タイトルに戻る
    private const byte S3_OPT_ALL   = 4;  // 全画面化

    private const byte S3_BLD_EXPANSION = 1;  // 増床

    private const byte S3_MNS_SET       = 1;  // 配置
    private const byte S3_MNS_BOSS      = 2;  // ボス選択
    private const byte S3_MNS_TRAP      = 3;  // トラップ選択
    private const byte S3_MNS_TREASURE   = 4;  // 宝箱選択
    private const byte S3_MNS_DELETE    = 5;  // 削除

    private const byte S3_INF_FLOOR     = 1;  // 階
    private const byte S3_INF_VENTURER  = 2;  // 冒険者
    private const byte S3_INF_MONSTER   = 3;  // モンスター
    private const byte S3_INF_BOSS      = 4;  // ボス

    /// <summary>
    /// In Initialize the C_UP_* ids are attached to the buttons labelled for lower floors and the
    /// C_DOWN_* ids to those labelled for upper floors, so handlers must go by the id, not the
    /// label.
    /// </summary>
    private const byte C_UP_1      = 1;  // ↑１段上げる
    private const byte C_UP_5      = 2;  // ⇑５段上げる
    private const byte C_UP_MAX    = 3;  // ⇈最上段にする
    private const byte C_DOWN_1    = 4;  // ↓１段下げる
    private const byte C_DOWN_5    = 5;  // ⇓５段下げる
    private const byte C_DOWN_MAX  = 6;  // ⇊最下段にする
    private const byte C_EXPANSION = 7;  // 拡大
    private const byte C_REDUCTION = 8;  // 縮小

    /// <summary>
    /// Page ids for blLpg; id 0 is reused in several lists as the back button.
    /// </summary>
    private const byte P_PREV      = 1;  // 前のページ
    private const byte P_NEXT      = 2;  // 次のページ
    private const byte P_START     = 3;  // 最初のページ
    private const byte P_END       = 4;  // 最後のページ

    /// <summary>
    /// Pixel layout of the monster list area, held as instance fields rather than constants.
    /// </summary>
    private short MNS_LIST_X = 105;   // モンスター情報表示部分X座標
    private short MNS_LIST_Y = 120;   // モンスター情報表示部分Y座標
    private short MNS_LIST_W = 689;   // モンスター情報表示部分幅
    private short MNS_LIST_H =  50;   // モンスター情報表示部分高さ
    private short MNS_LIST_X2 = 795;  // モンスター情報表示部分X座標2

    private short MNS_START_X = 105;  // モンスター開始部分X座標
    private short MNS_START_Y = 84;   // モンスター開始部分Y座標
    private short MNS_START_W = 690;  // モンスター開始部分幅

    /// <summary>
    /// Only blFlr, blFlrInf, blLpg, blCfm and blEvn are built in Initialize; the others start null.
    /// </summary>
    private ButtonList blCmd = null;  // コマンド表示ボタンリスト
    private ButtonList blBld = null;  // ダンジョン設定表示ボタンリスト
    private ButtonList blMns = null;  // モンスター設定表示ボタンリスト
    private ButtonList blOpt = null;  // オプション表示ボタンリスト
    private ButtonList blInf = null;  // 情報表示ボタンリスト
    private ButtonList blFlr = null;  // フロア編集ボタンリスト

    private ButtonList blLpg = null;  // 前へ、次へボタンリスト
    private ButtonList blCfm = null;  // Yes/Noボタンリスト
    private ButtonList blEvn = null;  // イベントYes/Noボタンリスト

    private ButtonList blFlrInf = null;  // フロアの上下ボタンリスト

    /// <summary>
    /// While the wait time has not passed, UpdateMain keeps calling UpdateFloorMove only when this
    /// is set, so a drag can continue between clicks.
    /// </summary>
    private bool isMapDrag = false;  // マップのドラッグが有効か
    private int  baseX = 0;          // フロアのX基点座標
    private int  baseY = 0;          // フロアのY基点座標
    /// <summary>
    /// InitController resets this to 30.
    /// </summary>
    private int  mSize = 0;          // フロアの大きさ
    private int mapStartX = 0;       // 冒険者マップの開始X座標
    private int mapStartY = 0;       // 冒険者マップの開始Y座標

    /// <summary>
    /// InitController resets bPage to 0 and both bIndex and sIndex to -1.
    /// </summary>
    private int bPage = 0;           // モンスター/ボスリストのページ番号
    private int bIndex = 0;          // モンスター/ボスリストのモンスター番号
    private byte infoFloor = 0;      // 情報のフロアレベル
    private int sIndex = 0;          // ダンジョン統計情報の番号

    private ArrayList confirmMsg= null;  // 確認メッセージ(1.02)

    // エラーメッセージ
    private String errMsg = null;
    // 冒険者のリスト表示の有無
    private bool dispVenturer = false;
    // モンスターのリスト表示の有無
    private bool dispMonster = false;
    // ダンジョンを構築するかどうか
    private bool isSetBuild = false;

    /// <summary>
    /// InitController resets eId to -1 and eCount and eLine to 0.
    /// </summary>
    private int eId = 0;           // イベントのエンティティ番号
    private int eCount = 0;        // イベントのカウント
    private int eLine = 0;         // イベントの行番号
    /// <summary>
    /// Reset to 0 whenever UpdateMain switches to the game-over mode.
    /// </summary>
    private int timeCount = 0;     // 時間のカウント数

    // 前回のフロア番号
    private int bfFlr = -1;
    // 前回のフロアX座標
    private int bfX = -1;
    // 前回のフロアY座標
    private int bfY = -1;
    // 前回のコマンド番号
    private int bfCmd = -1;
    // 前回のダンジョン設定パラメータ番号
    private int bfBld = -1;
    // 前回のモンスター設定パラメータ番号
    private int bfMns = -1;
    // 前回の情報パラメータ番号
    private int bfInf = -1;
    // 前回のオプションパラメータ番号
    private int bfOpt = -1;
    // 前回の値段確認
    private int bfCfm = -1;
    // 前回のセーブ名の番号
    private int bfSvNm = -1;
    // 前回のフロアレベル
    private int bfFlrInf = -1;
    // 前回のリストのページ番号
    private int bfLpg = -1;
    // 前回のリストの番号
    private int bfIdx = -1;
    // 前回のイベントYes/Noボタン番号
    private int bfEvn = -2;

    /// <summary>
    /// Last adventurer count seen by UpdateMain; when the live count differs, it is stored and
    /// UpdatePolygon is called, so a change in adventurer numbers triggers a refresh.
    /// </summary>
    private int vCount = 0;


    /// <summary>
    /// ●コンストラクタ
    /// </summary>
    /// <param name="gm">ゲームメイン</param>
    /// <param name="ge">ゲームエンティティ</param>
    public ControlMain(GameMain gm, GameEntity ge) : base(gm, ge)
    {
    }


    /// <summary>
    /// ●初期化処理
    /// </summary>
    protected override void Initialize()
    {
      // コントローラの初期化
      this.InitController();

      // Floor navigation and zoom bar laid out in one row at y 569.
      blFlr = new ButtonList(65, 25);
      blFlr.SetButton(C_DOWN_MAX, "最上階", 240, 569);
      blFlr.SetButton(C_DOWN_5, "5階上", 308, 569);
      blFlr.SetButton(C_DOWN_1, "上階", 376, 569);
      blFlr.SetButton(C_UP_1, "下階", 444, 569);
      blFlr.SetButton(C_UP_5, "5階下", 512, 569);
      blFlr.SetButton(C_UP_MAX, "最下階", 580, 569);
      blFlr.SetButton(C_EXPANSION, "拡大", 661, 569);
      blFlr.SetButton(C_REDUCTION, "縮小", 729, 569);

      // The same floor ids stacked in a column at x 5, 30 pixels apart, plus a back button with id
      // 0.
      blFlrInf = new ButtonList(99, 27);
      blFlrInf.SetButton(C_DOWN_MAX, "最上階", 5, 85);
      blFlrInf.SetButton(C_DOWN_5, "5階上", 5, 115);
      blFlrInf.SetButton(C_DOWN_1, "上階", 5, 145);
      blFlrInf.SetButton(C_UP_1, "下階", 5, 175);
      blFlrInf.SetButton(C_UP_5, "5階下", 5, 205);
      blFlrInf.SetButton(C_UP_MAX, "最下階", 5, 235);
      blFlrInf.SetButton(0, "戻る", 5, 265);

      // Page buttons for lists, with id 0 as back.
      blLpg = new ButtonList(45, 25);
      blLpg.SetButton(P_START, "<<", 480, 515);
      blLpg.SetButton(P_PREV, "<", 530, 515);
      blLpg.SetButton(P_NEXT, ">", 580, 515);
      blLpg.SetButton(P_END, ">>", 630, 515);
      blLpg.SetButton(0, "戻る", 700, 515);

      // Both confirmation lists use id 1 for yes and 2 for no; the event list sits lower at y 565.
      blCfm = new ButtonList(60, 35);
      blCfm.SetButton(1, "はい", 300, 300);
      blCfm.SetButton(2, "いいえ", 430, 300);
      blEvn = new ButtonList(60, 25);
      blEvn.SetButton(1, "はい", 300, 565);
      blEvn.SetButton(2, "いいえ", 430, 565);
    }


    /// <summary>
    /// ●コントローラを初期化
    /// </summary>
    public void InitController()
    {
      // メインコントローラのモーダルを初期化
      this.SetModeSub1st(0);
      // Sub-modes two to five are cleared so no menu or sub-screen state survives a restart.
      this.ClearModeSub2nd();
      this.ClearModeSub3rd();
      this.ClearModeSub4th();
      this.ClearModeSub5th();

      // 確認メッセージ(1.02)
      this.confirmMsg = new ArrayList();
      // エラーメッセージ
      this.errMsg = null;
      // ダンジョンを構築するかどうか
      this.isSetBuild = false;
      // ダンジョン統計情報の番号
      this.sIndex = -1;
      // モンスター/ボスリストのモンスター番号
      this.bIndex = -1;
      // モンスター/ボスリストのページ番号
      this.bPage = 0;
      // 情報のフロアレベル
      this.infoFloor = 0;
      // 冒険者マップの開始X座標
      this.mapStartX = 400;
      // 冒険者マップの開始Y座標
      this.mapStartY = 130;
      // フロアの大きさ
      this.mSize = 30;
      // モンスターのリスト表示の有無
      this.dispMonster = false;
      // 冒険者のリスト表示の有無
      this.dispVenturer = false;
      // エンディングのカウント
      this.eCount  = 0;
      // エンディングのライン
      this.eLine = 0;
      // エンディングのエンティティ番号
      this.eId = -1;

      // Counts frames on the game-over screen; it is zeroed here and again on entering game over.
      this.timeCount = 0;
    }


    /// <summary>
    /// ●入力判断、ゲームエンティティの更新処理を行います(抽象メソッド)
    /// </summary>
    /// <param name="gameTime">時間</param>
    protected override void UpdateEx(GameTime gameTime)
    {
      // Only one mode handler runs per update; the mode values are the S1_* constants.
      switch (this.GetModeSub1st ())
      {
        case S1_MAIN   :
          this.UpdateMain (gameTime);
          break;

        case S1_COMMAND:
          this.UpdateCommand (gameTime);
          break;

        case S1_GAMEOVER:
          this.UpdateGameOver (gameTime);
          break;

        case S1_EVENT:
          this.UpdateEvent (gameTime);
          break;

        default:
          // Entry state: while event 0 has not run, it is started; once it reports executed, the
          // controller moves to command mode. Music and UpdatePolygon run in either case.
          if (!this.GetGameEntity ().IsEventExec (0))
          {
            this.ExecEvent (0);
          }
          else
          {
            this.SetModeSub1st (S1_COMMAND);
          }
          this.PlayBGM ("noname");
          this.UpdatePolygon ();
          break;
      }
    }


    /// <summary>
    /// メイン
    /// </summary>
    /// <param name="gameTime">時間</param>
    private void UpdateMain (GameTime gameTime)
    {
      // While an error message is shown, the simulation does not advance and input only dismisses
      // it. After dismissal, Mana below zero leads to game over with the "dead" music, and a month
      // above 6 returns to the title.
      if(this.errMsg != null)
      {
        if (this.IsClickLB () || this.IsClickRB ())
        {
          this.PlaySEClick ();
          this.SetErrorMessage (null);

          if (this.GetGameEntity ().Mana < 0)
          {
            this.PlayBGM ("dead");
            this.SetModeSub1st (S1_GAMEOVER);
            this.timeCount = 0;
          }
          // ゲームクリア
          else if (this.GetGameEntity ().GetMonth () > 6)
          {
            this.InitCtrlTitle ();
            this.ModeTitle ();
          }
        }
      }
      else if(this.GetGameEntity ().Mana < 0)
      {
        // Running out of mana is first reported as a message; the game-over switch happens only
        // when the player dismisses it.
        this.SetErrorMessage ("マナが尽きました。");
      }
      else if(this.IsClickRB ())
      {
        // A right click opens the command menu, and no game time passes in that update.
        this.SetModeSub1st (S1_COMMAND);
      }
      else
      {
        // Once the wait time has passed, a left click is offered to UpdateFloor, then
        // UpdateFloorMove, and only if both return false is it checked against the list toggles.
        // Without a click, the floor move is reset and the floor-button selection refreshed.
        if (this.IsOverWaitTime ())
        {
          if (this.IsClickLB ())
          {
            if(!this.UpdateFloor () && !this.UpdateFloorMove ())
            {
              this.ClickList ();
            }
          }
          else
          {
            this.ResetFloorMove ();
            this.ChangeSelectBLFlr ();
          }
        }
        else
        {
          if(this.isMapDrag)
          {
            this.UpdateFloorMove ();
          }
        }

        // The simulation advances GameSpeed ticks per update in a fixed order: time, adventurer
        // arrival and rest, battles, then movement. For example, with GameSpeed 3 one frame runs
        // the sequence three times.
        for (int loop = 0; loop < this.GetGameEntity ().GameSpeed; loop++)
        {
          this.GetGameEntity ().PastGameTime ();
          this.ApproachVenturer ();
          this.Battle ();
          this.Move ();
          if (this.GetGameEntity ().GameTime > 262800)
          {
            // Once GameTime passes 262800, the message is set; the remaining ticks of this update
            // still run, but the next update stops in the error branch.
            this.SetErrorMessage ("以降は製品版でお楽しみください。");
          }
        }
      }

      if (this.vCount != this.GetVenturerCount ())
      {
        this.vCount = this.GetVenturerCount ();
        this.UpdatePolygon ();
      }
    }


    /// <summary>
    /// ●リストのクリックチェック(1.02)
    /// </summary>
    private void ClickList()
    {
      // The header strip at y 5 to 30 holds two toggles: x 570 to 670 flips the adventurer list
      // and x 675 to 795 the monster list. Clicks between 671 and 674 do nothing.
      if (this.GetMouseY () >= 5 && this.GetMouseY () <= 30)
      {
        if (this.GetMouseX () >= 570 && this.GetMouseX () <= 670)
        {
          this.PlaySEClick ();
          this.dispVenturer = (dispVenturer) ? false : true;
          this.UpdatePolygon ();
        }
        else if (this.GetMouseX () >= 675 && this.GetMouseX () <= 795)
        {
          this.PlaySEClick ();
          this.dispMonster = (dispMonster) ? false : true;
          this.UpdatePolygon ();
        }
      }
    }


    /// <summary>
    /// ●冒険者の動作処理(1.03)
    /// </summary>
    private void ApproachVenturer()
    {
      // At exactly 00:00 game time, adventurers resting at full HP and MP with zero fatigue go
      // back to waiting.
      if(this.GetGameEntity ().GetHour () == 0 &&
        this.GetGameEntity ().GetMinute () == 0)
      {
        for(int loop = 0; loop < this.GetGameEntity ().GetVenturerCount (); loop++)
        {
          Venturer ven = this.GetGameEntity ().GetVenturer (loop);
          if (ven.Hp == ven.HpMax && ven.Fatigue == 0 && ven.Mp == ven.MpMax &&
            ven.Status == MainConst.STS_REST)
          {
            ven.Status = MainConst.STS_WAIT;
          }
        }

        // At most one new adventurer joins per midnight, and only while Famous exceeds the current
        // count and the count is below 100; for example, Famous 12 with 10 adventurers adds one.
        if (this.GetGameEntity ().Famous > this.GetGameEntity ().GetVenturerCount () &&
          this.GetGameEntity ().GetVenturerCount () < 100)
        {
          int index = 0;
          // Unused name indices are gathered and one is drawn at random; if every name is used,
          // nobody joins, but FloorAddEvent still runs.
          int[] indexs = new int[this.GetGameEntity ().GetVenturerNameCount ()];

          for(int loop = 0; loop < this.GetGameEntity ().GetVenturerNameCount (); loop++)
          {
            if(!this.GetGameEntity ().IsUseVenturerName (loop))
            {
              indexs [index] = loop;
              index++;
            }
          }

          if(index > 0)
          {
            int idx = indexs [this.GetRandomNumber () % index];

            string name = this.GetGameEntity ().GetVenturerName (idx);
            this.GetGameEntity ().UseVenturerName (idx);
            byte kind = this.GetGameEntity ().GetVenturerKind (idx);
            // The job is drawn from 0 to 3, or from 0 to 4 while Famous exceeds 34 and event 36
            // has not run. Drawing job 4 starts event 36, so once that event has run job 4 can no
            // longer be drawn.
            byte job = (byte)(this.GetRandomNumber () % ((this.GetGameEntity ().Famous > 34 && !this.GetGameEntity().IsEventExec(36)) ? 5 : 4));
            if (job == 4)
            {
              this.ExecEvent (36);
            }

            VenturerJob vj = this.GetGameEntity ().GetVenturerJob (job);
            // Each starting stat is the job default plus a random bonus below a job range. MP
            // stays 0 for jobs with no MP range, which also avoids a modulo by zero.
            int hp = vj.DefaultHp + (this.GetRandomNumber () % vj.Hp);
            int agi = vj.DefaultAgi + (this.GetRandomNumber () % vj.Hp);
            int at = vj.DefaultAttack + (this.GetRandomNumber () % vj.Attack);
            int de = vj.DefaultDeffence + (this.GetRandomNumber () % vj.Deffence);
            int mp = 0;
            if (vj.Mp > 0)
            {
              mp = vj.DefaultMp + (this.GetRandomNumber () % vj.Mp);
            }

            // The sprite name is the job image name followed by the name's kind and "1".
            string imageName = vj.ImageName+kind+"1";
            this.GetGameEntity ().AddVenturer(name,imageName,1,(this.GetRandomNumber ()%6+1),(this.GetRandomNumber ()%5+1)
              ,hp,mp,agi,0,0,MainConst.STS_WAIT,at,de,360,0, this.GetGameEntity ().GetVenturerJob (job));

            // From here the new adventurer is addressed as the last index. Job ids 1 and 3 start
            // with magic 6 and magic 2 respectively, and job id 2 gets a field of view of 3.
            if (vj.Id == 1)
            {
              this.GetGameEntity ().GetVenturer (this.GetGameEntity ().GetVenturerCount() - 1).AddMagic (this.GetGameEntity ().GetMagic(6));
            }
            else if(vj.Id == 2)
            {
              this.GetGameEntity ().GetVenturer (this.GetGameEntity ().GetVenturerCount() - 1).FieldView = 3;
            }
            else if(vj.Id == 3)
            {
              this.GetGameEntity ().GetVenturer (this.GetGameEntity ().GetVenturerCount() - 1).AddMagic (this.GetGameEntity ().GetMagic (2));
            }

            // With more than four floors and over 29 recorded deaths, the newcomer is levelled up
            // maxLv + 2 times and DeadCount restarts. For example, if the highest level present is
            // 7, it gets 9 level-ups.
            if (this.GetFloorCount () > 4 &&
              this.GetGameEntity ().DeadCount > 29)
            {
              int maxLv = 0;
              for (int loop = 0; loop < this.GetGameEntity ().GetVenturerCount (); loop++)
              {
                if (maxLv < this.GetGameEntity ().GetVenturer (loop).Lv)
                {
                  maxLv = this.GetGameEntity ().GetVenturer (loop).Lv;
                }
              }

              for (int loop = 0; loop < maxLv + 2; loop++)
              {
                this.VenturerLvUp (this.GetGameEntity ().GetVenturer (
                  this.GetGameEntity().GetVenturerCount() - 1));
              }

              this.GetGameEntity ().DeadCount = 0;
            }
          }
          // Runs whenever the midnight join condition holds, whether or not an adventurer was
          // actually added.
          this.FloorAddEvent ();
        }
      }

      // Runs every tick. Resting adventurers recover on minutes divisible by 15, and waiting
      // adventurers become candidates to enter only at minute 0 of hours divisible by 6.
      int count = 0;
      int[] indxs = new int[this.GetGameEntity ().GetVenturerCount ()];
      for (int loop = 0; loop < this.GetGameEntity ().GetVenturerCount (); loop++)
      {
        Venturer v = this.GetGameEntity ().GetVenturer (loop);
        if (v.Status == MainConst.STS_REST &&
          this.GetGameEntity ().GetMinute () % 15 == 0)
        {
          // Experience earned in battle is held in TentExp and only counts once the adventurer
          // rests.
          if (v.TentExp != 0)
          {
            v.Exp += v.TentExp;
            v.TentExp = 0;
          }

          // A level needs more than Lv*Lv*10 experience, and the surplus carries over. For
          // example, Lv 3 with 100 Exp keeps 10 and reaches Lv 4. Only one level is gained per
          // recovery step, and at Lv 100 experience is discarded.
          if (v.Lv * v.Lv * 10 < v.Exp && v.Lv < 100)
          {
            v.Exp = v.Exp - v.Lv * v.Lv * 10;
            this.VenturerLvUp (v);
            v.AppropriateFloor += 1;
          }
          else if (v.Lv >= 100)
          {
            v.Exp = 0;
          }

          // Each 15-minute rest step restores 1 HP and 1 MP up to their maxima and removes 15
          // fatigue, stopping at 0.
          v.Hp = (short)((v.Hp < v.HpMax) ? v.Hp + 1 : v.HpMax);
          v.Fatigue = (short)(((v.Fatigue - 15) < 0) ? 0 : v.Fatigue - 15);
          v.Mp = (short)((v.Mp < v.MpMax) ? v.Mp + 1 : v.MpMax);
        }

        if (v.Status == MainConst.STS_WAIT &&
          this.GetGameEntity ().GetMinute () == 0 &&
          this.GetGameEntity ().GetHour () % 6 == 0)
        {
          indxs [count] = loop;
          count++;
        }
      }

      if(count > 0)
      {
        // The number sent is a roll from 0 to count. If the roll is below Famous/5, it is raised
        // to that; otherwise it is capped at 5. Because of the else, a raised value is not capped:
        // with Famous 40 and a roll of 1, eight draws are made.
        int max = this.GetRandomNumber () % (count + 1);
        if(max < this.GetGameEntity().Famous / 5)
        {
          max = this.GetGameEntity ().Famous / 5;
        }
        else if(max > 5)
        {
          max = 5;
        }

        for(int loop = 0; loop < max; loop++)
        {
          // Draws are made with replacement, so the same adventurer can be drawn again; the status
          // check skips anyone no longer waiting.
          Venturer v = this.GetGameEntity ().GetVenturer (indxs [this.GetRandomNumber () % count]);
          if (v.Status == MainConst.STS_WAIT)
          {
            v.ClearTurningPointHistory ();
            v.IsGoAppropriateFloor = false;
            // More than 9 deaths lowers the target floor by one, stopping at 0. More than 2
            // arrivals raises it by one. Either change resets both counters.
            if(v.DeadCount > 9)
            {
              v.ArriveCount = 0;
              v.DeadCount = 0;
              v.AppropriateFloor -= 1;
              if(v.AppropriateFloor < 0)
              {
                v.AppropriateFloor = 0;
              }
            }
            if(v.ArriveCount > 2)
            {
              v.ArriveCount = 0;
              v.DeadCount = 0;
              v.AppropriateFloor += 1;
            }

            // Remembered turning points on or beyond the target floor are dropped; iterating
            // backwards keeps the remaining indices valid during removal.
            for (int loop3 = v.GetTurningPointCount () - 1; loop3 >= 0; loop3--)
            {
              if (v.GetTPFloor (loop3) >= v.AppropriateFloor)
              {
                v.RemovePoint (loop3);
              }
            }

            // The target is kept at most one floor past the deepest floor reached.
            if(v.AppropriateFloor > v.ArrivalFloor + 1)
            {
              v.AppropriateFloor = (short)(v.ArrivalFloor + 1);
            }

            // Weapons and armour are sold for half price, and so is any item while ten or more are
            // held. The count is rechecked on each step, so other kinds stop being sold once fewer
            // than ten remain.
            for(int loop2 = v.GetItemCount () - 1; loop2 >= 0; loop2--)
            {
              if(v.GetItem(loop2).Kind == MainConst.ACTION_ARM ||
                v.GetItem(loop2).Kind == MainConst.ACTION_ARMER ||
                v.GetItemCount() >= 10)
              {
                v.Money += v.GetItem (loop2).Price / 2;
                v.RemoveItem (loop2);
              }
            }

            // Items 0 and 1 are offered first, then the shop is scanned from the last item for
            // affordable weapons or armour stronger than what is carried.
            bool isSet = false;
            this.BuyItem (v, 0);
            this.BuyItem (v, 1);
            for (int loop2 = this.GetGameEntity().GetItemCount() - 1; loop2 >= 0; loop2--)
            {
              if(this.GetGameEntity().GetItem(loop2).Price < v.Money)
              {
                if ((this.GetGameEntity ().GetItem (loop2).Kind == MainConst.ACTION_ARM &&
                  this.GetGameEntity ().GetItem (loop2).Power > v.GetArmsPower ()) ||
                  (this.GetGameEntity ().GetItem (loop2).Kind == MainConst.ACTION_ARMER &&
                  this.GetGameEntity ().GetItem (loop2).Power > v.GetArmerPower ()))
                {
                  isSet = true;
                  this.BuyItem (v, loop2);
                }
              }
            }
            if(isSet)
            {
              for (int loop2 = v.GetItemCount () - 1; loop2 >= 0; loop2--)
              {
                if (v.GetItem (loop2).Kind == MainConst.ACTION_ARM ||
                  v.GetItem (loop2).Kind == MainConst.ACTION_ARMER)
                {
                  v.Money += v.GetItem (loop2).Price;
                  v.RemoveItem (loop2);
                }
              }
            }

            // Three shopping rounds. Each round tries item 4, then 3, then 2; then 6, else 5; then
            // item 7 when no poison cure is held.
            for(int loop2 = 0; loop2 < 3; loop2++)
            {
              if (!this.BuyItem (v, 4) &&
                !this.BuyItem (v, 3))
              {
                this.BuyItem (v, 2);
              }

              if (!this.BuyItem (v, 6))
              {
                this.BuyItem (v, 5);
              }

              if (v.GetItemIndex (MainConst.ACTION_POIZON) == -1)
              {
                this.BuyItem (v, 7);
              }
            }

            // If either the non-arrival or non-return limit has been passed, the route memory and
            // both counters are cleared; otherwise the non-arrival count grows by one.
            v.ClearSelectedDirection ();
            if (v.IsOverDisArriveCount () || v.IsOverUnReturnCount ())
            {
              for (int loop3 = v.GetTurningPointCount () - 1; loop3 >= 0; loop3--)
              {
                v.RemovePoint (loop3);
              }

              v.DisarriveCount = 0;
              v.ReturnCount = 0;
            }
            else
            {
              v.DisarriveCount += 1;
            }

            // ダンジョン内に侵入(1.03)
            this.GetFloor().ApproachVenturer (v);
          }
        }
      }
    }


    /// <summary>
    /// ●冒険者のレベルアップ
    /// </summary>
    /// <param name="ven">冒険者</param>
    private void VenturerLvUp(Venturer ven)
    {
      ven.Lv += 1;

      // HP is rerolled as the job default plus 1 to Hp per level. If the roll beats the current
      // maximum it replaces it; otherwise the maximum grows by 1. For example, default 20 and
      // range 4 at Lv 3 gives 23 to 32; a current 30 with a roll of 27 becomes 31.
      int hp = ven.Job.DefaultHp;
      for (int i = 0; i < ven.Lv; i++)
      {
        hp += (this.GetRandomNumber () % ven.Job.Hp) + 1;
      }
      ven.HpMax =  (short)((ven.HpMax < hp) ? hp : ven.HpMax + 1); 

      // Jobs with an MP range gain 1 to Mp maximum MP and may learn spells. Job ids 1 and 5 learn
      // magic ids 20 to 39, and ids 3 and 5 learn ids 0 to 19. A spell is learned when Rank times
      // Price is at most the new level; for example, rank 2 and price 3 is learned at level 6.
      if (ven.Job.Mp != 0)
      {
        ven.MpMax =  (short)(ven.MpMax + (this.GetRandomNumber () % ven.Job.Mp) + 1);
        for (int loop = 0; loop < this.GetGameEntity ().GetMagicCount (); loop++)
        {
          if ((((ven.Job.Id == 1 || ven.Job.Id == 5) &&
            this.GetGameEntity ().GetMagic (loop).Id / 20 == 1) ||
            ((ven.Job.Id == 3 || ven.Job.Id == 5) &&
            this.GetGameEntity ().GetMagic (loop).Id / 20 == 0)) &&
            !ven.IsExistMagic (this.GetGameEntity ().GetMagic (loop)))
          {
            if (this.GetGameEntity ().GetMagic (loop).Rank * this.GetGameEntity ().GetMagic (loop).Price <= ven.Lv)
            {
              ven.AddMagic (this.GetGameEntity ().GetMagic (loop));
            }
          }
        }
      }

      // Attack, defence and agility each rise by at least 1.
      ven.Attack = (short)(ven.Attack + (this.GetRandomNumber () % ven.Job.Attack) + 1);
      ven.Deffence = (short)(ven.Deffence + (this.GetRandomNumber () % ven.Job.Deffence) + 1);
      ven.Agi = (short)(ven.Agi + (this.GetRandomNumber () % ven.Job.Attack) + 1);
    }


    /// <summary>
    /// ●冒険者の購入処理
    /// </summary>
    /// <param name="ven">冒険者</param>
    /// <param name="id">アイテムID</param>
    /// <returns>購入できたか</returns>
    private bool BuyItem (Venturer ven, int id)
    {
      // With ten or more items, only weapons and armour can still be bought. Money must be
      // strictly greater than the price, so an exact amount fails.
      if(ven.GetItemCount () >= 10 &&
        this.GetGameEntity().GetItem(id).Kind != MainConst.ACTION_ARM && 
        this.GetGameEntity().GetItem(id).Kind != MainConst.ACTION_ARMER)
      {
        return false;
      }

      if (ven.Money > this.GetGameEntity ().GetItem (id).Price)
      {
        ven.AddItem (this.GetGameEntity ().GetItem (id));
        ven.Money -= this.GetGameEntity ().GetItem (id).Price;
        return true;
      }
      return false;
    }


    /// <summary>
    /// ●戦闘の処理
    /// </summary>
    private void Battle ()
    {
      // Each entry pairs one monster with one adventurer. When a battle ends, its entry is removed
      // and the index is stepped back so the entry that shifted into this slot is not skipped.
      for(int loop = 0; loop < this.GetGameEntity ().GetBattleActionCount (); loop++)
      {
        Monster mon = this.GetGameEntity ().GetBattleActionMonster (loop);
        Venturer ven = this.GetGameEntity ().GetBattleActionVenturer (loop);

        this.ExecBattleAction (loop, mon, ven);

        if (this.IsEndBattle (mon, ven))
        {
          this.GetGameEntity ().RemoveBattle (loop);
          loop--;
        }
        else
        {
          if (!ven.IsBattle)
          {
            ven.IsBattle = true;
          }
          if (!mon.IsBattle)
          {
            mon.IsBattle = true;
          }
        }
      }
    }


    /// <summary>
    /// ●戦闘実行
    /// </summary>
    /// <param name="index">行動番号</param>
    /// <param name="mon">モンスター</param>
    /// <param name="ven">冒険者</param>
    private void ExecBattleAction (int index, Monster mon, Venturer ven)
    {
      // The action timer advances first; then the monster acts if due, then the adventurer. Attack
      // returns early for an attacker at 0 HP or below, so an adventurer felled by the monster's
      // blow does not strike back in the same tick.
      this.GetGameEntity ().PastBattleActionTime (index);
      if (this.GetGameEntity ().IsBattleActionMonster (index))
      {
        this.AttackMonster (mon, ven);
      }
      if (this.GetGameEntity ().IsBattleActionVenturer (index))
      {
        this.AttackVenturer (ven, mon);
      }
    }


    /// <summary>
    /// ●戦闘処理(汎用、1.06)
    /// </summary>
    /// <param name="atk">攻撃者</param>
    /// <param name="dfc">守備者</param>
    private void Attack (BattleCharacter atk, BattleCharacter dfc)
    {
      // Sleeping, paralysed, stoned or dead attackers lose their turn.
      if (atk.Status == MainConst.STS_SLEEP ||
        atk.Status == MainConst.STS_PLYZE ||
        atk.Status == MainConst.STS_STONE ||
        atk.Hp <= 0)
      {
        return;
      }

      short atkP = atk.Attack;
      if (atk.GetMagicCount () > 0)
      {
        // Up to three magic draws are made. Drawing the index one past the last spell means plain
        // attack. An adventurer short on MP skips that draw, while monsters cast for free.
        for (int loopB = 0; loopB < 3; loopB++)
        {
          int index = this.GetRandomNumber () % (atk.GetMagicCount () + 1);
          if (index == atk.GetMagicCount ())
          {
            break;
          }
          ActionCommand atc = atk.GetMagic (index);
          if (!atk.IsMonster ())
          {
            Venturer vent = (Venturer)atk;
            if (vent.Mp < atc.Price)
            {
              continue;
            }
            vent.Mp -= (short)atc.Price;
          }

          // An elemental spell replaces the attack power and ends the drawing. A death spell
          // succeeds with Power percent chance and sets HP to 0, unless the target is a monster
          // whose Search is 98. MP is spent even when it fails.
          if (atc.Kind == MainConst.ACTION_FIRE ||
            atc.Kind == MainConst.ACTION_COLD ||
            atc.Kind == MainConst.ACTION_THUNDER)
          {
            atkP = atc.Power;
            break;
          }
          else if (atc.Kind == MainConst.ACTION_DEATH &&
            atc.Power > this.GetRandomNumber () % 100)
          {
            if ((dfc.IsMonster () &&
              dfc.Search != 98) ||
              !dfc.IsMonster ())
            {
              dfc.Hp = 0;
              return;
            }
          }
        }
      }

      // Damage is power minus defence. A sleeping target takes the attacker's full base Attack and
      // wakes up; a paralysed or stoned one also takes full Attack. At least 1 damage is dealt, so
      // attack 10 against defence 14 still removes 1 HP.
      short dam = (short)(atkP - dfc.Deffence);
      if (dfc.Status == MainConst.STS_SLEEP)
      {
        dam = atk.Attack;
        dfc.Status = MainConst.STS_NORMAL;
      }
      else if (dfc.Status == MainConst.STS_PLYZE ||
        dfc.Status == MainConst.STS_STONE)
      {
        dam = atk.Attack;
      }
      if (dam < 1)
      {
        dam = 1;
      }
      dfc.Hp -= dam;
    }


    /// <summary>
    /// ●モンスターの戦闘処理
    /// </summary>
    /// <param name="mon">モンスター</param>
    /// <param name="ven">冒険者</param>
    public void AttackMonster (Monster mon, Venturer ven)
    {
      bool isAction = false;
      // Below one fifth of its HP, a monster with an HP spell heals Power percent of HpMax instead
      // of attacking, capped at HpMax. For example, HpMax 50, Hp 9 and power 30 gives 24.
      if (mon.Hp < mon.HpMax / 5)
      {
        int idx = mon.GetMagicIndex (MainConst.ACTION_HP);
        if (idx != -1)
        {
          mon.Hp += (short)((mon.GetMagic (idx).Power * mon.HpMax) / 100);
          if (mon.Hp > mon.HpMax)
          {
            mon.Hp = mon.HpMax;
          }
          isAction = true;
        }
      }

      if (!isAction)
      {
        this.Attack (mon, ven);
      }
      // The screen is refreshed only when the adventurer's floor equals GetFloorNumber() - 1.
      if (ven.Floor == this.GetFloorNumber () - 1)
      {
        this.UpdatePolygon ();
      }
    }


    /// <summary>
    /// ●冒険者の戦闘処理
    /// </summary>
    /// <param name="ven">冒険者</param>
    /// <param name="mon">モンスター</param>
    public void AttackVenturer (Venturer ven, Monster mon)
    {
      bool isAction = false;
      // At low HP the adventurer tries a healing command; otherwise, if poisoned, a cure. A low-HP
      // poisoned adventurer does not try the cure. If the chosen command fails, it attacks
      // instead.
      if (ven.Hp < ven.HpMax / 5)
      {
        if (this.UseActionCommand (ven, MainConst.ACTION_HP))
        {
          isAction = true;
        }
      }
      else if (ven.Status == MainConst.STS_POISON)
      {
        if (this.UseActionCommand (ven, MainConst.ACTION_POIZON))
        {
          isAction = true;
        }
      }

      if (!isAction)
      {
        this.Attack (ven, mon);
      }
    }


    /// <summary>
    /// ●戦闘終了の判定
    /// </summary>
    /// <param name="mon">モンスター</param>
    /// <param name="ven">冒険者</param>
    /// <returns>戦闘終了したか</returns>
    private bool IsEndBattle (Monster mon, Venturer ven)
    {
      // The monster's defeat is checked first, so if both are at 0 HP the adventurer wins. The
      // adventurer then gets the monster's Exp as pending experience and twice that as money.
      if (mon.Hp <= 0)
      {
        ven.TentExp += mon.Exp;
        ven.Money += (int)mon.Exp * 2;
        ven.IsBattle = false;
        return true;
      }
      else if (ven.Hp <= 0)
      {
        // A loss to a boss is not counted toward the adventurer's deaths; the monster gains
        // experience equal to the adventurer's level.
        if (!mon.IsBoss)
        {
          ven.DeadCount += 1;
        }
        mon.Exp += ven.Lv;
        ven.IsBattle = false;
        mon.IsBattle = false;
        return true;
      }
      return false;
    }
  }
}
