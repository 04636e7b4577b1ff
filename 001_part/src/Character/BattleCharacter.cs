/*
 * Holds the battle and dungeon-walking state shared by monsters and venturers: stats, position,
 * facing, a magic list, and a record of branching points used to find a way through corridors.
 * Each branching point is a nested TurningPoint kept in the points list. AddTurningPoint(),
 * AddStartPoint and UpdateLastSelect also push that same object into a short history list, so a
 * dead-end mark set through the history shows up through points as well. Callers address points by
 * index and read or change them through the wrapper methods. Directions are 0 to 3, and the
 * constant 9 means no direction. Monsters skip the return-direction check, the history-based
 * dead-end marking and the same-route check.
 */
using System;
using System.Collections;

using GameCommon.Entity;

using MakeDungeon.Const;
using MakeDungeon.Entity;

namespace MakeDungeon.Character
{
    /// <summary>
    /// positionKind is set once by Init and decides IsMonster. The stat-only constructor and the
    /// copying constructor give a monster; the constructor taking level and position gives a
    /// venturer.
    /// </summary>
    public class BattleCharacter : EntityBase
    {
        /// <summary>方向選択状況</summary>
        public class TurningPoint
        {
            /// <summary>スタート地点かどうか</summary>
            private bool startFlg;
            /// <summary>フロア</summary>
            private int floor;
            /// <summary>X座標</summary>
            private byte x;
            /// <summary>Y座標</summary>
            private byte y;
            /// <summary>最後の選択肢</summary>
            private byte lastSelect;
            /// <summary>帰り戻る方向</summary>
            private byte returnDirection;
            /// <summary>行き止まりフラグ（回廊の場合）：上下左右</summary>
            private bool[] deadEnd;
            /// <summary>選択する方向</summary>
            private byte decisionDirection;

            /// <summary>方向フラグ：上下左右</summary>
            private bool[] direction;

            #region プロパティ
            /// <summary>
            /// スタート地点かどうか
            /// </summary>
            public bool StartFlg
            {
                get { return startFlg; }
                set { startFlg = value; }
            }

            /// <summary>
            /// データベースのタイルと対応するフロア
            /// </summary>
            public int Floor
            {
                get { return floor; }
            }

            /// <summary>
            /// X座標
            /// </summary>
            public byte X
            {
                get { return x; }
            }

            /// <summary>
            /// Y座標
            /// </summary>
            public byte Y
            {
                get { return y; }
            }

            /// <summary>
            /// 最後の選択肢
            /// </summary>
            public byte LastSelect
            {
                get { return lastSelect; }
                set { lastSelect = value; }
            }

            /// <summary>
            /// 戻るときの方角
            /// </summary>
            public byte ReturnDirection
            {
                get { return returnDirection; }
            }
            #endregion

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="f">データベースのタイルと対応するフロア</param>
            /// <param name="rd">リターン方向</param>
            public TurningPoint(int f, byte x, byte y, byte rd, byte dd, bool flg)
            {
                // Builds a point with a given return direction and decision direction. No way is
                // marked as tried, lastSelect starts at the no-direction value 9, and no way is a
                // dead end.
                this.startFlg = flg;
                this.floor = f;
                this.x = x;
                this.y = y;
                this.returnDirection = rd;
                this.decisionDirection = dd;
                this.lastSelect = DEFAULT_DIRECTION;
                // Both arrays are indexed by direction 0 to 3. Any index outside that range,
                // including 9, throws IndexOutOfRangeException in the accessors below.
                this.direction = new bool[4];
                this.deadEnd = new bool[4];
                for (int i = 0; i < this.direction.Length; i++)
                {
                    this.direction[i] = false;
                    this.deadEnd[i] = false;
                }

            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="f">データベースのタイルと対応するフロア</param>
            /// <param name="d">リターン方向</param>
            public TurningPoint(int f, byte x, byte y, byte d, bool flg)
            {
                // Used when a character reaches a point for the first time. There is no decision
                // yet, and the way back serves as both the return direction and the last
                // selection, so it already counts as tried. For d = 2 the direction flags become
                // false, false, true, false.
                this.startFlg = flg;
                this.floor = f;
                this.x = x;
                this.y = y;
                this.decisionDirection = DEFAULT_DIRECTION;
                this.returnDirection = d;
                this.lastSelect = d;
                this.direction = new bool[4];
                this.deadEnd = new bool[4];
                for (int i = 0; i < this.direction.Length; i++)
                {
                    this.direction[i] = (i == d) ? true : false;
                    this.deadEnd[i] = false;
                }

            }

            /// <summary>
            /// 行き止まりかどうか
            /// </summary>
            /// <returns>行き止まりフラグ</returns>
            public bool IsDeadEnd(byte d)
            {
                // d must be 0 to 3; passing the sentinel 9 throws.
                return this.deadEnd[d];
            }

            /// <summary>
            /// デッドエンドのセット
            /// </summary>
            public void SetDeadEnd()
            {
                // The guard keeps the sentinel 9 from being used as an index. With lastSelect 1,
                // deadEnd[1] becomes true and the other three ways are unchanged.
                if (this.lastSelect != DEFAULT_DIRECTION)
                {
                    this.deadEnd[this.lastSelect] = true;
                }
            }

            /// <summary>
            /// デッドエンドをクリアする
            /// </summary>
            public void ClearDeadEnd()
            {
                // Clears only the dead ends; the tried-direction flags and lastSelect stay as they
                // are.
                for (int i = 0; i < this.deadEnd.Length; i++)
                {
                    this.deadEnd[i] = false;
                }
            }

            /// <summary>
            /// 選択した方向をセットする
            /// </summary>
            /// <param name="d">方向</param>
            public void SelectDirection(byte d)
            {
                // Flags are only ever set here and in the constructor; ClearSelectedDirection is
                // the only thing that unsets them.
                this.direction[d] = true;
            }

            /// <summary>
            /// 押した方向が選択された方向化を判定する
            /// </summary>
            /// <param name="d">方向</param>
            /// <returns></returns>
            public bool IsSelected(byte d)
            {
                return this.direction[d];
            }

            /// <summary>
            /// 確定した時の方向を取得する
            /// </summary>
            /// <returns></returns>
            public byte GetDecisionDirection()
            {
                return this.decisionDirection;
            }

            /// <summary>
            /// リターン方向をクリアする
            /// </summary>
            public void ClearReturnDirection()
            {
                // Afterwards ReturnDirection is 9. BattleCharacter.IsReturnDirection then gives
                // false for every direction 0 to 3, and IsClearedReturnDirection gives true.
                this.returnDirection = DEFAULT_DIRECTION;
            }

            /// <summary>
            /// 選択肢の確定
            /// </summary>
            public void Decision()
            {
                // Copies lastSelect. If nothing was selected since the last clear, the decision
                // becomes 9, which IsDecisionDirection reads as undecided.
                this.decisionDirection = this.lastSelect;
            }

            /// <summary>
            /// 確定状態のクリア
            /// </summary>
            public void ClearDecision()
            {
                this.decisionDirection = DEFAULT_DIRECTION;
            }

            /// <summary>
            /// ターン時の選択肢をクリアする
            /// </summary>
            public void ClearSelectedDirection()
            {
                // Resets the tried-direction flags but not lastSelect; the outer parameterless
                // ClearSelectedDirection resets both.
                for (int i = 0; i < 4; i++)
                {
                    this.direction[i] = false;
                }
            }
        }

        /// <summary>
        /// Sentinel for no direction, stored in lastSelect, returnDirection and decisionDirection.
        /// Real directions are 0 to 3 and index the four-element arrays, so 9 must be checked for
        /// before it reaches an indexer.
        /// </summary>
        private const byte DEFAULT_DIRECTION = 9;

        /// <summary>冒険者</summary>
        protected const byte KIND_VENTURER = 1;
        /// <summary>モンスター</summary>
        protected const byte KIND_MONSTER = 2;

        /// <summary>方向選択記憶リスト</summary>
        private ArrayList historyTP;
        /// <summary>方向選択ターンポイントリスト</summary>
        private ArrayList points;

        /// <summary>魔法リスト</summary>
        private ArrayList magic;

        /// <summary>どのキャラかの判定</summary>
        private byte positionKind;

        /// <summary>バトル時のインデックス</summary>
        private int battleIndex;

        /// <summary>状態異常カウント</summary>
        private int abnormalCount;

        /// <summary>待ち時間</summary>
        private int waitCount;

        /// <summary>イメージファイル名</summary>
        private string imageName;

        /// <summary>経験値</summary>
        private long exp;
        /// <summary>レベル</summary>
        private short lv;

        /// <summary>攻撃力</summary>
        private short attack;

        /// <summary>防御力</summary>
        private short deffence;

        /// <summary>移動カウント</summary>
        private int moveCount;

        #region マップ関連

        /// <summary>フロア</summary>
        private int floor;

        /// <summary>X座標</summary>
        private byte x;

        /// <summary>Y座標</summary>
        private byte y;

        /// <summary>向いている方向</summary>
        private byte direction;

        /// <summary>視界の広さ</summary>
        private byte fieldView;

        /// <summary>探索力</summary>
        private byte search;
        #endregion

        /// <summary>戦闘状態かどうか</summary>
        private bool isBattle;

        /// <summary>体力</summary>
        private short hp;

        /// <summary>最大体力</summary>
        private short hpMax;

        /// <summary>状態</summary>
        private byte status;

        /// <summary>敏捷</summary>
        private short agi;

        #region プロパティ
        /// <summary>
        /// バトル時のインデックス
        /// </summary>
        public int BattleIndex
        {
            get { return battleIndex; }
            set { battleIndex = value; }
        }

        /// <summary>
        /// 状態異常カウント
        /// </summary>
        public int AbnormalCount
        {
            get { return abnormalCount; }
            set { abnormalCount = value; }
        }

        /// <summary>
        /// 待つカウント
        /// </summary>
        public int WaitCount
        {
            get { return waitCount; }
            set { waitCount = value; }
        }

        /// <summary>
        /// イメージファイル名
        /// </summary>
        public String ImageName
        {
            get { return imageName; }
        }

        /// <summary>
        /// 経験値
        /// </summary>
        public long Exp
        {
            get { return exp; }
            set { exp = value; }
        }

        /// <summary>
        /// レベル
        /// </summary>
        public short Lv
        {
            get { return lv; }
            set { lv = value; }
        }

        /// <summary>
        /// 攻撃力
        /// </summary>
        public short Attack
        {
            get { return attack; }
            set { attack = value; }
        }

        /// <summary>
        /// 防御力
        /// </summary>
        public short Deffence
        {
            get { return deffence; }
            set { deffence = value; }
        }

        /// <summary>
        /// 移動カウント
        /// </summary>
        public int MoveCount
        {
            get { return moveCount; }
            set { moveCount = value; }
        }

        /// <summary>
        /// フロア
        /// </summary>
        public int Floor
        {
            get { return floor; }
            set { floor = value; }
        }

        /// <summary>
        /// X座標
        /// </summary>
        public byte X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Y座標
        /// </summary>
        public byte Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// 向いている方向
        /// </summary>
        public byte Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>
        /// 索敵
        /// </summary>
        public byte FieldView
        {
            get { return fieldView; }
            set { fieldView = value; }
        }

        /// <summary>
        /// 探索力
        /// </summary>
        public byte Search
        {
            get { return search; }
        }

        /// <summary>
        /// 戦闘状態かどうか
        /// </summary>
        public bool IsBattle
        {
            get { return isBattle; }
            set { isBattle = value; }
        }

        /// <summary>
        /// 体力
        /// </summary>
        public short Hp
        {
            get { return hp; }
            set { hp = value; }
        }

        /// <summary>
        /// 最大体力
        /// </summary>
        public short HpMax
        {
            get { return hpMax; }
            set { hpMax = value; }
        }

        /// <summary>
        /// 異常状態
        /// </summary>
        public byte Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// 素早さ
        /// </summary>
        public short Agi
        {
            get { return agi; }
            set { agi = value; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名前</param>
        /// <param name="imgName">イメージ名</param>
        /// <param name="hp">体力</param>
        /// <param name="agi">素早さ</param>
        /// <param name="attack">攻撃力</param>
        /// <param name="deffence">防御力</param>
        /// <param name="exp">経験値</param>
        public BattleCharacter(int id,
            String name, String imgName, int hp, int agi,
            int attack, int deffence, long exp)
            : base(id, name)
        {
            // Template constructor for monster stats: level 1, position (0,0), facing 0. It passes
            // this.search, which is still 0 here because Init has not run yet, so search stays 0.
            // fieldView is then raised from the 2 that Init sets to 4.
            Init(1, imgName, this.search, hp, agi, 0, 0, 0, MainConst.STS_NORMAL, attack, deffence, exp, KIND_MONSTER);
            this.fieldView = 4;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名前</param>
        /// <param name="imgName">イメージ名</param>
        /// <param name="lv">レベル</param>
        /// <param name="search">探索力</param>
        /// <param name="hp">体力</param>
        /// <param name="agi">素早さ</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="status">状態</param>
        /// <param name="attack">攻撃力</param>
        /// <param name="deffence">防御力</param>
        /// <param name="exp">経験値</param>
        public BattleCharacter(int id,
            String name, String imgName, short lv, int search, int hp, int agi,
            int x, int y, int status, int attack, int deffence, long exp)
            : base(id, name)
        {
            // Facing starts at 0 and fieldView at 2. Init casts the int arguments down, so values
            // beyond the short or byte range wrap.
            Init(lv, imgName, search, hp, agi, x, y, 0,
                status, attack, deffence, exp, KIND_VENTURER);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bc">複製元</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="search">探索力</param>
        public BattleCharacter(BattleCharacter bc, byte x, byte y, int search)
            : base(bc.Id, bc.name)
        {
            // Makes a placed monster from a template. Id, name, level, image, stats and current Hp
            // are copied, with that Hp also becoming HpMax. Status resets to normal, fieldView to
            // 2 and facing to 0. Turning points, history and magic start empty rather than copied.
            this.isBattle = false;
            this.Init(bc.lv, bc.ImageName, search, bc.Hp, bc.Agi, x, y, 0, MainConst.STS_NORMAL, bc.Attack,
                bc.Deffence, bc.Exp, KIND_MONSTER);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="lv">レベル</param>
        /// <param name="imgName">イメージ名</param>
        /// <param name="s">探索力</param>
        /// <param name="hp">体力</param>
        /// <param name="agi">素早さ</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="d">方向</param>
        /// <param name="sts">状態</param>
        /// <param name="atk">攻撃力</param>
        /// <param name="def">防御力</param>
        /// <param name="exp">経験値</param>
        /// <param name="pk">キャラ判定</param>
        private void Init(short lv, String imgName, int s, int hp, int agi,
            int x, int y, int d, int sts, int atk, int def, long exp, byte pk)
        {
            // Every constructor ends here, so this is the one place where positionKind, the three
            // lists and the counters get their starting values.
            this.positionKind = pk;

            this.exp = exp;
            this.lv = lv;
            this.imageName = imgName;
            this.attack = (short)atk;
            this.deffence = (short)def;
            this.status = (byte)sts;
            this.isBattle = false;
            this.fieldView = 2;
            this.search = (byte)s;
            this.hp = (short)hp;
            // HpMax is taken from the starting hp, so every character begins at full health.
            this.hpMax = (short)hp;
            this.agi = (short)agi;
            this.x = (byte)x;
            this.y = (byte)y;
            this.direction = (byte)d;
            this.waitCount = 0;
            this.historyTP = new ArrayList();
            this.magic = new ArrayList();
            this.points = new ArrayList();
        }

        /// <summary>
        /// キャラクターの判定
        /// </summary>
        /// <returns>モンスターかどうか</returns>
        public bool IsMonster()
        {
            return this.positionKind == KIND_MONSTER;
        }

        /// <summary>
        /// ターン数の取得
        /// </summary>
        /// <returns></returns>
        public int GetBattleTurn()
        {
            // Higher agility gives fewer turns, using integer division. Agi 100 gives 200 / 60 =
            // 3, and Agi 30 gives 270 / 60 = 4. Agi from 241 to 300 gives 0, which is raised to 1.
            int count = (300 - this.agi) / 60;
            return ((count != 0) ? count : 1);
	    }

        /// <summary>
        /// HP割合を取得
        /// </summary>
        /// <returns></returns>
        public int GetSpHp()
        {
             // Integer percentage, truncated: Hp 37 of HpMax 120 gives 3700 / 120 = 30. HpMax must
             // not be 0, or DivideByZeroException is thrown.
             return this.hp * 100 / this.hpMax;
        }

        /// <summary>
        /// ポイントを追加
        /// </summary>
        public void AddTurningPoint()
        {
            // The way back is the facing direction plus or minus 2, so 0 pairs with 2 and 1 pairs
            // with 3; facing 1 gives return direction 3. The five-argument TurningPoint
            // constructor marks that way as tried and makes it lastSelect.
            this.points.Add(
                new TurningPoint(this.floor, this.x, this.y,
                (this.direction < 2) ? (byte)(this.direction + 2) : (byte)(this.direction - 2), false)
            );
            // The new point is last in points, so count minus one is its index. The history entry
            // is the same object, not a second one.
            this.AddHistoryTP(this.GetTurningPointCount() - 1);
        }

        /// <summary>
        /// 開始ポイントを追加
        /// </summary>
        public void AddStartPoint()
        {
            // Same as AddTurningPoint() except for the start flag, which IsStartPoint reads.
            this.points.Add(
                new TurningPoint(this.floor, this.x, this.y,
                (this.direction < 2) ? (byte)(this.direction + 2) : (byte)(this.direction - 2), true)
            );
            this.AddHistoryTP(this.GetTurningPointCount() - 1);
        }

        /// <summary>
        /// 分岐点を配置
        /// </summary>
        /// <param name="floor">フロア</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="rd">リターン方向</param>
        /// <param name="dd">決定方向</param>
        /// <param name="start">スタート地点かどうか</param>
        public void AddTurningPoint(int floor, byte x, byte y, byte rd, byte dd, bool start)
        {
            // Unlike the other two adders, this uses the six-argument constructor and leaves the
            // history alone. Nothing is marked as tried, lastSelect is 9, and the decision
            // direction is taken as given.
            this.points.Add(
                new TurningPoint(floor, x, y, rd, dd, start)
            );
        }

        /// <summary>
        /// ターンポイントのフロアを取得
        /// </summary>
        /// <returns>あるターンポイントのフロア</returns>
        public int GetTPFloor(int index)
        {
            // Like every index-based accessor here, this throws ArgumentOutOfRangeException for an
            // index outside points.
            return this.GetTurningPoint(index).Floor;
        }

        /// <summary>
        /// 曲がり角の数を取得
        /// </summary>
        /// <returns>曲がり角の数</returns>
        public int GetTurningPointCount()
        {
            return this.points.Count;
        }

        /// <summary>
        /// ターンポイントのX座標を取得
        /// </summary>
        /// <param name="index">履歴番号</param>
        /// <returns>あるターンポイントのX座標</returns>
        public byte GetTPX(int index)
        {
            return this.GetTurningPoint(index).X;
        }

        /// <summary>
        /// ターンポイントのY座標を取得
        /// </summary>
        /// <param name="index">履歴番号</param>
        /// <returns>あるターンポイントのY座標</returns>
        public byte GetTPY(int index)
        {
            return this.GetTurningPoint(index).Y;
        }

        /// <summary>
        /// 最後に選択した方法を取得する
        /// </summary>
        /// <param name="index">あるターンポイントのインデックス</param>
        /// <returns>最後に選択した方法</returns>
        public byte GetLastSelect(int index)
        {
            return this.GetTurningPoint(index).LastSelect;
        }

        /// <summary>
        /// 最後に選択した方向が指定した方向かを取得する
        /// </summary>
        /// <param name="index">あるターンポイントのインデックス</param>
        /// <param name="d">方向</param>
        /// <returns>判定</returns>
        public bool IsLastSelect(int index, byte d)
        {
            return (this.GetTurningPoint(index).LastSelect == d);
        }

        /// <summary>
        /// 最後に選択した方向がクリアされているかを取得する
        /// </summary>
        /// <param name="index">あるターンポイントのインデックス</param>
        /// <returns>判定</returns>
        public bool IsDefaultLastSelect(int index)
        {
            return (this.GetTurningPoint(index).LastSelect == DEFAULT_DIRECTION);
        }

        /// <summary>
        /// 選択した方角かどうかを示す
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>選択したかどうか</returns>
        public bool IsSelectedPoint(int index)
        {
            // Tests the direction the character is facing right now.
            return this.IsSelectedPoint(index, this.direction);
        }

        /// <summary>
        /// 選択した方角かどうかを示す
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <param name="d">方角</param>
        /// <returns>選択したかどうか</returns>
        public bool IsSelectedPoint(int index, byte d)
        {
            return this.GetTurningPoint(index).IsSelected(d);
        }

        /// <summary>
        /// 確定した方角を取得する
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>確定した方角</returns>
        public byte GetDecisionDirection(int index)
        {
            return this.GetTurningPoint(index).GetDecisionDirection();
        }

        /// <summary>
        /// 方角を確定したかどうかを示す
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>確定したかどうか</returns>
        public bool IsDecisionDirection(int index)
        {
            return (this.GetTurningPoint(index).GetDecisionDirection() != DEFAULT_DIRECTION);
        }

        /// <summary>
        /// 戻る方角
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>戻る方角</returns>
        public byte GetReturnDirection(int index)
        {
            return this.GetTurningPoint(index).ReturnDirection;
        }

        /// <summary>
        /// 戻る方角かどうかを示す
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <param name="d">方角</param>
        /// <returns>戻る方角かどうか</returns>
        public bool IsReturnDirection(int index, byte d)
        {
            // Monsters get false for every direction, whatever the point stores.
            if (this.IsMonster())
            {
                //モンスターの場合はターンポイントに戻らない
                return false;
            }

            return (this.GetReturnDirection(index) == d);
        }

        /// <summary>
        /// 行き止まりなのかどうかを取得する
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <param name="d">方向</param>
        /// <returns>行き止まりかどうか</returns>
        public bool IsDeadEnd(int index, byte d)
        {
            return this.GetTurningPoint(index).IsDeadEnd(d);
        }

        /// <summary>
        /// 戻る方角がクリアしているかを示す
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>戻る方角か</returns>
        public bool IsClearedReturnDirection(int index)
        {
            return (this.GetTurningPoint(index).ReturnDirection == DEFAULT_DIRECTION);
        }

        /// <summary>
        /// ターンポイントを取得する
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>ターンポイント</returns>
        protected TurningPoint GetTurningPoint(int index)
        {
            // Casts without a check; points only ever receives TurningPoint objects from the
            // adders above.
            return ((TurningPoint)this.points[index]);
        }

        /// <summary>
        /// スタート地点のターンポイントかどうかを取得
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>スタート地点かどうか</returns>
        public bool IsStartPoint(int index)
        {
            return GetTurningPoint(index).StartFlg;
        }
       
        /// <summary>
        /// ターンポイントの最後の進行方向を更新し、履歴に追加する
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void UpdateLastSelect(int index)
        {
            // The point is marked and updated before the same object is appended to the history,
            // so LastTurningPoint and SetDeadEnd() then act on this point and this direction.
            // Facing 0 at a point whose lastSelect is 2 leaves both 0 and 2 marked, with
            // lastSelect 0.
            this.GetTurningPoint(index).SelectDirection(this.direction);
            this.GetTurningPoint(index).LastSelect = this.direction;
            this.AddHistoryTP(index);
        }

        /// <summary>
        /// ターンポイント履歴に追加する
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        private void AddHistoryTP(int index)
        {
            // The count is checked after the add, so the list reaches 16 only for a moment before
            // its oldest entry is dropped. At most the 15 most recent visits are kept, and one
            // point may appear many times, which IsSameRoot counts.
            this.historyTP.Add(this.GetTurningPoint(index));
            if (this.historyTP.Count == 16)
            {
                this.historyTP.RemoveAt(0);
            }
        }

        /// <summary>
        /// 判定ターンを追加
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void DecisionPoint(int index)
        {
            // Fixes the decision to the point's current lastSelect.
            this.GetTurningPoint(index).Decision();
        }

        /// <summary>
        /// 選択肢のクリア
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void ClearSelectedDirection(int index)
        {
            this.GetTurningPoint(index).ClearSelectedDirection();
        }

        /// <summary>
        /// 選択肢のクリア
        /// </summary>
        public void ClearSelectedDirection()
        {
            // Resets every point, setting lastSelect to 9 as well. After this, SetDeadEnd marks
            // nothing on any point until a new selection is made; dead ends and decisions are
            // kept.
            for(int i=0; i<this.GetTurningPointCount(); i++)
            {
                this.ClearSelectedDirection(i);
                this.GetTurningPoint(i).LastSelect = DEFAULT_DIRECTION;
            }
        }

        /// <summary>
        /// 行き止まりのクリア
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void ClearDeadEnd(int index)
        {
            this.GetTurningPoint(index).ClearDeadEnd();
        }

        /// <summary>
        /// 行き止まりをセットする
        /// </summary>
        public void SetDeadEnd()
        {
            // Marks the way last taken from the newest history entry as a dead end. That entry is
            // the same object as in points, unless RemovePoint has since taken it out of points;
            // then the mark lands on an object no longer in that list.
            if (!this.IsMonster() && LastTurningPoint() != null)
            {
                this.LastTurningPoint().SetDeadEnd();
            }
        }

        /// <summary>
        /// 行き止まりをセットする
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void SetDeadEnd(int index)
        {
            // Unlike the parameterless overload, this does not skip monsters.
            this.GetTurningPoint(index).SetDeadEnd();
        }

        /// <summary>
        /// ターンポイント履歴リストにある最後のターンポイントを取得する
        /// </summary>
        /// <returns>ターンポイント履歴リストにある最後のターンポイント</returns>
        private TurningPoint LastTurningPoint()
        {
            // Returns null on an empty history; SetDeadEnd() checks for that, and IsSameRoot only
            // calls this inside its loop.
            if(this.historyTP.Count > 0)
            {
                return ((TurningPoint)this.historyTP[this.historyTP.Count - 1]);
            }

            return null;
        }
        
        /// <summary>
        /// Tells whether a venturer keeps coming back to one spot. It counts history entries with
        /// the same floor and coordinates as the newest entry, the newest included, and reports
        /// true at five or more. With 15 entries in which that spot appears 5 times, the result is
        /// true. An empty history gives count 0 and false without calling LastTurningPoint.
        /// </summary>
        public bool IsSameRoot()
        {
            if(this.IsMonster())
            {
                return false;
            }

            int count = 0;

            for (int i = 0; i < this.historyTP.Count; i++)
            {
                // Matches by location rather than by reference, so different TurningPoint objects
                // at the same spot also count.
                if (this.LastTurningPoint().Floor ==
                    ((TurningPoint)this.historyTP[i]).Floor &&
                    this.LastTurningPoint().X ==
                    ((TurningPoint)this.historyTP[i]).X &&
                    this.LastTurningPoint().Y ==
                    ((TurningPoint)this.historyTP[i]).Y)
                {
                    count++;
                }
            }

            return (count > 4);
        }

        /// <summary>
        /// ターンポイント履歴リストにある最後のターンポイントか
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>ターンポイント履歴リストにある最後のターンポイントかどうか</returns>
        public bool IsLastTurningPoint(int index)
        {
            // An index of -1 is treated as no point and gives false instead of throwing.
            if (this.historyTP.Count == 0 || index == -1)
            {
                return false;
            }

            TurningPoint tp = ((TurningPoint)this.historyTP[this.historyTP.Count - 1]);
            // Compares the location, not the identity, of the newest history entry.
            if (tp.Floor == this.GetTurningPoint(index).Floor &&
                tp.X == this.GetTurningPoint(index).X &&
                tp.Y == this.GetTurningPoint(index).Y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// すでに通ったターンポイントの履歴が同じであるか
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        /// <returns>ターンポイント履歴リストに存在するかどうか</returns>
        public bool IsExistTurningPointHistory(int index)
        {
            if (this.historyTP.Count == 0 || index == -1)
            {
                return false;
            }

            // Any entry at the same floor and coordinates counts, however old, among the at most
            // 15 kept.
            for (int i = 0; i < this.historyTP.Count; i++)
            {
                if ( ((TurningPoint)this.historyTP[i]).Floor ==
                    this.GetTurningPoint(index).Floor &&
                    ((TurningPoint)this.historyTP[i]).X ==
                    this.GetTurningPoint(index).X &&
                    ((TurningPoint)this.historyTP[i]).Y ==
                    this.GetTurningPoint(index).Y)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ターンポイントを取り除く
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void RemovePoint(int index)
        {
            // Later points shift down by one, so any index a caller holds above this one now
            // refers to the next point. History entries are left alone and may still refer to the
            // removed point.
            this.points.RemoveAt(index);
        }
        
        /// <summary>
        /// ターンポイントの履歴をクリアする
        /// </summary>
        public void ClearTurningPointHistory()
        {
            // Replaces the list, so the 15-entry cap starts again from empty; points and their
            // marks stay as they are.
            this.historyTP = new ArrayList();
        }

        /// <summary>
        /// 確定情報のクリア
        /// </summary>
        /// <param name="index">ターンポイントのインデックス</param>
        public void ClearDecision(int index)
        {
            this.GetTurningPoint(index).ClearDecision();
        }

        /// <summary>
        /// 魔法の数
        /// </summary>
        /// <returns></returns>
        public int GetMagicCount()
        {
            return this.magic.Count;
        }

        /// <summary>
        /// 魔法を取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>魔法データ</returns>
        public ActionCommand GetMagic(int index)
        {
            return ((ActionCommand)this.magic[index]);
        }

        /// <summary>
        /// 魔法の追加
        /// </summary>
        /// <param name="magic">魔法</param>
        public void AddMagic(ActionCommand magic)
        {
            this.magic.Add(magic);
        }

        /// <summary>
        /// 魔法の検索
        /// </summary>
        /// <param name="kind">種別</param>
        /// <returns>該当するインデックス</returns>
        public int GetMagicIndex(int kind)
        {
            // The first match wins; returns -1 when no magic has this kind.
            for (int i = 0; i < this.magic.Count; i++)
            {
                if (((ActionCommand)this.magic[i]).Kind == kind)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 魔法を所持しているかどうか
        /// </summary>
        /// <param name="ac">魔法</param>
        /// <returns>所持しているかどうか</returns>
        public bool IsExistMagic(ActionCommand ac)
        {
            for (int i = 0; i < this.GetMagicCount(); i++)
            {
                // Calls ac.Equals on each held magic and stops at the first match. An empty list
                // gives false, and a null ac throws NullReferenceException when the list is not
                // empty.
                if (ac.Equals(this.GetMagic(i)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
