/*
 * Sets up the game window and switches between two modes, a title screen and the main screen, each
 * with its own controller sharing one GameEntity. Initialize builds the entity, the data helper
 * and both controllers, sets up music and sound effects, and then loads master data. InitGameData
 * resets the entity to a new game with a small starting floor. The save and load methods pass
 * straight through to the data helper, and LoadData resets the entity before it loads.
 */
using System;

using GameCommonXna.Controller;
using GameCommonXna.Base;

using MakeDungeon.Const;
using MakeDungeon.Controller;
using MakeDungeon.Entity;
using MakeDungeon.Utils;


namespace MakeDungeon
{
    public class GameMain : GameBase
    {
        /// <summary>タイトル</summary>
        private const byte M_TITLE = 1;
        /// <summary>メイン</summary>
        private const byte M_MAIN = 2;

        /// <summary>音楽データパス</summary>
        private const String SOUND_FILE_PATH = ".\\Content\\data\\sound";

        /// <summary>
        /// ゲームエンティティ
        /// </summary>
        private GameEntity ge;

        /// <summary>
        /// データユーティリティ
        /// </summary>
        private DataUtil du;

        /// <summary>
        /// 体験版かどうか
        /// </summary>
        private bool isTrial;

        /// <summary>
        /// 体験版かどうか
        /// </summary>
        public bool IsTrial
        {
            get { return isTrial; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GameMain(bool isTrial)
            : base(isTrial? "ダンつく! 体験版" : "ダンつく!", 800, 600)
        {
            this.isTrial = isTrial;
        }

        #region 初期化処理
        protected override void Initialize()
        {
            //基底側の初期設定
            base.Initialize();

            base.IsMouseVisible = true;

            //ゲームの時間の間隔(10m秒)
            base.WaitTime = 10;

            //メインの状態の初期化
            base.SetModeMain(M_TITLE);

            // The entity is created before the data helper and the controllers because each of
            // them receives this same instance.
            ge = new GameEntity();

            du = new DataUtil(this.ge);

            //コントローラの追加
            AddControl(new ControlTitle(this, ge));
            AddControl(new ControlMain(this, ge));

            //音楽処理の初期化
            base.SetPlayerBGM(SOUND_FILE_PATH, "sound");

            //効果音の初期化
            base.SetPlayerSE(SOUND_FILE_PATH, "sound");

            // Runs last, after the entity and the data helper exist.
            this.MakeGameData();
        }
        #endregion

        #region XNA側のメソッド
        /// <summary>
        /// コンテンツの読み込み
        /// </summary>
        protected override void LoadContentEx()
        {
        }
        #endregion

        #region メインゲームモードの変更
        /// <summary>
        /// メインモードに移行
        /// </summary>
        public void ModeMain()
        {
            base.SetModeMain(M_MAIN);
        }
        #endregion

        public void ModeTitle()
        {
            base.SetModeMain(M_TITLE);
        }

        #region コントローラ初期化処理
        /// <summary>
        /// メインコントローラの初期化
        /// </summary>
        public void InitCtrlMain()
        {
            ((ControlMain)base.GetControl(M_MAIN)).InitController();
        }

        public void InitCtrlTitle()
        {
            ((ControlTitle)base.GetControl(M_TITLE)).InitController();
        }
        #endregion

        public void InitGameData()
        {
            ge.GameTime = 0;
            ge.Mana = 10000;
            ge.Famous = 0;
            ge.DeadCount = 0;
            ge.ArrivalFloor = 0;
            ge.InitFloor();
            ge.InitVenturer();
            ge.InitVenturerName();
            ge.InitBattleAction();
            ge.InitGameFlag();

            ge.Floor.AddFloor(10, 10, 1, 1, 2);

            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    // Only the 3 by 3 block where both loop indices are below 3 becomes corridor;
                    // the other 91 cells of the 10 by 10 grid become wall. The inner index j is
                    // passed first.
                    if (i < 3 && j < 3)
                    {
                        ge.Floor.SetFloorPart(j, i, MainConst.B_CORRIDOR);
                    }
                    else
                    {
                        ge.Floor.SetFloorPart(j, i, MainConst.B_WALL);
                    }
                }
            }
            // Config is reloaded after the grid is built and before the stair is placed. Cell
            // (1,1), the middle of the corridor block, then becomes the up stair.
            this.LoadConfig();
            ge.Floor.SetFloorPart(1, 1, MainConst.B_STAIR_UP);
        }

        public void GetSaveList()
        {
            du.GetSaveList();
        }

        public void SaveData(int number)
        {
            du.SaveData(number);
        }

        public void SaveConfig()
        {
            du.SaveConfig();
        }
        public void LoadConfig()
        {
            du.LoadConfig();
        }

        public void LoadData(int number)
        {
            // Resets to a fresh game first, which also reloads config, so the save is loaded onto
            // a newly reset entity rather than onto the current game.
            this.InitGameData();
            du.LoadData(number);
        }

        #region マスターデータ 読み込み
        private void MakeGameData()
        {
            // Master data loads in a fixed order; LoadConfig runs here and again in every
            // InitGameData call.
            du.LoadRoomTrap();
            du.LoadRoomTreasure();
            du.LoadConfig();
            du.LoadAction();
            du.LoadRoomNest();
            du.LoadRoomBoss();
            du.LoadVenturer();
            du.LoadEvent();
        }
        #endregion
    }
}
