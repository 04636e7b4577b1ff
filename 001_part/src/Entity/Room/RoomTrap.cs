using System;

namespace MakeDungeon.Entity.Room
{
    /// <summary>
    /// 罠クラス
    /// </summary>
    public class RoomTrap : RoomBase
    {
        /// <summary>罠の種別</summary>
        private byte trapKind;

        /// <summary>威力</summary>
        private short power;

        /// <summary>発動までの時間カウント</summary>
        private short period;

        /// <summary>発見する難易度</summary>
        private short difficulty;

        /// <summary>強さレベル</summary>
        private byte lv;

        /// <summary>動き</summary>
        private short motion;
        
        #region プロパティ
        /// <summary>
        /// 罠の種別
        /// </summary>
        public byte TrapKind
        {
            // Trap values have getters only and Init is their one writer, so a trap keeps the
            // values it was built with for its whole life.
            get { return trapKind; }
        }

        /// <summary>
        /// 威力
        /// </summary>
        public short Power
        {
            // Power, Period, Difficulty and Motion are short, so they hold at most 32767; TrapKind
            // and Lv are bytes, 0 to 255.
            get { return power; }
        }

        /// <summary>
        /// 発動までの時間カウント
        /// </summary>
        public short Period
        {
            get { return period; }
        }
        /// <summary>
        /// 発見する難易度
        /// </summary>
        public short Difficulty
        {
            get { return difficulty; }
        }

        /// <summary>
        /// 強さレベル
        /// </summary>
        public byte Lv
        {
            get { return lv; }
        }
         /// <summary>
        /// 動き
        /// </summary>
        public short Motion
        {
            get { return motion; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名前</param>
        /// <param name="imageName">トラップイメージ名</param>
        /// <param name="trapKind">罠の種類</param>
        /// <param name="width">横幅</param>
        /// <param name="depth">奥行</param>
        /// <param name="breedCount">増殖カウント</param>
        /// <param name="power">威力</param>
        /// <param name="period">発動までの時間</param>
        /// <param name="difficulty">発見する難易度</param>
        /// <param name="lv">強さレベル</param>
        /// <param name="motion">動き</param>
        /// <param name="cost">建設費用</param>
        /// <param name="mana">召喚マナ</param>
        public RoomTrap(int id, string name, String imageName,
            byte trapKind, byte width, byte depth, int breedCount,
            short power, short period, short difficulty, byte lv, short motion,
            short cost, short mana)
            : base(id, name, imageName, KND_TRAP, width, depth,
            breedCount, cost, mana)
        {
            //各種フィールドの初期化
            this.Init(trapKind, power, period, difficulty, lv, motion);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rb">複製元</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public RoomTrap(RoomTrap rb, byte x, byte y): base(rb, x, y)
        {
            //各種フィールドの初期化
            this.Init(rb.TrapKind, rb.Power, rb.Period, rb.Difficulty, rb.Lv, rb.Motion);
        }

        /// <summary>
        /// 各種フィールドの初期化
        /// </summary>
        /// <param name="trapKind">罠の種別</param>
        /// <param name="power">威力</param>
        /// <param name="period">発動までの時間</param>
        /// <param name="difficulty">発見する難易度</param>
        /// <param name="lv">強さレベル</param>
        /// <param name="motion">動き</param>
        private void Init(byte trapKind, short power, short period, short difficulty, byte lv, short motion)
        {
            // Both constructors end here, and the copy constructor passes every getter of its
            // source. A new trap field needs a parameter here, a property, and an argument in both
            // constructor calls, or placed copies will lose it.
            this.trapKind = trapKind;
            this.power = power;
            this.period = period;
            this.difficulty = difficulty;
            this.lv = lv;
            this.motion = motion;
        }
    }
}
