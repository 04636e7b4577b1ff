/*
 * Runs the title screen as a small state machine over the sub-mode levels kept by ControlBase.
 * UpdateEx tests the levels in order and acts on the first one still at its default. That step
 * either prepares data, handles the New Game and Load menu, starts a new game or lists ten save
 * slots, or handles the yes/no popup that comes before a load. The fields errMsg, confirmMsg,
 * sIndex, isLoad and bl carry state between frames. SetPolygon builds frames on layer 0 for slots
 * and on layer 1 for popups. DrawEffect and DrawMessage draw each layer and then write their text
 * over it.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameCommon.Entity;
using MakeDungeon.Entity;

namespace MakeDungeon.Controller
{
    /// <summary>
    /// タイトル画面用のコントローラです。
    /// </summary>
    public class ControlTitle : ControlBase
    {
        /// <summary>
        /// セーブデータ表示の始まりX座標です。
        /// </summary>
        private const short START_X = 50;

        /// <summary>
        /// セーブデータ表示の横幅です。
        /// </summary>
        private const short START_W = 700;

        /// <summary>
        /// セーブデータ表示の始まりY座標です。
        /// </summary>
        private const short START_Y = 30;

        /// <summary>
        /// セーブデータ表示の一行の高さです。
        /// </summary>
        private const short START_H = 45;

        /// <summary>
        /// セーブデータ文字列の始まりY座標です。
        /// </summary>
        private const short START_STR_Y = 43;

        /// <summary>
        /// 新規ゲームセカンドサブモード。
        /// </summary>
        private const byte S2_NEW = 1;

        /// <summary>
        /// ロードセカンドサブモード。
        /// </summary>
        private const byte S2_LOAD = 2;

        /// <summary>
        /// ButtonListの保持クラス。
        /// </summary>
        private ButtonList bl;

        /// <summary>
        /// ConfirmのButtonListの保持クラス。
        /// </summary>
        private ButtonList blCfm;
        /// <summary>
        /// 戻るボタンのButtonListの保持クラス。
        /// </summary>
        private ButtonList blLrd;

        /// <summary>
        /// はいを選択した時に表示するメッセージ。
        /// </summary>
        private ArrayList confirmMsg;

        /// <summary>
        /// エラーメッセージ。
        /// </summary>
        private string errMsg;

        /// <summary>
        /// セーブデータのインデックス。
        /// </summary>
        private int sIndex;

        /// <summary>
        /// ロード状態フラグ。
        /// ロード選択してポップアップメッセージを閉じた時の遷移先を変更するために使用。
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// 一つ前のマウス座標があるセーブデータのインデックス。
        /// </summary>
        private int bfSvNm = -1;
        /// <summary>
        /// 一つ前のマウス座標を含むConfirmボタンのインデックス。
        /// </summary>
        private int bfCfm = -1;
        /// <summary>
        /// 一つ前のマウス座標を含む戻るボタンのインデックス。
        /// </summary>
        private int bfLrd = -1;
        /// <summary>
        /// 一つ前のマウス座標を含むボタンのインデックス。
        /// </summary>
        private int bf = -1;

        /// <summary>
        /// ControlTitleクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="gm">GameMainのインスタンス。</param>
        /// <param name="ge">GameEntityのインスタンス。</param>
        public ControlTitle(GameMain gm, GameEntity ge) : base(gm, ge) { }

        /// <summary>
        /// タイトル画面の初期設定をします。
        /// </summary>
        protected override void Initialize()
        {
            // InitController already resets the selection, messages, load flag and every sub-mode
            // level. The rest only adds the hover indices and rebuilds the fixed confirm and back
            // buttons.
            InitController();

            bfSvNm = -1;
            bfCfm = -1;
            bfLrd = -1;
            bf = -1;
            bl = null;
            errMsg = null;
            confirmMsg = new ArrayList();

            // The ids matter: UpdateEx treats id 1 as yes and id 2 as no, and treats id 0 of blLrd
            // as the back button.
            blCfm = new ButtonList(65, 35);
            blCfm.SetButton(1, "はい", 300, 300);
            blCfm.SetButton(2, "いいえ", 430, 300);

            blLrd = new ButtonList(60, 35);
            blLrd.SetButton(0, "戻る", 600, 500);


        }

        /// <summary>
        /// タイトル画面のコントローラを初期化します。
        /// </summary>
        public void InitController()
        {
            sIndex = -1;
            bl = null;
            errMsg = null;
            confirmMsg = new ArrayList();
            isLoad = false;
            ClearModeSub1st();
            ClearModeSub2nd();
            ClearModeSub3rd();
            ClearModeSub4th();
            ClearModeSub5th();
        }

        /// <summary>
        /// タイトル画面のコントローラ。
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void UpdateEx(GameTime gameTime)
        {
            // The menu list is built lazily. Starting a new game or finishing a load sets bl to
            // null, so the list is rebuilt the next time this level is selected.
            if (IsSelectedModeSub1st())
            {
                InitCtrlMain();
                if (bl == null)
                {
                    bl = new ButtonList(105, 25);
                    bl.SetButton(S2_NEW, "New Game", 347, 450);
                    bl.SetButton(S2_LOAD, "Load", 347, 490);
                }
            }

            // Until the wait time has passed, no input is read in this frame.
            if (!IsOverWaitTime())
            {
                return;
            }
            
            // An open error popup blocks all other input. Any click closes it and ends the frame.
            if (errMsg != null && (IsClickLB() || IsClickRB()))
            {
                PlaySEClick();
                errMsg = null;
                // isLoad is set only after a successful load, so closing the "load finished" popup
                // leaves the title screen.
                if (isLoad)
                {
                    //ロードした時に、エラーメッセージを消してメインモードに遷移する。
                    ModeMain();
                }
                // The popup was shown over the slot list, so the list is redrawn without it.
                if (GetModeSub2nd() == S2_LOAD && IsDefaultModeSub3rd())
                {
                    IsUpdate = true;
                }
                return;
            }

            // Runs on the first pass only, because SelectModeSub1st moves the flow past this
            // branch.
            if (IsDefaultModeSub1st())
            {
                StopBGM();
                InitData();
                SelectModeSub1st();
                ResetPolygonData();
            }
            else if (IsDefaultModeSub2nd())
            {
                if (IsClickLB())
                {
                    // GetButtonId gives -1 when no button is under the cursor. A clicked id is
                    // stored directly as the second sub-mode, so S2_NEW (1) or S2_LOAD (2) becomes
                    // the next state.
                    int n = GetButtonId(bl);
                    if (n != -1)
                    {
                        PlaySEClick();
                        SetModeSub2nd((byte)n);
                        if (n == S2_LOAD)
                        {
                            GetGameEntity().RemoveSaveData();
                            GetSaveList();
                        }
                        IsUpdate = true;
                        return;
                    }
                }
                else
                {
                    // With no click, only the hover highlight is updated.
                    ChangeSelectBL();
                }
            }
            else if (IsDefaultModeSub3rd())
            {
                switch (GetModeSub2nd())
                {
                    // This case needs no click. It runs on the update right after New Game is
                    // chosen and goes straight to the main mode.
                    case S2_NEW:
                        PlaySEClick();
                        InitData();
                        InitCtrlMain();
                        ModeMain();
                        bl = null;
                        IsUpdate = true;
                        break;
                    case S2_LOAD:
                        // A right-click anywhere, or a left click on the back button, returns to
                        // the menu. Clearing the second sub-mode makes the IsDefaultModeSub2nd
                        // branch run again.
                        if (IsClickRB() || (IsClickLB() && GetButtonId(blLrd) == 0))
                        {
                            PlaySEClick();
                            GetGameEntity().RemoveSaveData();
                            ClearModeSub2nd();
                            ResetPolygonData();
                        }
                        else if (IsClickLB())
                        {
                            // Gives 0 to 9 for the slot under the cursor, or -1 when the cursor is
                            // outside every slot.
                            int num = GetSaveDataNumber();
                            if (num != -1)
                            {
                                PlaySEClick();
                                sIndex = num;
                                if (IsExistSaveNumber(sIndex))
                                {
                                    // Slots are shown counted from 1: for example sIndex 0 gives
                                    // "1番".
                                    confirmMsg.Add((sIndex + 1).ToString() + "番のデータを読込みます。");
                                    confirmMsg.Add("よろしいですか？");
                                    IsUpdate = true;
                                    // Moving on to the next level sends the following clicks to
                                    // the confirm branch below.
                                    SelectModeSub3rd();
                                }
                                else
                                {
                                    SetErrorMessage("セーブデータがありません");
                                    sIndex = -1;
                                }
                            }
                        }
                        else
                        {
                            ChangeSelectSvNm();
                            ChangeSelectBLLrd();
                        }
                        break;
                }
            }
            else if (IsDefaultModeSub4th())
            {
                // Button 2 (no) goes back to the slot list. Button 1 (yes) loads the slot chosen
                // earlier. Load must run before sIndex is reset.
                if (IsClickLB())
                {
                    if (GetButtonId(blCfm) == 2)
                    {
                        PlaySEClick();
                        confirmMsg = new ArrayList();
                        ClearModeSub3rd();
                        sIndex = -1;
                        IsUpdate = true;
                    }
                    else if (GetButtonId(blCfm) == 1)
                    {
                        PlaySEClick();
                        confirmMsg = new ArrayList();
                        InitCtrlMain();
                        Load(sIndex);
                        IsUpdate = true;
                        // The error popup is reused to show that the load finished.
                        SetErrorMessage("ロードが完了しました");
                        sIndex = -1;
                        bl = null;

                        isLoad = true; //ロードしたことをフラグに立てる。
                    }
                }
                else
                {
                    ChangeSelectBLCfm();
                }
            }
        }

        /// <summary>
        /// ボタンの選択状態を更新します。
        /// </summary>
        private void ChangeSelectBL()
        {
            // ChangeSelectButton returns the index now hovered, and it is kept to compare with on
            // the next frame.
            bf = ChangeSelectButton(bl, bf);
        }
        private void ChangeSelectBLCfm()
        {
            bfCfm = ChangeSelectButton(blCfm, bfCfm);
        }

        /// <summary>
        /// 戻るボタンを更新します。
        /// </summary>
        private void ChangeSelectBLLrd()
        {
            bfLrd = ChangeSelectButton(blLrd, bfLrd);
        }

        /// <summary>
        /// セーブデータの選択状態を更新します。
        /// </summary>
        private void ChangeSelectSvNm()
        {
            // A redraw is requested only when the hovered slot changes, for example from slot 2 to
            // outside the list (-1).
            if (bfSvNm != GetSaveDataNumber())
            {
                IsUpdate = true;
                bfSvNm = GetSaveDataNumber();
            }
        }

        /// <summary>
        /// 描画するポリゴンを設定します。
        /// </summary>
        protected override void SetPolygon()
        {
            // Polygons are built only for the load screen. Each row is START_H (45) tall, and its
            // frame is 40 tall, leaving a 5px gap. For example, row 3 starts at y = 30 + 3*45 =
            // 165.
            if (GetModeSub2nd() == S2_LOAD)
            {
                int num = GetSaveDataNumber();
                SetPolygonButton(blLrd, 0);
                for (int n = 0; n < 10; n++)
                {
                    SetBox(START_X,START_Y + (n * START_H),START_W,START_H - 5,0);

                    // The highlight follows the hovered slot while the list is active, and the
                    // chosen slot while the confirm popup is up.
                    if ((IsDefaultModeSub3rd() && n == num) || (IsSelectedModeSub3rd() && n == sIndex))
                    {
                        // An empty hovered slot turns gray. The chosen slot is never gray, because
                        // n equals sIndex.
                        if (!IsExistSaveNumber(num) && n != sIndex)
                        {
                            SetColorGray();
                        }
                        else
                        {
                            SetColorRed();
                        }
                        // The fill sits 1px inside the frame: 698 wide and 38 tall.
                        SetFillRect(START_X+1, START_Y + 1 + (n * START_H),START_W-2,START_H-7, 0);
                    }
                }
                // Popup frames go on layer 1, so DrawMessage draws them above the slot list.
                if (errMsg != null && errMsg != "")
                {
                    SetBox(300, 200, 200, 25, 1);
                }
                if (confirmMsg != null && confirmMsg.Count > 0)
                {
                    SetBox(200, 200, 400, 150, 1);
                    SetPolygonButton(blCfm, 1);
                }
            }
        }

        /// <summary>
        /// エラーメッセージをセットします。
        /// </summary>
        /// <param name="msg"></param>
        public void SetErrorMessage(string msg)
        {
            errMsg = msg;
            IsUpdate = true;
        }

        /// <summary>
        /// エフェクトを描画する前に、要素を描画しておかなければいけない時は、ここで描画します。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime) { }

        /// <summary>
        /// エフェクトを生成をして描画します。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void DrawEffect(GameTime gameTime)
        {
            // Layer 0 frames are drawn first, so the text below lands on top of them.
            DrawPolygon(0);
            SetColorWhite();
            // With no menu list, as after a new game or a load, only the polygons are drawn.
            if (bl == null)
            {
                return;
            }
            if (IsDefaultModeSub2nd())
            {
                DrawButtonNoFrame(bl);
                SetColorGray();
                DrawImage(LoadImageCommon("back"), 43, -5);
                SetColorWhite();
                DrawImage(LoadImageCommon("title"), 95, 120);
                if (IsTrial())
                {
                    DrawString("体験版", 700, 370);
                }
                DrawStringMiddle("©夜更け工房 2012", 405, 580);
            }
            else if (IsSelectedModeSub1st() && GetModeSub2nd() == S2_LOAD)
            {
                int num = GetSaveDataNumber();
                // sNum moves through the loaded save entries in order and advances only when an
                // entry's slot number matches row n. The entries must therefore come in ascending
                // slot order to line up with the rows.
                int sNum = 0;
                for (int n = 0; n < 10; n++)
                {
                    if ((IsDefaultModeSub3rd() && n == num) || (IsSelectedModeSub3rd() && n == sIndex))
                    {
                        if (!IsExistSaveNumber(num) && n != sIndex)
                        {
                            SetColorGray();
                        }
                        else
                        {
                            SetColorRed();
                        }
                    }
                    SetColorWhite();
                    // The label is right-aligned at x 84, and its text line is at y = 43 + 45n,
                    // inside the row frame that starts at 30 + 45n.
                    DrawStringRight((n + 1).ToString() + ":", 84, START_STR_Y + n * START_H);
                    if(n == GetGameEntity().GetSaveDataNumber(sNum))
                    {
                        DrawString(GetGameEntity().GetSaveDataGameTime(sNum) + " / Mana " + GetGameEntity().GetSaveDataMana(sNum) + " / 最下階 " + GetGameEntity().GetSaveDataFloorCount(sNum) + "階",88,START_STR_Y+n*START_H);
                        ++sNum;
                    }
                    else
                    {
                        DrawString("セーブデータがありません", 88, START_STR_Y + n * START_H);
                    }
                }
            }
        }

        /// <summary>
        /// 四角なしのボタンを描画します。
        /// </summary>
        /// <param name="bl">描画するButtonList。</param>
        private void DrawButtonNoFrame(ButtonList bl)
        {
            for (int n = 0; n < bl.GetCount(); n++)
            {
                // Hover uses strict bounds, so the cursor exactly on a button's edge does not
                // highlight it.
                if (bl.GetX(n) < GetMouseX() && bl.GetX(n) + bl.Width > GetMouseX() &&
                    bl.GetY(n) < GetMouseY() && bl.GetY(n) + bl.Height > GetMouseY())
                {
                    SetColorBlue();
                }
                else
                {
                    SetColorWhite();
                }
                // The label is centered on the button plus 5px. For "New Game" at x 347 with width
                // 105, the center is 347 + 52 + 5 = 404.
                DrawStringMiddle(bl.GetMessage(n), bl.GetX(n) + bl.Width / 2 + 5, bl.GetY(n) + 5);
            }
        }

        /// <summary>
        /// メッセージ系の要素を描画しておかなければいけない時は、ここで描画します。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void DrawMessage(GameTime gameTime)
        {
            // Message text is drawn after the layer 1 popup frames so it appears inside them.
            DrawPolygon(1);
            SetColorWhite();
            if (errMsg != null && errMsg != "")
            {
                DrawString(errMsg, 305, 205);
            }
            if (confirmMsg != null && confirmMsg.Count > 0)
            {
                for(int n=0;n<confirmMsg.Count;++n)
                {
                    // Confirm lines are 20px apart, starting at y 205.
                    DrawString(confirmMsg[n].ToString(), 205, 205+(n*20));
                }
            }
        }

        /// <summary>
        /// マウス座標にあるセーブデータ番号を返します。
        /// </summary>
        /// <returns>セーブデータ番号</returns>
        protected int GetSaveDataNumber()
        {
            // The hit band for each row is the full 45px height, with strict bounds. For example,
            // mouse y 100 gives row 1 (75 < 100 < 120), while y exactly 75 matches no row and
            // returns -1.
            for (int n = 0; n < 10; n++)
            {
                if (GetMouseX() > START_X && GetMouseX() < START_X + START_W &&
                    GetMouseY() > START_Y + (n * START_H) && GetMouseY() < START_Y + ((n + 1) * START_H))
                {
                    return n;
                }
            }
            return -1;
        }
    }
}
