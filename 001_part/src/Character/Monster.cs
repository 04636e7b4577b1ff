using System;

using MakeDungeon.Entity;

namespace MakeDungeon.Character
{
    /// <summary>
    /// モンスタークラス
    /// </summary>
    public class Monster : BattleCharacter
    {
        /// <summary>ボスモンスターかどうか</summary>
        private bool isBoss;

        /// <summary>モンスターの種族</summary>
        private MonsterFamily mf;

        #region プロパティ
        /// <summary>
        /// ボスモンスターかどうか
        /// </summary>
        public bool IsBoss
        {
            get { return isBoss; }
        }

        /// <summary>
        /// モンスター群クラスを取得
        /// </summary>
        public MonsterFamily Mf
        {
            get { return mf; }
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
        public Monster(int id,
            String name, string imgName, int hp, int agi,
            int attack, int deffence, long exp, MonsterFamily mf, bool isBoss)
            : base(id, name, imgName, hp, agi, attack, deffence, exp)
        {
            // These are set after the base constructor, which has already made this a level 1
            // monster with fieldView 4.
            this.mf = mf;
            this.isBoss = isBoss;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="m">複製元</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="search">探索力</param>
        public Monster(Monster m, byte x, byte y, int search)
            : base(m, x, y, search)
        {
            // The base copy always yields a monster whose maximum hp is the source's current hp.
            // Family and boss flag are carried over here.
            this.mf = m.Mf;
            this.isBoss = m.IsBoss;
        }

    }
}
