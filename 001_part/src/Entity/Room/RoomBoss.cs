using MakeDungeon.Character;

namespace MakeDungeon.Entity.Room
{
    /// <summary>
    /// ボスのクラスです。
    /// </summary>
    public class RoomBoss : RoomBase
    {
        /// <summary>
        /// 経験値の変更。
        /// </summary>
        public long Exp
        {
            // Exp is not set by either constructor; both start it at 0 through Init, and LoadData
            // assigns it after placing the boss.
            get { return exp; }
            set { exp = value; }
        }

        /// <summary>
        /// ボスの元データ。
        /// </summary>
        private Monster baseBc;

        /// <summary>
        /// ボスのデータ。
        /// </summary>
        private Monster bc;

        /// <summary>
        /// 経験値
        /// </summary>
        private long exp;

        /// <summary>
        /// RoomBossクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="id">識別ID.</param>
        /// <param name="bc">ボスのクラス。</param>
        /// <param name="width">横幅。</param>
        /// <param name="depth">縦幅。</param>
        /// <param name="breedCount">増殖（倍化）の最大回数。</param>
        /// <param name="cost">消費時間。</param>
        /// <param name="mana">消費マナ。</param>
        public RoomBoss(int id, Monster bc, byte width, byte depth, int breedCount,short cost,short mana)
            : base(id, bc.Name, bc.Mf.ImageName, KND_BOSS, width, depth, breedCount, cost, mana)
        {
            // The boss starts without an appeared instance: bc stays null until Appear is called.
            Init(bc);
        }

         /// <summary>
        /// RoomBossクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="rb">ボスのクラス。</param>
        /// <param name="hp">HP。</param>
        /// <param name="agi">素早さ。</param>
        /// <param name="atk">攻撃力。</param>
        /// <param name="def">防御力。</param>
        /// <param name="exp">経験値。</param>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        /// <param name="cost">出現時刻。</param>
        public RoomBoss(RoomBoss rb, short hp, short agi, short atk, short def, long exp, byte x, byte y, short cost)
            : base(rb, x, y)
        {
            // The copy gets its own Monster built from the template's id, name, image and family
            // with the given stats, so stat changes on this room do not reach the template's base
            // data.
            Init(new Monster(rb.GetBossData().Id,rb.GetBossData().Name,
                                    rb.GetBossData().ImageName,
                                    hp,
                                    agi,
                                    atk,
                                    def,
                                    exp,
                                    rb.GetBossData().Mf,true));
            // The base data carries the placed position as well as the room itself.
            baseBc.X = x;
            baseBc.Y = y;
            // Runs after the base copy, so the cost passed in is the one applied last.
            SetCost(cost);
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="bc">ボスのクラス。</param>
        private void Init(Monster bc)
        {
            baseBc = bc;
            // Every instance, including copies, starts at 0 experience.
            exp = 0;
        }

        /// <summary>
        /// ボスを出現させます。
        /// </summary>
        public void Appear()
        {
            // Each call replaces any previous instance with a new one built from baseBc at the
            // room's current X and Y.
            bc = new Monster(baseBc, X, Y,98);  //98はランダム定数の中から98を割り当てる
        }

        /// <summary>
        /// ボスが出現しているかどうかを返します。
        /// </summary>
        /// <returns></returns>
        public bool IsAppear()
        {
            return bc != null;
        }

        /// <summary>
        /// ボスを削除します。
        /// </summary>
        public void Remove()
        {
            // Only the appeared instance is dropped; baseBc stays, so Appear can bring the boss
            // back.
            bc = null;
        }

        /// <summary>
        /// ボスが戦闘中かどうかを返します。
        /// </summary>
        /// <returns></returns>
        public bool IsBattle()
        {
            // Throws NullReferenceException unless the boss has appeared; check IsAppear first.
            return bc.IsBattle;
        }

        /// <summary>
        /// 出現したボスのデータを返します。
        /// </summary>
        /// <returns></returns>
        public Monster GetBoss()
        {
            // Null while the boss has not appeared; SaveData checks for this before writing the
            // appeared record.
            return bc;
        }

        /// <summary>
        /// ボスのデータを返します。
        /// </summary>
        /// <returns></returns>
        public Monster GetBossData()
        {
            // Returns the stored base object itself, so LoadData's stat writes change what later
            // Appear calls start from.
            return baseBc;
        }
    }
}
