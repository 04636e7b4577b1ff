using System.Collections;
using MakeDungeon.Character;

namespace MakeDungeon.Entity.Room
{
    /// <summary>
    /// 部屋の効果がモンスターを生む機能です。
    /// </summary>
    public class RoomNest : RoomBase
    {
        /// <summary>
        /// 経験値取得量。
        /// </summary>
        public long Exp
        {
            set { exp = value; }
            get { return exp; }
        }

        /// <summary>
        /// モンスターを増やす時の最大数。
        /// </summary>
        public int MaxCount
        {
            get { return maxCount; }
        }

        /// <summary>
        /// モンスターのリスト。
        /// </summary>
        private ArrayList bcl;

        /// <summary>
        /// 出現するモンスターのデータ。
        /// </summary>
        private Monster bc;

        /// <summary>
        /// 経験値取得量。
        /// </summary>
        private long exp;

        /// <summary>
        /// モンスターを増やす時の最大数。
        /// </summary>
        private int maxCount;

        /// <summary>
        /// RoomNestクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="id">識別ID。</param>
        /// <param name="bc">モンスター。</param>
        /// <param name="max">最大数。</param>
        /// <param name="breedCount">増殖の最大数。</param>
        /// <param name="width">横幅。</param>
        /// <param name="depth">奥行き。</param>
        /// <param name="cost">消費時間。</param>
        /// <param name="mana">消費マナ。</param>
        public RoomNest(int id, Monster bc, int max, int breedCount, byte width, byte depth,short cost,short mana)
            : base(id, bc.Name + bc.Mf.NestName, bc.Mf.ImageName, KND_NEST, width, depth, breedCount, cost, mana)
        {
            Init(bc, max);
        }

        /// <summary>
        /// RoomNestクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="rn">モンスターの巣のデータ。</param>
        /// <param name="floor">追加するフロア。</param>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        public RoomNest(RoomNest rn, int floor, byte x, byte y)
            : base(rn, x, y)
        {
            // The master count is scaled by the floor as a percentage with integer division:
            // MaxCount 50 on floor 30 gives 50*30/100 = 15, and floor 0 gives 0.
            Init(rn.GetMonsterData(), rn.MaxCount*floor/100);
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="bc">モンスター。</param>
        /// <param name="max">最大数。</param>
        private void Init(Monster bc, int max)
        {
            // The copy constructor passes the template's Monster by reference, so a placed nest
            // and its master entry share one object; LoadData's stat writes through GetMonsterData
            // reach both.
            this.bc = bc;
            maxCount = max;
            // Each instance starts with an empty list; monsters of the source nest are not carried
            // over, which lets LoadData rebuild them by appending.
            bcl = new ArrayList();
        }

        /// <summary>
        /// 現在のフロアに合わせた最大数を返します。
        /// </summary>
        /// <param name="floor">フロア。</param>
        /// <returns></returns>
        public int GetMaxCount(int floor)
        {
            // This local hides the field; the field behind MaxCount is never changed here.
            int maxCount = 0;
            // Id is split into a pair number and a 0/1 variant. On floor 5: Id 7 gives 20, Id 8
            // gives 10, Id 9 gives 5, Id 10 gives 3, Id 11 gives 1, and any other Id gives 0.
            int id = Id / 2;
            int bk = Id % 2;

            if (id == floor - 2 && bk == 1)
            {
                maxCount = 20;
            }
            else if (id == floor - 1)
            {
                if (bk == 0)
                {
                    maxCount = 10;
                }
                else
                {
                    maxCount = 5;
                }
            }
            else if (id == floor)
            {
                if (bk == 0)
                {
                    maxCount = 3;
                }
                else
                {
                    maxCount = 1;
                }
            }
            return maxCount;
        }

        /// <summary>
        /// モンスターのデータを返します。
        /// </summary>
        /// <returns></returns>
        public Monster GetMonsterData()
        {
            return bc;
        }

        /// <summary>
        /// モンスターの巣の元の経験値を返します。
        /// </summary>
        /// <returns></returns>
        public long GetBaseExp()
        {
            return bc.Exp;
        }

        /// <summary>
        /// モンスターの数を返します。
        /// </summary>
        /// <returns></returns>
        public int GetMonsterCount()
        {
            return bcl.Count;
        }

        /// <summary>
        /// 指定したモンスターのデータを返します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Monster GetMonster(int index)
        {
            // index must be below GetMonsterCount(); ArrayList throws ArgumentOutOfRangeException
            // otherwise.
            return (Monster)bcl[index];
        }

        /// <summary>
        /// 指定したモンスターを削除を削除します。
        /// </summary>
        /// <param name="index">要素インデックス</param>
        public void RemoveMonster(int index)
        {
            // Later monsters shift down by one, so indices held elsewhere no longer point at the
            // same monster.
            bcl.RemoveAt(index);
        }

        /// <summary>
        /// モンスターを増やします。
        /// </summary>
        /// <param name="floor">フロア数。</param>
        public void IncreaseMonster(int floor,int search)
        {
            // The new monster is appended, so it is always at GetMonsterCount() - 1, which the
            // next line relies on.
            bcl.Add(new Monster(bc, X, Y,search));
            GetMonster(GetMonsterCount() - 1).Floor = floor;
        }
    }
}
