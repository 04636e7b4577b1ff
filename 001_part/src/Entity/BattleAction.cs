namespace MakeDungeon.Entity
{
    using System.Collections;
    using MakeDungeon.Const;
    
    /// <summary>
    /// 戦闘管理クラス です。
    /// </summary>
    public class BattleAction
    {
        /// <summary>
        /// This list holds BattleCharacters pairs. Removing an entry shifts the later ones down, so
        /// indexes from GetMonsterIndex or GetVenturerIndex are stale after RemoveBattle.
        /// </summary>
        private ArrayList list;
        
        /// <summary>
        /// コンストラクタ です。
        /// 戦闘管理クラス のインスタンスを初期化します。
        /// </summary>
        public BattleAction()
        {
            list = new ArrayList();
        }

        public void Add(Character.Monster m, Character.Venturer v)
        {
            // A battle added this way starts its count at 0.
            Add(m, v, 0);
        }

        /// <summary>
        /// 戦闘する対象を管理クラス に追加します。
        /// </summary>
        /// <param name="m">モンスター</param>
        /// <param name="v">冒険者</param>
        /// <param name="count">戦闘開始カウント</param>
        public void Add(Character.Monster m, Character.Venturer v, int count)
        {
            // お互いの方向を設定する
            if (v.Y == (m.Y - 1))
            {
                // The venturer is one row above the monster (smaller Y), so it faces south and the
                // monster north. Coordinates are promoted to int, so a monster at Y 0 is compared
                // against -1 rather than wrapping.
                v.Direction = MainConst.D_SOUTH;
                m.Direction  = MainConst.D_NORTH;
            }
            else if (v.Y == (m.Y + 1))
            {
                v.Direction = MainConst.D_NORTH;
                m.Direction = MainConst.D_SOUTH;
            }
            else if (v.X == (m.X - 1))
            {
                v.Direction = MainConst.D_EAST;
                m.Direction = MainConst.D_WEST;
            }
            else
            {
                // This branch covers a venturer to the east, and also a pair that is not adjacent
                // at all, which gets the same directions.
                v.Direction = MainConst.D_WEST;
                m.Direction = MainConst.D_EAST;
            }

            list.Add(new BattleCharacters(m, v, count));
        }

        /// <summary>
        /// 指定した index の 戦闘情報 を取得します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>戦闘情報</returns>
        private BattleCharacters GetBattleCharacters(int index)
        {
            return (BattleCharacters)list[index];
        }

        /// <summary>
        /// 戦闘する対象の数を取得します。
        /// </summary>
        /// <returns>戦闘する対象の数</returns>
        public int GetCount()
        {
            return list.Count;
        }

        /// <summary>
        /// 指定した index の 戦闘情報を削除 します。
        /// </summary>
        /// <param name="index">削除する対象の index</param>
        public void RemoveBattle(int index)
        {
            // Only the entry is dropped; the IsBattle flags set when it was added stay as they
            // are.
            list.RemoveAt(index);
        }

        /// <summary>
        /// 戦闘の回数を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>戦闘の回数</returns>
        public int GetBattleCount(int index)
        {
            return GetBattleCharacters(index).Count;
        }

        /// <summary>
        /// 指定した index に対応した モンスター を取得します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>対応した モンスター </returns>
        public Character.Monster GetMonster(int index)
        {
            return GetBattleCharacters(index).Monster;
        }

        /// <summary>
        /// 指定した モンスター と戦闘を行っている index を取得します。
        /// </summary>
        /// <param name="m">モンスター</param>
        /// <returns>モンスター index</returns>
        public int GetMonsterIndex(Character.Monster m)
        {
            for (int i = 0; i < GetCount(); i++)
            {
                // The first match by Equals wins, and -1 means the monster is in no battle.
                if (GetBattleCharacters(i).Monster.Equals(m))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 指定した index に対応した 冒険者 を取得します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns> 冒険者  </returns>
        public Character.Venturer GetVenturer(int index)
        {
            return GetBattleCharacters(index).Venturer;
        }

        /// <summary>
        /// 指定した 冒険者 と戦闘を行っている index を取得します。
        /// </summary>
        /// <param name="v"> 冒険者 </param>
        /// <returns> 冒険者 index</returns>
        public int GetVenturerIndex(Character.Venturer v)
        {
            for (int i = 0; i < GetCount(); i++)
            {
                if (GetBattleCharacters(i).Venturer.Equals(v))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 戦闘情報 の戦闘回数 (カウント値) を 1 進めます。
        /// </summary>
        /// <param name="index"></param>
        public void BattleCountUp(int index)
        {
            GetBattleCharacters(index).CountUp();
        }

        /// <summary>
        /// 指定した index の モンスター が行動の実行タイミングか確認 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>指定した index の モンスター が行動の実行タイミングの場合、 true  </returns>
        public bool IsActionMonster(int index)
        {
            return GetBattleCharacters(index).IsActionMonster();
        }

        /// <summary>
        /// 指定した index の 冒険者  が行動の実行タイミングか確認 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>指定した index の 冒険者 が行動の実行タイミングの場合、 true  </returns>
        public bool IsActionVenturer(int index)
        {
            return GetBattleCharacters(index).IsActionVenturer();
        }

        /// <summary>
        /// 戦闘情報格納クラス です。
        /// </summary>
        public class BattleCharacters
        {
            private int floor;
            private byte x, y;
            private int count;
            private int mAtkCnt, vAtkCnt;
            private Character.Monster monster;
            private Character.Venturer venturer;
            public int Floor
            {
                get { return floor; }
            }

            public byte X
            {
                get { return x; }
            }

            public byte Y
            {
                get { return y; }
            }

            public int Count
            {
                get { return count; }
            }

            public Character.Monster Monster
            {
                get { return monster; }
            }

            public Character.Venturer Venturer
            {
                get { return venturer; }
            }

            /// <summary>
            /// コンストラクタ です。
            /// 戦闘情報格納クラス のインスタンスを初期化します。
            /// </summary>	
            /// <param name="m">モンスター</param>
            /// <param name="v">冒険者</param>
            /// <param name="count">戦闘開始カウント</param>
            public BattleCharacters(Character.Monster m, Character.Venturer v, int count)
            {
                // The floor and position are copied from the monster when the battle starts and do
                // not follow later moves.
                floor = m.Floor;
                x = m.X;
                y = m.Y;
                monster = m;
                venturer = v;
                // Both sides are marked as fighting as soon as the pair is recorded.
                monster.IsBattle = true;
                venturer.IsBattle = true;
                mAtkCnt = vAtkCnt = 0;  // 行動が行われるタイミング(カウント) を初期化

                // 戦闘タイミングが同じ場合
                if (m.GetBattleTurn() == v.GetBattleTurn())
                {
                    // モンスターの方が素早い場合
                    if (monster.Agi > venturer.Agi)
                    {
                        // With equal turn lengths, the slower side is offset by one count. With
                        // turn 3 and a faster monster, the monster acts at counts 0, 3 and 6 and
                        // the venturer at 1, 4 and 7. Equal Agi gives the offset to the monster.
                        vAtkCnt = 1;
                    }
                    else
                    {
                        mAtkCnt = 1;
                    }
                }

                // 戦闘開始タイミングをセット
                this.count = count;
            }

            /// <summary>
            /// モンスター がこのターンで戦闘を行うタイミングかを取得 します。
            /// </summary>
            /// <returns> モンスター  の戦闘タイミングの場合、 true</returns>
            public bool IsActionMonster()
            {
                // GetBattleTurn must not be zero, or the modulo throws DivideByZeroException. With
                // different turn lengths both offsets stay 0, so both sides act at count 0.
                return (count % monster.GetBattleTurn() == mAtkCnt);
            }

            /// <summary>
            /// 冒険者  がこのターンで戦闘を行うタイミングかを取得 します。
            /// </summary>
            /// <returns> 冒険者 の戦闘タイミングの場合、 true</returns>
            public bool IsActionVenturer()
            {
                return (count % venturer.GetBattleTurn() == vAtkCnt);
            }

            /// <summary>
            /// カウントを1上げます。
            /// </summary>
            public void CountUp()
            {
                count++;

                // count cycles from 0 to 59. Turn lengths that divide 60 keep their rhythm across
                // the wrap, but others restart: turn 7 acts at 56 and again at 0, only four counts
                // later. count stays in this range only if it starts below 60.
                if (count == 60)
                {
                    count = 0;
                }
            }
        }
    }
}
